/*
 * Binds the two settings the plugin reads each frame: the key held to open the menu and how long
 * it must be held. Init must run before Plugin.Update reads either entry.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace SteamStatusSpoof
{
    internal static class ModConfig
    {
        public static ConfigEntry<KeyCode> MenuKey;
        public static ConfigEntry<float> LongPressDuration;

        public static void Init(ConfigFile cfg)
        {
            MenuKey = cfg.Bind(
                "General",
                "MenuKey",
                KeyCode.F10,
                new ConfigDescription("长按打开菜单的按键"));

            // Defaults to half a second; the range limits the value to between 0.1 and 3 seconds.
            LongPressDuration = cfg.Bind(
                "General",
                "LongPressDuration",
                0.5f,
                new ConfigDescription(
                    "长按触发时长（秒）",
                    new AcceptableValueRange<float>(0.1f, 3.0f)));
        }
    }
}
