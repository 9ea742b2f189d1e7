// Stand-in for the engine's player loop and a person at the device: runs frames of a fixed length and carries out typed
// commands, one a line (see Help). Taps reach the client through NGUI's UICamera as a touch would; the native message
// boxes take taps on their buttons. Used by Program (standard input) and by in-process tests (Execute / RunUntil).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using HeadlessNative;
using UnityEngine;

namespace HeadlessPlayer
{
    public class PlayerSession
    {
        public const string Help =
            "commands (one a line; a path may be \"quoted\"):\n" +
            "  show                      the screen as text: windows with their inputs, buttons, labels; the entities\n" +
            "                            near the player ([entity] slot kind \"name\" at x,y,z); native boxes\n" +
            "  click <path|text>         tap an object (path from the UI Root, GUI or a scene root, e.g.\n" +
            "                            PLo_Login/Anchor_Login/Window/denglu/ok), a native box button, or a button by its text\n" +
            "  type <path> <text>        type text into an input (the rest of the line); path native: the text field\n" +
            "                            of the topmost native box (the platform's sign-in)\n" +
            "  submit <path>             submit an input (the Enter key)\n" +
            "  native <button|number>    tap a button of the topmost native box\n" +
            "  dblclick <path|text>      double-click an object (two taps at once)\n" +
            "  click|dblclick <path|text> at <x> <y>  the same, with the finger at a screen point (pixels from the\n" +
            "                            lower left) over the object, e.g. a place on the world map\n" +
            "  drag <path> <path>        drag an object and drop it on another (NGUI drag and drop)\n" +
            "  touch <entity|x y>        tap the world at an entity (its slot or name, as `show` lists them) or a\n" +
            "                            screen point (pixels from the lower left)\n" +
            "  joystick <dir> <seconds>  hold the joystick in a direction (up, down, left, right or degrees clockwise\n" +
            "                            from up) for a time, then let it go\n" +
            "  longpress <entity|x,y> [dx dy [seconds]]  press long at an entity or a screen point and move the\n" +
            "                            finger by dx, dy pixels over the time (default 0 0 1), then lift it\n" +
            "  frames <n>                run n frames\n" +
            "  wait <seconds>            let the time pass\n" +
            "  until <text> [seconds]    run frames until `show` contains text (default at most 10 s; fails otherwise)\n" +
            "  tree [path]               the objects below a path (all scene roots when none), * marks inactive\n" +
            "  log on|off                engine log on standard error\n" +
            "  quit                      quit the game (OnApplicationQuit) and end\n" +
            "Each command but show/tree/frames/wait/until is followed by one frame. Lines starting with # are skipped.";

        /// <summary>Length of a frame in seconds.</summary>
        public float DeltaTime = 1f / 30f;
        /// <summary>Frames keep pace with the clock, as on a device (default): the servers answer in real time, while
        /// the client counts its timeouts in frame time. Off runs frames at once.</summary>
        public bool RealTime = true;
        /// <summary>Frames run so far.</summary>
        public int Frames;
        /// <summary>Commands that failed (unknown object, `until` timed out, ...).</summary>
        public int Failures;
        /// <summary>Set once the game has quit (the `quit` command or Application.Quit).</summary>
        public bool Finished;

        readonly TextWriter mOut;

        /// <summary>A session on the scene as it is (HeadlessScene.Build first); output receives what commands print.</summary>
        public PlayerSession(TextWriter output)
        {
            mOut = output ?? TextWriter.Null;
            QuitWatcher.QuitRequested = false;
            new GameObject(QuitWatcher.ObjectName).AddComponent<QuitWatcher>();
        }

        /// <summary>Runs n frames (fewer when the game quits meanwhile).</summary>
        public void RunFrames(int n)
        {
            for (int i = 0; i < n && !CheckQuit(); i++)
            {
                Pace();
                try
                {
                    HeadlessEngine.Step(DeltaTime);
                }
                catch (Exception e)
                {
                    mOut.WriteLine("! frame " + Frames + ": " + e);
                }
                Frames++;
            }
            CheckQuit();
        }

        readonly System.Diagnostics.Stopwatch mClock = System.Diagnostics.Stopwatch.StartNew();
        double mNextFrame;

        /// <summary>With RealTime, waits until a frame's length has passed since the last frame began: the game's clock
        /// never runs ahead of the real one (by more than the frame being run), also across commands; time spent
        /// without frames (waiting for input) is not made up for later.</summary>
        void Pace()
        {
            double now = mClock.Elapsed.TotalSeconds;
            if (RealTime && mNextFrame > now)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(mNextFrame - now));
                now = mClock.Elapsed.TotalSeconds;
            }
            mNextFrame = Math.Max(mNextFrame, now) + DeltaTime;
        }

        bool CheckQuit()
        {
            if (QuitWatcher.QuitRequested) Finished = true;
            return Finished;
        }

        /// <summary>Runs frames until the screen text contains text, at most maxSeconds of game time. True when found.</summary>
        public bool RunUntil(string text, float maxSeconds)
        {
            int max = Math.Max(1, (int)Math.Ceiling(maxSeconds / DeltaTime));
            for (int i = 0; i <= max; i++)
            {
                if (ScreenText.Render().Contains(text)) return true;
                if (i == max || Finished) break;
                RunFrames(1);
            }
            return false;
        }

        /// <summary>Carries out one command line; false once the session has ended.</summary>
        public bool Execute(string line)
        {
            if (Finished) return false;
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;

            string rest;
            string cmd = NextToken(line, out rest).ToLowerInvariant();
            bool frameAfter = true;
            switch (cmd)
            {
                case "show":
                    frameAfter = false;
                    string screen = ScreenText.Render();
                    mOut.Write(screen.Length == 0 ? "(nothing on screen)\n" : screen);
                    break;
                case "click":
                case "tap":
                    Click(Unquote(PointAt(rest)));
                    break;
                case "type":
                {
                    string text;
                    string path = NextToken(rest, out text);
                    if (path == "native")
                    {
                        if (!NativeLayer.Type(text)) Fail("type: no native box has a text field");
                        break;
                    }
                    GameObject go = Target(path, "type");
                    if (go != null) UICamera.Type(go, text);
                    break;
                }
                case "submit":
                {
                    GameObject go = Target(Unquote(rest), "submit");
                    if (go != null) UICamera.Submit(go);
                    break;
                }
                case "dblclick":
                {
                    string what = Unquote(PointAt(rest));
                    GameObject go = Resolve(what) ?? FindByText(what);
                    if (go == null || !go.activeInHierarchy) Fail("dblclick: nothing on screen at " + Quote(what));
                    else { UICamera.Click(go); UICamera.Click(go); }
                    break;
                }
                case "drag":
                {
                    string second;
                    string first = NextToken(rest, out second);
                    GameObject from = Target(first, "drag");
                    GameObject to = from != null ? Target(Unquote(second), "drag") : null;
                    if (from != null && to != null) UICamera.DragAndDrop(from, to, new Vector2(10f, 10f));
                    break;
                }
                case "touch":
                {
                    Vector2 at;
                    string why;
                    if (WorldInput.ScreenPoint(Unquote(rest), out at, out why)) WorldInput.Tap(at);
                    else Fail("touch: " + why);
                    break;
                }
                case "joystick":
                {
                    frameAfter = false;
                    string time;
                    string dirText = NextToken(rest, out time);
                    Vector2 dir;
                    float seconds;
                    if (!WorldInput.Direction(dirText, out dir) || !float.TryParse(time.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
                    {
                        Fail("joystick: give a direction (up, down, left, right or degrees) and a number of seconds");
                        break;
                    }
                    if (!WorldInput.Push(dir)) { Fail("joystick: the client has no joystick yet"); break; }
                    RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / DeltaTime)));
                    WorldInput.Release();
                    RunFrames(1);
                    break;
                }
                case "longpress":
                    frameAfter = false;
                    LongPress(rest);
                    break;
                case "native":
                    if (!NativeLayer.Press(Unquote(rest))) Fail("native: no native box has a button " + Quote(Unquote(rest)));
                    break;
                case "frames":
                {
                    frameAfter = false;
                    int n;
                    if (int.TryParse(rest.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n >= 0) RunFrames(n);
                    else Fail("frames: give a number of frames");
                    break;
                }
                case "wait":
                {
                    frameAfter = false;
                    float s;
                    if (float.TryParse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out s) && s >= 0f)
                        RunFrames((int)Math.Ceiling(s / DeltaTime));
                    else Fail("wait: give a number of seconds");
                    break;
                }
                case "until":
                {
                    frameAfter = false;
                    string text = rest.Trim();
                    float max = 10f;
                    int space = text.LastIndexOf(' ');
                    float parsed;
                    if (space > 0 && float.TryParse(text.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    {
                        max = parsed;
                        text = text.Substring(0, space).TrimEnd();
                    }
                    text = Unquote(text);
                    if (text.Length == 0) { Fail("until: give a text"); break; }
                    int before = Frames;
                    if (RunUntil(text, max)) mOut.WriteLine("until: " + Quote(text) + " after " + (Frames - before) + " frames");
                    else Fail("until: " + Quote(text) + " not on screen after " + max.ToString(CultureInfo.InvariantCulture) + " s");
                    break;
                }
                case "tree":
                    frameAfter = false;
                    Tree(Unquote(rest));
                    break;
                case "log":
                    frameAfter = false;
                    HeadlessEngine.LogToConsole = rest.Trim() != "off";
                    break;
                case "help":
                case "?":
                    frameAfter = false;
                    mOut.WriteLine(Help);
                    break;
                case "quit":
                case "exit":
                    frameAfter = false;
                    HeadlessEngine.Quit();
                    Finished = true;
                    break;
                default:
                    frameAfter = false;
                    Fail("unknown command " + Quote(cmd) + " (help lists them)");
                    break;
            }
            if (frameAfter) RunFrames(1);
            return !Finished;
        }

        void Click(string what)
        {
            if (what.Length == 0) { Fail("click: give a path or a button text"); return; }
            foreach (NativeMessageBox box in NativeLayer.MessageBoxes)
            {
                foreach (NativeButton b in box.Buttons)
                {
                    if (b.Text == what)
                    {
                        NativeLayer.Press(what);
                        return;
                    }
                }
            }
            if (WebViewObject.Click(what)) return;
            GameObject go = Resolve(what);
            if (go == null) go = FindByText(what);
            if (go == null) { Fail("click: nothing at " + Quote(what) + " and no button with that text on screen"); return; }
            if (!go.activeInHierarchy) { Fail("click: " + Quote(what) + " is not on screen (inactive)"); return; }
            UICamera.Click(go);
        }

        static readonly System.Text.RegularExpressions.Regex s_At =
            new System.Text.RegularExpressions.Regex(@"^(.*\S)\s+at\s+(-?[0-9.]+)\s+(-?[0-9.]+)$");

        /// <summary>"what at X Y": the finger (the mouse) comes down at the screen point X Y (pixels from the lower left)
        /// over what, which gets OnHover as the pointer reaches it; returns what. Without "at", the text as it is.</summary>
        static string PointAt(string args)
        {
            System.Text.RegularExpressions.Match m = s_At.Match((args ?? "").Trim());
            if (!m.Success) return args;
            Vector3 at = new Vector3(float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture),
                                     float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture), 0f);
            string what = Unquote(m.Groups[1].Value);
            // Unity's Input.mousePosition is read-only, but this stub Input accepts an assigned
            // value; here it is set to the screen point given after "at" before the hover.
            Input.mousePosition = at;
            UICamera.lastTouchPosition = new Vector2(at.x, at.y);
            GameObject go = Resolve(what) ?? FindByText(what);
            if (go != null && go.activeInHierarchy) UICamera.Hover(go, true);
            return what;
        }

        /// <summary>longpress target [dx dy [seconds]]: the press starts on the target (one word, or "quoted", or x,y), the
        /// finger moves evenly by dx, dy over the time (a long-tap event a frame), then lifts.</summary>
        void LongPress(string args)
        {
            string restArgs;
            string target = NextToken(args, out restArgs);
            string[] parts = restArgs.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            float[] n = new float[] { 0f, 0f, 1f };
            for (int i = 0; i < parts.Length; i++)
            {
                if (i > 2 || !float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]))
                {
                    Fail("longpress: give a target, then dx dy and seconds (numbers)");
                    return;
                }
            }
            float dx = n[0], dy = n[1], seconds = n[2];
            Vector2 start;
            string why;
            if (!WorldInput.ScreenPoint(target, out start, out why)) { Fail("longpress: " + why); return; }
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / DeltaTime));
            WorldInput.LongTapStart(start);
            RunFrames(1);
            Vector2 last = start;
            for (int i = 1; i <= frames && !Finished; i++)
            {
                Vector2 at = start + new Vector2(dx, dy) * (i / (float)frames);
                WorldInput.LongTap(start, at, at - last, i * DeltaTime);
                last = at;
                RunFrames(1);
            }
            WorldInput.LongTapEnd(start, last, frames * DeltaTime);
            RunFrames(1);
        }

        GameObject Target(string path, string cmd)
        {
            GameObject go = Resolve(path);
            if (go == null) { Fail(cmd + ": nothing at " + Quote(path)); return null; }
            if (!go.activeInHierarchy) { Fail(cmd + ": " + Quote(path) + " is not on screen (inactive)"); return null; }
            return go;
        }

        /// <summary>The object at path: from a scene root ("GUI/UI Root/..."; a leading / allowed), else from GUI/UI Root
        /// ("PLo_Login/Anchor_Login/..."), else from GUI ("PLS_LoadScene/..."). Inactive objects are found too.</summary>
        public static GameObject Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string p = path.Trim().TrimStart('/');
            int slash = p.IndexOf('/');
            string first = slash < 0 ? p : p.Substring(0, slash);
            string restPath = slash < 0 ? null : p.Substring(slash + 1);
            GameObject[] roots = HeadlessEngine.Roots;
            foreach (GameObject root in roots)
            {
                if (root.name != first) continue;
                Transform t = restPath == null ? root.transform : root.transform.Find(restPath);
                if (t != null) return t.gameObject;
            }
            if (path.StartsWith("/")) return null;
            GameObject gui = ScreenText.FindRoot("GUI");
            if (gui == null) return null;
            Transform uiRoot = gui.transform.Find("UI Root");
            Transform found = uiRoot != null ? Find(uiRoot, p) : null;
            if (found == null) found = Find(gui.transform, p);
            return found != null ? found.gameObject : null;
        }

        /// <summary>Transform.Find, where a part "name#k" is the k-th child (from 0) of that name, e.g. list rows
        /// "item(Clone)#1".</summary>
        static Transform Find(Transform from, string path)
        {
            if (path.IndexOf('#') < 0) return from.Find(path);
            foreach (string part in path.Split('/'))
            {
                int hash = part.LastIndexOf('#'), k;
                if (hash < 0 || !int.TryParse(part.Substring(hash + 1), out k)) { from = from.Find(part); }
                else
                {
                    Transform hit = null;
                    for (int i = 0; i < from.childCount && hit == null; i++)
                        if (from.GetChild(i).name == part.Substring(0, hash) && k-- == 0) hit = from.GetChild(i);
                    from = hit;
                }
                if (from == null) return null;
            }
            return from;
        }

        /// <summary>An object on screen whose text is text, or the button it sits in.</summary>
        public static GameObject FindByText(string text)
        {
            foreach (GameObject window in ScreenText.Windows())
            {
                GameObject hit = FindByText(window, text);
                if (hit == null) continue;
                for (Transform t = hit.transform; t != null && t != window.transform; t = t.parent)
                    if (ScreenText.IsButton(t.gameObject)) return t.gameObject;
                return hit;
            }
            return null;
        }

        static GameObject FindByText(GameObject go, string text)
        {
            if (!go.activeSelf) return null;
            if (ScreenText.Clean(ScreenText.OwnText(go)) == text) return go;
            Transform t = go.transform;
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject hit = FindByText(t.GetChild(i).gameObject, text);
                if (hit != null) return hit;
            }
            return null;
        }

        void Tree(string path)
        {
            if (path.Length == 0)
            {
                foreach (GameObject root in HeadlessEngine.Roots) Tree(root.transform, 0);
                return;
            }
            GameObject go = Resolve(path);
            if (go == null) { Fail("tree: nothing at " + Quote(path)); return; }
            Tree(go.transform, 0);
        }

        void Tree(Transform t, int depth)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(' ', depth * 2).Append(t.gameObject.activeSelf ? "" : "*").Append(t.name);
            List<string> types = new List<string>();
            foreach (Component c in t.gameObject.GetComponents<Component>())
                if (c != null && !(c is Transform)) types.Add(c.GetType().Name);
            if (types.Count > 0) sb.Append("  [").Append(string.Join(", ", types)).Append(']');
            string text = ScreenText.OwnText(t.gameObject);
            if (!string.IsNullOrEmpty(text)) sb.Append("  \"").Append(ScreenText.Clean(text)).Append('"');
            mOut.WriteLine(sb.ToString());
            for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), depth + 1);
        }

        void Fail(string message)
        {
            Failures++;
            mOut.WriteLine("! " + message);
        }

        static string Quote(string s)
        {
            return "\"" + s + "\"";
        }

        /// <summary>The first word of s (or its "quoted" part) and, in rest, what follows it.</summary>
        public static string NextToken(string s, out string rest)
        {
            s = (s ?? "").TrimStart();
            if (s.StartsWith("\""))
            {
                int end = s.IndexOf('"', 1);
                if (end > 0)
                {
                    rest = s.Substring(end + 1).TrimStart();
                    return s.Substring(1, end - 1);
                }
            }
            int space = s.IndexOfAny(new char[] { ' ', '\t' });
            if (space < 0) { rest = ""; return s; }
            rest = s.Substring(space + 1).TrimStart();
            return s.Substring(0, space);
        }

        static string Unquote(string s)
        {
            s = (s ?? "").Trim();
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') return s.Substring(1, s.Length - 2);
            return s;
        }
    }
}
