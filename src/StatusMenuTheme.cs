/*
 * Builds, on first draw only, the font, textures and GUIStyle objects that StatusMenu uses. It
 * looks for an installed CJK-capable OS font so the Chinese labels render. It then generates a
 * rounded dark panel texture for the window and small solid textures for button states, copies
 * Unity's default skin styles and overrides colours, sizes and padding. Build reads GUI.skin, so
 * it has to run inside OnGUI; StatusMenu.Draw calls it before any style is used.
 */
using UnityEngine;

namespace SteamStatusSpoof
{
    internal static class StatusMenuTheme
    {
        /// <summary>
        /// Set at the very start, so the body runs at most once even if a later step throws.
        /// </summary>
        private static bool _built = false;

        /// <summary>
        /// Null when no candidate is installed or loading fails, in which case each style keeps the
        /// skin's default font.
        /// </summary>
        public static Font Font;
        public static GUIStyle WindowStyle;
        public static GUIStyle LabelStyle;
        public static GUIStyle TextFieldStyle;
        public static GUIStyle IntFieldStyle;
        public static GUIStyle ButtonStyle;
        public static GUIStyle ActionButtonStyle;
        public static GUIStyle RestoreButtonStyle;
        public static GUIStyle ClearButtonStyle;
        public static GUIStyle GridButtonStyle;
        public static GUIStyle HintStyle;
        public static GUIStyle ModeStyle;

        public static void Build()
        {
            if (_built) return;
            _built = true;

            // 尝试加载系统 CJK 字体
            try
            {
                // Candidates are tried in order, and the first one that is installed and loads at
                // size 13 wins. A null OS font list skips all of them.
                string[] installedFonts = Font.GetOSInstalledFontNames();
                string[] cjkCandidates = {
                    "Microsoft YaHei UI", "Microsoft YaHei", "微软雅黑",
                    "Noto Sans SC", "SimHei"
                };
                foreach (var name in cjkCandidates)
                {
                    if (installedFonts != null && System.Array.IndexOf(installedFonts, name) >= 0)
                    {
                        Font = Font.CreateDynamicFontFromOSFont(name, 13);
                        if (Font != null)
                        {
                            // HideAndDontSave keeps the font out of the hierarchy and stops Unity
                            // unloading it as unused. The generated textures get the same flag.
                            Font.hideFlags = HideFlags.HideAndDontSave;
                            break;
                        }
                    }
                }
            }
            catch { }

            // 圆角背景纹理
            var roundedBg = CreateRoundedBg(64, 0.08f, 0.09f, 0.11f, 0.97f, 0.23f, 0.25f, 0.31f, 10f);

            // A fresh style instead of a skin copy, so the window draws only the generated panel.
            // All four states share that texture, so the panel looks the same on hover and focus.
            WindowStyle = new GUIStyle();
            WindowStyle.normal.background = roundedBg;
            WindowStyle.hover.background = roundedBg;
            WindowStyle.active.background = roundedBg;
            WindowStyle.focused.background = roundedBg;
            WindowStyle.normal.textColor = new Color(0.91f, 0.918f, 0.937f);
            WindowStyle.hover.textColor = new Color(0.91f, 0.918f, 0.937f);
            WindowStyle.active.textColor = new Color(0.91f, 0.918f, 0.937f);
            WindowStyle.focused.textColor = new Color(0.91f, 0.918f, 0.937f);
            // The 12 px top padding is where the menu's layout starts, below the title labels.
            WindowStyle.padding = new RectOffset(12, 12, 12, 12);
            // A 12 px nine-slice border covers the texture's 10 px corner radius plus its edge, so
            // only the middle stretches and the corners stay round at 290 by 460.
            WindowStyle.border = new RectOffset(12, 12, 12, 12);

            // Copying a GUI.skin style keeps its default backgrounds and states; only the fields
            // set below change.
            LabelStyle = new GUIStyle(GUI.skin.label);
            LabelStyle.fontSize = 12;
            LabelStyle.normal.textColor = new Color(0.65f, 0.68f, 0.73f);
            LabelStyle.margin = new RectOffset(0, 0, 0, 2);
            if (Font != null) LabelStyle.font = Font;

            TextFieldStyle = new GUIStyle(GUI.skin.textField);
            TextFieldStyle.fontSize = 12;
            TextFieldStyle.normal.textColor = new Color(0.91f, 0.918f, 0.937f);
            TextFieldStyle.padding = new RectOffset(6, 6, 4, 4);
            TextFieldStyle.margin = new RectOffset(0, 0, 2, 0);
            if (Font != null) TextFieldStyle.font = Font;

            // Same settings as TextFieldStyle; used only by the two count fields.
            IntFieldStyle = new GUIStyle(GUI.skin.textField);
            IntFieldStyle.fontSize = 12;
            IntFieldStyle.normal.textColor = new Color(0.91f, 0.918f, 0.937f);
            IntFieldStyle.padding = new RectOffset(6, 6, 4, 4);
            IntFieldStyle.margin = new RectOffset(0, 0, 2, 0);
            if (Font != null) IntFieldStyle.font = Font;

            // Keeps the skin's default button background. The grid uses it for the selected key,
            // so it stands apart from the flat GridButtonStyle.
            ButtonStyle = new GUIStyle(GUI.skin.button);
            ButtonStyle.fontSize = 11;
            ButtonStyle.normal.textColor = new Color(0.91f, 0.918f, 0.937f);
            ButtonStyle.hover.textColor = new Color(0.91f, 0.918f, 0.937f);
            ButtonStyle.padding = new RectOffset(8, 8, 4, 4);
            ButtonStyle.margin = new RectOffset(0, 2, 0, 2);
            if (Font != null) ButtonStyle.font = Font;

            ActionButtonStyle = new GUIStyle(GUI.skin.button);
            ActionButtonStyle.fontSize = 12;
            // Dark text on the amber background, while the other buttons use light text.
            ActionButtonStyle.normal.textColor = new Color(0.12f, 0.13f, 0.16f);
            ActionButtonStyle.hover.textColor = new Color(0.12f, 0.13f, 0.16f);
            ActionButtonStyle.active.textColor = new Color(0.12f, 0.13f, 0.16f);
            // Each state gets its own 2x2 texture: the hover colour is lighter and the pressed
            // colour darker than normal. The same pattern follows for the restore, clear and grid
            // buttons.
            ActionButtonStyle.normal.background = MakeSolidTexture(new Color(1f, 0.788f, 0.298f));
            ActionButtonStyle.hover.background = MakeSolidTexture(new Color(1f, 0.83f, 0.4f));
            ActionButtonStyle.active.background = MakeSolidTexture(new Color(0.9f, 0.7f, 0.2f));
            ActionButtonStyle.padding = new RectOffset(12, 12, 6, 6);
            ActionButtonStyle.margin = new RectOffset(0, 2, 0, 2);
            if (Font != null) ActionButtonStyle.font = Font;

            RestoreButtonStyle = new GUIStyle(GUI.skin.button);
            RestoreButtonStyle.fontSize = 12;
            RestoreButtonStyle.normal.textColor = new Color(0.91f, 0.918f, 0.937f);
            RestoreButtonStyle.hover.textColor = new Color(0.91f, 0.918f, 0.937f);
            RestoreButtonStyle.normal.background = MakeSolidTexture(new Color(0.18f, 0.45f, 0.35f));
            RestoreButtonStyle.hover.background = MakeSolidTexture(new Color(0.22f, 0.55f, 0.42f));
            RestoreButtonStyle.active.background = MakeSolidTexture(new Color(0.15f, 0.38f, 0.3f));
            RestoreButtonStyle.padding = new RectOffset(12, 12, 6, 6);
            RestoreButtonStyle.margin = new RectOffset(0, 2, 0, 2);
            if (Font != null) RestoreButtonStyle.font = Font;

            ClearButtonStyle = new GUIStyle(GUI.skin.button);
            ClearButtonStyle.fontSize = 12;
            ClearButtonStyle.normal.textColor = new Color(0.91f, 0.918f, 0.937f);
            ClearButtonStyle.hover.textColor = new Color(0.91f, 0.918f, 0.937f);
            ClearButtonStyle.normal.background = MakeSolidTexture(new Color(0.55f, 0.2f, 0.2f));
            ClearButtonStyle.hover.background = MakeSolidTexture(new Color(0.65f, 0.25f, 0.25f));
            ClearButtonStyle.active.background = MakeSolidTexture(new Color(0.45f, 0.15f, 0.15f));
            ClearButtonStyle.padding = new RectOffset(12, 12, 6, 6);
            // No right margin, because the clear button ends its row after the restore button.
            ClearButtonStyle.margin = new RectOffset(0, 0, 0, 2);
            if (Font != null) ClearButtonStyle.font = Font;

            // The window's content width is 290 minus 2 × 12 padding, 266 px, shared by three grid
            // buttons per row with 1 px margins.
            GridButtonStyle = new GUIStyle(GUI.skin.button);
            GridButtonStyle.fontSize = 11;
            GridButtonStyle.normal.textColor = new Color(0.82f, 0.85f, 0.9f);
            GridButtonStyle.normal.background = MakeSolidTexture(new Color(0.16f, 0.17f, 0.21f));
            GridButtonStyle.hover.background = MakeSolidTexture(new Color(0.22f, 0.23f, 0.28f));
            GridButtonStyle.active.background = MakeSolidTexture(new Color(0.3f, 0.31f, 0.38f));
            GridButtonStyle.padding = new RectOffset(4, 4, 3, 3);
            GridButtonStyle.margin = new RectOffset(1, 1, 1, 1);
            GridButtonStyle.alignment = TextAnchor.MiddleCenter;
            if (Font != null) GridButtonStyle.font = Font;

            HintStyle = new GUIStyle(GUI.skin.label);
            HintStyle.fontSize = 10;
            HintStyle.normal.textColor = new Color(0.47f, 0.5f, 0.55f);
            // Word wrap lets the long hints break within the window width instead of overflowing.
            HintStyle.wordWrap = true;
            if (Font != null) HintStyle.font = Font;

            ModeStyle = new GUIStyle(GUI.skin.label);
            ModeStyle.fontSize = 11;
            // Uses the same amber as the confirm button's normal background.
            ModeStyle.normal.textColor = new Color(1f, 0.788f, 0.298f);
            ModeStyle.alignment = TextAnchor.MiddleCenter;
            if (Font != null) ModeStyle.font = Font;
        }

        /// <summary>
        /// Fills a size-by-size texture with a rounded rectangle: inner pixels get the fill colour,
        /// a ring about one pixel wide along the outline gets the edge colour, and pixels beyond
        /// the rounded corners become transparent, with half-pixel antialiasing. The window calls
        /// it with size 64 and radius 10.
        /// </summary>
        private static Texture2D CreateRoundedBg(int size, float fr, float fg, float fb, float fa, float er, float eg, float eb, float radius)
        {
            Texture2D tex = new Texture2D(size, size, TextureFormat.ARGB32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.filterMode = FilterMode.Bilinear;
            tex.hideFlags = HideFlags.HideAndDontSave;

            Color fill = new Color(fr, fg, fb, fa);
            Color edge = new Color(er, eg, eb, 1);

            Color[] colors = new Color[size * size];
            float r = Mathf.Max(0.001f, radius);
            float edgeOuter = r;
            float edgeInner = Mathf.Max(0f, r - 1f);

            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    float px = x + 0.5f;
                    float py = y + 0.5f;
                    // Measures how far the pixel centre lies outside the central band from r to
                    // size minus r, and is zero inside it. With size 64 and r 10, x 0 gives px 0.5
                    // and dx 9.5, while x 30 gives 0.
                    float dx = Mathf.Max(0f, Mathf.Max(edgeOuter - px, px - (size - edgeOuter)));
                    float dy = Mathf.Max(0f, Mathf.Max(edgeOuter - py, py - (size - edgeOuter)));
                    // Straight-edge pixels have only dx or dy nonzero, so dist is that single
                    // value. Corner pixels combine both into a true circular distance.
                    float dist = Mathf.Sqrt(dx * dx + dy * dy);

                    // For x 0 at mid-height, dist 9.5 gives alphaMask clamp(10 − 9.5 + 0.5) = 1
                    // and edgeMask clamp(9 − 9.5 + 0.5) = 0, a fully opaque edge pixel. x 1 gives
                    // dist 8.5 and edgeMask 1, pure fill. The corner pixel (0,0) has dist about
                    // 13.4 and alpha 0.
                    float alphaMask = Mathf.Clamp01(edgeOuter - dist + 0.5f);
                    float edgeMask = Mathf.Clamp01(edgeInner - dist + 0.5f);
                    // Lerp gives the edge colour at edgeMask 0 and the fill at 1. The edge alpha
                    // is 1 and the fill alpha 0.97, and the result's alpha is then scaled by
                    // alphaMask to cut the corners.
                    Color c = Color.Lerp(edge, fill, edgeMask);
                    c.a *= alphaMask;
                    colors[y * size + x] = c;
                }
            }

            tex.SetPixels(colors);
            // Uploads the pixels; the two false arguments skip mipmap generation and keep the
            // texture readable.
            tex.Apply(false, false);
            return tex;
        }

        /// <summary>
        /// A 2x2 single-colour texture with point filtering, so a stretched button background stays
        /// one flat colour.
        /// </summary>
        private static Texture2D MakeSolidTexture(Color c)
        {
            Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.filterMode = FilterMode.Point;
            tex.hideFlags = HideFlags.HideAndDontSave;
            Color[] px = { c, c, c, c };
            tex.SetPixels(px);
            tex.Apply(false, false);
            return tex;
        }
    }
}
