/*
 * Drives whole games through the Game and Host helpers to check the nest cycle and butterfly
 * eating. Each test picks a species, places the bird through GoodyScript.gPos, holds keys and
 * advances frames. It then checks on-screen text, GameScript.gScore and whether an egg, chick or
 * fledgling can still be found for GameScript.gID. CompleteNest must run first in the nest tests,
 * since laying and feeding happen at the nest it builds.
 */
using System.Collections;
using UnityEngine;
using Xunit;

// Eggs, chicks and fledglings (issue 6, job 10), and the butterfly (issue 7).
public class NestTests
{
	// A Pigeon on the ground at (10,0,10), away from the car's road and the folk's ring, with a
	// complete nest under it.
	static Vector3 CompleteNest()
	{
		Game.Play("Pigeon");
		GoodyScript.gPos = new Vector3(10, -0.5f, 10);
		Host.Frames(2);
		// Holding Space with a twig starts the nest, and the loop hands over a fresh twig each
		// frame until it is ready. The cap of 8 frames stops a broken nest from hanging the test.
		GoodyScript.gHaveTwig = true;
		Game.Hold(KeyCode.Space, 1);
		NestScript tNest = NestScript.FindNest(GameScript.gID);
		for (int i = 0; i < 8 && !tNest.IsReady(); i++)
		{
			GoodyScript.gHaveTwig = true;
			Host.Frame();
		}
		Assert.True(Game.Shows("Nest complete!"));
		return tNest.transform.position;
	}

	static bool RunUntil(string nLine, int nSeconds)
	{
		// Advances one-second frames, stopping early once the line shows. The result is checked
		// again after the loop, so a line that appears on the last frame still counts.
		for (int i = 0; i < nSeconds && !Game.Shows(nLine); i++) Host.Frame(1f);
		return Game.Shows(nLine);
	}

	[Fact]
	public void EggLaidAtCompleteNestHatchesIntoChickAfterItsSteps()
	{
		// A fixed seed keeps random outcomes the same on every run.
		Random.seed = 6;
		CompleteNest();
		Game.Hold(KeyCode.Space, 1);
		Host.Frame();
		Assert.True(Game.Shows("You laid an egg!"));
		Assert.NotNull(EggScript.Find(GameScript.gID));

		int tPigeon = GameScript.GetSpeciesNum("Pigeon");
		// Hatching takes steps × seconds per step; with 3 steps of 10 s, the egg must still exist
		// after 20 one-second frames.
		int tHatch = GameScript.gEggSteps[tPigeon] * GameScript.gEggStepTimes[tPigeon];
		// This stops 10 s short of hatching, and RunUntil then allows up to 20 s more.
		Host.Frames(tHatch - 10, 1f);
		Assert.NotNull(EggScript.Find(GameScript.gID));
		Assert.Null(ChickScript.Find(GameScript.gID));
		Assert.True(RunUntil("Your egg has hatched!", 20));
		Assert.Null(EggScript.Find(GameScript.gID));
		Assert.NotNull(ChickScript.Find(GameScript.gID));

		// Never fed, it dies at its first tick.
		Host.Frames(GameScript.gChickFeedTimes[tPigeon] + 2, 1f);
		Assert.Null(ChickScript.Find(GameScript.gID));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EggDroppedOntoPersonBreaksAndScores40()
	{
		Random.seed = 6;
		Vector3 tNest = CompleteNest();
		Game.Hold(KeyCode.DownArrow, 1);
		// A person standing still beside the nest, the bird hovering above it out of their reach.
		Vector3 tFolkAt = tNest + new Vector3(0.7f, 0, 0);
		// Giving the first folk the same position and target keeps it standing beside the nest.
		Hashtable tData = new Hashtable();
		tData.Add("pos", MUSScript.VecToFloat(tFolkAt));
		tData.Add("tar", MUSScript.VecToFloat(tFolkAt));
		tData.Add("mom", 0);
		((NewFolkScript)NewFolkScript.gFolks[0]).NewData(tData);
		GoodyScript.gPos = tNest + new Vector3(0, 0.8f, 0);
		int tScore = GameScript.gScore;
		Game.Hold(KeyCode.Space, 1);
		Host.Frames(3);

		Assert.True(Game.Shows("Egged with Style!"));
		// An egg that hits a person scores instead of being laid, and the lives count stays at 3.
		Assert.False(Game.Shows("You laid an egg!"));
		Assert.Equal(tScore + 40, GameScript.gScore);
		Assert.Null(EggScript.Find(GameScript.gID));
		Assert.True(Game.Shows("Lives: 3"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ChickFedEachTimeFledgesAndItsFledglingGivesALifeBack()
	{
		Random.seed = 10;
		Vector3 tNest = CompleteNest();
		Game.Hold(KeyCode.Space, 1);
		Assert.True(RunUntil("Your egg has hatched!", 200));

		// No poo, no feeding.
		GoodyScript.UpdatePoo(-GoodyScript.UpdatePoo(0));
		Game.Hold(KeyCode.Space, 2);
		Assert.False(Game.Shows("Your Chick is fed now"));

		int tFeeds = GameScript.gChickFeeds[GameScript.GetSpeciesNum("Pigeon")];
		int tScore = GameScript.gScore;
		for (int i = 0; i < tFeeds; i++)
		{
			// Each feed gets 10 poo, and the "Poo: 0" check shows that feeding uses all of it.
			GoodyScript.UpdatePoo(10);
			Game.Hold(KeyCode.Space, 2);
			Assert.True(Game.Shows("Your Chick is fed now"));
			Assert.True(Game.Shows("Poo: 0"));
			Host.Frames(6, 1f);
			// No hunger wait follows the last feed, because the chick fledges next.
			if (i < tFeeds - 1)
				Assert.True(RunUntil("Your Chick is Hungry", 30));
		}

		// Stepped aside, the bird sees its chick fledge and wait for it.
		GoodyScript.gPos = tNest + new Vector3(2, 0, 0);
		Assert.True(RunUntil("Your Chick has grown up!", 30));
		// Fledging adds 30 to the score.
		Assert.Equal(tScore + 30, GameScript.gScore);
		Assert.Null(ChickScript.Find(GameScript.gID));
		Host.Frames(3, 1f);
		Assert.NotNull(FledglingScript.Find(GameScript.gID));
		Assert.True(Game.Shows("Lives: 3"));

		GoodyScript.gPos = tNest;
		Assert.True(RunUntil("succesfully reared by you", 2));
		Host.Frames(12, 1f);
		Assert.Null(FledglingScript.Find(GameScript.gID));
		// Meeting the fledgling back at the nest raises lives from 3 to 4.
		Assert.True(Game.Shows("Lives: 4"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PigeonEatsButterflyWhichComesBackAndCrowCannot()
	{
		Game.Play("Crow");
		BugScript tBug = Object.FindObjectOfType<BugScript>();
		GoodyScript.gPos = tBug.transform.position;
		Host.Frames(3);
		// A Crow on the butterfly scores nothing, and the butterfly's wing stays shown.
		Assert.Equal(0, GameScript.gScore);
		Assert.True(tBug.transform.FindChild("LWing").gameObject.activeSelf);

		Game.Play("Pigeon");
		tBug = Object.FindObjectOfType<BugScript>();
		GoodyScript.gPos = tBug.transform.position;
		Host.Frames(2);
		Assert.Equal(20, GameScript.gScore);
		Assert.True(Game.Shows("You ate a Butterfly"));
		Assert.True(Game.Shows("Poo: 20"));
		Assert.False(tBug.transform.FindChild("LWing").gameObject.activeSelf);

		// Gone for its while (20 s), even with the bird back at it; then back.
		Host.Frames(14, 1f);
		GoodyScript.gPos = tBug.transform.position;
		Host.Frame(1f);
		// After 3 + 14 + 1 s, the wing is still hidden even though the bird is on the butterfly.
		Assert.False(tBug.transform.FindChild("RWing").gameObject.activeSelf);
		// The bird is moved away so it cannot eat the butterfly again, and the unchanged score of
		// 20 confirms it did not.
		GoodyScript.gPos = new Vector3(10, 20, 10);
		Host.Frames(10, 1f);
		Assert.True(tBug.transform.FindChild("RWing").gameObject.activeSelf);
		Assert.Equal(20, GameScript.gScore);
		Assert.Empty(Host.Errors);
	}
}
