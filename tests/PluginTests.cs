/*
 * Runs the plug-in through the same lifecycle the loader and engine use, then checks menu layout,
 * hotkey timing, window movement, theme and the rich presence that reaches Steam. The constructor
 * resets the shared static state, and Dispose undoes it. Each test starts the plug-in, drives
 * frames with key holds, clicks, typing and drags, and reads GUI.Drawn and SteamFriends.Presence.
 * Most tests go through OpenMenu, which restores the game's own status first.
 */
using Steamworks;
using SteamStatusSpoof;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The plug-in's state is static, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Each test starts the plug-in as the loader does, runs its frames as Unity does and reads what
    /// reaches Steam.
    /// </summary>
    public class PluginTests : IDisposable
    {
        private const float FrameTime = 1f / 60f;
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _stdout = Console.Out;
        /// <summary>
        /// Each test instance gets its own config folder, which Dispose deletes.
        /// </summary>
        private readonly string _configPath = Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid());
        private readonly RichPresenceService _game = new RichPresenceService();
        /// <summary>
        /// These are the game's own values, sent before each test; restoring is expected to bring
        /// back exactly these.
        /// </summary>
        private readonly Dictionary<string, string> _gameValues = new Dictionary<string, string>
        {
            ["steam_display"] = "#Status_Airport",
            ["steam_player_group"] = "r1",
            ["players"] = "2",
            ["steam_player_group_size"] = "2",
            ["max_players"] = "4",
        };
        private Plugin _plugin;

        public PluginTests()
        {
            // The plug-in logs to the console, so output is captured for the assertions on load
            // messages.
            Console.SetOut(_log);
            // Includes a CJK font, which the theme test expects the plug-in to pick.
            Font.InstalledNames = new[] { "Arial", "Noto Sans SC" };
            BepInEx.Paths.ConfigPath = _configPath;
            // SteamFriends keeps static state, so a test must not see presence left over from the
            // one before.
            SteamFriends.ClearRichPresence();
            GameHandler.RegisterService(_game);
            foreach (var pair in _gameValues) _game.SetRichPresence(pair.Key, pair.Value);
        }

        public void Dispose()
        {
            Stop();
            Screen.width = 1920;
            Screen.height = 1080;
            Console.SetOut(_stdout);
            if (Directory.Exists(_configPath)) Directory.Delete(_configPath, true);
        }

        private void Start(string config = null)
        {
            // Stopping first means only one plug-in is ever running.
            Stop();
            if (config != null)
            {
                Directory.CreateDirectory(_configPath);
                // The file is written before Awake, so the plug-in reads it when it loads.
                File.WriteAllText(Path.Combine(_configPath, "com.calvarix.SteamStatusSpoof.cfg"), config);
            }
            _plugin = new Plugin();
            Call("Awake");
        }

        private void Stop()
        {
            // OnDestroy is called only for a plug-in that was started.
            if (_plugin != null) Call("OnDestroy");
            _plugin = null;
        }

        private void Call(string method)
        {
            typeof(Plugin).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_plugin, null);
        }

        private void Frame()
        {
            Time.Advance(FrameTime);
            Call("Update");
            GUI.Frame(() => Call("OnGUI"));
            Input.EndFrame();
        }

        private void Hold(KeyCode key, float seconds)
        {
            Input.Press(key);
            // The key is held from zero up to the given time in frame steps, so 0.6 s is about 37
            // frames; releasing it takes one more frame, so the key-up is seen.
            for (float held = 0f; held <= seconds; held += FrameTime) Frame();
            Input.Release(key);
            Frame();
        }

        /// <summary>
        /// Means the last frame drew any control at all.
        /// </summary>
        private bool MenuOpen => GUI.Drawn.Count > 0;

        /// <summary>Opens the menu and restores the game's own status, whatever an earlier test left.</summary>
        private void OpenMenu()
        {
            Start();
            Hold(KeyCode.F10, 0.6f);
            Click("还原状态");
        }

        private void Click(string text)
        {
            GUI.Click(text);
            Frame();
        }

        private void Type(int field, string text)
        {
            GUI.Type(field, text);
            Frame();
        }

        /// <summary>
        /// Single throws unless exactly one drawn control has that text.
        /// </summary>
        private static DrawnControl Find(string text) => GUI.Drawn.Single(c => c.Text == text);

        private static string Presence(string key) => SteamFriends.Presence.TryGetValue(key, out string value) ? value : null;

        [Fact]
        public void LoadPatchesTheSetterLogsTheSettingsAndDestroyRemovesThePatches()
        {
            OpenMenu();
            Assert.Contains("v0.2.3 已加载", _log.ToString());
            Assert.Contains("按键=F10, 长按时长=0.5s", _log.ToString());
            Click("雪山");
            Click("确认更改状态");
            SteamFriends.SetRichPresence("steam_display", "#Status_Shore");
            // While a custom mode is applied, the game's own write of steam_display is overridden.
            Assert.Equal("#Status_Alpine", Presence("steam_display"));

            Stop();
            // An empty GUI frame clears what the last OnGUI drew, which shows that no menu is
            // drawn after OnDestroy.
            GUI.Frame(() => { });
            Assert.False(MenuOpen);
            SteamFriends.SetRichPresence("steam_display", "#Status_Shore");
            Assert.Equal("#Status_Shore", Presence("steam_display"));
        }

        [Fact]
        public void ConfigFileSetsTheKeyAndDurationAndOutOfRangeDurationKeepsTheDefault()
        {
            Start("# menu\n[General]\nMenuKey = F9\nLongPressDuration = 1.5\n");
            // F10 is no longer the menu key, and 1.2 s is shorter than the configured 1.5 s.
            Hold(KeyCode.F10, 2f);
            Hold(KeyCode.F9, 1.2f);
            Assert.False(MenuOpen);
            Hold(KeyCode.F9, 1.6f);
            Assert.True(MenuOpen);

            // A duration of 5 is out of range, so the log shows the default of 0.5 s.
            Start("[General]\nLongPressDuration = 5\n");
            Assert.Contains("按键=F10, 长按时长=0.5s", _log.ToString());
        }

        [Fact]
        public void LongPressTogglesOncePerHoldAndTapsNever()
        {
            Start();
            Cursor.visible = false;
            // A 0.3 s tap is shorter than the 0.5 s default, so the menu stays shut and the cursor
            // stays hidden.
            Hold(KeyCode.F10, 0.3f);
            Assert.False(MenuOpen);
            Assert.False(Cursor.visible);

            Input.Press(KeyCode.F10);
            // That is about 2.5 s held in one press, yet the menu toggles only once.
            for (int i = 0; i < 150; i++) Frame();
            Assert.True(MenuOpen);
            Assert.True(Cursor.visible);
            Input.Release(KeyCode.F10);
            Frame();
            // The cursor is shown again on the next frame while the menu is open, even after the
            // game hides it.
            Cursor.visible = false;
            Frame();
            Assert.True(Cursor.visible);

            Hold(KeyCode.F10, 0.6f);
            Assert.False(MenuOpen);
        }

        [Fact]
        public void MenuShowsTheKeyGridMarksTheChoiceAndMovesWithinTheScreen()
        {
            OpenMenu();
            Assert.Equal("当前模式: 还原（原生状态）", GUI.Drawn[2].Text);
            var buttonRows = GUI.Drawn.Where(c => c.Kind == "Button").GroupBy(c => c.Row).Select(r => r.Count()).ToArray();
            // A grid of five rows of three choices, then a single button, then a row of two.
            Assert.Equal(new[] { 3, 3, 3, 3, 3, 1, 2 }, buttonRows);
            Assert.Equal(3, GUI.Drawn.Count(c => c.Kind == "TextField"));

            Click("火山");
            // The chosen button gets its own style, and unchosen buttons share one.
            Assert.NotSame(Find("方山").Style, Find("火山").Style);
            Assert.Same(Find("方山").Style, Find("PEAK").Style);
            // Choosing alone sends nothing; only confirming applies it.
            Assert.Equal("#Status_Airport", Presence("steam_display"));

            Rect start = GUI.Drawn[0].Rect;
            GUI.Drag(30f, 40f);
            Frame();
            Assert.Equal((start.x + 30f, start.y + 40f), (GUI.Drawn[0].Rect.x, GUI.Drawn[0].Rect.y));
            Screen.width = 1000;
            Screen.height = 480;
            Frame();
            // After the screen shrinks, the window is pulled back inside it on the next frame.
            Assert.Equal((710f, 20f), (GUI.Drawn[0].Rect.x, GUI.Drawn[0].Rect.y));

            Hold(KeyCode.F10, 0.6f);
            Hold(KeyCode.F10, 0.6f);
            Assert.Equal((680f, 20f), (GUI.Drawn[0].Rect.x, GUI.Drawn[0].Rect.y));
        }

        [Fact]
        public void CustomStatusRewritesEachKeyAndKeepsTheGameValuesForEmptyChoices()
        {
            OpenMenu();
            Type(1, "Room A");
            Type(2, "3");
            Type(3, "8");
            Click("雪山");
            Click("确认更改状态");
            Assert.Equal("当前模式: 自定义状态", GUI.Drawn[2].Text);
            // The second field sets both players and steam_player_group_size.
            Assert.Equal(("#Status_Alpine", "Room A", "3", "3", "8"), (Presence("steam_display"), Presence("steam_player_group"),
                Presence("players"), Presence("steam_player_group_size"), Presence("max_players")));
            SteamFriends.ClearRichPresence();
            // No frame runs between the clear and the check, so the applied status is sent again
            // during the clear itself.
            Assert.Equal("#Status_Alpine", Presence("steam_display"));

            Click("PEAK");
            Click("确认更改状态");
            // The PEAK choice removes steam_display rather than setting it.
            Assert.Null(Presence("steam_display"));

            Click("（不修改）");
            Type(1, "");
            Click("确认更改状态");
            // The no-change choice and an empty group field fall back to the game's values, while
            // players keeps the custom 3.
            Assert.Equal(("#Status_Airport", "r1", "3"), (Presence("steam_display"), Presence("steam_player_group"), Presence("players")));
        }

        [Fact]
        public void RestoreBringsBackTheGameValues()
        {
            OpenMenu();
            Type(1, "Room A");
            Click("雪山");
            Click("确认更改状态");
            Click("还原状态");
            Assert.Equal(_gameValues, SteamFriends.Presence);
        }

        [Fact]
        public void ClearEmptiesThePresenceAndDropsTheGameUpdatesUntilAnotherMode()
        {
            OpenMenu();
            Click("清空状态");
            // Clear mode drops the game's own update, so friends see nothing.
            _game.SetRichPresence("players", "5");
            Assert.Empty(SteamFriends.Presence);

            Click("还原状态");
            // Restoring resends the game's latest values, including the update made while cleared.
            Assert.Equal("5", Presence("players"));
        }

        [Fact]
        public void ThemeDrawsARoundedEdgedBackgroundAndUsesAnInstalledCjkFont()
        {
            OpenMenu();
            Texture2D background = GUI.Drawn[0].Style.normal.background;
            // A transparent corner pixel and distinct colors at the edge and just inside show the
            // rounded, bordered background.
            Assert.Equal(0f, background.GetPixel(0, 0).a);
            Color edge = background.GetPixel(0, 32), inside = background.GetPixel(1, 32);
            Assert.Equal((0.23f, 0.25f, 0.31f, 1f), (edge.r, edge.g, edge.b, edge.a));
            Assert.Equal((0.08f, 0.09f, 0.11f, 0.97f), (inside.r, inside.g, inside.b, inside.a));
            // Every control after the window uses the installed CJK font.
            Assert.All(GUI.Drawn.Skip(1), c => Assert.Equal("Noto Sans SC", c.Style.font?.name));
        }

        [Fact]
        public void ApplyingAModeWithoutThePresenceServiceResendsNothing()
        {
            OpenMenu();
            // Without the service there is nothing to resend, so players stays removed and nothing
            // is written to standard error or logged as a failure.
            GameHandler.RegisterService<RichPresenceService>(null);
            SteamFriends.SetRichPresence("players", null);
            TextWriter stderr = Console.Error;
            var error = new StringWriter();
            Console.SetError(error);
            Click("确认更改状态");
            Click("还原状态");
            Console.SetError(stderr);
            Assert.Null(Presence("players"));
            Assert.Equal("", error.ToString());
            Assert.DoesNotContain("失败", _log.ToString());
        }
    }
}
