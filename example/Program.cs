// The host: starts the game as Unity would, in a terminal. Commands on standard input:
//   run N          run N frames (a frame is 0.05 s)
//   click TEXT     click the button with that text, then run 3 frames
//   hold KEY N     hold a key (a KeyCode name: UpArrow, Space, W, Mouse0...) for N frames
//   type TEXT      type the text, a character a frame ("\n" for Return, "\b" for Backspace)
//   mouse X Y      put the mouse at that screen point
//   pad CODE N     hold a MOGA pad button (MogaMelvatro's KEYCODE_BUTTON_A...) for N frames
//   pad AXIS V N   set a MOGA pad axis (MogaMelvatro's AXIS_X...) to V for N frames
//   slide VALUE    the value that the next slider returns
//   scene          print each live object, and the textures drawn this frame
//   quit
// It prints the screen's lines, and the bird's position, when they change.
// `--android` starts it as an Android player.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	static string gShown = "";
	static string gWhere = "";
	static bool gListed;

	public static void Main(string[] nArgs)
	{
		Scenes.Start(nArgs.Contains("--android"));
		Run(3);
		string tLine;
		while (!Host.Quit && (tLine = Console.ReadLine()) != null)
		{
			string[] tWords = tLine.Trim().Split(' ', 2);
			string tRest = tWords.Length > 1 ? tWords[1] : "";
			switch (tWords[0])
			{
				case "run": Run(int.Parse(tRest)); break;
				case "click": Host.Click(tRest); Run(3); break;
				case "hold":
					string[] tKey = tRest.Split(' ');
					KeyCode tCode = Enum.Parse<KeyCode>(tKey[0]);
					Host.Keys.Add(tCode);
					Run(tKey.Length > 1 ? int.Parse(tKey[1]) : 1);
					Host.Keys.Remove(tCode);
					Run(1);
					break;
				case "type":
					string tText = tRest.Replace("\\n", "\n").Replace("\\b", "\b");
					Host.Type(tText);
					Run(tText.Length + 1);
					break;
				case "mouse":
					string[] tAt = tRest.Split(' ');
					Host.MousePosition = new Vector3(float.Parse(tAt[0]), float.Parse(tAt[1]), 0);
					break;
				case "pad":
					string[] tPad = tRest.Split(' ');
					int tPadCode = (int)typeof(MogaMelvatro).GetField(tPad[0]).GetValue(null);
					if (tPad[0].StartsWith("AXIS")) Host.MogaAxes[tPadCode] = float.Parse(tPad[1]);
					else Host.MogaKeys.Add(tPadCode);
					Run(int.Parse(tPad[tPad.Length - 1]));
					Host.MogaAxes.Remove(tPadCode);
					Host.MogaKeys.Remove(tPadCode);
					Run(1);
					break;
				case "slide": Host.Slide(float.Parse(tRest)); break;
				case "scene": PrintScene(); break;
				case "quit": Host.Quit = true; break;
				case "": break;
				default: Console.WriteLine("? commands: run N, click TEXT, hold KEY N, type TEXT, mouse X Y, pad CODE N, pad AXIS V N, slide VALUE, scene, quit"); break;
			}
		}
	}

	static void Run(int nFrames)
	{
		for (int i = 0; i < nFrames && !Host.Quit; i++)
		{
			// Frames keep to real time, as Unity's do, so the network keeps up.
			System.Diagnostics.Stopwatch tClock = System.Diagnostics.Stopwatch.StartNew();
			Host.Frame();
			Show();
			System.Threading.Thread.Sleep(Math.Max(0, 50 - (int)tClock.ElapsedMilliseconds));
		}
		string tWhere = GoodyScript.gThis == null ? "" : "bird at " + GoodyScript.gThis.transform.position
			+ string.Concat(MUBirdScript.gMUBirds.Cast<MUBirdScript>().Select(b => ", " + b.pName + " at " + b.transform.position));
		if (tWhere != gWhere && tWhere != "") Console.WriteLine(tWhere);
		gWhere = tWhere;
	}

	// Each live object: name, position, y rotation, and whether its renderer shows with its colour's alpha.
	static void PrintScene()
	{
		foreach (GameObject tGo in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			Renderer tLook = tGo.renderer;
			Console.WriteLine(tGo.name + " at " + tGo.transform.position + " y " + Mathf.Round(tGo.transform.eulerAngles.y)
				+ (tLook == null ? "" : (tLook.enabled ? " shows" : " hidden") + " alpha " + tLook.sharedMaterial.color.a.ToString("0.00")));
		}
		foreach (string tDrawn in Host.Lines.Where(l => l.StartsWith("<"))) Console.WriteLine(tDrawn);
	}

	static void Show()
	{
		string tScreen = string.Join("\n", Host.Lines.Where(l => !l.StartsWith("<")));
		if (tScreen != gShown)
		{
			gShown = tScreen;
			Console.WriteLine("---- screen (" + Application.loadedLevelName + ", " + GameScript.gState + ")");
			Console.WriteLine(tScreen);
		}
		if (GameScript.gState != "Play") gListed = false;
		else if (!gListed && GoodyScript.gThis != null)
		{
			gListed = true;
			Console.WriteLine("---- " + Application.loadedLevelName + ": a " + GameScript.gMySpecies + " at " + GoodyScript.gThis.transform.position);
			Console.WriteLine("food at " + FoodScript.gThis.transform.position + ", veg at " + FoodVegScript.gThis.transform.position
				+ ", meat at " + FoodMeatScript.gThis.transform.position + ", twig at " + twigScript.gThis.transform.position);
			Console.WriteLine(NewFolkScript.gFolks.Count + " people: " + string.Join(", ", NewFolkScript.gFolks.Cast<NewFolkScript>().Select(f => f.transform.position)));
		}
	}
}
