/*
 * Drives the menus as a player would, clicking button text found in Host.Lines. A clickable button
 * shows there as "[text]", a locked one as "(LockedButton) text", and the key or pad highlight as
 * "(MogaBut) text". The Android tests start with Game.Start(true) to get the lite menus. The score
 * test sets up a one-shot HTTP proxy on a loopback socket to catch the game's request, and
 * restores the default proxy afterwards.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void StartMenuShowsItsChoicesAndInstructionsGoBack()
	{
		Game.Start();
		Assert.Equal("titles", Application.loadedLevelName);
		foreach (string tChoice in new[] { "Single-player", "Multi-player", "Instructions", "Options", "About", "More games" })
			Assert.Contains("[" + tChoice + "]", Host.Lines);
		Game.Click("Instructions");
		Assert.True(Game.Shows("Space to poo/nest/egg"));
		Game.Click("Back");
		// Back returns to the start state, Splash.
		Assert.Equal("Splash", GameScript.gState);
		Assert.Contains("[Single-player]", Host.Lines);
	}

	[Fact]
	public void StartChecksTheSiteAndMoreGamesAndAboutOpen()
	{
		Game.Start();
		// Starting already records a visit to the game's page among the opened URLs.
		Assert.Contains("http://www.melvatro.example/playgames.php?game=flylikeabird3", Host.Urls);
		Game.Click("More games");
		Assert.Equal("http://www.melvatro.example/", Host.Urls.Last());
		Game.Click("About");
		Assert.True(Game.Shows("Thanks for playing"));
		Game.Click("Back");
		Assert.Equal("Splash", GameScript.gState);
	}

	[Fact]
	public void OptionsSetTheResolutionAndTheQuality()
	{
		Game.Start();
		Game.Click("Options");
		Game.Click("Resolution");
		Game.Click("640x480");
		// Picking a resolution applies it and returns to Options.
		Assert.Equal((640, 480), (Screen.width, Screen.height));
		Assert.Equal("Options", GameScript.gState);
		Game.Click("Quality");
		Game.Click("Fast");
		// Fast is quality level 2.
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Game.Click("Back");
		Assert.Equal("Splash", GameScript.gState);
	}

	[Fact]
	public void AnAdvertShowsWhenReady()
	{
		Game.Start();
		Assert.Equal(1, Host.AdvertsShown);
	}

	[Fact]
	public void GameOverSubmitsTheScoreWithItsCheckThenOpensTheHallOfFame()
	{
		// Port 0 lets the system choose a free port.
		TcpListener tListener = new TcpListener(IPAddress.Loopback, 0);
		tListener.Start();
		Task<string> tRequest = Task.Run(() =>
		{
			using TcpClient tClient = tListener.AcceptTcpClient();
			NetworkStream tStream = tClient.GetStream();
			// The task reads only the request line, then answers with a short 200 so the game's
			// request completes.
			string tLine = new System.IO.StreamReader(tStream).ReadLine();
			byte[] tAnswer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok");
			tStream.Write(tAnswer, 0, tAnswer.Length);
			return tLine;
		});
		// Pointing the default proxy at the listener sends the game's request there, with its full
		// URL in the request line.
		System.Net.Http.HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)tListener.LocalEndpoint).Port);
		try
		{
			Game.Play("Crow");
			// The submission carries the 20 from UpdateScore, not the 5000 written straight into
			// gScore afterwards.
			GameScript.UpdateScore(20);
			GameScript.gScore = 5000;
			GoodyScript.Die();
			Host.Frames(3);
			Assert.Equal("titles", Application.loadedLevelName);
			Assert.True(Game.Shows("submit your score of"));
			Game.Click("Submit");
			FrontMenuScript.gName = "";
			Host.Type("a ");
			Host.Frames(3);
			// With the name "a ", Go leaves the game in the Submit state.
			Game.Click("Go");
			Assert.Equal("Submit", GameScript.gState);
			// Typed text is filtered: the space and "!" are dropped and the backspace removes "d",
			// leaving "abc".
			Host.Type("b!cd\b");
			Host.Frames(6);
			Assert.Contains("{abc}", Host.Lines);
			Game.Click("Go");
			Assert.True(tRequest.Wait(10000));
			// The check is the lowercase hex MD5 of the game id, the score and a fixed suffix.
			string tCheck = string.Concat(MD5.HashData(Encoding.UTF8.GetBytes("flylikeabird320YOUR_SCORE_SALT")).Select(b => b.ToString("x2")));
			Assert.Equal("GET http://www.melvatro.example/scoreboard.php?game=flylikeabird3&nickname=abc&score=20&check=" + tCheck + " HTTP/1.1", tRequest.Result);
			// Waits up to about 2 seconds, stepping frames, for the reply to move the game out of
			// Waiting.
			for (int i = 0; i < 100 && GameScript.gState == "Waiting"; i++)
			{
				Host.Frame();
				System.Threading.Thread.Sleep(20);
			}
			Assert.Equal("http://www.melvatro.example/gameheroes.php?game=flylikeabird3", Host.Urls.Last());
			Assert.Equal("Game Over", GameScript.gState);
			Host.Frame();
			Game.Click("Re-play");
			Assert.Equal("Splash", GameScript.gState);
		}
		finally
		{
			tListener.Stop();
			// Restoring the proxy keeps later tests' HTTP away from the stopped listener.
			System.Net.Http.HttpClient.DefaultProxy = new WebProxy();
		}
	}

	[Fact]
	public void AndroidLiteLocksBirdsWorldsAndStaysLiteAfterBuyNow()
	{
		Game.Start(true);
		Assert.Contains("[Quit]", Host.Lines);
		Game.Click("Full Version");
		Game.Click("Buy Now");
		// Buy Now opens the store search but unlocks nothing: gLite stays true.
		Assert.Equal("http://market.android.com/search?q=melvatro", Host.Urls.Last());
		Assert.True(FrontMenuScript.gLite);
		Game.Click("Back");
		Game.Click("Single-player");
		// In lite, some birds are locked, and others such as Eagle can be clicked but only show
		// the unlock message.
		Assert.Contains("(LockedButton) BarnOwl", Host.Lines);
		Assert.Contains("[Eagle]", Host.Lines);
		Game.Click("Eagle");
		Assert.True(Game.Shows("Buy full version to unlock All."));
		Assert.Contains("(LockedButton) hillscape", Host.Lines);
		Assert.Contains("[snowscape]", Host.Lines);
		// Escape from the world list goes back to the bird list.
		Host.Keys.Add(KeyCode.Escape);
		Host.Frames(3);
		Host.Keys.Clear();
		Host.Frames(2);
		Assert.Equal("Choose bird", GameScript.gState);
	}

	[Fact]
	public void MogaPadMovesTheMenuAndPressesItsChoice()
	{
		Game.Start(true);
		for (int i = 0; i < 2; i++)
		{
			// Each tilt is released before the next so it counts as one step; two steps bring the
			// highlight to Multi-player.
			Host.MogaAxes[MogaMelvatro.AXIS_Y] = 1f;
			Host.Frames(2);
			Host.MogaAxes.Clear();
			Host.Frames(2);
		}
		Assert.Contains("(MogaBut) Multi-player", Host.Lines);
		// Button A picks the highlighted entry.
		Host.MogaKeys.Add(MogaMelvatro.KEYCODE_BUTTON_A);
		Host.Frames(3);
		Assert.Equal("Choose bird", GameScript.gState);
		Assert.True(GameScript.gMultiPlayer);
		// Releasing first makes the next press a new one.
		Host.MogaKeys.Clear();
		Host.Frames(2);
		// The lite bird menu's first entry is locked: fire there chooses nothing.
		Host.MogaKeys.Add(MogaMelvatro.KEYCODE_BUTTON_A);
		Host.Frames(2);
		Assert.Equal("Choose bird", GameScript.gState);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AndroidTouchFiresAndTheDialAndTheMogaPadSteer()
	{
		Game.Start(true);
		Game.Click("Single-player");
		Game.Click("Eagle");
		Game.Click("cityscape");
		Host.Frames(3);
		GoodyScript.gPos = new Vector3(-10, 10, 0);
		// A tap on the left of the screen drops a poo.
		Host.MousePosition = new Vector3(Screen.width * 0.25f, Screen.height * 0.5f, 0);
		Game.Hold(KeyCode.Mouse0, 1);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PooScript)));
		float tDial = Screen.height * 0.15f;
		// The dial sits in the bottom-right corner, sized from the screen height; holding its
		// upper left part turns the bird 30 to 60 degrees.
		Host.MousePosition = new Vector3(Screen.width - 10 - tDial * 0.4f, tDial + 10, 0);
		Game.Hold(KeyCode.Mouse0, 10);
		float tYaw = GoodyScript.gThis.transform.eulerAngles.y;
		Assert.InRange(tYaw, 30, 60);
		// The pad's stick turns the bird back by about as much, and the game greets the pad.
		Host.MogaAxes[MogaMelvatro.AXIS_X] = -1f;
		Host.Frames(10);
		Assert.True(Game.Shows("Wow! you've got a MOGA!"));
		Host.MogaAxes.Clear();
		Host.Frames(2);
		Assert.InRange(GoodyScript.gThis.transform.eulerAngles.y, tYaw - 60, tYaw - 30);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KeyMenuWrapsPastEitherEnd()
	{
		// Holding for 2 frames and then idling for 2 makes each press register once.
		void Press(KeyCode nKey) { Game.Hold(nKey, 2); Host.Frames(2); }
		Game.Start();
		// From the top, two Ups wrap round to the last entry.
		Press(KeyCode.UpArrow);
		Press(KeyCode.UpArrow);
		Assert.Contains("(MogaBut) More games", Host.Lines);
		Game.Click("Instructions");
		// On the instructions page, two Downs and then fire leave for the start menu.
		Press(KeyCode.DownArrow);
		Press(KeyCode.DownArrow);
		Press(KeyCode.JoystickButton0);
		Assert.Empty(Host.Errors);
		Assert.Equal("Splash", GameScript.gState);

		// Leaving the bird menu from Back, by Escape and then by a click, the shorter start menu's
		// highlight starts at its top, and fire chooses it.
		Game.Click("Single-player");
		Press(KeyCode.UpArrow);
		Press(KeyCode.UpArrow);
		Assert.Contains("(MogaBut) Back", Host.Lines);
		Press(KeyCode.Escape);
		Press(KeyCode.JoystickButton0);
		Assert.Equal("Choose bird", GameScript.gState);
		Press(KeyCode.UpArrow);
		Assert.Contains("(MogaBut) Back", Host.Lines);
		Game.Click("Back");
		Press(KeyCode.JoystickButton0);
		Press(KeyCode.JoystickButton0);
		Assert.Empty(Host.Errors);
		Assert.Equal("Choose bird", GameScript.gState);
	}

	[Fact]
	public void EscapeQuitsAtTheStart()
	{
		Game.Start();
		Host.Keys.Add(KeyCode.Escape);
		Host.Frames(2);
		// Escape at the start menu tells the host to quit.
		Assert.True(Host.Quit);
	}
}
