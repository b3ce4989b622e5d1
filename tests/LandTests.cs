/*
 * Checks the land builder, the ground painting and the way point graph. The land test builds from
 * a hand-made 4×4 heightmap and probes it with downward rays. The painting test reads the saved
 * splat map back with PngPixel, a small PNG reader. The way point test builds a small graph and
 * asks for moves through it, and the last test flies the bird past the land's edge.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

// The land (issue 8, job 17), ground painting (job 16) and way points (job 18).
public class LandTests
{
	[Fact]
	public void BuildCutsHeightmapIntoFourSegmentsStandingAtTheirPixels()
	{
		Game.Start();
		Texture2D tMap = new Texture2D(4, 4);
		for (int y = 0; y < 4; y++)
			for (int x = 0; x < 4; x++)
			{
				// Each pixel gets its own grey: for example, pixel (1, 2) is 10/16 = 0.625, which
				// at height 8 stands 5 units high.
				float tGrey = (y * 4 + x + 1) / 16f;
				tMap.SetPixel(x, y, new Color(tGrey, tGrey, tGrey));
			}
		BuildLandScript tLand = new GameObject("Land").AddComponent<BuildLandScript>();
		tLand.pBitPrefab = (GameObject)Resources.Load("Prefabs/LandBitPrefab");
		tLand.pLandTexture = tMap;
		tLand.pGroundMaterial = new Material { name = "Ground" };
		tLand.pAndroidMaterial = new Material { name = "AndroidGround" };
		tLand.pSegs = new Vector2(2, 2);
		tLand.pUnit = 10;
		tLand.pHeight = 8;
		// Setting Build and then sending the gizmo message runs the build.
		tLand.Build = true;
		tLand.SendMessage("OnDrawGizmosSelected");

		Assert.Equal(4, tLand.pLandBits.Length);
		// Pixel (x, y) is a vertex 5 units from the next, the land centred on the origin.
		for (int y = 0; y < 4; y++)
			for (int x = 0; x < 4; x++)
			{
				// Rays start 0.01 inside each vertex so that they hit the segment that owns it.
				Assert.True(Physics.Raycast(new Vector3(x * 5 - 10 + 0.01f, 50, y * 5 - 10 + 0.01f), Vector3.down, out RaycastHit tHit));
				// Segments are numbered row by row, two per row: pixel (3, 1) falls in segment 0 *
				// 2 + 1 = 1.
				Assert.Equal(tLand.pLandBits[y / 2 * 2 + x / 2], tHit.collider.gameObject);
				Assert.InRange(tHit.point.y, tMap.GetPixel(x, y).grayscale * 8 - 0.05f, tMap.GetPixel(x, y).grayscale * 8 + 0.05f);
				// UVs spread over the whole land.
				Assert.InRange(tHit.textureCoord.x, x / 4f - 0.01f, x / 4f + 0.01f);
				Assert.InRange(tHit.textureCoord.y, y / 4f - 0.01f, y / 4f + 0.01f);
			}
		// Off Android, the plain ground material is used.
		Assert.Equal("Ground", tLand.pLandBits[3].renderer.material.name);
		Assert.Empty(Host.Errors);
	}

	// RGBA of pixel (x, y), y counted from the bottom as Unity does, of an 8-bit RGBA PNG.
	static byte[] PngPixel(byte[] nPng, int nX, int nY)
	{
		// Width and height are the big-endian IHDR fields that follow the 8-byte signature and the
		// chunk's length and type.
		int tWidth = nPng[16] << 24 | nPng[17] << 16 | nPng[18] << 8 | nPng[19];
		int tHeight = nPng[20] << 24 | nPng[21] << 16 | nPng[22] << 8 | nPng[23];
		MemoryStream tData = new MemoryStream();
		for (int i = 8; i < nPng.Length; )
		{
			int tLen = nPng[i] << 24 | nPng[i + 1] << 16 | nPng[i + 2] << 8 | nPng[i + 3];
			if (System.Text.Encoding.ASCII.GetString(nPng, i + 4, 4) == "IDAT") tData.Write(nPng, i + 8, tLen);
			// Each chunk is 4 length bytes, 4 type bytes, its data and 4 CRC bytes, hence the 12.
			i += tLen + 12;
		}
		tData.Position = 0;
		MemoryStream tRaw = new MemoryStream();
		using (ZLibStream tZ = new ZLibStream(tData, CompressionMode.Decompress)) tZ.CopyTo(tRaw);
		byte[] tRows = tRaw.ToArray();
		// Each row is a filter byte followed by 4 bytes per pixel, stored top row first, and bytes
		// are read as stored, which holds for rows whose filter byte is 0; for a 64-wide map, (36,
		// 36) is at 27 * 257 + 1 + 144 = 7084.
		int tAt = (tHeight - 1 - nY) * (1 + tWidth * 4) + 1 + nX * 4;
		return new[] { tRows[tAt], tRows[tAt + 1], tRows[tAt + 2], tRows[tAt + 3] };
	}

	[Fact]
	public void SplatPaintedUnderTheClickIsSavedAsPng()
	{
		Game.Play("Pigeon");
		string tFile = Application.dataPath + "/My Assets/Textures/cityscapeSplatMap.png";
		// Removing any old map first means the file's absence and its later contents both come
		// from this run.
		if (File.Exists(tFile)) File.Delete(tFile);
		// On the ground, the bird is where the camera looks: the middle of the screen. The land
		// spans -80..80 and the splat map is 64 pixels: (11.25, 11.25) is pixel (36, 36).
		GoodyScript.gPos = new Vector3(11.25f, -0.5f, 11.25f);
		Host.Frames(2);
		Host.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		// The steps from Y through Splat3 set the brush, and the click paints.
		Game.Hold(KeyCode.Y, 1);
		Host.Slide(5);
		Host.Frames(2);
		Game.Click("Splat3");
		Game.Hold(KeyCode.Mouse0, 1);
		// Painting alone writes nothing; S saves the map.
		Assert.False(File.Exists(tFile));
		Game.Hold(KeyCode.S, 1);

		// A 5-pixel brush: the block from (34, 34) to (38, 38).
		byte[] tPng = File.ReadAllBytes(tFile);
		Assert.Equal(new byte[] { 0, 255, 0, 255 }, PngPixel(tPng, 34, 34));
		Assert.Equal(new byte[] { 0, 255, 0, 255 }, PngPixel(tPng, 38, 38));
		// One pixel past the block on either axis is still empty.
		Assert.Equal(new byte[] { 0, 0, 0, 0 }, PngPixel(tPng, 39, 36));
		Assert.Equal(new byte[] { 0, 0, 0, 0 }, PngPixel(tPng, 36, 33));
		Assert.Empty(Host.Errors);
	}

	static WayPoint Way(float nX, float nZ)
	{
		WayPoint tWay = new GameObject().AddComponent<WayPoint>();
		tWay.transform.position = tWay.pPos = new Vector3(nX, 0, nZ);
		return tWay;
	}

	[Fact]
	public void WayPointsLinkOneWayAndFolkTakeTheShortestPath()
	{
		Game.Start();
		WayPoint a = Way(0, 0), b = Way(10, 0), c = Way(20, 0), d = Way(10, 20);
		WayPoint.ConnectWayPoint(a, b);
		// A repeated link is kept once.
		WayPoint.ConnectWayPoint(a, b);
		WayPoint.ConnectWayPoint(a, d);
		WayPoint.ConnectWayPoint(b, c);
		WayPoint.ConnectWayPoint(d, c);
		WayPoint.ResetWayPoints();
		Assert.Equal(new[] { b, d }, a.pAllowed);
		Assert.Equal(c, WayPoint.GetClosest(new Vector3(19, 0, 1)));
		// Only a itself has a way to a.
		Assert.Equal(a, WayPoint.GetClosest(new Vector3(19, 0, 1), a));
		// The path via b is 20 long and the path via d about 44.7, so the first move is to b.
		Assert.Equal(b, WayPoint.ReturnBestMove(a, c));
		// c has no links out, so it stays where it is.
		Assert.Equal(c, WayPoint.ReturnBestMove(c, a));
		// No way from d's only neighbour c to b: d stays.
		Assert.Equal(d, WayPoint.ReturnBestMove(d, b));

		WayPoint.DisconnectWayPoint(b, c);
		WayPoint.ResetWayPoints();
		Assert.Empty(b.pAllowed);
		// With b's link to c gone, d is the only way.
		Assert.Equal(d, WayPoint.ReturnBestMove(a, c));

		WayPoint m = WayPoint.RefineBetweenPoints(a, d);
		Host.Frame();
		WayPoint.ResetWayPoints();
		// m sits halfway from a to d, and the direct a–d link becomes a–m and m–d, with m also
		// linking back to a.
		Assert.Equal(new Vector3(5, 0, 10), m.pPos);
		Assert.Equal(new[] { b, m }, a.pAllowed);
		Assert.Equal(new[] { a, d }, m.pAllowed);
		Assert.Equal(new[] { c }, d.pAllowed);
		Assert.Equal(m, WayPoint.ReturnBestMove(a, c));
		Assert.Equal(d, WayPoint.ReturnBestMove(m, c));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheGroundAndThingsWrapAroundTheBird()
	{
		Game.Play("Pigeon");
		// x 150 is past the land's edge at 80, so landing there shows the ground has come round.
		GoodyScript.gPos = new Vector3(150, 2, 0);
		Game.Hold(KeyCode.UpArrow, 60);
		Assert.Equal(0, GoodyScript.gPos.y, 3);
		Vector3 tCar = GameObject.Find("Car").transform.position;
		// The car is kept within gMaxDist of the bird along x.
		Assert.InRange(tCar.x - GoodyScript.gPos.x, -GameScript.gMaxDist, GameScript.gMaxDist);
		Assert.Empty(Host.Errors);
	}
}
