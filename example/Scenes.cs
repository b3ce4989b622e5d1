// The host's part of Unity: the least that each scene holds for its scripts to run.
// Scenes are engine files and are not written; this puts their objects in by code.
using UnityEngine;

public static class Scenes
{
	static bool gHooked;

	// The first scene, as Unity loads it when the game starts.
	public static void Start(bool nAndroid)
	{
		Host.Reset();
		Host.Platform = nAndroid ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
		if (!gHooked) Host.LevelLoaded += Fill;
		gHooked = true;
		GameObject tFirst = new GameObject("Game");
		tFirst.AddComponent<GameScript>();
		new GameObject("MUS").AddComponent<MUSScript>();
		new GameObject("Profanity").AddComponent<ProfanityScript>();
		new GameObject("Moga").AddComponent<MogaMelvatro>();
		new GameObject("Adverts").AddComponent<AdvertScript>();
	}

	public static void Fill(string nLevel)
	{
		// MogaMelvatro isn't kept across loads, so each scene holds its own.
		new GameObject("Moga").AddComponent<MogaMelvatro>();
		if (nLevel == "titles")
		{
			new GameObject("Menu").AddComponent<FrontMenuScript>();
			return;
		}
		GameObject tCam = new GameObject("Main Camera");
		tCam.tag = "MainCamera";
		tCam.AddComponent<Camera>();
		tCam.transform.position = new Vector3(0, 20, -20);

		// Ground: a blank heightmap cut into segments by BuildLandScript, wrapping with the world.
		Material tGround = new Material { name = nLevel + "Ground" };
		for (int i = 1; i <= 4; i++) tGround.SetTexture("_Tex" + i, new Texture2D(2, 2) { name = "Splat" + i });
		tGround.SetTexture("_SplatMap", new Texture2D(64, 64) { name = nLevel + "SplatMap" });
		BuildLandScript tLand = new GameObject("Land").AddComponent<BuildLandScript>();
		tLand.pBitPrefab = (GameObject)Resources.Load("Prefabs/LandBitPrefab");
		tLand.pLandTexture = new Texture2D(32, 32) { name = "HeightMap" };
		tLand.pGroundMaterial = tGround;
		tLand.pAndroidMaterial = tGround;
		tLand.pSegs = new Vector2(4, 4);
		tLand.pUnit = GameScript.gTileSize * GameScript.gTileNum / 4;
		tLand.pHeight = 4;
		tLand.Build = true;
		tLand.SendMessage("OnDrawGizmosSelected");

		// A ring of way points, linked both ways.
		WayPoint[] tWays = new WayPoint[6];
		for (int i = 0; i < tWays.Length; i++)
		{
			float tAng = i * Mathf.PI * 2 / tWays.Length;
			tWays[i] = new GameObject("WaPo " + i).AddComponent<WayPoint>();
			tWays[i].transform.position = tWays[i].pPos = new Vector3(Mathf.Cos(tAng) * 30, 1, Mathf.Sin(tAng) * 30);
		}
		for (int i = 0; i < tWays.Length; i++)
		{
			WayPoint.ConnectWayPoint(tWays[i], tWays[(i + 1) % tWays.Length]);
			WayPoint.ConnectWayPoint(tWays[(i + 1) % tWays.Length], tWays[i]);
		}
		WayPoint.ResetWayPoints();

		BinScript tBin = new GameObject("Bin").AddComponent<BinScript>();
		tBin.transform.position = new Vector3(20, 0, 20);
		tBin.pCloseEnough = 1.5f;
		tBin.pAudio = tBin.gameObject.AddComponent<AudioSource>();

		GameObject tCar = new GameObject("Car");
		new GameObject("wheels1").transform.parent = tCar.transform;
		new GameObject("wheels2").transform.parent = tCar.transform;
		tCar.transform.position = new Vector3(0, 0, -40);
		tCar.AddComponent<CarScript>().pCollisionRadius = 2;

		GameObject tBug = new GameObject("Butterfly");
		new GameObject("LWing").transform.parent = tBug.transform;
		new GameObject("RWing").transform.parent = tBug.transform;
		tBug.transform.position = new Vector3(-20, 2, 20);
		BugScript tBugScript = tBug.AddComponent<BugScript>();
		tBugScript.pType = "Butterfly";
		tBugScript.pCloseEnough = 1.5f;
		tBugScript.pRoam = 3;
		tBugScript.pGoneTime = 20;

		// A building to bang into, a poster and a tree, off the car's lane and the bird's start.
		GameObject tBuilding = new GameObject("Building");
		tBuilding.AddComponent<BoxCollider>().size = new Vector3(4, 6, 4);
		tBuilding.AddComponent<BuildingScript>();
		tBuilding.transform.position = new Vector3(-10, 3, -16);
		GameObject tPoster = new GameObject("Poster");
		tPoster.AddComponent<MeshRenderer>();
		tPoster.AddComponent<PosterScript>();
		tPoster.transform.position = new Vector3(10, 2, 10);
		GameObject tTree = new GameObject("Tree");
		tTree.AddComponent<MeshRenderer>();
		tTree.AddComponent<TreeScript>();
		tTree.transform.position = new Vector3(-40, 0, -30);

		new GameObject("Sky").AddComponent<SkyScript>();
		new GameObject("Splatter").AddComponent<Splatter>().pGroundMaterial = tGround;
		if (nLevel == "islands")
		{
			SeaScript tSea = new GameObject("Sea").AddComponent<SeaScript>();
			tSea.pWaveMagnitude = 0.2f;
			tSea.pWaveSpeed = 1;
			TextureRoller tWater = new GameObject("Water").AddComponent<TextureRoller>();
			tWater.pGroundMaterial = tGround;
			tWater.pWaterAnim = 0.05f;
		}
		if (nLevel == "snowscape")
		{
			SnowFlakeScript tSnow = new GameObject("Snow").AddComponent<SnowFlakeScript>();
			tSnow.pPrefab = (GameObject)Resources.Load("Prefabs/SnowFlakePrefab");
			tSnow.pMaxDist = 20;
			tSnow.pHowMany = 20;
			tSnow.pSpin = 10;
		}
	}
}
