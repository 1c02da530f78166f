/*
 * Harmony prefixes on the Steamworks SteamFriends rich presence calls let StatusState decide what
 * reaches Steam. In Clear mode every SetRichPresence call is dropped. In Custom mode the value of
 * selected keys is replaced before the original runs, and ClearRichPresence is skipped so the
 * replaced values stay. In Restore mode both calls pass through unchanged.
 */
using HarmonyLib;

namespace SteamStatusSpoof
{
    [HarmonyPatch(typeof(Steamworks.SteamFriends), nameof(Steamworks.SteamFriends.SetRichPresence))]
    public static class SetRichPresencePatch
    {
        /// <summary>
        /// Returning false skips the original Steam call, and returning true lets it run with the
        /// possibly rewritten ref value. An empty custom field leaves the game's value in place:
        /// with CustomPlayerGroup set to "", steam_player_group is sent as the game gave it.
        /// </summary>
        public static bool Prefix(ref string pchKey, ref string pchValue)
        {
            StatusMode mode = StatusState.CurrentMode;

            if (mode == StatusMode.Clear) return false;

            if (mode == StatusMode.Custom)
            {
                if (pchKey == "steam_display")
                {
                    // The PEAK entry sends an empty display value. Any other non-empty key gets a
                    // leading '#', so Status_Alpine is sent as '#Status_Alpine'.
                    if (StatusState.CustomDisplayKey == "PEAK")
                    {
                        StatusState.LogDebug("[Steam状态伪装] 拦截 steam_display: 原值='" + pchValue + "' → 新值='' (PEAK 兜底)");
                        pchValue = "";
                    }
                    else if (!string.IsNullOrEmpty(StatusState.CustomDisplayKey))
                    {
                        StatusState.LogDebug("[Steam状态伪装] 拦截 steam_display: 原值='" + pchValue + "' → 新值='#" + StatusState.CustomDisplayKey + "'");
                        pchValue = "#" + StatusState.CustomDisplayKey;
                    }
                }
                else if (pchKey == "steam_player_group" && !string.IsNullOrEmpty(StatusState.CustomPlayerGroup))
                {
                    StatusState.LogDebug("[Steam状态伪装] 拦截 steam_player_group: 原值='" + pchValue + "' → 新值='" + StatusState.CustomPlayerGroup + "'");
                    pchValue = StatusState.CustomPlayerGroup;
                }
                else if ((pchKey == "players" || pchKey == "steam_player_group_size") && !string.IsNullOrEmpty(StatusState.CustomPlayers))
                {
                    StatusState.LogDebug("[Steam状态伪装] 拦截 " + pchKey + ": 原值='" + pchValue + "' → 新值='" + StatusState.CustomPlayers + "'");
                    pchValue = StatusState.CustomPlayers;
                }
                else if (pchKey == "max_players" && !string.IsNullOrEmpty(StatusState.CustomMaxPlayers))
                {
                    StatusState.LogDebug("[Steam状态伪装] 拦截 max_players: 原值='" + pchValue + "' → 新值='" + StatusState.CustomMaxPlayers + "'");
                    pchValue = StatusState.CustomMaxPlayers;
                }
            }

            return true;
        }
    }

    [HarmonyPatch(typeof(Steamworks.SteamFriends), nameof(Steamworks.SteamFriends.ClearRichPresence))]
    public static class ClearRichPresencePatch
    {
        public static bool Prefix()
        {
            StatusMode mode = StatusState.CurrentMode;
            // In Custom mode the game's clears are blocked so the values set earlier stay visible.
            // StatusState.Clear reaches Steam because it switches to Clear mode first.
            if (mode == StatusMode.Custom) return false;
            return true;
        }
    }
}
