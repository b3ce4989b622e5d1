/*
 * Shows the game-over screen in its own scene, offering replay, score submission and a link to
 * more games. OnGUI switches on GameScript.gState through "Game Over", "Submit" and "Waiting",
 * using the same button layout and score rules as the front menu's versions of these screens.
 * Gamepad navigation is handled inside OnGUI rather than Update, and Re-play or Escape on Android
 * loads the "Titles" level.
 */
using UnityEngine;

public class GameOverScript : MonoBehaviour
{
    public Texture gCover;
    public Texture gTextBack;
    public Texture gMelvatro;
    public Texture gTitle;
    /// <summary>
    /// Label of the entry picked during the previous OnGUI pass, or "Null" when none was picked.
    /// </summary>
    private string pButChosen;
    private string pInputText;
    private string[] pChoices;
    private string pName;
    private WWW pDownload;
	/// <summary>
	/// Highlighted entry when GoodyScript.gMoga is set, wrapped to stay within pChoices.
	/// </summary>
	private int pMogaIndex;
    /// <summary>
    /// Whether a pad direction, fire or Escape was held at the end of the last OnGUI pass, so each
    /// press acts once.
    /// </summary>
    private bool pOldKey;
    void Start()
    {
        GameScript.gState = "Game Over";
        pChoices = new string[0];
        // GameScript's current name is used first, and the saved name only when that is empty.
        pName = GameScript.GetName();
        if (pName == ""&& PlayerPrefs.HasKey("FlyLikeABirdName"))
        {
            pName = PlayerPrefs.GetString("FlyLikeABirdName");
        }
    }

    void Update()
    {
    }

    void OnGUI()
    {
        GUI.skin = GameScript.gGUISkin;
        int lWidth = Screen.width;
        int lHeight = Screen.height;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), gCover);
        GUI.DrawTexture(new Rect(0, Screen.height * 0.85f, Screen.height * 0.15f, Screen.height * 0.15f), gMelvatro);
        GUI.DrawTexture(new Rect(0, 0, lWidth * 0.8f, lHeight * 0.8f), GoodyScript.gCamWin);
        string lMessage = "";
        int lOffY = 0;
        int lButHeight = 32;
        int lButWidth = 256;
        int lButBorder = 10;
        int lButPosX = Screen.width - lButWidth - lButBorder;
        // Uses the choice count from the previous pass; pChoices starts empty, so the first pass
        // places buttons at the bottom border.
        int lButPosY = Screen.height - lButBorder - pChoices.Length * lButHeight;
        switch (GameScript.gState)
        {
            case "Game Over":
                lMessage = "Oh dear, your bird flew away!\n";
                lMessage += "Would you like to submit your score of\n";
                lMessage += GameScript.UpdateScore(0) + " points to melvatro's hall of fame";
                lOffY = 60;
                pChoices = new string[] { "Re-play", "Submit", "More games" };
                if (pButChosen == "Re-play")
                {
                    Application.LoadLevel("Titles");
                }
                if (pButChosen == "Submit")
                {
                    GameScript.gState = "Submit";
                }
                if (pButChosen == "More games")
                {
                    if (FrontMenuScript.gAndroid)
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
                GUI.SetNextControlName("MyTextField");
                pName = FrontMenuScript.LimitTheString(GUI.TextArea(new Rect(lButPosX, lButPosY - lButHeight - lButBorder, lButWidth, lButHeight), pName), 15);
                // Focus is forced on every pass while submitting, unlike the front menu, which
                // forces it only for an empty name.
                GUI.FocusControl("MyTextField");
                pChoices = new string[] { "Go", "Back" };
                // Any non-empty name is accepted here, with no minimum length or character filter.
                if (pButChosen == "Go" && pName != "")
                {
					PlayerPrefs.SetString("FlyLikeABirdName", pName);
                    SubmitScores();
                }
                if (pButChosen == "Back")
                {
                    GameScript.gState = "Game Over";
                }
                break;

            case "Waiting":
                if (pDownload.isDone)
                {
                    Application.OpenURL("http://www.melvatro.example/gameheroes.php?game=flylikeabird3");
                    GameScript.gState = "Game Over";
                }
                break;
        }
        GUI.DrawTexture(new Rect(lButPosX - lButBorder, lButPosY - lButBorder - lOffY, Screen.width - (lButPosX - lButBorder), Screen.height), gTextBack);
        GUI.Label(new Rect(lButPosX, lButPosY - lOffY, lButWidth, Screen.height), lMessage);
        pButChosen = "Null";
		if (GoodyScript.gMoga)
		{
	        // Only a new press moves the highlight; the wrap below then keeps it within the list,
	        // so down from the last entry goes to 0.
	        if (!pOldKey)
	        {
	            if (MogaMelvatro.gPushDown)
	            {
	                pMogaIndex++;
	            }
	            else if (MogaMelvatro.gPushUp)
	            {
	                pMogaIndex--;
	            }
	        }
	        if (pMogaIndex >= pChoices.Length)
	        {
	            pMogaIndex = 0;
	        }
	        else if (pMogaIndex < 0)
	        {
	            pMogaIndex = pChoices.Length - 1;
	        }
		}
        for (int i = 0; i < pChoices.Length; i++)
        {
            Rect q = new Rect(lButPosX, lButPosY + i * lButHeight, lButWidth, lButHeight);
            if (GUI.Button(q, pChoices[i]))
            {
                pButChosen = pChoices[i];
            }          
			if (GoodyScript.gMoga && pMogaIndex == i)
            {
                GUI.Label(q, pChoices[i], "MogaBut");
                // Fire picks the highlighted entry only on a new press, matching the edge test
                // used for movement.
                if (MogaMelvatro.gFiring && !pOldKey)
                {
                    pButChosen = pChoices[i];
                }
            }
        }
        if (Input.GetKey(KeyCode.Escape) && FrontMenuScript.gAndroid)
        {
            Application.LoadLevel("Titles");
        }
        // Refreshed at the end of each OnGUI pass, and OnGUI can run more than once per frame.
        pOldKey = MogaMelvatro.gPushUp || MogaMelvatro.gPushDown || MogaMelvatro.gFiring || Input.GetKey(KeyCode.Escape);
    }
    private void SubmitScores()
    {
        string lGame = "flylikeabird3";
        WWWForm lForm = new WWWForm();
        lForm.AddField("game", lGame);
        lForm.AddField("nickname", pName);
        int lScore = GameScript.UpdateScore(0);
        // Same integer-division rule as the front menu; no check hash is sent from this screen.
        if (lScore != GameScript.gOldScore/723)
        {
            lScore = GameScript.gOldScore/723;
        }
        lForm.AddField("score", lScore);
        // The nickname is URL-escaped here because this screen does not filter its characters.
        pDownload = new WWW("http://www.melvatro.example/scoreboard.php?game=" + lGame + "&nickname=" + WWW.EscapeURL(pName) + "&score=" + lScore);
        GameScript.gState = "Waiting";
        GameScript.ResetAll();
    }
}
