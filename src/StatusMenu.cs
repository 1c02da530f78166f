/*
 * Draws the draggable IMGUI window that edits StatusState and switches its mode. Plugin toggles
 * visibility on a long press, calls Tick each frame and calls Draw from OnGUI. Draw builds the
 * theme on first use, clamps the window on screen, then DrawWindow lays out the key grid, the text
 * fields and the apply, restore and clear buttons. Field edits are written straight into
 * StatusState but only reach Steam in Custom mode, which ApplyCustom enters.
 */
using System;
using UnityEngine;

namespace SteamStatusSpoof
{
    internal sealed class StatusMenu
    {
        /// <summary>
        /// Starts 320 px from the right edge and 60 px down, sized 290 by 460. Screen.width is read
        /// when the class is first initialized.
        /// </summary>
        private static Rect _rect = new Rect(Screen.width - 320f, 60f, 290f, 460f);
        private const int WindowId = 61800;
        private static bool _visible = false;

        public static void Toggle()
        {
            _visible = !_visible;
            // Closing resets the position, so a dragged window reopens at the default spot.
            if (!_visible)
            {
                _rect = new Rect(Screen.width - 320f, 60f, 290f, 460f);
            }
            UpdateCursor();
        }

        public static void Close()
        {
            _visible = false;
            UpdateCursor();
        }

        /// <summary>每帧调用，确保菜单打开时鼠标可见</summary>
        public static void Tick()
        {
            UpdateCursor();
        }

        /// <summary>
        /// Only ever shows the cursor. Closing does not hide it again, so the game decides that.
        /// </summary>
        private static void UpdateCursor()
        {
            if (_visible)
            {
                if (!Cursor.visible) Cursor.visible = true;
            }
        }

        public static void Draw()
        {
            if (!_visible) return;

            try
            {
                StatusMenuTheme.Build();

                // Keeps the whole window on screen after drags or resolution changes. Max(0, ...)
                // prevents an inverted range when the screen is smaller than the window and pins
                // it at 0 instead.
                _rect.x = Mathf.Clamp(_rect.x, 0f, Mathf.Max(0f, Screen.width - _rect.width));
                _rect.y = Mathf.Clamp(_rect.y, 0f, Mathf.Max(0f, Screen.height - _rect.height));

                // GUI.Window returns the dragged rect, and storing it keeps the position across
                // frames.
                _rect = GUI.Window(WindowId, _rect, DrawWindow, GUIContent.none, StatusMenuTheme.WindowStyle);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("[Steam状态伪装] 菜单绘制异常: " + e);
            }
        }

        private static void DrawWindow(int id)
        {
            // These labels use fixed rects inside the title area. The layout below starts at the
            // window's 12 px top padding, so its first space clears the labels' 42 px plus 8 px.
            GUI.Label(new Rect(0, 0, _rect.width, 22), "Steam 状态伪装", StatusMenuTheme.LabelStyle);

            StatusMode mode = StatusState.CurrentMode;
            string modeName = mode == StatusMode.Custom ? "自定义状态"
                            : mode == StatusMode.Restore ? "还原（原生状态）"
                            : "已清空";
            GUI.Label(new Rect(0, 24, _rect.width, 18), "当前模式: " + modeName, StatusMenuTheme.ModeStyle);

            GUILayout.Space(38);
            GUILayout.Label("自定义显示状态", StatusMenuTheme.LabelStyle);

            GUILayout.BeginVertical();
            // Lays out three keys per row. The 15 entries make five full rows, and the inner bound
            // stops a shorter last row from indexing past the array.
            for (int r = 0, total = StatusState.DisplayKeys.Length; r < total; r += 3)
            {
                GUILayout.BeginHorizontal();
                for (int c = 0; c < 3 && r + c < total; c++)
                {
                    var item = StatusState.DisplayKeys[r + c];
                    string label = item.Label;
                    // The selected key uses ButtonStyle and the rest use the darker grid style.
                    // Clicking only stores the key and does not apply it.
                    GUIStyle btnStyle = StatusState.CustomDisplayKey == item.Key
                        ? StatusMenuTheme.ButtonStyle
                        : StatusMenuTheme.GridButtonStyle;
                    if (GUILayout.Button(label, btnStyle, GUILayout.Height(26f)))
                    {
                        StatusState.CustomDisplayKey = item.Key;
                    }
                }
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();

            GUILayout.Label("房间名", StatusMenuTheme.LabelStyle);
            // Assigning each frame's TextField result writes keystrokes directly into StatusState.
            // The count fields are plain strings and are not parsed as numbers here.
            StatusState.CustomPlayerGroup = GUILayout.TextField(StatusState.CustomPlayerGroup, StatusMenuTheme.TextFieldStyle);

            GUILayout.Label("当前人数", StatusMenuTheme.LabelStyle);
            StatusState.CustomPlayers = GUILayout.TextField(StatusState.CustomPlayers, StatusMenuTheme.IntFieldStyle);

            GUILayout.Label("人数上限", StatusMenuTheme.LabelStyle);
            StatusState.CustomMaxPlayers = GUILayout.TextField(StatusState.CustomMaxPlayers, StatusMenuTheme.IntFieldStyle);

            GUILayout.Space(8);
            // Applies Custom mode with whatever the fields hold at the moment of the click.
            if (GUILayout.Button("确认更改状态", StatusMenuTheme.ActionButtonStyle))
            {
                StatusState.ApplyCustom();
            }

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("还原状态", StatusMenuTheme.RestoreButtonStyle))
            {
                StatusState.Restore();
            }
            if (GUILayout.Button("清空状态", StatusMenuTheme.ClearButtonStyle))
            {
                StatusState.Clear();
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(4);
            GUILayout.Label("Steam 富存在约 5 秒节流，频繁操作可能不生效", StatusMenuTheme.HintStyle);
            GUILayout.Label("留空字段则使用游戏原生值", StatusMenuTheme.HintStyle);
            GUILayout.Label("点击本地化键按钮切换显示文本", StatusMenuTheme.HintStyle);

            // Only the 22 px title strip is a drag handle. It is placed after the controls, so
            // they get their input first.
            GUI.DragWindow(new Rect(0, 0, _rect.width, 22f));
        }
    }
}
