// Stand-in for the game's Photon LiteLobby server: a console program on 127.0.0.1, port 5055
// unless the first argument gives another; the rules are in LiteLobbyServer.cs.
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] nArgs)
	{
		int tPort = 5055;
		if (nArgs.Length > 0)
		{
			tPort = int.Parse(nArgs[0]);
		}
		LiteLobbyServer tServer = new LiteLobbyServer();
		tPort = tServer.Start(tPort);
		Console.WriteLine("LiteLobby server stand-in on 127.0.0.1:" + tPort);
		Thread.Sleep(Timeout.Infinite);
	}
}
