// Stand-in for the Steam client's SteamFriends, which does not run here: it keeps the rich presence
// that friends would see. Harmony binds the plug-in's prefix to the parameters by name, and no caller
// may inline these methods past the patch.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Steamworks
{
    public static class SteamFriends
    {
        private static readonly SortedDictionary<string, string> _presence = new SortedDictionary<string, string>(StringComparer.Ordinal);

        /// <summary>What friends see now, for the host to print.</summary>
        public static IReadOnlyDictionary<string, string> Presence => _presence;

        /// <summary>An empty or null value removes the key.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            if (string.IsNullOrEmpty(pchValue)) _presence.Remove(pchKey);
            else _presence[pchKey] = pchValue;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ClearRichPresence()
        {
            _presence.Clear();
        }
    }
}
