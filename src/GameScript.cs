/*
 * Holds game-wide state in static fields: per-species tuning tables, maze and tiling geometry,
 * score, and the chosen species and landscape. One instance, kept across scene loads, runs a
 * string state machine in Update. "Connecting" resets and moves to "Choose Room". "Start game"
 * resets, loads the landscape scene and moves to "Put stuff in", which on a later frame spawns the
 * player bird, food, twigs and people before entering "Play". ResetAll reloads prefab lists and
 * clears other scripts' static state, so it runs before any spawning. IsRisky and GetOffsetPos
 * treat the world as a square of width gMazWid wrapping around the player, sized by CalcMaze.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

public class GameScript : MonoBehaviour
{

  public static GUISkin gGUISkin;
  /// <summary>
  /// ResetAll and CalcMaze run before the title scene loads. Update has no case for "Splash", so
  /// nothing happens until another script changes gState.
  /// </summary>
  void Start(){
    ResetAll();
  DontDestroyOnLoad(this.gameObject);
    gThis = this;
    CalcMaze();
      Application.LoadLevel("titles");
      gState = "Splash";
  }

public static void LeaveGame() {
  Application.LoadLevel("titles");
  gState = "Game Over";
}

/// <summary>
/// With the defaults of 10 tiles of 16 units, gMazWid is 160 and gMaxDist is 80. Call this again
/// after changing gTileSize or gTileNum, since nothing else recomputes them.
/// </summary>
public static void CalcMaze() {
  gMazWid = gTileNum*gTileSize;
  gMaxDist = gMazWid/2;
  }

  //----------Public data that others can use -------------------

public static float gTileSize = 16;
public static float gTileNum = 10;
public static Texture gCompassTex;
public static float gMaxDist;
public static float gMazWid;
public static float gRiskyDist;
public static GameScript gThis;
public static ArrayList gMUBirdPrefabs; 
public static ArrayList gFledgePrefabs;
public static GameObject gFeatherPrefab;
public static string gState;
public static int gID = 1;
public static string gMySpecies; // Can be: BarnOwl, Eagle, Robin, Seagull, Crow, Macaw, Pigeon, RingNeck, Starling
public static bool gMultiPlayer;
public static GoodyScript gGoody;
float pTimer;
public static int gOldScore;
public static int gScore;


/// <summary>
/// Each point adds 723 to gOldScore, while gScore moves by the plain amount. For example,
/// UpdateScore(2) from zero leaves gScore at 2 and gOldScore at 1446.
/// </summary>
public static int UpdateScore(int nhowmuch)
{
	gOldScore=gOldScore+(nhowmuch*723);
	gScore=gScore+(nhowmuch);
	return gScore;
}

/// <summary>
/// The position of a name here is the species index for every per-species table below, for
/// GetSpeciesNum and for the prefab lists built in ResetAll. All of these must keep the same ten
/// entries in this order.
/// </summary>
public static string[] gBirdTypes = {"BarnOwl", "Crow", "Eagle", "Macaw", "Pigeon", "RingNeck", "Robin", "Seagull", "Starling", "Swan"};
//                                        BarnOwl, Crow, Eagle, Macaw, Pigeon, RingNeck, Robin, Seagull, Starling, Swan
public static float[] gFlapHards =         {1,     1,     0.8f,  1,     1.1f,   1,        2,     1,       1.1f,    1};
public static float[] gFlapSofts =         {0.7f,  0.6f,  0.2f,  0.7f,  1,      1,        2,     0.8f,    0.8f,    0.75f};
public static float[] gWalkAnims =         {0.7f,  0.5f,  1,    0.8f,   0.7f,   1,        0.7f,   1,     1,        0.5f};
public static float[] gFoodEfficiencies =  {1,     1,     1,     1,      1,      1,        1,     1,       1,        1    };
public static float[] gTurnSpeeds =         {90,    90,    90,    90,     90,    90,       90,    90,      100,      90   };
public static float[] gBirdSizes =          {0.9f,  0.8f,  1.4f,  0.9f,   0.5f,  0.5f,     0.2f,  1,       0.3f,     1.3f};
public static float[] gNestSizes =          {0.7f,  0.6f,  1.3f,  0.7f,   0.5f,  0.4f,     0.3f,  0.6f,    0.4f,     1};
public static float[] gEggSizes   =         {0.7f,  0.6f,  1.3f,  0.7f,   0.5f,  0.4f,     0.3f,  0.7f,    0.4f,     1.1f};
public static float[] gChickSizes =         {0.7f,  0.6f,  1.2f,  0.6f,   0.5f,  0.4f,     0.3f,  0.6f,    0.4f,     0.8f};
public static float[] gPooTimes =           {4,     4,     4,     3,      3,     3,        3,      2,      2,        4    };
//                                           BarnOwl, Crow,  Eagle, Macaw, Pigeon, RingNeck, Robin, Seagull, Starling, Swan
public static int[] gEggSteps =             {8,      7,     10,    7,     6,      6,        6,     10,      6,       6};
public static int[] gEggStepTimes =         {30,     30,    30,    30,    30,     30,      30,    30,      30,       30     };
public static int[] gChickFeedTimes =       {30,     30,    30,    30,    30,     30,      30,    30,      30,       30     };
public static int[] gChickFeeds =           {8,      7,    8,    7,    6,    6,    6,      8,      5,       7};
//                                           BarnOwl, Crow, Eagle, Macaw, Pigeon, RingNeck, Robin, Seagull, Starling, Swan
public static Vector2[] gGlideThrusts =   { new Vector2(0.09f,-0.07f),
                                            new Vector2(0.08f,-0.08f), 
                                            new Vector2(0.12f,-0.12f), 
                                            new Vector2(0.08f,-0.08f),
                                            new Vector2(0.06f,-0.08f),
                                            new Vector2(0.07f,-0.08f),
                                            new Vector2(0.08f,-0.08f),
                                            new Vector2(0.05f,-0.04f),
                                            new Vector2(0.05f,-0.1f),
                                            new Vector2(0.04f,-0.075f)};
public static Vector2[] gFwdThrusts =  {    new Vector2(0.07f,0.08f), 
                                            new Vector2(0.07f,0.1f), 
                                            new Vector2(0.05f,0.13f), 
                                            new Vector2(0.07f,0.1f),
                                            new Vector2(0.05f,0.1f),
                                            new Vector2(0.05f,0.1f),
                                            new Vector2(0.07f,0.1f),
                                            new Vector2(0.08f,0.05f),
                                            new Vector2(0.1f,0.1f),
                                            new Vector2(0.05f,0.1f)};
public static Vector2[] gBackThrusts =  {   new Vector2(0.01f,0.14f), 
                                            new Vector2(0.01f,0.16f), 
                                            new Vector2(0.0f,0.2f), 
                                            new Vector2(0.01f,0.18f),
                                            new Vector2(0.05f,0.16f),
                                            new Vector2(0.05f,0.14f),
                                            new Vector2(0.01f,0.2f),
                                            new Vector2(0.0f,0.13f),
                                            new Vector2(0.01f,0.3f),
                                            new Vector2(0.01f,0.15f)};
public static string[] gLandScapes = { "cityscape",   "hillscape",    "industry",     "islands",    "snowscape"     };
/// <summary>
/// "City" matches none of the names NewPerson tests, so until this is set to a landscape name,
/// people come from its last branch.
/// </summary>
public static string   gLandScape = "City";
public static bool  gTiling = true;

static string pName = "";
/// <summary>
/// nAddress is appended directly to the data folder path, so it needs its own leading separator.
/// Missing folders are created first. The result is true even when encoding gives no bytes and
/// nothing is written.
/// </summary>
public static bool WriteImageFile(Texture2D nTex, string nAddress) {
  byte[] outBytes = nTex.EncodeToPNG();
  if (outBytes != null) {
    string lPath = Application.dataPath + nAddress;
    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(lPath));
    System.IO.File.WriteAllBytes(lPath, outBytes);
  } 
 return true; 
}

public static string GetName() {
  return pName;
} 
public static void SetName(string vName) {
  pName = vName;
}
public static void SetID(int vNum) {
  gID = vNum;
}

  void Update () {
     float delta = Time.deltaTime;
     pTimer += delta;
    // "FindRoom", "Play" and "Game Over" do nothing here, and unknown states fall through. Other
    // code advances them.
    switch(gState) {
  case "Connecting": 
    ResetAll();
    gState = "Choose Room";
    break;
  case "FindRoom": break;
  case "Start game":
    ResetAll();
    // The level load finishes after this frame, so spawning waits for the "Put stuff in" state on
    // a later Update. Objects created now would belong to the scene being replaced.
    Application.LoadLevel(gLandScape);
    gState = "Put stuff in";
    gScore = 0;
    gOldScore = 0;
    break;
  case "Put stuff in":
    BuildGoody();
    BuildTheRest();
    gState = "Play";
    break;
  case "Play": break;
  case "Game Over": break;
    }
  }

  static Vector3 pDelta;
  /// <summary>
  /// Returns true near the edge of the wrapped square around the player. With defaults, the limit
  /// is 80 - 8 = 72, so a point 75 units away in x or z counts. It is always false before the
  /// player bird exists or when tiling is off.
  /// </summary>
  public static bool IsRisky(Vector3 nPos) {
   if (gGoody== null || !gTiling) return false;
   pDelta = nPos-GoodyScript.gPos;
   if (pDelta.x > gMaxDist - gTileSize/2) return true;
   if (pDelta.x < -gMaxDist + gTileSize/2) return true;
   if (pDelta.z > gMaxDist - gTileSize/2) return true;
   if (pDelta.z < -gMaxDist + gTileSize/2) return true;
   return false;
  }

  /// <summary>
  /// Moves nPos by one maze width per axis so it lands on the copy nearest nClosePos. With
  /// defaults, x 100 against 0 gives a delta of 100, which is over 80, so x becomes -60. The y
  /// value is never changed.
  /// </summary>
  public static Vector3 GetOffsetPos(Vector3 nPos, Vector3 nClosePos) {
    if (gGoody == null || !gTiling) return nPos;
    pDelta = nPos-nClosePos;
    if (pDelta.x > gMaxDist) nPos.x -= gMazWid;
    else if (pDelta.x < -gMaxDist) nPos.x += gMazWid;
    if (pDelta.z > gMaxDist) nPos.z -= gMazWid;
    else if (pDelta.z < -gMaxDist) nPos.z += gMazWid;
    return nPos;
  }

  void BuildGoody() {

    // The prefab path is built from the chosen species name. The player spawns 10 units above the
    // origin. Setting gGoody switches on the wrap helpers.
    GameObject p = Resources.Load("Prefabs/Birds/"+gMySpecies+"prefab") as GameObject;
    GameObject lGoody = Instantiate(p, new Vector3(0,10,0), Quaternion.identity) as GameObject;
    gGoody = lGoody.GetComponent(typeof(GoodyScript)) as GoodyScript;

  }

  void BuildTheRest() {
    FoodScript.NewFood();
    FoodVegScript.NewFood();
    FoodMeatScript.NewFood();
    twigScript.NewTwig();
    // Single player gets ten people. Multiplayer gets only one from this client.
    if (!gMultiPlayer) {
      for (int i = 0; i < 10; i++) {
        NewPerson();
      }
    }
    else NewPerson();

  }

  void NewPerson() {
    // The table carries the folk id from gID, a position, a target and a type, with vectors
    // converted by MUSScript.VecToFloat. The person is then relocated.
    Hashtable table = new Hashtable();
    table.Add("folkid", gID);
    table.Add("pos", MUSScript.VecToFloat(new Vector3(0,10,10)));
    table.Add("tar", MUSScript.VecToFloat(new Vector3(1,0,0)));
  table.Add("mom", 4);
  // The three branches cover every case, so this starting list is always replaced.
  string[] lPTypes = {"Traf"};
  if (gLandScape=="cityscape") {
    lPTypes = new string[]  {"Traf","Suit"};
  }
  else if (gLandScape=="islands") {
    lPTypes = new string[] {"Suit", "Tourist", "Tourist"};
  }
  else {
    lPTypes = new string[] {"Hunt", "Hunt", "Suit"};
  }
  // The pick is uniform over entries, so repeated names weight the odds. Islands give "Tourist"
  // two times in three, and other non-city scenes give "Hunt" two times in three.
  int lRand = Random.Range(0,lPTypes.Length);
  table.Add("type", lPTypes[lRand]);

    NewFolkScript.NewFolk(table).ReLocate();
  }

  /// <summary>
  /// The prefab lists fill in gBirdTypes order, so a species index picks its prefab. The other
  /// scripts' static state and the bins are cleared, and both scores go to zero.
  /// </summary>
  public static void ResetAll() {
    gMUBirdPrefabs = new ArrayList();
    gFledgePrefabs = new ArrayList();
  
    for (int i = 0; i < gBirdTypes.Length; i++) {
      string s = gBirdTypes[i];
      gMUBirdPrefabs.Add(Resources.Load("Prefabs/Birds/"+s+"MUPrefab") as GameObject);
      gFledgePrefabs.Add(Resources.Load("Prefabs/Birds/"+s+"FledgePrefab") as GameObject);
    }
    gFeatherPrefab = Resources.Load("Prefabs/FeatherPrefab") as GameObject;

    FoodScript.Reset();
    FoodVegScript.Reset();
    FoodMeatScript.Reset();
    FledglingScript.Reset();
    PooScript.Reset();
    EggScript.Reset();
    ChickScript.Reset();
    NestScript.Reset();
    folkScript.Reset();
    NewFolkScript.Reset();
    MUBirdScript.Reset();
    twigScript.ResetTwigs();

  BinScript.gBins = new BinScript[0];

    gScore = 0;
    gOldScore = 0;
  }

  /// <summary>
  /// The hit is returned even on a miss. In that case its collider is null, which callers check.
  /// </summary>
  public static RaycastHit MyRaycast(Vector3 nPos, Vector3 nDir) {
    RaycastHit lHit;
    Physics.Raycast(nPos, nDir, out lHit);
    return lHit;
  }

  public static RaycastHit MyRaycastNoTrees(Vector3 nPos, Vector3 nDir) {
    // A mask value of 1 keeps only layer 0, so colliders on other layers are skipped. The ray
    // reaches 10000 units.
    LayerMask lRM = 1;
    RaycastHit lHit;
    Physics.Raycast(nPos, nDir, out lHit, 10000f, lRM.value);
    return lHit;
  }

  // Returns: [ HideWhere, Normal ]
  public static Vector3[] HideTreat(int nDist) {
    // If no try finds a surface, the result is the origin with an upward normal.
    Vector3[] lRet = new Vector3[] { new Vector3(0,0,0), new Vector3(0,1,0) };
    for (int i = 0; i < 6; i++) {
      // The integer Range excludes its upper bound, so tile offsets run from -nDist to nDist-1,
      // scaled by tile size. The ray starts at height 500 and casts straight down.
      Vector3 lPos = TilerScript.RepeatPos(new Vector3(Random.Range(-nDist,nDist)*gTileSize, 500f, Random.Range(-nDist,nDist)*gTileSize));
      RaycastHit rh = MyRaycastNoTrees(lPos, new Vector3(0,-1,0));
      // Six tries at most; a hit above y = -1 sets i to 6 and exits, and with none the origin stays.
      if (rh.collider != null) {
        if (rh.point.y > -1f) {
          lRet[1] = rh.normal;
            // Lifted 0.01 along the surface normal so the result sits just off the surface.
            lRet[0] = rh.point + lRet[1] * 0.01f;
            i = 6;
        }
      }

    }
    return lRet;

  }

  /// <summary>
  /// Tests gMySpecies against the eater list for a food type. An unknown type leaves the list empty
  /// and gives false.
  /// </summary>
  public static bool ICanEat(string nType) {
    string[] lCan = new string[0];
    if (nType == "Omni") {
      lCan = new string[] { "Seagull","Pigeon","Crow","Pigeon","Robin","Starling","Swan"};
    }
    else if (nType == "Veg") { 
      lCan = new string[] { "Crow", "Pigeon","Robin","Starling", "RingNeck", "Macaw","Swan"};
    }
    else if (nType == "Meat") {
      lCan = new string[] { "BarnOwl", "Crow", "Eagle","Seagull"};    
    }
    else if (nType == "Butterfly") {
      lCan = new string[] { "Pigeon", "RingNeck","Robin","Starling"};
    }
    else if (nType == "Fish") {lCan = new string[] { "Seagull" };}


    for (int i = 0; i < lCan.Length; i++) {
      if (gMySpecies == lCan[i]) return true;
    }
    return false;
  }


  public static int GetSpeciesNum(string vSpecies) {
    // If no name matches, the result is 5, which is the index of "RingNeck".
    int lRet = 5;
    for (int i = 0; i < gBirdTypes.Length; i++) {
      if (gBirdTypes[i] == vSpecies) lRet = i;
    }
    return lRet;
  }


 

  public static void SpitFeathers(Vector3 nPos) {
    // Spawns ten feathers at the same point with no rotation. They are not tracked here.
    for (int i = 0; i < 10; i++) Instantiate(gFeatherPrefab, nPos, Quaternion.identity);
  }

}
