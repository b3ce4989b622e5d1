// Stand-in for the game's Photon LiteLobby server: lobbies, rooms and events, over the frames of
// stubs/Photon/Protocol.cs.
//
// Joining a lobby answers 255 (254 = actor number), then sends event 252 with the lobby's rooms
// (name -> player count) in 245; its members get event 251 with a room's new count when it
// changes. Joining a room from the lobby leaves the lobby and joins or opens the room, answering
// 255 (254 = actor number). A raised event goes to the room's other actors (254 = sender, 245 =
// data). Leaving or dropping sends event 254 (254 = actor number) to the others; a leave is
// answered with 254. Every frame carries the server's time in ms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

public class LiteLobbyServer
{
	private const byte RoomList = 252;
	private const byte RoomCount = 251;
	private const byte Left = 254;

	private class Room
	{
		public string Name;
		public bool IsLobby;
		public string Lobby;
		public int NextActor = 1;
		public List<Actor> Actors = new List<Actor>();
	}

	private class Actor
	{
		public TcpClient Client;
		public Stream Stream;
		public string Address;
		public Room Room;
		public int Number;
	}

	private readonly object pLock = new object();
	private Dictionary<string, Room> pRooms = new Dictionary<string, Room>();
	private List<Actor> pActors = new List<Actor>();
	private Stopwatch pClock = Stopwatch.StartNew();
	private TcpListener pListener;
	private bool pStopped;

	/// <summary>
	/// The server's time in ms, as the clients read it through ServerTimeInMilliSeconds.
	/// </summary>
	public int Time
	{
		get { return (int)pClock.ElapsedMilliseconds; }
	}

	/// <summary>
	/// Listens on 127.0.0.1 at nPort (0 = a free port) and returns the port.
	/// </summary>
	public int Start(int nPort)
	{
		pListener = new TcpListener(IPAddress.Loopback, nPort);
		pListener.Start();
		Thread tThread = new Thread(Accept);
		tThread.IsBackground = true;
		tThread.Start();
		return ((IPEndPoint)pListener.LocalEndpoint).Port;
	}

	/// <summary>
	/// Stops listening and closes every connection.
	/// </summary>
	public void Stop()
	{
		lock (pLock)
		{
			pStopped = true;
			pListener.Stop();
			foreach (Actor tActor in pActors)
			{
				tActor.Client.Close();
			}
			pActors.Clear();
			pRooms.Clear();
		}
	}

	private void Accept()
	{
		try
		{
			while (true)
			{
				TcpClient tClient = pListener.AcceptTcpClient();
				tClient.NoDelay = true;
				Actor tActor = new Actor { Client = tClient, Stream = tClient.GetStream(), Address = "" + tClient.Client.RemoteEndPoint };
				lock (pLock)
				{
					if (pStopped)
					{
						tClient.Close();
						return;
					}
					pActors.Add(tActor);
				}
				Console.WriteLine("connect " + tActor.Address);
				Thread tThread = new Thread(() => Serve(tActor));
				tThread.IsBackground = true;
				tThread.Start();
			}
		}
		catch (SocketException)
		{
			// the listener stopped
		}
		catch (ObjectDisposedException)
		{
		}
	}

	private void Serve(Actor nActor)
	{
		try
		{
			Frame tFrame;
			while ((tFrame = Protocol.Read(nActor.Stream)) != null)
			{
				lock (pLock)
				{
					if (pStopped)
					{
						return;
					}
					switch (tFrame.Code)
					{
						case Protocol.OpJoin:
							Join(nActor, (string)tFrame.Parameters[Protocol.Room], tFrame.Parameters.ContainsKey(Protocol.Lobby) ? (string)tFrame.Parameters[Protocol.Lobby] : null);
							break;
						case Protocol.OpLeave:
							LeaveRoom(nActor);
							Send(nActor, Protocol.Response, Protocol.OpLeave, new Dictionary<byte, object>());
							break;
						case Protocol.OpRaiseEvent:
							Raise(nActor, (byte)tFrame.Parameters[Protocol.EventCode], tFrame.Parameters[Protocol.Data]);
							break;
					}
				}
			}
		}
		catch (IOException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
		lock (pLock)
		{
			if (pStopped)
			{
				return;
			}
			LeaveRoom(nActor);
			pActors.Remove(nActor);
			nActor.Client.Close();
		}
		Console.WriteLine("disconnect " + nActor.Address);
	}

	/// <summary>
	/// With no lobby name, nName is a lobby; with one, nName is a room of that lobby.
	/// </summary>
	private void Join(Actor nActor, string nName, string nLobby)
	{
		LeaveRoom(nActor);
		Room tRoom;
		if (!pRooms.TryGetValue(nName, out tRoom))
		{
			tRoom = new Room { Name = nName, IsLobby = nLobby == null, Lobby = nLobby };
			pRooms[nName] = tRoom;
		}
		nActor.Room = tRoom;
		nActor.Number = tRoom.NextActor++;
		tRoom.Actors.Add(nActor);
		Console.WriteLine("actor " + nActor.Number + " joined " + (tRoom.IsLobby ? "lobby " : "room ") + nName + " (" + nActor.Address + ")");

		Dictionary<byte, object> tAnswer = new Dictionary<byte, object>();
		tAnswer[Protocol.Actor] = nActor.Number;
		Send(nActor, Protocol.Response, Protocol.OpJoin, tAnswer);

		if (tRoom.IsLobby)
		{
			Hashtable tList = new Hashtable();
			foreach (Room tOther in pRooms.Values)
			{
				if (tOther.Lobby == nName)
				{
					tList[tOther.Name] = tOther.Actors.Count;
				}
			}
			Dictionary<byte, object> tEvent = new Dictionary<byte, object>();
			tEvent[Protocol.Data] = tList;
			Send(nActor, Protocol.Event, RoomList, tEvent);
		}
		else
		{
			TellLobby(tRoom);
		}
	}

	private void LeaveRoom(Actor nActor)
	{
		Room tRoom = nActor.Room;
		if (tRoom == null)
		{
			return;
		}
		nActor.Room = null;
		tRoom.Actors.Remove(nActor);
		if (tRoom.Actors.Count == 0)
		{
			pRooms.Remove(tRoom.Name);
		}
		Console.WriteLine("actor " + nActor.Number + " left " + (tRoom.IsLobby ? "lobby " : "room ") + tRoom.Name + " (" + nActor.Address + ")");
		if (!tRoom.IsLobby)
		{
			Dictionary<byte, object> tEvent = new Dictionary<byte, object>();
			tEvent[Protocol.Actor] = nActor.Number;
			foreach (Actor tOther in tRoom.Actors)
			{
				Send(tOther, Protocol.Event, Left, tEvent);
			}
			TellLobby(tRoom);
		}
	}

	/// <summary>
	/// Event 251 to the members of the room's lobby: the room's name and its player count.
	/// </summary>
	private void TellLobby(Room nRoom)
	{
		Room tLobby;
		if (!pRooms.TryGetValue(nRoom.Lobby, out tLobby))
		{
			return;
		}
		Hashtable tCount = new Hashtable();
		tCount[nRoom.Name] = nRoom.Actors.Count;
		Dictionary<byte, object> tEvent = new Dictionary<byte, object>();
		tEvent[Protocol.Data] = tCount;
		foreach (Actor tMember in tLobby.Actors)
		{
			Send(tMember, Protocol.Event, RoomCount, tEvent);
		}
	}

	private void Raise(Actor nActor, byte nCode, object nData)
	{
		if (nActor.Room == null)
		{
			return;
		}
		Dictionary<byte, object> tEvent = new Dictionary<byte, object>();
		tEvent[Protocol.Actor] = nActor.Number;
		tEvent[Protocol.Data] = nData;
		foreach (Actor tOther in nActor.Room.Actors)
		{
			if (tOther != nActor)
			{
				Send(tOther, Protocol.Event, nCode, tEvent);
			}
		}
	}

	/// <summary>
	/// Sends under the server's lock, so frames to one client never interleave. A client that has
	/// gone is left to its own reader thread.
	/// </summary>
	private void Send(Actor nActor, byte nKind, byte nCode, Dictionary<byte, object> nParameters)
	{
		Frame tFrame = new Frame { Kind = nKind, Code = nCode, Time = Time, Parameters = nParameters };
		try
		{
			Protocol.Write(nActor.Stream, tFrame);
		}
		catch (IOException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}
}
