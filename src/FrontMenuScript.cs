/*
 * Runs the title and front-end menus as a state machine keyed on the shared string
 * GameScript.gState, drawing a text panel and a column of buttons at the bottom-right for each
 * state and acting on whichever entry was picked. Update reads arrow keys, joystick buttons,
 * Escape and the MogaMelvatro flags, then moves a highlight or records a choice in pButChosen.
 * OnGUI consumes pButChosen, rebuilds pChoices and pAllowed for the current state, and sets
 * pButChosen again from mouse clicks. The nickname, room, quality and score-submission screens
 * call into GameScript, GoodyScript, MUSScript and a scoreboard web request.
 */
using UnityEngine;

public class FrontMenuScript : MonoBehaviour
{
    public GUISkin gGUISkin;
    public Texture gCover;
    public Texture gOverlay;
    public Texture gTextBack;
    public Texture gMelvatro;
    public Texture gLiteTex;
    /// <summary>
    /// Label of the entry picked since the last OnGUI pass; OnGUI resets it to the literal "Null"
    /// before drawing buttons, so a pick is handled by the next pass's switch.
    /// </summary>
    private string pButChosen;
    /// <summary>
    /// Parallel to pAllowed: entry i is drawn as a button only when pAllowed[i] is true, otherwise
    /// as a locked label. Both are rebuilt together by each state in OnGUI.
    /// </summary>
    private string[] pChoices;
    private bool[] pAllowed;

    public static bool gAndroid;
    public static bool gLite;
    private static bool gPushUp;
    private static bool gPushDown;
    private static bool gPressing;
    private static bool gEscape;
    /// <summary>
    /// True while the keyboard or gamepad drives the menu; any held key turns it on, and a mouse
    /// click or a keyed selection turns it off.
    /// </summary>
    private static bool gKeyMenu;
    public static string gName = "";
    private static int pRoomIndex;
    /// <summary>
    /// Index of the highlighted entry in keyed mode; reset to 0 after every selection.
    /// </summary>
    private int pMogaIndex;
    /// <summary>
    /// Whether any menu key was held in the previous Update, so each press acts once rather than
    /// every frame it is held.
    /// </summary>
    private bool pOldKey;
    /// <summary>
    /// Scoreboard request started by SubmitScores; the "Waiting" state polls it.
    /// </summary>
    private WWW pDownload;
    /// <summary>
    /// Elapsed seconds, used directly as the overlay's rotation in degrees, so it turns one degree
    /// per second.
    /// </summary>
    private float pSpin;

    // Use this for initialization
    void Start()
    {
        // The Inspector value of gOverlay is replaced by the texture found under Resources at this
        // path.
        gOverlay = (Texture)Resources.Load("Textures/overlay");
        gKeyMenu = false;
        GoodyScript.HardReset();
        if (PlayerPrefs.HasKey("FlyLikeABirdName"))
        {
            gName = PlayerPrefs.GetString("FlyLikeABirdName");
        }
        GameScript.gGUISkin = gGUISkin;
        pChoices = new string[0];
		gAndroid = Application.platform == RuntimePlatform.Android;
		// Lite mode is forced on here; it only changes menus where gAndroid is also true.
		gLite = true;
        if (gAndroid)
        {
            Screen.sleepTimeout = 0;
        }
        // If the embedding page address lacks the domain, or the source value contains it, the
        // game page is opened, except on the Linux web player and on Android.
        string lWebsite = Application.absoluteURL;
        string lCheck = Application.srcValue;
        string lDomain = "melvatro.example";
        bool lIllegal = ContainsString(lCheck, lDomain);
        bool lBadURL = !ContainsString(lWebsite, lDomain);
        if (lBadURL || lIllegal)
        {
            if (Application.platform != RuntimePlatform.LinuxWebPlayer && !gAndroid)
            {
                Application.OpenURL("http://www.melvatro.example/playgames.php?game=flylikeabird3");
            }
        }
    }

    void Update()
    {
        // Gamepad flags and keys are merged into one set of static flags each frame.
        gPushUp = MogaMelvatro.gPushUp || Input.GetKey(KeyCode.UpArrow);
        gPushDown = MogaMelvatro.gPushDown || Input.GetKey(KeyCode.DownArrow);
        gPressing = MogaMelvatro.gFiring || Input.GetKey(KeyCode.JoystickButton0) || Input.GetKey(KeyCode.JoystickButton1);
        gEscape = Input.GetKey(KeyCode.Escape);
        // Acting only when nothing was held last frame turns a held key into a single step or
        // selection.
        if (!pOldKey)
        {
            if (gKeyMenu)
            {
                if (gPushDown)
                {
                    // Steps at most once round the list, wrapping, and stops on the first allowed
                    // entry. With 3 entries, index 2 and entry 0 locked, down goes 2 to 0 (locked)
                    // to 1. If every entry is locked it ends where it began.
                    for (int i = 0; i < pChoices.Length; i++)
                    {
                        pMogaIndex++;
                        if (pMogaIndex >= pChoices.Length)
                        {
                            pMogaIndex = 0;
                        }
                        if (pAllowed[pMogaIndex])
                        {
                            break;
                        }
                    }
                }
                else if (gPushUp)
                {
                    for (int i = 0; i < pChoices.Length; i++)
                    {
                        pMogaIndex--;
                        if (pMogaIndex < 0)
                        {
                            pMogaIndex = pChoices.Length - 1;
                        }
                        if (pAllowed[pMogaIndex])
                        {
                            break;
                        }
                    }
                }
                // A press picks the highlighted entry only when it is allowed, and leaves keyed
                // mode.
                if (gPressing && pAllowed[pMogaIndex])
                {
                    pButChosen = pChoices[pMogaIndex];
                    gKeyMenu = false;
                    pMogaIndex = 0;
                }
            }
            // Escape means "Back" on every screen except Splash, where it quits.
            if (gEscape)
            {
                if (GameScript.gState != "Splash")
                {
                    pButChosen = "Back";
                    pMogaIndex = 0;
                }
                else
                {
                    Application.Quit();
                }
            }
        }
        // Remembered for the edge test above; holding any menu key also switches to keyed mode.
        pOldKey = gPushUp || gPushDown || gPressing || gEscape;
        if (pOldKey)
        {
            gKeyMenu = true;
        }
    }

    void OnGUI()
    {
        // GUI.skin is set every pass because it does not persist between OnGUI calls.
        GUI.skin = gGUISkin;
        int lWidth = Screen.width;
        int lHeight = Screen.height;
        GUI.DrawTexture(new Rect(0, 0, lWidth, lHeight), gCover);
        pSpin += Time.deltaTime;
        // Rotation applies to GUI drawing until GUI.matrix is reset two lines down, so only the
        // overlay spins.
        GUIUtility.RotateAroundPivot(pSpin, new Vector2(lWidth / 2, lHeight / 2));
        // A square 1.3 screen widths wide centred on the screen; at width 800 it is 1040 pixels
        // wide starting at x = -120.
        GUI.DrawTexture(new Rect(lWidth / 2 - lWidth * 0.65f, lHeight / 2 - lWidth * 0.65f, lWidth * 1.3f, lWidth * 1.3f), gOverlay);
        GUI.matrix = Matrix4x4.identity;
        // Logo square in the bottom-left corner, 15% of screen height on each side.
        GUI.DrawTexture(new Rect(0, lHeight * 0.85f, lHeight * 0.15f, lHeight * 0.15f), gMelvatro);
        // Shows GoodyScript's camera texture over the top-left 80% of the screen.
        GUI.DrawTexture(new Rect(0, 0, lWidth * 0.8f, lHeight * 0.8f), GoodyScript.gCamWin);
        if (gAndroid && gLite)
        {
            GUI.DrawTexture(new Rect(lWidth * 0.4f, lHeight * 0.15f, lWidth * 0.1f, lHeight * 0.1f), gLiteTex);
        }
        GUI.Label(new Rect(Screen.width - 100, 0, 100, 30), "Beta 2.883");
        string lMessage = "\n";
        int lOffY = 20;
        int lButHeight = 32;
        int lButWidth = 256;
        int lButBorder = 10;
        // Buttons are right-aligned with a 10 pixel border. Their top uses the choice count left
        // by the previous pass: at height 600 with 6 choices it is 600 - 10 - 192 = 398.
        int lButPosX = Screen.width - lButWidth - lButBorder;
        int lButPosY = Screen.height - lButBorder - pChoices.Length * lButHeight;
        // Return is detected before the nickname filter below blanks non-alphanumeric characters,
        // so Return still submits.
        char lChar = Event.current.character;
        bool lReturn = lChar == "\n"[0];
        switch (GameScript.gState)
        {
            // Android gets an extra Quit entry, and in lite mode a Full Version entry; the web
            // menu has neither.
            case "Splash":
                lMessage += "Welcome to Fly like a bird3\n\nWhat would you like to do?";
                lOffY += 60;
                if (gAndroid)
                {
                    if (!gLite)
                    {
                        pChoices = new string[] { "Single-player", "Multi-player", "Instructions", "Options", "About", "More games", "Quit" };
                        pAllowed = new bool[] { true, true, true, true, true, true, true };
                    }
                    else
                    {
                        pChoices = new string[] { "Single-player", "Multi-player", "Instructions", "Options", "Full Version", "About", "More games", "Quit" };
                        pAllowed = new bool[] { true, true, true, true, true, true, true, true };
                    }
                }
                else
                {
                    pChoices = new string[] { "Single-player", "Multi-player", "Instructions", "Options", "About", "More games" };
                    pAllowed = new bool[] { true, true, true, true, true, true };
                }

                // Each handler only sets gState; the next pass then builds that state's menu.
                if (pButChosen == "Single-player")
                {
                    GameScript.gState = "Choose bird";
                    GameScript.gMultiPlayer = false;
                }
                if (pButChosen == "Multi-player")
                {
                    GameScript.gState = "Choose bird";
                    GameScript.gMultiPlayer = true;
                }
                if (pButChosen == "Instructions")
                {
                    GameScript.gState = "Instructions";
                }
                if (pButChosen == "About")
                {
                    GameScript.gState = "About";
                }
                if (pButChosen == "Options")
                {
                    GameScript.gState = "Options";
                }
                if (pButChosen == "Full Version")
                {
                    GameScript.gState = "Full Version";
                }
                if (pButChosen == "More games")
                {
                    if (gAndroid)
                    {
                        Application.OpenURL("http://market.android.com/search?q=melvatro");
                    }
                    else
                    {
                        Application.OpenURL("http://www.melvatro.example/");
                    }
                }
                if (pButChosen == "Quit")
                {
                    Application.Quit();
                }
                break;

            // The message grows by lOffY so the text panel starts high enough above the Back
            // button.
            case "About":
                lMessage += "Fly like a bird is over 7 years old.\n\n";               
                lMessage += "It's been played over 75,000,000 times.\n\n";
                lMessage += "We're still building it ;)\n\n";
                lMessage += "Thanks to Sam Rivers for the RingNeck and Macaw.\n\n";
                lMessage += "Thanks for playing\n\n";
                lMessage += "copyright Brivinix.Ltd (melvatro) 2005-2013\n\n";
                lMessage += "www.game-homepage.example\n\n";
                lOffY += 300;
                pAllowed = new bool[] { true };
                pChoices = new string[] { "Back" };
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Splash";
                }
                break;

            case "Instructions":
                if (gAndroid)
                {
                    lMessage += "Use the dial to control your bird\n\n";
                    lMessage += "Pull back to gain altitude or take off\n\n";
                    lMessage += "Tap left hand side to poo/nest/egg \n\n";
                    lMessage += "You need twigs to build nests\n\n";
                    lMessage += "Tap Chat button to chat.\n\n";
                    lMessage += "Get food, or you'll run out of poo\n\n";
                    lMessage += "Don't bang into anything to fast, this will hurt you\n\n";
                    lMessage += "Don't let people catch you, this will hurt you\n\n";
                }
                else
                {
                    lMessage += "Directional keys/WASD to control your bird\n\n";
                    lMessage += "Pull back to gain altitude or take off\n\n";
                    lMessage += "Space to poo/nest/egg \n\n";
                    lMessage += "You need twigs to build nests\n\n";
                    lMessage += "Tab to chat\n\n";
                    lMessage += "Get food or you'll run out of poo\n\n";
                    lMessage += "Don't bang into anything to fast, this will hurt you\n\n";
                    lMessage += "Don't let people catch you, this will hurt you\n\n";
                }
                lOffY += 300;
                pAllowed = new bool[] { true };
                pChoices = new string[] { "Back" };
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Splash";
                }
                break;

            case "Options":
                pChoices = new string[] { "Resolution", "Quality", "Back" };
                pAllowed = new bool[] { true, true, true };
                lMessage += "Use These settings to balance\n looks and speed\n";
                lOffY += 60;
                if (pButChosen == "Resolution")
                {
                    GameScript.gState = "Resolution";
                }
                else if (pButChosen == "Quality")
                {
                    GameScript.gState = "Quality";
                }
                else if(pButChosen == "Back")
                {
                    GameScript.gState = "Splash";
                }
                break;

            case "Resolution":
                lMessage += "Important:\n";
                lMessage += "Not for Internet Explorer users.";
                lOffY += 60;
                pChoices = new string[] { "500x400", "640x480", "800x600", "1024x768", "Back" };
                pAllowed = new bool[] { true, true, true, true, true };
                // Only the labels in pChoices can reach pButChosen here; each picked size goes
                // full-screen and returns to Options.
                switch (pButChosen)
                {
                    case "500x400":
                        Screen.SetResolution(500, 400, true);
                        GameScript.gState = "Options";
                        break;
                    case "640x480":
                        Screen.SetResolution(640, 480, true);
                        GameScript.gState = "Options";
                        break;
                    case "800x600":
                        Screen.SetResolution(800, 600, true);
                        GameScript.gState = "Options";
                        break;
                    case "1024x768":
                        Screen.SetResolution(1024, 768, true);
                        GameScript.gState = "Options";
                        break;
                    case "1200x720":
                        Screen.SetResolution(1200, 720, true);
                        GameScript.gState = "Options";
                        break;
                    case "1440x900":
                        Screen.SetResolution(1440, 900, true);
                        GameScript.gState = "Options";
                        break;
                    case "Back":
                        GameScript.gState = "Options";
                        break;
                }
                break;

            case "Quality":
                pChoices = new string[] { "Fantastic", "Beautiful", "Good", "Simple", "Fast", "Fastest", "Back" };
                pAllowed = new bool[] { true, true, true, true, true, true, true };
                // Each label picks a quality level by index from 6 down to 1, with expensive
                // changes applied, then returns to Options.
                switch (pButChosen)
                {
                    case "Fantastic":
                        QualitySettings.SetQualityLevel(6, true);
                        GameScript.gState = "Options";
                        break;
                    case "Beautiful":
                        QualitySettings.SetQualityLevel(5, true);
                        GameScript.gState = "Options";
                        break;
                    case "Good":
                        QualitySettings.SetQualityLevel(4, true);
                        GameScript.gState = "Options";
                        break;
                    case "Simple":
                        QualitySettings.SetQualityLevel(3, true);
                        GameScript.gState = "Options";
                        break;
                    case "Fast":
                        QualitySettings.SetQualityLevel(2, true);
                        GameScript.gState = "Options";
                        break;
                    case "Fastest":
                        QualitySettings.SetQualityLevel(1, true);
                        GameScript.gState = "Options";
                        break;
                    case "Back":
                        GameScript.gState = "Options";
                        break;
                }
                // On Android, levels below 5 cap shader LOD at 100 and higher levels allow 400;
                // this runs on every pass while this screen is shown.
                if (gAndroid)
                {
                    if (QualitySettings.GetQualityLevel() < 5)
                    {
                        Shader.globalMaximumLOD = 100;
                    }
                    else
                    {
                        Shader.globalMaximumLOD = 400;
                    }
                }
                // GoodyScript.HardReset is called on every pass of this screen, not only after a
                // pick.
                GoodyScript.HardReset();
                break;
            case "Full Version":
                lMessage += "Buy the full Version and help support development :)\n";
                lMessage += "You get extra landscapes.\n";
                lMessage += "You get extra multiplayer rooms.\n";
                lMessage += "You get more birds.\n";
                // Unlike most states this assigns rather than adds, so the leading newline's extra
                // 20 pixels are dropped.
                lOffY = 120;
                pChoices = new string[] { "Buy Now", "Back" };
                pAllowed = new bool[] { true, true };
                if (pButChosen == "Buy Now")
                {
                    Application.OpenURL("http://market.android.com/search?q=melvatro");
                }
                else if (pButChosen == "Back")
                {
                    GameScript.gState = "Splash";
                }
                break;

            case "Choose bird":
                lMessage += "What kind of bird are you?";
                lOffY += 30;
                pChoices = new string[] { "BarnOwl", "Crow", "Eagle", "Macaw", "Pigeon", "RingNeck", "Robin", "Seagull", "Starling", "Swan", "Back" };
                // In Android lite mode only Eagle, Pigeon, RingNeck and Back are allowed; the
                // flags line up by index with the names above.
                if (gAndroid && gLite)
                {
                    pAllowed = new bool[] { false, false, true, false, true, true, false, false, false, false, true };
                }
                else
                {
                    pAllowed = new bool[] { true, true, true, true, true, true, true, true, true, true, true };
                }
                // The pick is matched against GameScript.gBirdTypes rather than pChoices;
                // multiplayer continues to name entry, single player to world choice.
                foreach (string lType in GameScript.gBirdTypes)
                {
                    if (pButChosen == lType)
                    {
                        GameScript.gMySpecies = pButChosen;
                        if (GameScript.gMultiPlayer)
                        {
                            GameScript.gState = "Choose name";
                        }
                        else
                        {
                            GameScript.gState = "Choose World";
                        }
                    }
                }
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Splash";
                }
                break;

            case "Choose World":
                if (gAndroid && gLite)
                {
                    lMessage += "Buy full version to unlock All.";
                }
                else
                {
                    lMessage += "Where would you like to fly?";
                }
                lOffY += 30;
                // Lite mode locks hillscape and industry; a pick that matches an entry of
                // GameScript.gLandScapes sets the landscape and moves to "Start game".
                if (gAndroid && gLite)
                {
                    pChoices = new string[] { "cityscape", "hillscape", "industry", "islands", "snowscape", "Back" };
                    pAllowed = new bool[] { true, false, false, true, true, true };
                }
                else
                {
                    pChoices = new string[] { "cityscape", "hillscape", "industry", "islands", "snowscape", "Back" };
                    pAllowed = new bool[] { true, true, true, true, true, true };
                }
                for (int i = 0; i < GameScript.gLandScapes.Length; i++)
                {
                    if (pButChosen == GameScript.gLandScapes[i])
                    {
                        GameScript.gLandScape = pButChosen;
                        GameScript.gState = "Start game";
                    }
                }
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Choose bird";
                }
                break;

            case "Choose name":
                lMessage += "Give youself a nickname";
                lOffY += 70;
                // Any typed character outside a-z, A-Z and 0-9 is set to '\0' before the text area
                // sees the event, so only letters and digits are entered.
                if (lChar < 'a' || lChar > 'z')
                {
                    if (lChar < 'A' || lChar > 'Z')
                    {
                        if (lChar < '0' || lChar > '9')
                        {
                            Event.current.character = '\0';
                        }
                    }
                }
                GUI.SetNextControlName("MyTextField");
                // The field is placed one button height plus a border above the top button, and
                // its text is cut to 15 characters with newlines removed.
                gName = LimitTheString(GUI.TextArea(new Rect(lButPosX, lButPosY - lButHeight - lButBorder, lButWidth, lButHeight), gName), 15);
                // Focus is forced only while the name is empty, so the user can type without
                // clicking the field first.
                if (gName == "")
                {
                    GUI.FocusControl("MyTextField");
                }
                pChoices = new string[] { "Log in", "Back" };
                pAllowed = new bool[] { true, true };
                if (pButChosen == "Log in" || lReturn)
                {                 
                    // A name needs at least two non-space characters; shorter names leave the
                    // screen unchanged.
                    if (LongEnough(gName))
                    {
                        gName = ProfanityScript.CleanRudeness(gName);
                        PlayerPrefs.SetString("FlyLikeABirdName", gName);
                        GameScript.SetName(gName);
                        // After connecting, the choice list is emptied and focus cleared; this
                        // branch does not change gState.
                        pChoices = new string[] { };
                        MUSScript.ConnectServer();
                        GUI.SetNextControlName("");
                        GUI.FocusControl("");
                    }
                }
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Choose bird";
                }
                break;

            case "Choose Room":
                // Up and down buttons to the left of the list page through rooms ten at a time,
                // one step per click. The index stays between 0 and gMaxRooms - 10.
                if (GUI.Button(new Rect(lButPosX - 34 - lButBorder, lButPosY, lButHeight, lButHeight), "", "UpBut") && pRoomIndex > 0)
                {
                    pRoomIndex--;
                }
                if (GUI.Button(new Rect(lButPosX - 34 - lButBorder, lButPosY + lButHeight, lButHeight, lButHeight), "", "DownBut") && pRoomIndex < MUSScript.gMaxRooms - 10)
                {
                    pRoomIndex++;
                }
                // The list has one button per room returned plus a final Back entry.
                string[] lRooms = MUSScript.ShowRooms(pRoomIndex, 10);
                int lNumButs = lRooms.Length + 1;
                pChoices = new string[lNumButs];
                pAllowed = new bool[lNumButs];

                for (int i = 0; i < lRooms.Length; i++)
                {
                    pChoices[i] = lRooms[i];
                    // Any room whose label contains "FULL" is locked; in Android lite mode only
                    // labels containing "city" or "snow" are allowed.
                    if (ContainsString(lRooms[i], "FULL"))
                    {
                        pAllowed[i] = false;
                    }
                    else if (gAndroid)
                    {
                        if (gLite)
                        {
                            if (ContainsString(lRooms[i], "city") || ContainsString(lRooms[i], "snow"))
                            {
                                pAllowed[i] = true;
                            }
                            else
                            {
                                pAllowed[i] = false;
                            }
                        }
                        else
                        {
                            pAllowed[i] = true;
                        }
                    }
                    else
                    {
                        pAllowed[i] = true;
                    }
                }
                pChoices[lRooms.Length] = "Back";
                pAllowed[lRooms.Length] = true;
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Choose bird";
                }
                else if (pButChosen != "Null")
                {
                    for (int i = 0; i < lRooms.Length; i++)
                    {
                        if (pButChosen == lRooms[i])
                        {
                            // The button index is shifted by the page start to give the room's
                            // overall index: button 2 on page index 5 joins room 7.
                            MUSScript.JoinRoom(i + pRoomIndex);
                        }
                    }
                }
                break;

            case "Game Over":
                lMessage = "Oh dear, your bird flew away!\n";
                lMessage += "Would you like to submit your score of\n";
                lMessage += GameScript.UpdateScore(0) + " points to melvatro's hall of fame";
                lOffY = 60;
                pChoices = new string[] { "Re-play", "Submit", "More games" };
                pAllowed = new bool[] { true, true, true };
                // "Back" comes from Escape in Update, so Escape here also returns to Splash.
                if (pButChosen == "Re-play" || pButChosen == "Back")
                {
                    GameScript.gState = "Splash";
                }
                if (pButChosen == "Submit")
                {
                    GameScript.gState = "Submit";
                }
                if (pButChosen == "More games")
                {
                    if (gAndroid)
                    {
                        Application.OpenURL("http://market.android.com/search?q=melvatro");
                    }
                    else
                    {
                        Application.OpenURL("http://www.melvatro.example/");
                    }
                }
                break;

            case "Submit":
                lMessage = "Give youself a nickname";
                lOffY = 70;
                if (lChar < 'a' || lChar > 'z')
                {
                    if (lChar < 'A' || lChar > 'Z')
                    {
                        if (lChar < '0' || lChar > '9')
                        {
                            Event.current.character = '\0';
                        }
                    }
                }
                GUI.SetNextControlName("MyTextField");
                gName = LimitTheString(GUI.TextArea(new Rect(lButPosX, lButPosY - lButHeight - lButBorder, lButWidth, lButHeight), gName), 15);
                if (gName == "")
                {
                    GUI.FocusControl("MyTextField");
                }
                pChoices = new string[] { "Go", "Back" };
                pAllowed = new bool[] { true, true };
                // Same character filter and field as "Choose name"; Go or Return with a name of at
                // least two non-space characters saves it and submits.
                if ((pButChosen == "Go" || lReturn))
                {
                    if (LongEnough(gName))
                    {
                        PlayerPrefs.SetString("FlyLikeABirdName", gName);
                        SubmitScores();
                    }
                }
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Game Over";
                }
                break;

            case "Waiting":
                // When the scoreboard request finishes, the hall-of-fame page opens and the menu
                // returns to Game Over; pChoices keeps the previous state's entries meanwhile.
                if (pDownload.isDone)
                {
                    Application.OpenURL("http://www.melvatro.example/gameheroes.php?game=flylikeabird3");
                    GameScript.gState = "Game Over";
                }
                break;

            // Every other state, including "Start game", shows Please Wait with a Stop button that
            // leaves the network session and returns to Splash.
            default:
                lMessage += "Please Wait";
                lOffY += 40;
                pChoices = new string[] { "Stop" };
                pAllowed = new bool[] { true };
                if (pButChosen == "Stop")
                {
                    MUSScript.TotalLeave();
                    GameScript.gState = "Splash";
                }
                break;
        }

        // The panel top is kept on screen: at button top 398 with lOffY 80 it starts at y = 308,
        // and any negative value becomes 0.
        int lOffset = lButPosY - lButBorder - lOffY;
        if (lOffset < 0)
        {
            lOffset = 0;
        }
        GUI.DrawTexture(new Rect(lButPosX - lButBorder,
            lOffset, Screen.width - (lButPosX - lButBorder), Screen.height), gTextBack);
        GUI.Label(new Rect(lButPosX, lButPosY - lOffY, lButWidth, Screen.height), lMessage);
        // Cleared after the switch has handled it, so one pick acts on one pass only.
        pButChosen = "Null";

        for (int i = 0; i < pChoices.Length; i++)
        {
            Rect q = new Rect(lButPosX, lButPosY + i * lButHeight, lButWidth, lButHeight);
            if (pAllowed[i])
            {
                if (GUI.Button(q, pChoices[i]))
                {
                    gKeyMenu = false;
                    pButChosen = pChoices[i];
                    pMogaIndex = 0;
                }
                // The highlight label is drawn over the button in the skin's "MogaBut" style.
                if (gKeyMenu && pMogaIndex == i)
                {
                    GUI.Label(q, pChoices[i], "MogaBut");
                }
            }
            else
            {
                GUI.Label(q, pChoices[i], "LockedButton");           
                // If the highlight lands on a locked entry it is pushed one place, down when the
                // pad is pushed down or the index is 0, otherwise up.
                if (gKeyMenu && pMogaIndex == i)
                {
                    if (MogaMelvatro.gPushDown || pMogaIndex == 0)
                    {
                        pMogaIndex++;
                    }
                    else
                    {
                        pMogaIndex--;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Scans nString once while j counts how many leading characters of nKey have matched in a row;
    /// a mismatch restarts at 1 if the character equals nKey[0], else at 0. Example: "abcab" with
    /// key "cab" matches c, a, b at positions 2 to 4 and returns true. An empty nString returns
    /// false.
    /// </summary>
    public static bool ContainsString(string nString, string nKey)
    {
        int j = 0;
        for (int i = 0; i < nString.Length; i++)
        {
            if (nKey[j] == nString[i])
            {
                if (j >= nKey.Length - 1)
                {
                    return true;
                }
                j++;
            }
            else if (nKey[0] == nString[i])
            {
                j = 1;
            }
            else
            {
                j = 0;
            }
        }
        return false;
    }
    /// <summary>
    /// Copies the first nNum positions of nString, skipping newlines, so a newline inside that
    /// range shortens the result: "ab\ncd" with limit 15 gives "abcd". Characters past position
    /// nNum - 1 are never copied.
    /// </summary>
    public static string LimitTheString(string nString, int nNum)
    {
        string lReturn = "";
        for (int i = 0; i < nNum; i++)
        {
            if (nString.Length > i && "" + nString[i] != "\n")
            {
                lReturn += nString[i];
            }
        }
        return lReturn;
    }
    /// <summary>
    /// Counts characters other than a space; "a " gives 1 and false, "ab" gives 2 and true.
    /// </summary>
    public static bool LongEnough(string nString)
    {
        int lPoes = 0;
        for (int i = 0; i < nString.Length; i++)
        {
            if ("" + nString[i] != " ")
            {
                lPoes++;
            }
        }
        if (lPoes > 1)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Lower-cases the input and returns true when ContainsString finds any listed word in it, so
    /// words inside longer words also match.
    /// </summary>
    public static bool IsRude(string nString)
    {
        string newString = nString.ToLower();
        string[] naughtyWords = new string[] { "arse", "fuck", "wank", "tit", "cunt", "sex", "butt", "dick", "fuk", "lick", "suck", "ass", "fanny", "bastard", "prick", "whore", "nigger", "rape", "cock", "pussy", "dildo", "shit", "kunt", "sukka", "masterbate", "masturbate", "boobs", "bloody" };
        foreach (string naughty in naughtyWords)
        {
            if (ContainsString(newString, naughty))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Builds the score request for the entered nickname and moves the menu to "Waiting", where
    /// OnGUI polls the download.
    /// </summary>
    private void SubmitScores()
    {
        string lGame = "flylikeabird3";
        int lScore = GameScript.UpdateScore(0);
        // The score sent is GameScript.gOldScore divided by 723 with integer division whenever
        // UpdateScore(0) differs from it; a gOldScore of 7230 gives 10.
        if (lScore != GameScript.gOldScore/723)
        {
            lScore = GameScript.gOldScore/723;
        }
        // The check value is the MD5 of game name, score and a fixed suffix, so the scoreboard can
        // recompute it from the same fields.
        string lMD5 = CryptoSporidium(lGame + lScore + "YOUR_SCORE_SALT");
        WWWForm lForm = new WWWForm();
        lForm.AddField("game", lGame);
        lForm.AddField("nickname", gName);
        lForm.AddField("score", lScore);
        lForm.AddField("check", lMD5);
        // The fields go in the URL query string; the nickname is added as typed, which the filter
        // limits to letters and digits.
        pDownload = new WWW("http://www.melvatro.example/scoreboard.php?game=" + lGame + "&nickname=" + gName + "&score=" + lScore + "&check=" + lMD5);
        GameScript.gState = "Waiting";
        GameScript.ResetAll();
    }
    /// <summary>
    /// Hashes the UTF-8 bytes with MD5 and returns the digest as lowercase hexadecimal text.
    /// </summary>
    private string CryptoSporidium(string nStr)
    {
        System.Text.UTF8Encoding lEncoding = new System.Text.UTF8Encoding();
        byte[] lBytes = lEncoding.GetBytes(nStr);
        System.Security.Cryptography.MD5CryptoServiceProvider lCrypt = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] lHash = lCrypt.ComputeHash(lBytes);
        string lString = "";
        for (int i = 0; i < lHash.Length; i++)
        {
            // Each byte becomes two hex digits, so byte 10 gives "0a" and not "a".
            lString += System.Convert.ToString(lHash[i], 16).PadLeft(2, '0');
        }
        return lString.PadLeft(32, '0');
    }


}
