// Stand-in for the iOS native layer (host side): maps the client's DllImport("__Internal") to the library built from
// internal.c and receives every native call from it. Native windows (message boxes, the activity indicator) are kept
// here for a text screen to show; pressing a box's button sends its "Object:Method[:param]" target as the device does
// (GameObject.Find(Object).SendMessage(Method, param)). Version info asked by "_GetBundleVersion" & co. is answered at
// once to the named target, as "BundleVersion=<value>", "BundleIdentifier=<value>", "BuildConfiguration=<value>".
// The payment kit's store (lksdkPayment) takes no payment: it shows a box "not paid" with OK.
// The kit's sign-in (lksdkLogin) stands in for the platform's sign-in service: a box "Sign in" with a name field (the
// player types into it) and the buttons "Sign in" and "Cancel"; signing in with a name sends onLoginFinish to the object
// named by setMessageObjName with "name|token|sdk version|unix time", the token being "<unix time>-<md5 hex of
// name:time:key>" (key: env GAME_SDK_KEY, default "standin-sdk-key", which the stand-in login server checks too).
//   NativeLayer.Install(typeof(SomeClientClass).Assembly);   // before the client's first native call
//   NativeLayer.MessageBoxes / ActivityIndicator / Describe()  // what the device shows
//   NativeLayer.Press("OK");                                   // a tap on a box's button
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

namespace HeadlessNative
{
    /// <summary>One button of a native message box: its text and the "Object:Method[:param]" it sends (null: none).</summary>
    public sealed class NativeButton
    {
        public string Text;
        public string Target;
        /// <summary>Makes the parameter sent with the target when pressed (null: none); returns null to keep the box open.</summary>
        public Func<NativeMessageBox, string> Param;
    }

    /// <summary>A native message box waiting for a tap.</summary>
    public sealed class NativeMessageBox
    {
        public string Title;
        public string Message;
        public List<NativeButton> Buttons = new List<NativeButton>();
        /// <summary>The box's text field (null: the box has none).</summary>
        public string Input;
    }

    public static unsafe class NativeLayer
    {
        /// <summary>File name of the library built from internal.c (copied beside the referencing program).</summary>
        public const string LibraryFile = "libgameinternal.so";

        /// <summary>Values the device reports (defaults: env GAME_BUNDLE_VERSION, GAME_BUNDLE_ID, GAME_BUILD_CONFIGURATION).</summary>
        public static string BundleVersion = Env("GAME_BUNDLE_VERSION", "1.0.0");
        public static string BundleIdentifier = Env("GAME_BUNDLE_ID", "headless");
        public static string BuildConfiguration = Env("GAME_BUILD_CONFIGURATION", "Release");

        /// <summary>Writes every native call to stderr (default: env GAME_NATIVE_LOG == "1").</summary>
        public static bool LogCalls = Environment.GetEnvironmentVariable("GAME_NATIVE_LOG") == "1";

        static readonly object s_Lock = new object();
        static IntPtr s_Library;
        static readonly HashSet<Assembly> s_Resolved = new HashSet<Assembly>();
        static readonly List<NativeMessageBox> s_Boxes = new List<NativeMessageBox>();
        static readonly List<string> s_Calls = new List<string>();
        static readonly List<string> s_OpenedUrls = new List<string>();
        static string s_Activity;
        static string s_MessageObject;

        /// <summary>The key the sign-in stand-in signs its tokens with (env GAME_SDK_KEY).</summary>
        public static string SdkKey = Env("GAME_SDK_KEY", "standin-sdk-key");
        public const string SdkVersion = "1.0";

        static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        /// <summary>Loads the native library (once), makes it call this layer and maps "__Internal" of the client assembly to it.</summary>
        public static void Install(Assembly clientAssembly)
        {
            lock (s_Lock)
            {
                if (s_Library == IntPtr.Zero) s_Library = NativeLibrary.Load(FindLibrary());
                // the library calls back the layer installed last (a process may load the client afresh beside this one)
                IntPtr setCallback = NativeLibrary.GetExport(s_Library, "native_set_callback");
                ((delegate* unmanaged[Cdecl]<delegate* unmanaged[Cdecl]<IntPtr, int, IntPtr*, void>, void>)setCallback)(&OnNativeCall);
                if (clientAssembly != null && s_Resolved.Add(clientAssembly))
                {
                    NativeLibrary.SetDllImportResolver(clientAssembly, Resolve);
                }
            }
        }

        static IntPtr Resolve(string libraryName, Assembly assembly, DllImportSearchPath? searchPath)
        {
            return libraryName == "__Internal" ? s_Library : IntPtr.Zero;
        }

        static string FindLibrary()
        {
            List<string> dirs = new List<string>();
            string env = Environment.GetEnvironmentVariable("GAME_NATIVE_LIB");
            if (!string.IsNullOrEmpty(env)) return env;
            dirs.Add(AppContext.BaseDirectory);
            string own = typeof(NativeLayer).Assembly.Location;
            if (!string.IsNullOrEmpty(own)) dirs.Add(Path.GetDirectoryName(own));
            foreach (string dir in dirs)
            {
                string path = Path.Combine(dir, LibraryFile);
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException("Native layer " + LibraryFile + " not found beside the program (build stubs/Native/Native.csproj; env GAME_NATIVE_LIB names another path).");
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        static void OnNativeCall(IntPtr entry, int argc, IntPtr* argv)
        {
            try
            {
                string name = Marshal.PtrToStringUTF8(entry);
                string[] args = new string[argc];
                for (int i = 0; i < argc; i++) args[i] = argv[i] == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(argv[i]);
                Call(name, args);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[native] " + e);
            }
        }

        /// <summary>What a native entry point does on the device; internal.c calls it for every entry point (tests may too).</summary>
        public static void Call(string entry, params string[] args)
        {
            string line = entry + "(" + string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : "\"" + a + "\"")) + ")";
            lock (s_Lock) s_Calls.Add(line);
            if (LogCalls) Console.Error.WriteLine("[native] " + line);

            switch (entry)
            {
                case "showMessageBoxCancel":
                    AddBox(Arg(args, 0), Arg(args, 1), Arg(args, 2), Arg(args, 3), null, null);
                    break;
                case "showMessageBoxCancelAndOther":
                    AddBox(Arg(args, 0), Arg(args, 1), Arg(args, 2), Arg(args, 4), Arg(args, 3), Arg(args, 5));
                    break;
                case "startPlayActivityIndicator":
                    lock (s_Lock) s_Activity = Arg(args, 0) ?? "";
                    break;
                case "stopPlayActivityIndicator":
                    lock (s_Lock) s_Activity = null;
                    break;
                case "_GetBundleVersion":
                    SendTarget(Arg(args, 0), "BundleVersion=" + BundleVersion);
                    break;
                case "_GetBundleIdentifier":
                    SendTarget(Arg(args, 0), "BundleIdentifier=" + BundleIdentifier);
                    break;
                case "_GetBuildConfiguration":
                    SendTarget(Arg(args, 0), "BuildConfiguration=" + BuildConfiguration);
                    break;
                case "setMessageObjName":
                    lock (s_Lock) s_MessageObject = Arg(args, 0);
                    break;
                case "lksdkLogin":
                    SignInBox();
                    break;
                case "lksdkPayment":
                    AddBox("Store", "not paid", "OK", null, null, null);
                    break;
                case "_OpenURL":
                    lock (s_Lock) s_OpenedUrls.Add(Arg(args, 0));
                    break;
                case "setShareText":
                    Console.Error.WriteLine("[native] share \"" + Arg(args, 0) + "\": " + Arg(args, 1));
                    break;
            }
        }

        static void SignInBox()
        {
            NativeMessageBox box = new NativeMessageBox { Title = "Sign in", Message = "Name:", Input = "" };
            string target;
            lock (s_Lock) target = s_MessageObject == null ? null : s_MessageObject + ":onLoginFinish";
            box.Buttons.Add(new NativeButton { Text = "Sign in", Target = target, Param = SignIn });
            box.Buttons.Add(new NativeButton { Text = "Cancel", Target = null });
            lock (s_Lock) s_Boxes.Add(box);
        }

        /// <summary>The sign-in's answer for the name typed; null (the box stays, asking again) when no name is given.</summary>
        static string SignIn(NativeMessageBox box)
        {
            string name = (box.Input ?? "").Trim();
            if (name.Length == 0 || name.Contains("|"))
            {
                box.Message = "Name: (a name is needed)";
                return null;
            }
            string time = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            return name + "|" + SdkToken(name, time) + "|" + SdkVersion + "|" + time;
        }

        /// <summary>"time-md5hex(name:time:key)".</summary>
        public static string SdkToken(string name, string time)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(name + ":" + time + ":" + SdkKey));
            return time + "-" + Convert.ToHexString(hash).ToLowerInvariant();
        }

        /// <summary>Types text into the text field of the topmost box that has one ("\b" erases a character). False when none has.</summary>
        public static bool Type(string text)
        {
            lock (s_Lock)
            {
                for (int i = s_Boxes.Count - 1; i >= 0; i--)
                {
                    NativeMessageBox box = s_Boxes[i];
                    if (box.Input == null) continue;
                    foreach (char c in text ?? "")
                        box.Input = c == '\b' ? (box.Input.Length > 0 ? box.Input.Substring(0, box.Input.Length - 1) : "") : box.Input + c;
                    return true;
                }
            }
            return false;
        }

        static string Arg(string[] args, int i)
        {
            return args != null && i < args.Length ? args[i] : null;
        }

        static void AddBox(string title, string message, string button, string buttonTarget, string other, string otherTarget)
        {
            NativeMessageBox box = new NativeMessageBox();
            box.Title = title ?? "";
            box.Message = message ?? "";
            box.Buttons.Add(new NativeButton { Text = button ?? "", Target = buttonTarget });
            if (other != null) box.Buttons.Add(new NativeButton { Text = other, Target = otherTarget });
            lock (s_Lock) s_Boxes.Add(box);
        }

        /// <summary>The message boxes on screen, oldest first (the last one is on top).</summary>
        public static NativeMessageBox[] MessageBoxes
        {
            get { lock (s_Lock) return s_Boxes.ToArray(); }
        }

        /// <summary>The text of the running activity indicator, or null.</summary>
        public static string ActivityIndicator
        {
            get { lock (s_Lock) return s_Activity; }
        }

        /// <summary>Every native call so far, as entry("arg", ...).</summary>
        public static string[] Calls
        {
            get { lock (s_Lock) return s_Calls.ToArray(); }
        }

        /// <summary>URLs handed to the device's browser.</summary>
        public static string[] OpenedUrls
        {
            get { lock (s_Lock) return s_OpenedUrls.ToArray(); }
        }

        /// <summary>Finds the button (by its text, else by its 1-based number in the top box) of the topmost box that has
        /// it, closes the box and sends the button's target. False when no box has such a button.</summary>
        public static bool Press(string button)
        {
            NativeButton hit = null;
            NativeMessageBox from = null;
            lock (s_Lock)
            {
                for (int i = s_Boxes.Count - 1; i >= 0 && hit == null; i--)
                {
                    foreach (NativeButton b in s_Boxes[i].Buttons)
                    {
                        if (b.Text == button) { hit = b; from = s_Boxes[i]; break; }
                    }
                }
                int n;
                if (hit == null && s_Boxes.Count > 0 && int.TryParse(button, out n))
                {
                    NativeMessageBox top = s_Boxes[s_Boxes.Count - 1];
                    if (n >= 1 && n <= top.Buttons.Count) { hit = top.Buttons[n - 1]; from = top; }
                }
            }
            if (hit == null) return false;
            string param = null;
            if (hit.Param != null)
            {
                param = hit.Param(from);
                if (param == null) return true;
            }
            lock (s_Lock) s_Boxes.Remove(from);
            SendTarget(hit.Target, param);
            return true;
        }

        /// <summary>Sends "Object:Method[:param]" as the device does: GameObject.Find(Object).SendMessage(Method, param),
        /// param being the target's own, else the given one, else "". False when the target or its object is missing.</summary>
        public static bool SendTarget(string target, string param)
        {
            if (string.IsNullOrEmpty(target)) return false;
            string[] parts = target.Split(new char[] { ':' }, 3);
            if (parts.Length < 2 || parts[1].Length == 0)
            {
                Debug.LogWarning("Native message target without a method: " + target);
                return false;
            }
            string value = parts.Length > 2 ? parts[2] : (param ?? "");
            GameObject go = GameObject.Find(parts[0]);
            if (go == null)
            {
                Debug.LogWarning("Native message to " + target + ": no object named " + parts[0]);
                return false;
            }
            go.SendMessage(parts[1], value);
            return true;
        }

        /// <summary>The native windows as text, one item a line (empty when none is shown).</summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            string activity = ActivityIndicator;
            foreach (NativeMessageBox box in MessageBoxes)
            {
                sb.Append("[native box] ").Append(box.Title).Append('\n');
                foreach (string line in box.Message.Split('\n')) sb.Append("  ").Append(line.TrimEnd('\r')).Append('\n');
                if (box.Input != null) sb.Append("  input \"").Append(box.Input).Append("\"\n");
                for (int i = 0; i < box.Buttons.Count; i++)
                {
                    NativeButton b = box.Buttons[i];
                    sb.Append("  button ").Append(i + 1).Append(" \"").Append(b.Text).Append("\" -> ")
                      .Append(string.IsNullOrEmpty(b.Target) ? "(close)" : b.Target).Append('\n');
                }
            }
            if (activity != null) sb.Append("[native activity] ").Append(activity).Append('\n');
            return sb.ToString();
        }

        /// <summary>Closes every native window and forgets the calls (the library and resolvers stay).</summary>
        public static void Reset()
        {
            lock (s_Lock)
            {
                s_Boxes.Clear();
                s_Calls.Clear();
                s_OpenedUrls.Clear();
                s_Activity = null;
                s_MessageObject = null;
            }
        }
    }
}
