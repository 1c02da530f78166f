/*
 * Wires up configuration, logging and the Harmony patches in Awake. Each frame it turns a long
 * press of the configured key into one menu toggle, and it forwards frame and GUI callbacks to
 * StatusMenu. OnDestroy closes the menu and removes the patches.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Reflection;
using UnityEngine;

namespace SteamStatusSpoof
{
    /// <summary>
    /// The plugin id doubles as the Harmony id, so UnpatchAll(GUID) removes only the patches registered
    /// under it.
    /// </summary>
    [BepInPlugin(PluginInfo.GUID, PluginInfo.Name, PluginInfo.Version)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Static so OnDestroy can unpatch with the same instance that Awake created.
        /// </summary>
        private static Harmony _harmony;

        // 长按检测状态
        private static float _pressStart = 0f;
        private static bool _longPressTriggered = false;

        private void Awake()
        {
            // Config must be bound before Update reads it, and the log must be set before any
            // patched call logs through StatusState.
            ModConfig.Init(Config);
            StatusState.InitLog(Logger);

            _harmony = new Harmony(PluginInfo.GUID);
            try
            {
                // A patching exception is logged and loading continues, so the menu still appears.
                _harmony.PatchAll(Assembly.GetExecutingAssembly());
            }
            catch (Exception e)
            {
                Logger.LogError("[Steam状态伪装] Harmony 补丁挂载失败: " + e);
            }

            Logger.LogInfo("[Steam状态伪装] v" + PluginInfo.Version + " 已加载");
            Logger.LogInfo("[Steam状态伪装] 按键=" + ModConfig.MenuKey.Value
                + ", 长按时长=" + ModConfig.LongPressDuration.Value + "s");
        }

        private void Update()
        {
            KeyCode menuKey = ModConfig.MenuKey.Value;
            float longPressDuration = ModConfig.LongPressDuration.Value;

            if (Input.GetKeyDown(menuKey))
            {
                _pressStart = Time.unscaledTime;
                _longPressTriggered = false;
            }

            // Fires once per press: with the default 0.5 s, the menu toggles after half a second
            // of holding, and the flag blocks further toggles until key-up, so a 3 s hold flips it
            // only once. Unscaled time keeps the timing working while the game is paused or
            // slowed.
            if (Input.GetKey(menuKey) && !_longPressTriggered
                && (Time.unscaledTime - _pressStart) >= longPressDuration)
            {
                Logger.LogInfo("[Steam状态伪装] 长按触发，切换菜单");
                StatusMenu.Toggle();
                _longPressTriggered = true;
            }

            if (Input.GetKeyUp(menuKey))
            {
                _pressStart = 0f;
                _longPressTriggered = false;
            }

            // Runs every frame, not only on toggle, so the cursor is forced visible for as long as
            // the menu is open.
            StatusMenu.Tick();
        }

        private void OnGUI()
        {
            StatusMenu.Draw();
        }

        private void OnDestroy()
        {
            StatusMenu.Close();
            // Exceptions while unpatching at shutdown are swallowed.
            try { _harmony?.UnpatchAll(PluginInfo.GUID); }
            catch { }
        }
    }
}
