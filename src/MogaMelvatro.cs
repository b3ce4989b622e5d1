/*
 * Polls a Moga game controller through its Android Java API each frame and publishes the result as
 * static flags that game code reads. Awake gets the controller instance from the current Unity
 * activity and initialises it on Android. Update reads the connection state, pad version, button
 * codes and axes, turns the axes into four direction flags with a dead zone, and sets the firing
 * and start flags. The first movement while GoodyScript.gMoga is false announces the pad model,
 * and a disconnected state clears that flag.
 */
using UnityEngine;

public class MogaMelvatro : MonoBehaviour
{
    /// <summary>
    /// These values are passed unchanged to the Java getState, getKeyCode and getAxisValue calls.
    /// </summary>
    public const int ACTION_DOWN = 0;
    public const int ACTION_UP = 1;
    public const int ACTION_FALSE = 0;
    public const int ACTION_TRUE = 1;
    public const int ACTION_DISCONNECTED = 0;
    public const int ACTION_CONNECTED = 1;
    public const int ACTION_CONNECTING = 2;
    public const int AXIS_X = 0;
    public const int AXIS_Y = 1;
    public const int AXIS_Z = 11;
    public const int AXIS_RZ = 14;
    public const int AXIS_LTRIGGER = 17;
    public const int AXIS_RTRIGGER = 18;
    public const int INFO_KNOWN_DEVICE_COUNT = 1;
    public const int INFO_ACTIVE_DEVICE_COUNT = 2;
    public const int KEYCODE_DPAD_UP = 19;
    public const int KEYCODE_DPAD_DOWN = 20;
    public const int KEYCODE_DPAD_LEFT = 21;
    public const int KEYCODE_DPAD_RIGHT = 22;
    public const int KEYCODE_BUTTON_A = 96;
    public const int KEYCODE_BUTTON_B = 97;
    public const int KEYCODE_BUTTON_X = 99;
    public const int KEYCODE_BUTTON_Y = 100;
    public const int KEYCODE_BUTTON_L1 = 102;
    public const int KEYCODE_BUTTON_R1 = 103;
    public const int KEYCODE_BUTTON_L2 = 104;
    public const int KEYCODE_BUTTON_R2 = 105;
    public const int KEYCODE_BUTTON_THUMBL = 106;
    public const int KEYCODE_BUTTON_THUMBR = 107;
    public const int KEYCODE_BUTTON_START = 108;
    public const int KEYCODE_BUTTON_SELECT = 109;
    public const int STATE_CONNECTION = 1;
    public const int STATE_POWER_LOW = 2;
    public const int STATE_SUPPORTED_VERSION = 3;
    public const int PAD_VERSION = 4;
    public const int VERSION_MOGA = 0;
    public const int VERSION_MOGAPRO = 1;

    /// <summary>
    /// The direction flags are rewritten on each Update while FrontMenuScript.gAndroid is set and
    /// keep their last values otherwise.
    /// </summary>
    public static bool gPushLeft;

    public static bool gPushRight;

    public static bool gPushUp;

    public static bool gPushDown;

    public static bool gFiring;

    public static bool gStart;

    /// <summary>
    /// Holds the controller object returned by GetInstance, and is only set on Android.
    /// </summary>
    private AndroidJavaObject pActivity;


    public static AndroidJavaObject GetInstance(AndroidJavaObject activity)
    {
        using(AndroidJavaClass jc = new AndroidJavaClass ("com.bda.controller.Controller")) 
        {
		  return jc.CallStatic<AndroidJavaObject>("getInstance", new object[]{activity});
		}
    }
    void Awake()
    {
        /* ANDROID SHIZZLE */
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass tUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject tActivity = tUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            pActivity = GetInstance(tActivity);
            pActivity.Call<bool>("init");
        }
    }
    void Update()
    {
        // Gated on FrontMenuScript.gAndroid rather than on the platform check in Awake, so
        // pActivity must be set whenever this flag is true.
        if (FrontMenuScript.gAndroid)
        {
            int tState = pActivity.Call<int>("getState", new object[]{ STATE_CONNECTION });
            int tVer = pActivity.Call<int>("getState", new object[]{ PAD_VERSION });
            int tA = pActivity.Call<int>("getKeyCode", new object[]{ KEYCODE_BUTTON_A });
            int tB = pActivity.Call<int>("getKeyCode", new object[]{ KEYCODE_BUTTON_B });
            int tX = pActivity.Call<int>("getKeyCode", new object[]{ KEYCODE_BUTTON_X });
            int tY = pActivity.Call<int>("getKeyCode", new object[]{ KEYCODE_BUTTON_Y });
            int tL = pActivity.Call<int>("getKeyCode", new object[]{ KEYCODE_BUTTON_L2 });
            int tR = pActivity.Call<int>("getKeyCode", new object[]{ KEYCODE_BUTTON_R2 });
            int tS = pActivity.Call<int>("getKeyCode", new object[]{ KEYCODE_BUTTON_START });
            float tXaxis = pActivity.Call<float>("getAxisValue", new object[]{ AXIS_X });
            float tYaxis = pActivity.Call<float>("getAxisValue", new object[]{ AXIS_Y });
            float tZaxis = pActivity.Call<float>("getAxisValue", new object[]{ AXIS_Z });
            float tRaxis = pActivity.Call<float>("getAxisValue", new object[]{ AXIS_RZ });
            // Dead zone: a Y of -0.3 on either stick sets up, while -0.2 sets nothing; Z and RZ
            // are read as a second stick's left-right and up-down.
            float tThresh = 0.25f;
            gPushUp = tYaxis < -tThresh || tRaxis < -tThresh;
            gPushDown = tYaxis > tThresh || tRaxis > tThresh;
            gPushLeft = tXaxis < -tThresh || tZaxis < -tThresh;
            gPushRight = tXaxis > tThresh || tZaxis > tThresh;
            gFiring = false;

            if (gPushUp || gPushLeft || gPushRight || gPushDown)
            {
                if (!GoodyScript.gMoga)
                {
                    if (tVer == VERSION_MOGA)
                    {
                        GoodyScript.Feedback("Wow! you've got a MOGA!");
                    }
                    else if (tVer == VERSION_MOGAPRO)
                    {
                        GoodyScript.Feedback("Wow! you've got a MOGA PRO!");
                    }
                    GoodyScript.gMoga = true;
                }
            }

            int tZero = 0;
            // A key code of zero, the value of ACTION_DOWN, counts as pressed, so holding any of
            // A, B, X, Y, L2 or R2 sets firing.
            gFiring = (tA == tZero || tB == tZero || tX == tZero || tY == tZero || tL == tZero || tR == tZero);
            gStart = (tS == tZero);

            // A state of 0, matching ACTION_DISCONNECTED, clears gMoga so that the model message
            // shows again after reconnecting.
            if (tState == 0)
            {
                GoodyScript.gMoga = false;
            }

        }
    }


}
