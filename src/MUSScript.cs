/*
 * Connects to a Photon LiteLobby server, joins the game lobby and then a chosen room, and relays
 * game events between the local scene and other players. ConnectServer calls SetupMUS to build the
 * room list and the single static peer. Once connected, OnStatusChanged joins the lobby,
 * OnOperationResponse records the local id and moves on to room choice or the game, and JoinRoom
 * joins a room from the built list. Update pumps the peer, and incoming events reach OnEvent,
 * which routes each one to the matching scene script by its event code. The Submit methods queue
 * outgoing events, so SetupMUS must have run first; connection progress lives in the static
 * STATE_CURRENT string that these methods share.
 */
using System;
using System.Collections;
using UnityEngine;
using ExitGames.Client.Photon;
using System.Globalization;
using Hashtable = System.Collections.Hashtable;

public class MUSScript : MonoBehaviour, IPhotonPeerListener
{

    /// <summary>
    /// The server address comes from the MUS_SERVER environment variable and falls back to the
    /// built-in host and port when that variable is unset.
    /// </summary>
    public static readonly string pServer = Environment.GetEnvironmentVariable("MUS_SERVER") ?? "203.0.113.10:5055";
    /// <summary>
    /// The same lobby name is used both to join the lobby on connect and to join rooms from it.
    /// </summary>
    public const string LobbyForGame = "flylikeabird_lobby";

    // event constants, which are defined by the server-lite-script and must be used for OpRaiseEvent

    // important internal events:
    private const byte RLUPDATE = 251;      // info on room/lobby changes
    private const byte RLSTART = 252;       // info on room/lobby changes
    private const byte PLAYPROPSCHANGED = 253;
    private const byte LEAVEROOM = 254;
    private const byte JOINROOM = 255;

    // game specific events
    private const byte OUCH = 16;
    private const byte TALK = 17;
    private const byte DEAD = 18;
    private const byte GOTCHA = 21;
    private const byte BINRAKE = 24;
    private const byte HACK = 29;
    private const byte FOLK = 30;
    private const byte FOLKHURT = 31;
    private const byte EDMOVER = 32;
    private const byte WHERE = 33;
    private const byte NEST = 34;
    private const byte CHICK = 35;
    private const byte FLEDGLING = 36;
    private const byte POO = 37;
    private const byte EGG = 38;
    private const byte FOOD = 39;
    private const byte FOODVEG = 40;
    private const byte FOODMEAT = 41;
    private const byte TWIG = 42;

    public enum ServerStates : byte { Offline, OutsideOfRooms, JoiningLobbyRoom, InLobbyRoom, JoiningChatRoom, InChatRoom };

    /// <summary>
    /// Set in Start; SetupMUS and OnEvent reach instance methods through it, so a MUSScript must
    /// have started before ConnectServer is called.
    /// </summary>
    public static MUSScript gMUS;
    public static int gMaxPlayers = 20;
    public static int gMaxRooms = 35;
    public static float gMUSSteps = 5.0f;

    /// <summary>
    /// Connection progress kept as a plain string, such as noname, connecting, joininglobby,
    /// joining, joined, recieving, leaving, disconnecting or disconnected; Update and
    /// OnOperationResponse branch on exact spellings.
    /// </summary>
    private static string STATE_CURRENT;
    private static LiteLobbyPeer Peer;  // each client needs only one peer. it's connection to the master
    public static long gOldServerTime = 0;

    public string asid;

    /// <summary>
    /// Room names and player counts share indexes; fillRooms sizes both arrays, RoomsToLists
    /// updates the counts, and ShowRooms and JoinRoom read them.
    /// </summary>
    private static string[] pRoomIDs;
    private static int[] pRoomCounts;
    private static int pRoomNum;

    /// <summary>
    /// Set when a room join succeeds and cleared on disconnect; TotalLeave keeps servicing the peer
    /// until it turns false.
    /// </summary>
    private static bool isInGame;
    private static float lastSend = 0.0f;
    /// <summary>
    /// Every Submit method sends with this flag, so all game events go out unreliable while it
    /// stays false.
    /// </summary>
    private static bool reliable = false;
    private static bool sendInstantly = false;

    private GUISkin pSkin;

    // Use this for initialization
    void Start()
    {
        gMUS = this;
        // Keeps the connection object alive across scene loads, such as leaveroom's switch to the
        // titles scene.
        DontDestroyOnLoad(this);
    }

    // Update is called once per frame
    void Update()
    {
        switch (STATE_CURRENT)
        {
            case "joininglobby":
                break;
            case "joined":
                // A room join is acknowledged once here and the state then moves on, so this
                // branch does not repeat.
                STATE_CURRENT = "recieving";
                break;
            case "can't connect":
                isInGame = false;
                break;
        }

        float tNow = Time.time;
        if (Peer != null)
        {
            // The peer is pumped only after more than 0.1 seconds of game time, so at 60 fps this
            // happens about every six or seven frames.
            if (sendInstantly || (tNow - lastSend) > 0.1f)
            {
                sendInstantly = false;
                lastSend = tNow;

                Peer.SendOutgoingCommands();
                // Dispatches until the queue is empty, so every event received since the last pump
                // reaches OnEvent in this frame.
                while (Peer.DispatchIncomingCommands()) { }
            }
        }
    }

    /// <summary>
    /// Receivers compare hitid with their own id in OnEvent's GOTCHA case to decide who takes the
    /// damage.
    /// </summary>
    public static void SubmitGotcha(int nID, string nHitBy)
    {
        Hashtable tHash = new Hashtable();
        tHash.Add("hitid", nID);
        tHash.Add("hitby", nHitBy);
        Peer.OpRaiseEvent(GOTCHA, tHash, reliable);
    }
    /// <summary>
    /// Only the client whose own id equals nID reacts, by hurting and then killing its player.
    /// </summary>
    public static void SubmitHack(int nID)
    {
        Hashtable tHash = new Hashtable();
        tHash.Add("recipient", nID);
        Peer.OpRaiseEvent(HACK, tHash, reliable);
    }
    /// <summary>
    /// Receivers show nmessage, and they hurt the raking bird only on the two exact "got caught on"
    /// messages.
    /// </summary>
    public static void SubmitBinRake(string nmessage, int nID)
    {
        Hashtable tHash = new Hashtable();
        tHash.Add("event", nmessage);
        tHash.Add("binid", nID);
        Peer.OpRaiseEvent(BINRAKE, tHash, reliable);
    }
    /// <summary>
    /// Receivers pass the text through ProfanityScript before they display it.
    /// </summary>
    public static void SubmitTalk(string nmessage)
    {
        Hashtable tHash = new Hashtable();
        tHash.Add("talk", nmessage);
        Peer.OpRaiseEvent(TALK, tHash, reliable);
    }
    /// <summary>
    /// The table is sent as given, and the receiver adds the sender id under birdid, so a birdid
    /// key already in nData would make that Hashtable.Add throw.
    /// </summary>
    public static void SubmitFolk(Hashtable nData)
    {
        Peer.OpRaiseEvent(FOLK, nData, reliable);
    }
    public static void SubmitFolkHurt(Hashtable nData)
    {
        Peer.OpRaiseEvent(FOLKHURT, nData, reliable);
    }
    /// <summary>
    /// Sends an empty table; receivers kill the sender's bird and any folk that has the same id.
    /// </summary>
    public static void SubmitDead()
    {
        Hashtable tHash = new Hashtable();
        Peer.OpRaiseEvent(DEAD, tHash, reliable);
    }
    public static void SubmitOuch(Hashtable nData)
    {
        Peer.OpRaiseEvent(OUCH, nData, reliable);
    }
    public static void SubmitNest(Hashtable nData)
    {
        Peer.OpRaiseEvent(NEST, nData, reliable);
    }
    public static void SubmitEgg(Hashtable nData)
    {
        Peer.OpRaiseEvent(EGG, nData, reliable);
    }
    public static void SubmitFledgling(Hashtable nData)
    {

        Peer.OpRaiseEvent(FLEDGLING, nData, reliable);
    }
    public static void SubmitChick(Hashtable nData)
    {
        Peer.OpRaiseEvent(CHICK, nData, reliable);
    }
    public static void SubmitTwig(Hashtable nData)
    {
        Peer.OpRaiseEvent(TWIG, nData, reliable);
    }
    public static void SubmitPoo(Hashtable nData)
    {
        Peer.OpRaiseEvent(POO, nData, reliable);
    }
    public static void SubmitWhere(Hashtable nData)
    {
        Peer.OpRaiseEvent(WHERE, nData, reliable);
    }
    public static void SubmitFood(Hashtable nData)
    {
        Peer.OpRaiseEvent(FOOD, nData, reliable);
    }
    public static void SubmitFoodVeg(Hashtable nData)
    {
        Peer.OpRaiseEvent(FOODVEG, nData, reliable);
    }
    public static void SubmitMover(Hashtable nData)
    {
        Peer.OpRaiseEvent(EDMOVER, nData, reliable);
    }
    public static void SubmitFoodMeat(Hashtable nData)
    {
        Peer.OpRaiseEvent(FOODMEAT, nData, reliable);
    }
    /// <summary>
    /// Called when a WHERE arrives from an unknown bird. It prepares this player's nest for the
    /// newcomer, then the egg if one exists, otherwise the chick. With no nest, nothing is
    /// prepared.
    /// </summary>
    public static void SubmitAboutMe()
    {
        // let the newcomer know who you are (if you have an egg, let the other know)
        NestScript tMine = NestScript.FindNest(GameScript.gID);
        if (tMine != null)
        {
            tMine.PrepareSubmit("newnest");

            // do I have an egg?
            EggScript tEgg = EggScript.Find(GameScript.gID);
            if (tEgg != null)
            {
                tEgg.PrepareSubmit("newegg");
            }
            else
            {
                // do I have a chick?
                ChickScript tChick = ChickScript.Find(GameScript.gID);
                if (tChick != null)
                {
                    tChick.PrepareSubmit("newchick");
                }
            }
        }
    }
    public static void leaveroom()
    {
        Application.LoadLevel("titles");
        // The response to this leave is handled in OnOperationResponse, which then disconnects the
        // peer.
        Peer.OpLeave(); // leveout and go back to lobby
        STATE_CURRENT = "leaving";
    }

    /// <summary>
    /// Creates the peer, so it must run before any Submit or join call; running it again replaces
    /// the peer and resets every room count to zero.
    /// </summary>
    public static void SetupMUS()
    {
        gMUS.fillRooms(gMaxRooms);
        Peer = new LiteLobbyPeer(gMUS);
        STATE_CURRENT = "noname";
        isInGame = false;
    }

    /// <summary>
    /// Debug return.
    /// </summary>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    public void DebugReturn(DebugLevel level, string message)
    {
    }

    /// <summary>
    /// Reads the sender id from parameter 254 and the payload table from parameter 245, then tags
    /// the payload with birdid. For a sender with no bird here, only a few cases apply: WHERE
    /// creates the bird while a game is running and answers with SubmitAboutMe, room-list events
    /// update counts, and any folk under that id is removed. Events from known senders are
    /// dispatched by event code.
    /// </summary>
    public virtual void OnEvent(EventData photonEvent)
    {
        int tOwnerid = 0;
        MUBirdScript tBird = null;
        NewFolkScript tFolk = null;
        Hashtable nData = new Hashtable();

        if (photonEvent.Parameters.ContainsKey(254))
        {
            tOwnerid = (int)photonEvent[254];
            tBird = MUBirdScript.Find(tOwnerid);
            tFolk = NewFolkScript.Find(tOwnerid);
        }

        if (photonEvent.Parameters.ContainsKey(245))
        {
            nData = (Hashtable)photonEvent[245];
            nData.Add("birdid", tOwnerid);
        }
        byte tEventID = (byte)photonEvent.Code;

        // when we have no player, 
        if (tBird == null)
        {
            if (tEventID == WHERE)
            {
                // make sure you 're in the game
                if (GoodyScript.gThis != null)
                {
                    MUBirdScript.NewMUBird(nData);
                    SubmitAboutMe();
                }
            }

            // Room-list updates come from no bird, so they are handled only in this branch.
            if (tEventID == RLUPDATE)
            {
                gMUS.RoomsToLists(nData);
            }

            if (tEventID == RLSTART)
            {
                gMUS.RoomsToLists(nData);
            }

            if (tFolk != null)
            {
                tFolk.Die();
            }

            return;
        }

        string tName = tBird.pName;

        switch (tEventID)
        {
            case FOLK:
                // The first FOLK for an id creates the folk, and the same payload is then applied
                // in either case.
                if (tFolk == null)
                {
                    tFolk = NewFolkScript.NewFolk(nData);
                }
                tFolk.NewData(nData);
                break;
            case FOLKHURT:

                // The hurt folk is looked up by the payload's folkid, not by the sender id.
                NewFolkScript tFolk2 = NewFolkScript.Find((int)nData["folkid"]);
                if (tFolk2 != null)
                {
                    tFolk2.Hurt();
                }
                // For example, with hitby "poo" and type "car" the message reads "<name> just
                // pooed on a car".
                GoodyScript.Feedback(tBird.pName + " just " + nData["hitby"] + "ed on a " + nData["type"]);

                break;

            case EDMOVER:
                int tID = (int)nData["moverid"];
                EdibleMoverScript.GetMUS(tID);

                GoodyScript.Feedback(tBird.pName + " just ate a " + nData["type"]);
                break;


            case TALK:
                tBird.Talk();
                string tstr = "" + nData["talk"];

                tstr = ProfanityScript.CleanRudeness(tstr);

                GoodyScript.Feedback(tstr);
                break;

            case WHERE:
                tBird.NewStuff(nData);
                break;


            case POO:
                PooScript.NewPoo(nData);
                break;


            case NEST:
                // The nest id comes from the payload, and a newly created nest still gets NewData
                // with the same table.
                int tID2 = (int)nData["nestid"];
                NestScript tNest = NestScript.FindNest(tID2);
                if (tNest == null)
                {
                    tNest = NestScript.NewNest(nData);
                }
                tNest.NewData(nData);
                break;

            case FOOD:
                FoodScript.gThis.NewStuff(nData);
                break;

            case FOODVEG:
                FoodVegScript.gThis.NewStuff(nData);
                break;

            case FOODMEAT:
                FoodMeatScript.gThis.NewStuff(nData);
                break;

            // Unlike NEST, a new egg is only created and does not also receive NewData; CHICK and
            // FLEDGLING follow the same pattern.
            case EGG:
                int tID3 = (int)nData["eggid"];
                EggScript tEgg = EggScript.Find(tID3);
                if (tEgg == null)
                {
                    EggScript.NewEgg(nData);
                }
                else
                {
                    tEgg.NewData(nData);
                }
                break;

            case CHICK:
                int tchickid = (int)nData["chickid"];
                ChickScript tChick = ChickScript.Find(tchickid);
                if (tChick == null)
                {
                    ChickScript.NewChick(nData);
                }
                else
                {
                    tChick.NewData(nData);
                }
                break;

            case FLEDGLING:
                // Fledglings are keyed by the same chickid field that chicks use.
                int tchickid2 = (int)nData["chickid"];
                FledglingScript tFledg = FledglingScript.Find(tchickid2);
                if (tFledg == null)
                {
                    FledglingScript.NewFledgling(nData);
                }
                else
                {
                    tFledg.NewData(nData);
                }
                break;

            case TWIG:
                twigScript.gThis.NewStuff(nData);
                break;

            case GOTCHA:
                int tHitID = (int)nData["hitid"];
                string tMethod = (string)nData["hitby"];
                // Only the targeted client takes damage through GoodyScript; every other client
                // animates the hit bird and shows a message.
                if (tHitID == GameScript.gID)
                {
                    GoodyScript.Hurt("got " + tMethod + " on by " + tName);
                }
                else
                {
                    MUBirdScript tHitBird = MUBirdScript.Find(tHitID);
                    if (tHitBird != null)
                    {
                        tHitBird.Hurt();
                        GoodyScript.Feedback(tName + " " + tMethod + " on " + tHitBird.pName);
                    }

                }
                break;
            case BINRAKE:
                int tBinID = (int)nData["binid"];
                BinScript.TriggerBin(tBinID);
                string tMessage = (string)nData["event"];
                // The match is exact, so any other bin message is only displayed.
                if (tMessage == "got caught on some string" || tMessage == "got caught on some plastic")
                {
                    tBird.Hurt();
                }
                GoodyScript.Feedback(tName + " " + tMessage + " from a bin");

                break;

            case OUCH:
                tBird.Hurt();
                break;
            case DEAD:
                if (tBird != null)
                {
                    tBird.Die();
                }

                if (tFolk != null)
                {
                    tFolk.Die();
                }
                break;
            case HACK:
                int gid = (int)nData["recipient"];
                if (gid == GameScript.gID)
                {
                    GoodyScript.Hurt("got caught hacking");
                    GoodyScript.Die();
                }
                break;
            // Reached only for senders that still have a bird, because unknown senders returned
            // earlier.
            case LEAVEROOM:
                if (tBird != null)
                {
                    tBird.Die();
                }
                if (tFolk != null)
                {
                    tFolk.Die();
                }
                break;
        }
    }



    /// <summary>
    /// JOINROOM responses cover both the lobby join and a room join, told apart by STATE_CURRENT:
    /// joininglobby leads to room choice, and any other state starts the game. Server time is
    /// sampled after every response.
    /// </summary>
    public virtual void OnOperationResponse(OperationResponse operationResponse)
    {
        switch (operationResponse.OperationCode)
        {
            case JOINROOM:
                // Parameter 254 becomes the local id that the Submit targets and OnEvent checks
                // compare against.
                GameScript.gID = (int)operationResponse[254];
                if (STATE_CURRENT == "joininglobby")
                {
                    GameScript.gState = "Choose Room";
                }
                else
                {
                    GameScript.gState = "Start game";
                    isInGame = true;
                    STATE_CURRENT = "joined";
                }
                break;
            case LEAVEROOM:
                Peer.Disconnect();
                STATE_CURRENT = "disconnecting";
                break;
        }
        GetServerTime();
    }

    /// <summary>
    /// Logs each key and value with its runtime type, ending each entry with '*'; for example, a
    /// talk entry of "hi" logs "thehash=(System.String)talk=(System.String)hi*".
    /// </summary>
    public static void HashtableToConsole(Hashtable neutronEvent)
    {
        if (neutronEvent == null)
        {
            return;
        }
        string tHash = string.Empty;
        foreach (object keys in neutronEvent.Keys)
        {
            tHash += "(" + keys.GetType() + ")" + keys + "=(" + neutronEvent[keys].GetType() + ")" + neutronEvent[keys] + "*";
        }

        Debug.Log("thehash=" + tHash);
    }

    /// <summary>
    /// Returns nHowmany labels starting at nIndex, pulling the window back so it ends at the last
    /// room. For example, with 35 rooms, nIndex 33 and nHowmany 5, it starts at 30 and covers 30 to
    /// 34. A label is the name plus "...3/20" for 3 players, or "...FULL" at gMaxPlayers or more.
    /// </summary>
    public static String[] ShowRooms(int nIndex, int nHowmany)
    {
        if (nIndex + nHowmany > pRoomIDs.Length)
            nIndex = pRoomIDs.Length - nHowmany;

        String[] tText = new String[nHowmany];

        for (int i = nIndex; i < nHowmany + nIndex; i++)
        {
            String tText2 = string.Empty;
            if (i < pRoomIDs.Length)
            {
                if (pRoomCounts[i] < gMaxPlayers)
                {
                    tText2 = pRoomIDs[i] + "..." + pRoomCounts[i] + "/" + gMaxPlayers;
                }
                else
                {
                    tText2 = pRoomIDs[i] + "...FULL";
                }
            }
            tText[i - nIndex] = tText2;
        }
        return tText;
    }

    /// <summary>
    /// Keys are room names and values are player counts; each key is compared with every known
    /// name, and unknown names change nothing. Convert.ToInt32 accepts whatever numeric type
    /// arrives.
    /// </summary>
    public void RoomsToLists(Hashtable neutronEvent)
    {
        foreach (object keys in neutronEvent.Keys)
        {
            string tKey = string.Empty + keys;
            int tValue = (Convert.ToInt32(neutronEvent[keys]));
            for (int i = 0; i < pRoomIDs.Length; i++)
            {
                if (pRoomIDs[i] == string.Empty + tKey)
                {
                    pRoomCounts[i] = tValue;
                }
            }
        }
    }

    /// <summary>
    /// Names rooms by cycling through the landscapes and numbering each cycle; with landscapes A, B
    /// and C and five rooms, this gives A1, B1, C1, A2 and B2.
    /// </summary>
    private void fillRooms(int nLength)
    {
        pRoomIDs = new string[nLength];
        pRoomCounts = new int[nLength];
        int tNum = 1;
        for (int i = 0; i < pRoomIDs.Length; i++)
        {
            int tLand = GameScript.gLandScapes.Length;
            int j = i % tLand;
            string tText = GameScript.gLandScapes[j];
            pRoomIDs[i] = string.Empty + tText + tNum;
            pRoomCounts[i] = 0;
            if (j == (tLand - 1))
            {
                tNum += 1;
            }
        }
    }

    /// <summary>
    /// Picks the landscape by FrontMenuScript.ContainsString on the room name; if several match,
    /// the last one in gLandScapes wins.
    /// </summary>
    public static void JoinRoom(int nRoomNum)
    {
        pRoomNum = nRoomNum;
        string tRoom = pRoomIDs[pRoomNum];
        for (int i = 0; i < GameScript.gLandScapes.Length; i++)
        {
            if (FrontMenuScript.ContainsString(tRoom, GameScript.gLandScapes[i]))
            {
                GameScript.gLandScape = GameScript.gLandScapes[i];
            }
        }
        Hashtable props = new Hashtable();
        props.Add((byte)4, tRoom);
        props.Add((byte)5, LobbyForGame);
        // The response arrives in OnOperationResponse while STATE_CURRENT is joining, which starts
        // the game.
        Peer.OpJoinFromLobby(pRoomIDs[pRoomNum], LobbyForGame, null, false);

        STATE_CURRENT = "joining";
    }


    public static void LeaveRoom()
    {
        Peer.OpLeave();
        TotalLeave();
    }


    /// <summary>
    /// Services the peer until OnStatusChanged sees the disconnect and clears isInGame, then stops
    /// the peer's thread.
    /// </summary>
    public static void TotalLeave()
    {
        Peer.Disconnect();

        while (isInGame)
        {
            Peer.Service();
        }
        Peer.StopThread();
    }


    /// <summary>
    /// Connects the server.
    /// </summary>
    public static void ConnectServer()
    {
        // Runs on every connect, so reconnecting builds a fresh peer and room list.
        SetupMUS();

        Peer.Connect(pServer, "LiteLobby");
        STATE_CURRENT = "connecting";
        GameScript.gState = STATE_CURRENT;
    }

    public virtual void OnStatusChanged(StatusCode statusCode)
    {
        switch (statusCode)
        {
            case StatusCode.Connect:
                Debug.Log("connected successfully to " + pServer);
                // The lobby join's response comes back while STATE_CURRENT is joininglobby, which
                // sends the player to room choice.
                Peer.OpJoin(LobbyForGame);
                STATE_CURRENT = "joininglobby";
                break;
            case StatusCode.Disconnect:
                Debug.Log("connection closed");
                STATE_CURRENT = "disconnected";
                // Clearing isInGame here is what lets the loop in TotalLeave end.
                isInGame = false;
                break;
            case StatusCode.ExceptionOnConnect:
                Debug.Log("Connection failed." + "\nIs the server online? Firewall open?");
                break;
            case StatusCode.SecurityExceptionOnConnect:
                Debug.Log("Security Exception on connect." + "\nMost likely, the policy request failed." + "\nIs Photon and the Policy App running?");
                break;
            case StatusCode.Exception:
                Debug.Log("Communication terminated by Exception." + "\nProbably the server shutdown locally." + "\nOr the network connection terminated.");
                break;
            case StatusCode.TimeoutDisconnect:
                Debug.Log("Disconnect due to timeout." + "\nProbably the server shutdown locally." + "\nOr the network connection terminated." + Time.time);
                break;
            case StatusCode.DisconnectByServer:
                Debug.Log("Timeout Disconnect by server." + "\nThe server did not get responses in time." + Time.time);
                break;
            case StatusCode.DisconnectByServerLogic:
                Debug.Log("Disconnect by server." + "\nThe servers logic (application) disconnected this client for some reason.");
                break;
            case StatusCode.DisconnectByServerUserLimit:
                Debug.Log("Server reached it's user limit." + "\nThe server is currently not accepting connections." + "\nThe license does not allow it.");
                break;
            default:
                Debug.Log("StatusCode not handled: " + statusCode);
                break;
        }
    }

    /// <summary>
    /// Parses with en-US so that '.' is the decimal separator on any device locale. An empty x, or
    /// NaN in any component, yields Vector3.zero; only nX is checked for emptiness.
    /// </summary>
    public static Vector3 StringToVector3(string nX, string nY, string nZ)
    {
        CultureInfo tCultureInfo = new CultureInfo("en-US");
        if (nX != string.Empty)
        {
            Vector3 v = new Vector3(0f, 0f, 0f);
            v.x = float.Parse(nX, tCultureInfo);
            v.y = float.Parse(nY, tCultureInfo);
            v.z = float.Parse(nZ, tCultureInfo);
            if (float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z))
            {
                Debug.Log("nan");
            }
            else
            {
                return v;
            }
        }
        else
        {
            Debug.Log("bummer in vectorland");
        }
        return new Vector3(0.0f, 0.0f, 0.0f);
    }
    /// <summary>
    /// Uses the same fixed culture as FloatToString, so text written on one device parses the same
    /// on another.
    /// </summary>
    public static float StringToFloat(string nNum)
    {
        CultureInfo tCultureInfo = new CultureInfo("en-US");
        return float.Parse(nNum, tCultureInfo);
    }
    public static string FloatToString(float nNum)
    {
        CultureInfo tCultureInfo = new CultureInfo("en-US");
        return nNum.ToString(tCultureInfo);
    }

    public static float[] VecToFloat(Vector3 nVec)
    {
        return new float[] { nVec.x, nVec.y, nVec.z };
    }
    /// <summary>
    /// Any array whose length is not exactly three gives Vector3.zero.
    /// </summary>
    public static Vector3 FloatToVec(float[] nFloat)
    {
        Vector3 retVal = Vector3.zero;
        if (nFloat.Length == 3)
        {
            retVal = new Vector3(nFloat[0], nFloat[1], nFloat[2]);
        }
        return retVal;
    }

    /// <summary>
    /// Adds three string entries named by the prefix plus x, y and z, for example posx, posy and
    /// posz. Add throws if one of them already exists, and the same table is returned.
    /// </summary>
    public static Hashtable VecToHash(Hashtable nData, Vector3 nVec, string nString)
    {
        CultureInfo tCultureInfo = new CultureInfo("en-US");
        nData.Add(nString + "x", nVec.x.ToString(tCultureInfo));
        nData.Add(nString + "y", nVec.y.ToString(tCultureInfo));
        nData.Add(nString + "z", nVec.z.ToString(tCultureInfo));
        return nData;
    }

    public static long GetServerTime()
    {
        // Cached in gOldServerTime so that other code can read the last sample without going
        // through the peer.
        long tST = Peer.ServerTimeInMilliSeconds;
        gOldServerTime = tST;
        return gOldServerTime;
    }
}
