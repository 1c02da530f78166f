using Steamworks;
using SteamStatusSpoof;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the host's part: the game registers its presence service, the loader creates the plug-in,
    /// and each command from standard input is followed by one frame and what it showed.
    /// </summary>
    internal static class Program
    {
        private const float FrameTime = 1f / 60f;
        private static Plugin _plugin;

        private static void Main()
        {
            // The menu labels are Chinese, so the console needs UTF-8 to print them.
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            var game = new RichPresenceService();
            GameHandler.RegisterService(game);
            _plugin = new Plugin();
            // Awake, Update, OnGUI and OnDestroy are non-public instance methods, so Call reaches
            // them by reflection, as the engine would.
            Call("Awake");

            string line;
            while ((line = Console.ReadLine()?.Trim()) != null && line != "quit")
            {
                // At most three words, so "type 1 hello world" keeps "hello world" whole as the
                // text for field 1.
                string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                string command = words[0];
                // The rest of the line after the command is used for key names, wait times and
                // click texts, which may hold spaces.
                string rest = line.Substring(command.Length).Trim();
                Console.WriteLine("> " + line);
                if (command == "press" || command == "release")
                {
                    // Enum.TryParse is case-sensitive here, and it also accepts a plain number and
                    // gives that KeyCode value.
                    if (!Enum.TryParse(rest, out KeyCode key))
                    {
                        Console.WriteLine("unknown key: " + rest);
                        continue;
                    }
                    if (command == "press") Input.Press(key);
                    else Input.Release(key);
                }
                else if (command == "wait" && float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                {
                    // This runs one frame fewer than the wait needs, because the frame after the
                    // branches adds the last one; "wait 0.5" comes to about 30 frames in all.
                    for (int i = 1; i < Math.Ceiling(seconds / FrameTime); i++) RunFrame();
                }
                else if (command == "click") GUI.Click(rest);
                else if (command == "type" && words.Length > 1 && int.TryParse(words[1], out int field)) GUI.Type(field, words.Length > 2 ? words[2] : "");
                else if (command == "drag" && words.Length == 3 && float.TryParse(words[1], out float dx) && float.TryParse(words[2], out float dy)) GUI.Drag(dx, dy);
                else if (command == "game" && words.Length > 1) game.SetRichPresence(words[1], words.Length > 2 ? words[2] : "");
                else
                {
                    Console.WriteLine("unknown command: " + line);
                    // A command that is not understood gets neither a frame nor a printout.
                    continue;
                }
                // Each accepted command, including press and release, is followed by a frame so
                // the plug-in sees it before Show prints.
                RunFrame();
                Show();
            }
            Call("OnDestroy");
        }

        private static void Call(string method)
        {
            typeof(Plugin).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_plugin, null);
        }

        private static void RunFrame()
        {
            Time.Advance(FrameTime);
            Call("Update");
            // GUI.Frame may run OnGUI twice, once for pending input and once to repaint.
            GUI.Frame(() => Call("OnGUI"));
            // Key edges are cleared only after Update and OnGUI, so GetKeyDown and GetKeyUp hold
            // for exactly this frame.
            Input.EndFrame();
        }

        private static void Show()
        {
            if (GUI.Drawn.Count == 0) Console.WriteLine("  (menu closed)");
            // Controls of one horizontal group share a Row, so each group prints on one line.
            foreach (var row in GUI.Drawn.GroupBy(c => c.Row)) Console.WriteLine("  " + string.Join("  ", row));
            Console.WriteLine("  cursor visible: " + Cursor.visible);
            // The presence comes from a SortedDictionary, so keys print in ordinal order.
            Console.WriteLine("  presence: " + string.Join(" ", SteamFriends.Presence.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
