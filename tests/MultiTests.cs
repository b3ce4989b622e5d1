using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;
using Hashtable = System.Collections.Hashtable;

// Multi-player (jobs 13-15) against the LiteLobby server stand-in, with a plain LiteLobbyPeer as
// the other player.
public class MultiTests
{
	const byte TALK = 17, DEAD = 18, GOTCHA = 21, HACK = 29, EDMOVER = 32, WHERE = 33, NEST = 34, POO = 37, EGG = 38, FOOD = 39;

	// MUSScript reads MUS_SERVER once, so it is set before any test can touch MUSScript: a port
	// that was free when the tests began, where each test starts its own server.
	[ModuleInitializer]
	internal static void PointAtThisMachine()
	{
		TcpListener tFree = new TcpListener(IPAddress.Loopback, 0);
		tFree.Start();
		Environment.SetEnvironmentVariable("MUS_SERVER", "127.0.0.1:" + ((IPEndPoint)tFree.LocalEndpoint).Port);
		tFree.Stop();
	}

	static int Port { get { return int.Parse(MUSScript.pServer.Split(':')[1]); } }

	// The other player: a plain client of the server.
	class Pal : IPhotonPeerListener
	{
		public LiteLobbyPeer Peer;
		public int Actor;
		public List<EventData> Events = new List<EventData>();

		public Pal(string nRoom)
		{
			Peer = new LiteLobbyPeer(this);
			Peer.Connect(MUSScript.pServer, "LiteLobby");
			Peer.OpJoinFromLobby(nRoom, MUSScript.LobbyForGame, null, false);
		}

		public void Send(byte nCode, Hashtable nData) { Peer.OpRaiseEvent(nCode, nData, true); }

		public Hashtable Got(byte nCode)
		{
			EventData tEvent = Events.LastOrDefault(e => e.Code == nCode);
			return tEvent == null ? null : (Hashtable)tEvent[245];
		}

		public void Where(Vector3 nPos)
		{
			Send(WHERE, new Hashtable { { "pos", MUSScript.VecToFloat(nPos) }, { "rot", new float[] { 0, 90, 0 } },
				{ "species", "Eagle" }, { "name", "Pal" }, { "anim", "flapsoft" } });
		}

		public void DebugReturn(DebugLevel level, string message) { }
		public void OnEvent(EventData e) { Events.Add(e); }
		public void OnOperationResponse(OperationResponse r) { if (r.OperationCode == 255) Actor = (int)r[254]; }
		public void OnStatusChanged(StatusCode s) { }
	}

	Pal pPal;

	// Runs frames (and the pal's peer) with a real short sleep until the condition holds.
	void Until(Func<bool> nCondition, string nWhat)
	{
		Stopwatch tClock = Stopwatch.StartNew();
		while (!nCondition())
		{
			Assert.True(tClock.Elapsed < TimeSpan.FromSeconds(5), "timed out waiting for " + nWhat);
			Host.Frame();
			if (pPal != null) pPal.Peer.Service();
			Thread.Sleep(5);
		}
	}

	// Start menu -> Multi-player -> bird -> nickname (null keeps the one shown) -> Log in.
	static void LogIn(string nBird, string nName)
	{
		Game.Start();
		Game.Click("Multi-player");
		Game.Click(nBird);
		if (nName != null)
		{
			FrontMenuScript.gName = "";
			Host.Type(nName);
			Host.Frames(nName.Length + 1);
		}
		Game.Click("Log in");
	}

	void JoinPal(string nRoom)
	{
		pPal = new Pal(nRoom);
		Until(() => pPal.Actor != 0, "the pal in " + nRoom);
	}

	void InRoom(string nRoomButton)
	{
		Until(() => Game.Shows("[" + nRoomButton + "]"), nRoomButton);
		Assert.Equal("Choose Room", GameScript.gState);
		Game.Click(nRoomButton);
		Until(() => GameScript.gState == "Play" && GoodyScript.gThis != null, "the game in the room");
	}

	[Fact]
	public void LogsInJoinsARoomAndPlaysWithAnotherPlayer()
	{
		LiteLobbyServer tServer = new LiteLobbyServer();
		tServer.Start(Port);
		try
		{
			JoinPal("cityscape1");
			LogIn("Pigeon", "tester");
			Until(() => Game.Shows("[cityscape1...1/20]"), "the room list");
			// A full room is locked; the arrows page the list a room at a time.
			MUSScript.gMaxPlayers = 1;
			Host.Frame();
			Assert.Contains("(LockedButton) cityscape1...FULL", Host.Lines);
			MUSScript.gMaxPlayers = 20;
			Game.Click("DownBut");
			Assert.DoesNotContain("[cityscape1...1/20]", Host.Lines);
			Assert.Contains("[cityscape3...0/20]", Host.Lines);
			Game.Click("UpBut");
			InRoom("cityscape1...1/20");
			Assert.Equal("cityscape", Application.loadedLevelName);

			Until(() => pPal.Got(WHERE) != null, "the game's WHERE");
			Hashtable tWhere = pPal.Got(WHERE);
			Assert.Equal(GameScript.gID, (int)pPal.Events.Last(e => e.Code == WHERE)[254]);
			Assert.Equal("Pigeon", tWhere["species"]);
			Assert.Equal("tester", tWhere["name"]);
			Assert.Equal(3, ((float[])tWhere["pos"]).Length);
			Assert.Equal(3, ((float[])tWhere["rot"]).Length);
			Assert.Equal("flapsoft", tWhere["anim"]);

			pPal.Where(new Vector3(20, 12, 20));
			Until(() => MUBirdScript.Find(pPal.Actor) != null, "the pal's bird");
			MUBirdScript tBird = MUBirdScript.Find(pPal.Actor);
			Assert.Equal("Pal", tBird.pName);
			Assert.True((tBird.transform.position - new Vector3(20, 12, 20)).magnitude < 0.1f);
			pPal.Where(new Vector3(26, 12, 20));
			Until(() => (tBird.transform.position - new Vector3(26, 12, 20)).magnitude < 0.1f, "the pal's bird to move");

			// The pal's nest shows here, and the food the pal ate moves here too.
			pPal.Send(NEST, new Hashtable { { "action", "newnest" }, { "nestid", pPal.Actor }, { "state", 0 },
				{ "pos", new float[] { 5, 0, 5 } }, { "rot", new float[] { 0, 0, 0 } }, { "species", "Eagle" } });
			Until(() => NestScript.FindNest(pPal.Actor) != null, "the pal's nest");
			// The pal's egg shows, and goes when it hatches.
			foreach (string tAction in new[] { "newegg", "hatched" })
			{
				pPal.Send(EGG, new Hashtable { { "action", tAction }, { "eggid", pPal.Actor }, { "step", 0 },
					{ "pos", new float[] { 5, 0, 5 } }, { "species", "Eagle" } });
				Until(() => (EggScript.Find(pPal.Actor) != null) == (tAction == "newegg"), "the pal's egg: " + tAction);
			}
			pPal.Send(FOOD, new Hashtable { { "action", "gotfood" }, { "pos", new float[] { 7, 0, 7 } },
				{ "nor", new float[] { 0, 1, 0 } }, { "type", 0 }, { "id", pPal.Actor } });
			Until(() => FoodScript.IsMine(pPal.Actor), "the food to move");
			Assert.Equal(new Vector3(7, 0, 7), FoodScript.gThis.transform.position);

			// A line typed here goes to the others as it is; each side shows it with rude words masked.
			Game.Hold(KeyCode.Tab, 1);
			Host.Type("hi arse\n");
			Until(() => pPal.Got(TALK) != null, "the game's TALK");
			Assert.Equal("tester: hi arse", pPal.Got(TALK)["talk"]);
			Assert.True(Game.Shows("tester: hi ****"));
			pPal.Send(TALK, new Hashtable { { "talk", "Pal: Hello arse" } });
			Until(() => Game.Shows("pal: hello ****"), "the talk");

			Game.Hold(KeyCode.Space, 1);
			Until(() => pPal.Got(POO) != null, "the game's POO");
			Assert.Equal(GameScript.gID, pPal.Got(POO)["id"]);

			pPal.Peer.OpLeave();
			Until(() => MUBirdScript.Find(pPal.Actor) == null, "the pal's bird to go");
			Assert.Empty(Host.Errors);
		}
		finally
		{
			if (pPal != null) pPal.Peer.StopThread();
			tServer.Stop();
		}
	}

	[Fact]
	public void StopNicknamePooingOnABirdAndSharedButterflies()
	{
		// Log in with nothing listening: "Please Wait" until Stop takes you back to the start menu.
		// The rude word of the nickname is masked and the masked name kept.
		LogIn("Crow", "Arse1Bob");
		Assert.Equal("****1bob", PlayerPrefs.GetString("FlyLikeABirdName"));
		Assert.True(Game.Shows("Please Wait"));
		Game.Click("Stop");
		Assert.Equal("Splash", GameScript.gState);
		Assert.Contains("[Single-player]", Host.Lines);

		LiteLobbyServer tServer = new LiteLobbyServer();
		tServer.Start(Port);
		try
		{
			Game.Click("Multi-player");
			Game.Click("Crow");
			Assert.Contains("{****1bob}", Host.Lines);
			Game.Click("Log in");
			InRoom("snowscape1...0/20");
			JoinPal("snowscape1");
			Until(() => pPal.Got(WHERE) != null, "the game's WHERE");
			Assert.Equal("****1bob", pPal.Got(WHERE)["name"]);

			// Job 14: a poo on the pal's bird scores, says so and tells the others (GOTCHA).
			pPal.Where(new Vector3(20, 12, 20));
			Until(() => MUBirdScript.Find(pPal.Actor) != null, "the pal's bird");
			GoodyScript.gPos = new Vector3(20, 13.5f, 20);
			Game.Hold(KeyCode.Space, 1);
			Until(() => pPal.Got(GOTCHA) != null, "GOTCHA");
			Assert.Equal(pPal.Actor, pPal.Got(GOTCHA)["hitid"]);
			Assert.Equal("pooed", pPal.Got(GOTCHA)["hitby"]);
			Assert.Equal(20, GameScript.gScore);
			Assert.True(Game.Shows("You pooed on Pal!"));

			// Job 15: the pal ate a butterfly, so it is gone here too.
			Transform tWing = EdibleMoverScript.gMovers[0].transform.FindChild("LWing");
			Assert.True(tWing.gameObject.activeSelf);
			pPal.Send(EDMOVER, new Hashtable { { "moverid", 0 }, { "type", "Butterfly" } });
			Until(() => !tWing.gameObject.activeSelf, "the butterfly to go");
			Assert.True(Game.Shows("Pal just ate a Butterfly"));

			// Job 22: a poo with a NaN rotation gets its sender caught, and a HACK for this player
			// ends the game, which tells the others it is dead.
			pPal.Send(POO, new Hashtable { { "id", pPal.Actor }, { "pos", new float[] { 0, 5, 0 } },
				{ "rot", new float[] { float.NaN, 0, 0 } }, { "low", 0f } });
			Until(() => pPal.Got(HACK) != null, "HACK");
			Assert.Equal(pPal.Actor, pPal.Got(HACK)["recipient"]);
			pPal.Send(HACK, new Hashtable { { "recipient", GameScript.gID } });
			Until(() => pPal.Got(DEAD) != null && GameScript.gState == "Game Over", "the game to end");
			Assert.Null(GoodyScript.gThis);
			Assert.Empty(Host.Errors);
		}
		finally
		{
			if (pPal != null) pPal.Peer.StopThread();
			tServer.Stop();
		}
	}
}
