// The typed commands: screen, tree, click, drag, type, send, key, wait, frames, pause, resume, quit. One frame runs after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
	public class Shell
	{
		readonly TextWriter _out;
		public Shell(TextWriter output) { _out = output; }

		// Runs one command line; false when the program should end.
		public bool Run(string line)
		{
			// The line splits into at most three pieces: the command, its first argument, and the
			// rest kept whole, so "type Field hello world" gives a[2] = "hello world". Blank lines
			// and lines starting with # do nothing, not even a frame.
			string[] a = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) return true;
			_out.WriteLine("> " + line.Trim());
			try
			{
				switch (a[0])
				{
					case "screen": Screen(); break;
					// Rejoining the words after "tree" gives back a path with spaces, though runs
					// of spaces collapse to one; with no path every root is printed.
					case "tree": Tree(a.Length > 1 ? Find(string.Join(" ", a.Skip(1)), false).transform : null, 0); break;
					// Rest cuts the command word from the raw line, so the path keeps its own
					// spacing.
					case "click": Click(Find(Rest(line, 1), true)); break;
					// Drag runs its own frames, so it returns before the shared Frames(1); only
					// its target path can contain spaces.
					case "drag": Drag(Find(a[1], true), Find(a[2], true)); return true;
					case "type": Type(Find(a[1], true), a.Length > 2 ? a[2] : ""); break;
					// The first word of the rest is the method and anything after it the argument,
					// e.g. "send Box OK now" sends OK with "now"; with no further word the
					// argument is null.
					case "send": Send(Find(a[1], true), a[2].Split(' ')[0], a[2].Contains(' ') ? a[2].Substring(a[2].IndexOf(' ') + 1) : null); break;
					case "key": Input.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
					// Seconds become frames rounded up: if Step were 0.02, "wait 0.05" gives 2.5,
					// so 3 frames.
					case "wait": Frames((int)Math.Ceiling(float.Parse(a[1], CultureInfo.InvariantCulture) / UnityEngine.Time.Step)); return true;
					case "frames": Frames(int.Parse(a[1])); return true;
					case "pause": Runtime.ApplicationPause(true); break;
					case "resume": Runtime.ApplicationPause(false); break;
					case "quit": return false;
					// An unknown command prints a line and runs no frame.
					default: _out.WriteLine("unknown command: " + a[0]); return true;
				}
			}
			catch (HostException e) { _out.WriteLine(e.Message); return true; }
			catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is OverflowException) { _out.WriteLine(a[0] + ": " + e.Message); return true; }
			// One frame after each finished command lets the scene react to it.
			Frames(1);
			return true;
		}
		static string Rest(string line, int words)
		{
			string s = line.Trim();
			// Each pass drops one leading word and the spaces after it; the rest keeps its inner
			// spacing.
			for (int i = 0; i < words; i++) s = s.Substring(s.IndexOf(' ') + 1).TrimStart();
			return s;
		}

		public static void Frames(int n)
		{
			// Stops early once the application is quitting.
			for (int i = 0; i < n && !Application.Quitting; i++) Runtime.Frame();
		}

		public static string Path(GameObject go)
		{
			// Names from the root down joined by slashes, e.g. Row > Skin > Button gives
			// "Row/Skin/Button".
			return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
		}
		// An object by its path from a root, or by the end of its path; PATH#N: the Nth of the objects with that path.
		public static GameObject Find(string path, bool active)
		{
			var all = Runtime.AllObjects().Where(g => !active || g.activeInHierarchy).ToList();
			int n, hash = path.LastIndexOf('#');
			// "#N" counts only after the first character and when N parses, e.g. "Skin/Button#2"
			// gives path "Skin/Button" and N 2; "Item#x" is searched whole.
			if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash); else n = 0;
			// With N, exact and suffix matches form one list and N is 1-based; without N an exact
			// path beats a suffix. A suffix must start after "/", so "Button" does not match
			// "MyButton".
			GameObject go = n > 0 ? all.Where(g => Path(g) == path || Path(g).EndsWith("/" + path)).ElementAtOrDefault(n - 1)
				: all.FirstOrDefault(g => Path(g) == path) ?? all.FirstOrDefault(g => Path(g).EndsWith("/" + path));
			if (go == null) throw new HostException("no " + (active ? "active " : "") + "object " + path);
			return go;
		}

		void Screen()
		{
			foreach (GameObject go in Runtime.AllObjects().Where(g => g.activeInHierarchy))
				foreach (Component c in go.GetComponents<Component>())
				{
					string shown = Shown(c);
					if (shown != null) _out.WriteLine(Path(go) + ": " + shown);
				}
			foreach (string drawn in GUI.Drawn) _out.WriteLine("OnGUI: " + drawn);
		}
		static string Shown(Component c)
		{
			switch (c)
			{
				// A tk2d label is left out only when it has a MeshRenderer that is disabled.
				case tk2dTextMesh t: return t.GetComponent<MeshRenderer>() is MeshRenderer r && !r.enabled ? null : "\"" + t.text + "\"";
				case tk2dUITextInput i: return "input \"" + i.Text + "\"";
				case tk2dUIProgressBar p: return "progress " + p.Value.ToString("0.##", CultureInfo.InvariantCulture);
				case tk2dUIToggleButton b: return "toggle " + (b.IsOn ? "on" : "off");
				case UnityEngine.UI.Text t: return t.enabled ? "\"" + t.text + "\"" : null;
				// A TextMesh is listed whether or not it is enabled.
				case TextMesh t: return "\"" + t.text + "\"";
				case GUIText t: return t.enabled ? "\"" + t.text + "\"" : null;
			}
			return null;
		}

		void Tree(Transform at, int depth)
		{
			if (at == null)
			{
				foreach (GameObject r in Runtime.AllObjects().Where(g => g.transform.parent == null)) Tree(r.transform, 0);
				return;
			}
			string scripts = string.Join(", ", at.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
			// Indents two spaces a level; "(inactive)" reflects the object's own flag, and
			// inactive objects and their children are still printed.
			_out.WriteLine(new string(' ', depth * 2) + at.name + (at.gameObject.activeSelf ? "" : " (inactive)") + (scripts.Length > 0 ? " [" + scripts + "]" : ""));
			foreach (Transform c in at) Tree(c, depth + 1);
		}

		static Vector3 ScreenPoint(GameObject go)
		{
			Camera cam = Camera.main;
			// Without a main camera the world position stands for the screen point.
			return cam != null ? cam.WorldToScreenPoint(go.transform.position) : go.transform.position;
		}

		// A touch on the object: its tk2d UI item, its button, its mouse messages; Input and raycasts report it for the frame.
		static void Click(GameObject go)
		{
			// The tap and the raycast hit are set first, so scripts that read Input or Physics
			// this frame see the touch alongside the item, button and mouse messages.
			Input.Tap(ScreenPoint(go));
			Physics.HitForThisFrame = go;
			foreach (tk2dUIItem item in go.GetComponents<tk2dUIItem>()) item.SimulateClick();
			foreach (UnityEngine.UI.Button b in go.GetComponents<UnityEngine.UI.Button>()) if (b.isActiveAndEnabled && b.interactable) b.onClick.Invoke();
			go.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
		}

		static void Drag(GameObject from, GameObject to)
		{
			// The press on the source gets a frame to itself before the pointer moves.
			Input.Pointer(ScreenPoint(from), TouchPhase.Began);
			Physics.HitForThisFrame = from;
			foreach (tk2dUIItem item in from.GetComponents<tk2dUIItem>()) item.SimulateDown();
			from.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			Frames(1);
			Input.Pointer(ScreenPoint(to), TouchPhase.Moved);
			from.SendMessage("OnMouseDrag", SendMessageOptions.DontRequireReceiver);
			// On a scrollable area's content the drag scrolls it, or picks up what it began on; the pick follows the touch a frame later.
			tk2dUIScrollableArea area = from.GetComponentInParent<tk2dUIScrollableArea>();
			if (area != null) area.SimulateDrag(from.transform.position, to.transform.position);
			// A scrollable area gets a second frame so a picked item can follow the touch.
			Frames(area != null ? 2 : 1);
			Input.Pointer(ScreenPoint(to), TouchPhase.Ended);
			Physics.HitForThisFrame = to;
			foreach (tk2dUIItem item in from.GetComponents<tk2dUIItem>())
			{
				// Exit is sent only when the drag ends on another object, and always before the
				// release.
				if (from != to) item.SimulateExit();
				item.SimulateRelease();
			}
			// OnMouseUp goes to the source, not to the target.
			from.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			Frames(1);
		}

		static void Type(GameObject go, string text)
		{
			foreach (tk2dUITextInput i in go.GetComponents<tk2dUITextInput>()) i.SimulateType(text);
			// uGUI fields take the text only when active, enabled and interactable; tk2d inputs
			// always do.
			foreach (UnityEngine.UI.InputField f in go.GetComponents<UnityEngine.UI.InputField>()) if (f.isActiveAndEnabled && f.interactable) f.text = text;
		}

		static void Send(GameObject go, string method, string arg)
		{
			// RequireReceiver makes Unity report an error when no script on the object has the
			// method.
			go.SendMessage(method, arg, SendMessageOptions.RequireReceiver);
		}
	}

	/// <summary>
	/// A command's failure, printed as its message while the shell goes on.
	/// </summary>
	public class HostException : Exception
	{
		public HostException(string message) : base(message) { }
	}
}
