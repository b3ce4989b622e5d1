/*
 * Plays the bird through the test host. Each scenario starts with Game.Play and moves the bird by
 * writing GoodyScript.gPos and stepping frames with Put. It then reads outcomes from three places:
 * the HUD text lines that Hud parses, static fields of the game scripts, and the counts of live
 * objects that Count returns. Random.seed is set before some starts so that where food, twigs,
 * people and bins turn up is the same on every run. Every scenario ends by checking that
 * Host.Errors stayed empty.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The player's bird in a world: loading, flying, poo, eating, nests, dangers, cheating, scenery.
public class BirdTests
{
	// A number from the HUD, e.g. Hud("Lives").
	static int Hud(string nName) { return int.Parse(Host.Lines.First(l => l.StartsWith(nName + ": ")).Substring(nName.Length + 2)); }

	/// <summary>
	/// Counts loaded objects of type T, so a count falls to zero once the game has destroyed them.
	/// </summary>
	static int Count<T>() { return Object.FindObjectsOfType(typeof(T)).Length; }

	/// <summary>
	/// Writes the bird's position and runs one frame, so pickups, hurts and landings have already
	/// reacted when the caller asserts.
	/// </summary>
	static void Put(float nX, float nY, float nZ) { GoodyScript.gPos = new Vector3(nX, nY, nZ); Host.Frame(); }

	[Fact]
	public void EachWorldLoadsWithTheChosenBirdThreeFoodsTheTwigAndTenPeople()
	{
		string[] tBirds = { "Robin", "Eagle", "Crow", "Seagull", "Swan" };
		// World i is played with the bird at index i of tBirds, pairing one species with each
		// landscape.
		for (int i = 0; i < GameScript.gLandScapes.Length; i++)
		{
			Game.Play(tBirds[i], GameScript.gLandScapes[i]);
			Assert.Equal(GameScript.gLandScapes[i], Application.loadedLevelName);
			Assert.Equal(tBirds[i], GameScript.gMySpecies);
			Assert.Same(GameScript.gGoody, GoodyScript.gThis);
			// The bird's scale must match its species' entry in gBirdSizes to three decimal
			// places.
			Assert.Equal(GameScript.gBirdSizes[GameScript.GetSpeciesNum(tBirds[i])], GoodyScript.gThis.transform.localScale.x, 3);
			Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Count<FoodScript>(), Count<FoodVegScript>(), Count<FoodMeatScript>(), Count<twigScript>() });
			Assert.Equal(10, NewFolkScript.gFolks.Count);
			Assert.Equal(10, Count<NewFolkScript>());
			Assert.Empty(Host.Errors);
		}
	}

	[Fact]
	public void KeysTurnAndMoveTheBirdPullingBackClimbsItLandsWalksAndTakesOff()
	{
		Game.Play("Pigeon");
		Put(-5, 10, 10);
		Game.Hold(KeyCode.D, 20);
		// Precision 0 rounds the yaw to a whole degree, so 20 frames of D must turn the bird to
		// face +x.
		Assert.Equal(90, GoodyScript.gThis.transform.eulerAngles.y, 0);
		Vector3 tFrom = GoodyScript.gPos;
		Host.Frames(20);
		Assert.True(GoodyScript.gPos.x > tFrom.x + 1, "flies forward, now along +x");
		// Level flight holds the height to one decimal place.
		Assert.Equal(tFrom.y, GoodyScript.gPos.y, 1);
		tFrom = GoodyScript.gPos;
		Game.Hold(KeyCode.DownArrow, 40);
		float tClimb = GoodyScript.gPos.y - tFrom.y;
		Assert.True(tClimb > 3, "pulling back climbs: " + tClimb);
		Game.Hold(KeyCode.UpArrow, 100);
		// A long dive ends on the ground at height 0, not below it.
		Assert.Equal(0, GoodyScript.gPos.y, 3);
		tFrom = GoodyScript.gPos;
		Game.Hold(KeyCode.W, 20);
		Assert.Equal(0, GoodyScript.gPos.y, 3);
		// Walking keeps the height at 0 and covers a distance that rounds to 1.0, that is, between
		// 0.95 and 1.05.
		Assert.Equal(1, Vector3.Distance(tFrom, GoodyScript.gPos), 1);
		Game.Hold(KeyCode.S, 10);
		Assert.True(GoodyScript.gPos.y > 0.2f, "pulling back takes off");
		// Landing, walking and taking off have cost no life.
		Assert.Equal(3, Hud("Lives"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SpaceDropsAPooThatCostsPooAndSplatsNoneWithoutPooAndWithATwigOnTheGroundANest()
	{
		Game.Play("Pigeon");
		Put(-10, 10, 0);
		// One frame of Space drops exactly one poo and takes the Poo count from 10 to 9.
		Game.Hold(KeyCode.Space, 1);
		Assert.Equal(1, Count<PooScript>());
		Assert.Equal(9, Hud("Poo"));
		// After 20 frames of falling from height 10, the poo has landed and left one splat.
		Host.Frames(20);
		Assert.Equal(0, Count<PooScript>());
		Assert.Equal(1, Count<splatScript>());
		// Holding Space again within this window drops nothing, so the count stays at 9.
		Game.Hold(KeyCode.Space, 10);
		Assert.Equal(9, Hud("Poo"));
		Assert.Equal(0, Count<PooScript>());
		// Held long enough, the rest is spent: every poo has landed, the HUD reads 0 and the
		// out-of-poo message shows.
		Game.Hold(KeyCode.Space, 580);
		Assert.Equal(0, Count<PooScript>());
		Assert.True(Game.Shows("You've run out of poo"));
		Assert.Equal(0, Hud("Poo"));
		// On the ground with no poo left and no twig, Space makes neither a poo nor a nest.
		Put(-10, -0.5f, 0);
		Host.Frames(60);
		Game.Hold(KeyCode.Space, 1);
		Assert.Equal(0, Count<PooScript>());
		Assert.Null(NestScript.FindNest(GameScript.gID));
		// With a twig, Space builds a nest keyed by the player's gID at exactly the bird's
		// position, and the twig is used up by the next frame.
		GoodyScript.gHaveTwig = true;
		Game.Hold(KeyCode.Space, 1);
		NestScript tNest = NestScript.FindNest(GameScript.gID);
		Assert.NotNull(tNest);
		Assert.Equal(GoodyScript.gPos, tNest.transform.position);
		Host.Frame();
		Assert.False(GoodyScript.gHaveTwig);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FoodItCanEatWithinReachScoresGivesPooAndHidesAgainOtherFoodStays()
	{
		// Seed 7 makes the spot where eaten food reappears repeatable.
		Random.seed = 7;
		Game.Play("Pigeon");
		Vector3 tFood = FoodScript.gThis.transform.position;
		// Two units to the side is out of reach, so the food stays put.
		Put(tFood.x + 2, tFood.y + 0.5f, tFood.z);
		Assert.Equal(tFood, FoodScript.gThis.transform.position);
		// Directly above the food the pigeon eats it: the food moves away, and both score and poo
		// become 20.
		Put(tFood.x, tFood.y + 0.5f, tFood.z);
		Assert.NotEqual(tFood, FoodScript.gThis.transform.position);
		Assert.Equal(20, GameScript.gScore);
		Assert.Equal(20, Hud("Poo"));
		Assert.True(Game.Shows("You got some"));
		Vector3 tMeat = FoodMeatScript.gThis.transform.position;
		// A pigeon does not eat meat: after two frames over it, nothing has changed.
		Put(tMeat.x, tMeat.y + 0.5f, tMeat.z);
		Host.Frames(2);
		Assert.Equal(tMeat, FoodMeatScript.gThis.transform.position);
		Assert.Equal(20, GameScript.gScore);
		Assert.Equal(20, Hud("Poo"));
		Assert.Equal(3, Hud("Lives"));
		// With no ground under the rays, eaten food gives up looking after six tries.
		foreach (Collider tCol in Object.FindObjectsOfType(typeof(Collider))) tCol.enabled = false;
		Vector3 tVeg = FoodVegScript.gThis.transform.position;
		// The put runs on another task so that, if eating never returned, the test would fail
		// after 10 seconds rather than wait forever; the score then reaches 40.
		Assert.True(System.Threading.Tasks.Task.Run(() => Put(tVeg.x, tVeg.y + 0.5f, tVeg.z)).Wait(10000));
		Assert.Equal(40, GameScript.gScore);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LivesOrPooChangedBehindHackNumsBackGetTheBirdCaught()
	{
		// Runs the same scenario once for each private HackNum field, restarting the game each
		// time.
		foreach (string tField in new[] { "gLives", "gPoo" })
		{
			Game.Play("Pigeon");
			Host.Frame();
			// Reads the private static field by reflection and raises its value by 5 directly,
			// outside the game's own updates.
			HackNum tNum = (HackNum)typeof(GoodyScript).GetField(tField, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			tNum.pFloat += 5;
			Host.Frame();
			// The next frame the bird is gone, and three frames later the game is over with a
			// Re-play button.
			Assert.Null(GoodyScript.gThis);
			Host.Frames(3);
			Assert.Equal("Game Over", GameScript.gState);
			Assert.Contains("[Re-play]", Host.Lines);
			Assert.Empty(Host.Errors);
		}
	}

	// The nest's twigs, as its shown bits show them (bit 0 always shows).
	static int Twigs(NestScript nNest) { return nNest.gNestBits.Skip(1).Count(b => b.activeSelf); }

	[Fact]
	public void TwigsMakeANestOfFourThatLosesATwigEvery120sAndIsLostBelowZero()
	{
		// Seed 3 fixes where each twig reappears.
		Random.seed = 3;
		Game.Play("Pigeon");
		NestScript tNest = null;
		for (int i = 1; i <= 4; i++)
		{
			Vector3 tTwig = twigScript.gThis.transform.position;
			// Landing on the twig picks it up and moves the twig elsewhere; the bird then goes to
			// the nest spot on the ground.
			Put(tTwig.x, tTwig.y + 0.5f, tTwig.z);
			Assert.True(GoodyScript.gHaveTwig);
			Assert.NotEqual(tTwig, twigScript.gThis.transform.position);
			Put(-10, -0.5f, 5);
			// Only the first twig needs Space to found the nest; later twigs go in just by
			// arriving there.
			if (i == 1)
			{
				Game.Hold(KeyCode.Space, 1);
				tNest = NestScript.FindNest(GameScript.gID);
			}
			Host.Frame();
			Assert.False(GoodyScript.gHaveTwig);
			// One frame later the twig is in the nest: i twigs show, and the nest is ready only at
			// four.
			Assert.Equal(i, Twigs(tNest));
			Assert.Equal(i == 4, tNest.IsReady());
		}
		Assert.True(Game.Shows("Nest complete!"));
		Assert.Equal(80, GameScript.gScore);
		// Host.Frame(119) keeps the full nest ready, and Host.Frame(2) takes the total past 120,
		// so it drops to three twigs.
		Host.Frame(119);
		Assert.True(tNest.IsReady());
		Host.Frame(2);
		Assert.Equal(3, Twigs(tNest));
		Assert.False(tNest.IsReady());
		// Three steps of 121 strip the remaining twigs, yet the nest still exists with zero twigs.
		Host.Frames(3, 121);
		Assert.Equal(0, Twigs(tNest));
		Assert.Same(tNest, NestScript.FindNest(GameScript.gID));
		// One more step takes it below zero: the nest is removed, and the destroyed component
		// converts to false.
		Host.Frame(121);
		Assert.Null(NestScript.FindNest(GameScript.gID));
		Assert.False(tNest);
		// Losing the nest costs no life.
		Assert.Equal(3, Hud("Lives"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DangersTheSeaPeopleCarsBinsAndBangingTooFast()
	{
		// On the ground next to the car, where it is now.
		void ByTheCar()
		{
			Vector3 tCar = Object.FindObjectOfType<CarScript>().transform.position;
			Put(tCar.x + 1, -1, tCar.z);
		}

		// Seed 2 fixes where the car and the people are when the bird goes to them.
		Random.seed = 2;
		Game.Play("Pigeon", "islands");
		// In the islands world this spot is sea: a pigeon loses a life and sheds 10 feathers, and
		// staying there for 60 frames costs no more.
		Put(-10, -1, 0);
		Assert.True(Game.Shows("You (a Pigeon) can't swim"));
		Assert.Equal(2, Hud("Lives"));
		Assert.Equal(10, Count<featherScript>());
		Host.Frames(60);
		Assert.Equal(2, Hud("Lives"));

		Game.Play("Seagull", "islands");
		Put(-10, -1, 0);
		// A seagull in the same sea only gets wet.
		Assert.True(GoodyScript.gWet);
		Assert.Equal(3, Hud("Lives"));

		Vector3 tFolk = ((NewFolkScript)NewFolkScript.gFolks[0]).transform.position;
		// Landing on the first person costs a life.
		Put(tFolk.x, -1, tFolk.z);
		Assert.True(Game.Shows("You got caught by a"));
		Assert.Equal(2, Hud("Lives"));
		// For a while after a hurt, hurts don't count.
		ByTheCar();
		Assert.Equal(2, Hud("Lives"));
		// After 41 frames the hurt window has passed and the car takes a life; the two UpLives
		// calls then restore 3, and another 41 frames clear the window.
		Host.Frames(41);
		ByTheCar();
		Assert.True(Game.Shows("You got hit by a car"));
		Assert.Equal(1, Hud("Lives"));
		GoodyScript.UpLives();
		GoodyScript.UpLives();
		Host.Frames(41);

		Random.seed = 1;
		// With seed 1, going to (20, -1, 20) spills 5 pieces of trash and raises poo to 30; ten
		// frames later it has not paid out again.
		Put(20, -1, 20);
		Assert.Equal(5, Count<TrashScript>());
		Assert.True(Game.Shows("you found something edible from a bin."));
		Assert.Equal(30, Hud("Poo"));
		Host.Frames(10);
		Assert.Equal(30, Hud("Poo"));

		// The world's building: its near side is at z -18.
		Put(-10, -1, -20);
		Game.Hold(KeyCode.W, 60);
		// Walking into the wall stops within 0.4 of it, with no hurt.
		Assert.InRange(GoodyScript.gPos.z, -18.4f, -18f);
		Assert.Equal(3, Hud("Lives"));
		// Taking off from farther back and flying into the wall is too fast: a life is lost,
		// though the bird stays on the near side.
		Put(-10, -1, -22);
		Game.Hold(KeyCode.S, 40);
		Host.Frames(60);
		Assert.True(GoodyScript.gPos.z < -18f);
		Assert.True(Game.Shows("You banged into something too fast"));
		Assert.Equal(2, Hud("Lives"));

		// Out of lives, the game is over.
		for (int i = 0; i < 2; i++)
		{
			// Each car hit waits out the 41-frame window, so both hits count and the last life
			// goes.
			Host.Frames(41);
			ByTheCar();
		}
		Assert.Null(GoodyScript.gThis);
		Host.Frames(3);
		Assert.Equal("Game Over", GameScript.gState);
		Assert.Contains("[Re-play]", Host.Lines);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SceneryWaterRollsTheSkyFollowsPostersFaceTheCameraLitterFadesAndGoesFarTreesHide()
	{
		Game.Play("Pigeon", "islands");
		// The ground material's _Tex1 offset has already moved on during the opening frames.
		Material tGround = Object.FindObjectOfType<Splatter>().pGroundMaterial;
		Assert.True(tGround.GetTextureOffset("_Tex1").x > 0, "the water rolls");
		Put(40, 12, -30);
		// The sky sits exactly on the bird.
		Assert.Equal(GoodyScript.gThis.transform.position, Object.FindObjectOfType<SkyScript>().transform.position);
		Transform tPoster = Object.FindObjectOfType<PosterScript>().transform;
		// The poster's up axis points back along the camera's view, to within 0.01.
		Assert.True(Vector3.Distance(-GoodyScript.gCam.transform.forward, tPoster.up) < 0.01f, "the poster faces the camera");
		// The world's tree, at (-40, 0, -30).
		MeshRenderer tLeaves = Object.FindObjectOfType<TreeScript>().GetComponent<MeshRenderer>();
		// From (40, 12, -30) the tree is 80 away and its leaves are hidden; from x 0, 40 away,
		// they show.
		Assert.False(tLeaves.enabled);
		Put(0, 12, -30);
		Assert.True(tLeaves.enabled);

		// Makes one of each short-lived thing: a poo, feathers, a bin's trash and a rustle.
		Game.Hold(KeyCode.Space, 1);
		GameScript.SpitFeathers(GoodyScript.gPos);
		BinScript.gBins[0].Trigger();
		Object.Instantiate(Resources.Load("Prefabs/RustlePrefab"));
		// Only the rustle carries TimedDestroyScript, and it is gone within 30 frames, while the
		// feathers last longer.
		Assert.Equal(1, Count<TimedDestroyScript>());
		Host.Frames(30);
		Assert.Equal(0, Count<TimedDestroyScript>());
		Assert.Equal(10, Count<featherScript>());
		TrashScript tTrash = Object.FindObjectOfType<TrashScript>();
		// Mid-fade, the trash alpha is near half and the splat's just below full; 100 frames
		// later, feathers, trash and splats are all gone.
		Assert.InRange(tTrash.pMeshRenderer.material.GetColor("_Color").a, 0.4f, 0.6f);
		splatScript tSplat = Object.FindObjectOfType<splatScript>();
		Assert.InRange(tSplat.pMeshRenderer.material.GetColor("_Color").a, 0.7f, 0.99f);
		Host.Frames(100);
		Assert.Equal(new[] { 0, 0, 0 }, new[] { Count<featherScript>(), Count<TrashScript>(), Count<splatScript>() });
		Assert.Empty(Host.Errors);
	}
}
