/*
 * Holds the shared spoofing state: the mode read by the Harmony prefixes and the menu, and the
 * custom strings the menu edits. ApplyCustom and Restore switch mode and then call Dirty on the
 * game's rich presence service. Clear switches mode and clears Steam presence directly, and the
 * patched SetRichPresence then drops every call until another mode is chosen.
 */
using BepInEx.Logging;
using Steamworks;
using System;
using UnityEngine;

namespace SteamStatusSpoof
{
    internal enum StatusMode
    {
        Restore,
        Custom,
        Clear,
    }

    internal static class StatusState
    {
        /// <summary>
        /// Starts in Restore, so the game's own presence passes through unchanged until another
        /// mode is chosen.
        /// </summary>
        public static StatusMode CurrentMode { get; private set; } = StatusMode.Restore;

        /// <summary>
        /// An empty string means leave the game's value. The count defaults 1 and 4 are sent once
        /// Custom mode is applied.
        /// </summary>
        public static string CustomDisplayKey { get; set; } = "";
        public static string CustomPlayerGroup { get; set; } = "";
        public static string CustomPlayers { get; set; } = "1";
        public static string CustomMaxPlayers { get; set; } = "4";

        public static double LastApplyTime { get; private set; } = 0.0;

        /// <summary>
        /// The menu stores Key and the prefix turns it into the display value. The empty first
        /// entry leaves steam_display untouched, and PEAK sends an empty value. Label is only shown
        /// on the grid buttons.
        /// </summary>
        public static readonly (string Key, string Label)[] DisplayKeys = new[]
        {
            ("", "（不修改）"),
            ("PEAK", "PEAK"),
            ("Status_MainMenu", "主菜单"),
            ("Status_Airport", "机场"),
            ("Status_Shore", "海岸"),
            ("Status_Tropics", "雨林"),
            ("Status_Alpine", "雪山"),
            ("Status_Mesa", "方山"),
            ("Status_Caldera", "火山"),
            ("Status_Kiln", "熔炉"),
            ("Status_Peak", "顶峰"),
            ("Status_Roots", "根系"),
            ("Status_Gloom", "幽暗"),
            ("Status_Citadel", "城堡"),
            ("Status_Nadir", "谷底"),
        };

        private static ManualLogSource _log;
        public static void InitLog(ManualLogSource log) { _log = log; }
        /// <summary>
        /// Writes at Info level and does nothing until InitLog has set the source.
        /// </summary>
        public static void LogDebug(string msg) { _log?.LogInfo(msg); }

        public static void ApplyCustom()
        {
            CurrentMode = StatusMode.Custom;
            LastApplyTime = Time.realtimeSinceStartup;
            LogDebug($"[Steam状态伪装] ApplyCustom: DisplayKey='{CustomDisplayKey}', PlayerGroup='{CustomPlayerGroup}', Players='{CustomPlayers}', MaxPlayers='{CustomMaxPlayers}'");
            // Mode is set before the refresh, because any SetRichPresence calls that follow go
            // through the prefix, which reads CurrentMode.
            TryTriggerRefresh();
        }

        public static void Restore()
        {
            CurrentMode = StatusMode.Restore;
            LastApplyTime = Time.realtimeSinceStartup;
            TryTriggerRefresh();
        }

        public static void Clear()
        {
            CurrentMode = StatusMode.Clear;
            LastApplyTime = Time.realtimeSinceStartup;
            try
            {
                // The ClearRichPresence prefix lets this call through because the mode is already
                // Clear rather than Custom.
                SteamFriends.ClearRichPresence();
            }
            catch (Exception e)
            {
                _log?.LogWarning($"[Steam状态伪装] 清空状态失败: {e.Message}");
            }
        }

        private static void TryTriggerRefresh()
        {
            try
            {
                // Calls Dirty on the game's RichPresenceService. A null service is skipped, and
                // any exception is logged as a warning instead of reaching the menu.
                var service = GameHandler.GetService<RichPresenceService>();
                service?.Dirty();
            }
            catch (Exception e)
            {
                _log?.LogWarning($"[Steam状态伪装] 触发状态刷新失败: {e.Message}");
            }
        }
    }
}
