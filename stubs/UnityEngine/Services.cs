// Stand-in for the Unity engine: web requests (a real HTTP GET), the Android bridge as the MOGA pad
// uses it (a plain pad the host presses), Unity's ads service (UnityEngine.Advertisements, printing
// that an advert showed), and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class HideInInspector : Attribute { }

	public class WWWForm
	{
		public Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string nName, string nValue) { fields[nName] = nValue; }
		public void AddField(string nName, int nValue) { fields[nName] = "" + nValue; }
	}

	// The GET goes out at once; isDone turns true when the answer (or the failure) is in.
	// HttpClient follows the standard HTTP_PROXY setting (or HttpClient.DefaultProxy as set then).
	public class WWW : IDisposable
	{
		Task<string> pTask;

		public WWW(string nUrl)
		{
			pTask = new HttpClient { Timeout = TimeSpan.FromSeconds(30) }.GetStringAsync(nUrl);
		}

		// A query value with reserved characters as %XX and a space as '+'.
		public static string EscapeURL(string nText) { return System.Net.WebUtility.UrlEncode(nText); }

		public bool isDone { get { return pTask.IsCompleted; } }
		public string text { get { return pTask.IsCompletedSuccessfully ? pTask.Result : ""; } }
		public void Dispose() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected string pClass;

		public AndroidJavaObject(string nClass) { pClass = nClass; }

		// The MOGA controller: connected, keys up (1) unless pressed (0), axes centred.
		public T Call<T>(string nMethod, params object[] nArgs)
		{
			object tResult = default(T);
			int tArg = nArgs.Length > 0 ? (int)nArgs[0] : 0;
			switch (nMethod)
			{
				case "init": tResult = true; break;
				case "getState": tResult = tArg == 1 ? 1 : 0; break;
				case "getKeyCode": tResult = Host.MogaKeys.Contains(tArg) ? 0 : 1; break;
				case "getAxisValue": tResult = Host.MogaAxes.TryGetValue(tArg, out float f) ? f : 0f; break;
			}
			return (T)tResult;
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string nClass) : base(nClass) { }
		public T GetStatic<T>(string nField) { return (T)(object)new AndroidJavaObject(pClass + "." + nField); }
		public T CallStatic<T>(string nMethod, params object[] nArgs) { return (T)(object)new AndroidJavaObject(nMethod); }
	}
}

namespace UnityEngine.Advertisements
{
	public static class Advertisement
	{
		static bool gReady;

		public static void Initialize(string nGameId, bool nTestMode)
		{
			gReady = true;
			Host.Print("Adverts initialised for " + nGameId);
		}

		public static bool isReady() { return gReady; }

		public static void Show()
		{
			Host.AdvertsShown++;
			Host.Print("An advert showed");
		}
	}
}
