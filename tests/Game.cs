using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the host does, and plays it as a player would.
public static class Game
{
	public static readonly string Dir = Directory.CreateTempSubdirectory("flylikeabird").FullName;

	public static void Start(bool nAndroid = false)
	{
		Host.PrefsPath = Path.Combine(Dir, "prefs.json");
		Host.DataPath = Path.Combine(Dir, "Data");
		Host.Print = s => { };
		Scenes.Start(nAndroid);
		Host.Frames(3);
	}

	public static void Click(string nText)
	{
		Assert.Contains("[" + nText + "]", Host.Lines);
		Host.Click(nText);
		Host.Frames(3);
		Assert.Empty(Host.Errors);
	}

	// From the start menu to a single-player game in that world.
	public static void Play(string nSpecies, string nWorld = "cityscape")
	{
		Start();
		Click("Single-player");
		Click(nSpecies);
		Click(nWorld);
		Host.Frames(3);
		Assert.Equal("Play", GameScript.gState);
	}

	public static void Hold(KeyCode nKey, int nFrames)
	{
		Host.Keys.Add(nKey);
		Host.Frames(nFrames);
		Host.Keys.Remove(nKey);
	}

	public static bool Shows(string nText) { return Host.Lines.Any(l => l.Contains(nText)); }
}
