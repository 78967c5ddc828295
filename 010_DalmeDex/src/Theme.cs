/*
 * Builds the WPF brushes the UI binds to, deriving most of them from the colors of the McTheme
 * that McContext.GetTheme() returns. All brush state lives in static fields: field initializers
 * compute it once when the type loads, and UpdateThemeColors recomputes it later. The shared
 * instance from ThemeProvider publishes the brushes through properties whose setters raise
 * PropertyChanged via Utils.PropertyChangedNotify. The Get* helpers form a chain: background feeds
 * grid lines, grid lines feed mouse-over and selection, selection feeds inactive selection, and
 * text feeds its inverse. Because of that chain, both field declaration order and assignment order
 * carry meaning, and each helper returns black when no theme is available.
 */
using Pelvira.AplicationServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System;
using System.Linq.Expressions;

namespace DalmeDex
{
    /// <summary>
    /// Creates one Theme at type initialization and hands it out, so every binding can subscribe to
    /// the same PropertyChanged event.
    /// </summary>
    public static class ThemeProvider
    {
        private static Theme m_theme = new Theme();
        /// <summary>
        /// Always returns the same instance. Change notifications reach only subscribers of the
        /// object whose setters run, so UpdateThemeColors should be called on this instance.
        /// </summary>
        public static Theme Theme { get { return m_theme; } }
    }

    /// <summary>
    /// Every brush field is static while the properties and the PropertyChanged event belong to the
    /// instance. Assigning a property on one instance therefore changes what all instances return,
    /// but only that instance's subscribers are notified.
    /// </summary>
    public class Theme : INotifyPropertyChanged
    {
        /// <summary>
        /// Fallback returned by the Get* helpers when m_mcTheme is null, and by
        /// ChangeSolidColorBrushOpacity when an argument is null. It must stay declared above the
        /// brush fields, whose initializers may return it.
        /// </summary>
        private static SolidColorBrush m_defaultColor = Brushes.Black;

        /// <summary>
        /// Read once at type initialization, before the brush fields whose initializers test it. It
        /// may be null, in which case those fields all receive m_defaultColor. UpdateThemeColors
        /// replaces it.
        /// </summary>
        private static McTheme m_mcTheme = McContext.GetTheme();

        // Система

        private static SolidColorBrush m_systemControlBrush = SystemColors.ControlBrush;

        private static SolidColorBrush m_systemActiveBorderBrush = SystemColors.ActiveBorderBrush;

        private static SolidColorBrush m_systemWindowTextBrush = SystemColors.WindowTextBrush;

        private static SolidColorBrush m_systemWindowInactiveTextBrush = SystemColors.GrayTextBrush;

        private static SolidColorBrush m_systemHighlightTextBrush = SystemColors.HighlightTextBrush;

        private static SolidColorBrush m_systemInactiveSelectionHighlightTextBrush = SystemColors.InactiveSelectionHighlightTextBrush;

        private static SolidColorBrush m_systemHighlightBrush = SystemColors.HighlightBrush;

        private static SolidColorBrush m_systemInactiveSelectionHighlightBrush = SystemColors.InactiveSelectionHighlightBrush;

        /// <summary>
        /// These system properties have no setter and raise no PropertyChanged, so they expose only
        /// the values captured at type initialization.
        /// </summary>
        public SolidColorBrush SystemControlBrush { get { return m_systemControlBrush; } }

        public SolidColorBrush SystemActiveBorderBrush { get { return m_systemActiveBorderBrush; } }

        public SolidColorBrush SystemWindowTextBrush { get { return m_systemWindowTextBrush; } }

        public SolidColorBrush SystemWindowInactiveTextBrush { get { return m_systemWindowInactiveTextBrush; } }

        public SolidColorBrush SystemHighlightTextBrush { get { return m_systemHighlightTextBrush; } }

        public SolidColorBrush SystemInactiveSelectionHighlightTextBrush { get { return m_systemInactiveSelectionHighlightTextBrush; } }

        public SolidColorBrush SystemHighlightBrush { get { return m_systemHighlightBrush; } }

        public SolidColorBrush SystemInactiveSelectionHighlightBrush { get { return m_systemInactiveSelectionHighlightBrush; } }

        // Многокад


        private const double m_INACTIVE_ELEMENT_OPACITY = 0.5;

        /// <summary>
        /// Static initializers run in declaration order, and several read earlier fields: grid
        /// lines read m_backgroundBrush, mouse-over and selection read m_gridLinesBrush, and
        /// mouse-over border reads m_mouseOverBrush. Likewise, inactive selection reads
        /// m_selectionBrush and the inverted text reads m_textBrush. If a field moves above its
        /// source while a theme exists, the source is still null and reading its Color throws
        /// inside the type initializer.
        /// </summary>
        private static SolidColorBrush m_backgroundBrush = GetBackgroundBrush();

        private static SolidColorBrush m_borderBrush = GetBorderBrush();

        private static SolidColorBrush m_borderBrushWithOpacityForInactiveElement = GetBorderBrushWithOpacityForInactiveElement();

        private static SolidColorBrush m_gridLinesBrush = GetGridLinesBrush();

        private static SolidColorBrush m_mouseOverBrush = GetMouseOverBrush();

        private static SolidColorBrush m_mouseOverBorderBrush = GetMouseOverBorderBrush();

        private static SolidColorBrush m_selectionBrush = GetSelectionBrush();

        private static SolidColorBrush m_inactiveSelectionBrush = GetInactiveSelectionBrush();

        private static SolidColorBrush m_selectionBrushWithOpacityForInactiveElement = GetSelectionBrushWithOpacityForInactiveElement();

        private static SolidColorBrush m_textBrush = GetTextBrush();

        private static SolidColorBrush m_textBrushWithOpacityForInactiveElement = GetTextBrushWithOpacityForInactiveElement();

        private static SolidColorBrush m_textBrushInverted = GetTextBrushInverted();

        private static SolidColorBrush m_inactiveTextBrush = GetInactiveTextBrush();

        /// <summary>
        /// Raised by the setters below only when a different brush object is assigned. The property
        /// name is taken from the lambda body by Utils.PropertyChangedNotify.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public SolidColorBrush BackgroundBrush
        {
            get
            {
                return m_backgroundBrush;
            }
            set
            {
                // SolidColorBrush does not overload !=, so this compares references, not colors.
                // Most Get* helpers build a new brush on each call, so UpdateThemeColors usually
                // raises the event even when the color is unchanged.
                if (m_backgroundBrush != value)
                {
                    m_backgroundBrush = value;

                    Utils.PropertyChangedNotify(this, () => BackgroundBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush BorderBrush
        {
            get
            {
                return m_borderBrush;
            }
            set
            {
                if (m_borderBrush != value)
                {
                    m_borderBrush = value;

                    Utils.PropertyChangedNotify(this, () => BorderBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush BorderBrushWithOpacityForInactiveElement
        {
            get
            {
                return m_borderBrushWithOpacityForInactiveElement;
            }
            set
            {
                if (m_borderBrushWithOpacityForInactiveElement != value)
                {
                    m_borderBrushWithOpacityForInactiveElement = value;

                    Utils.PropertyChangedNotify(this, () => BorderBrushWithOpacityForInactiveElement, PropertyChanged);
                }
            }
        }
        public SolidColorBrush GridLinesBrush
        {
            get
            {
                return m_gridLinesBrush;
            }
            set
            {
                if (m_gridLinesBrush != value)
                {
                    m_gridLinesBrush = value;
                    
                    Utils.PropertyChangedNotify(this, () => GridLinesBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush MouseOverBrush
        {
            get
            {
                return m_mouseOverBrush;
            }
            set
            {
                if (m_mouseOverBrush != value)
                {
                    m_mouseOverBrush = value;

                    Utils.PropertyChangedNotify(this, () => MouseOverBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush MouseOverBorderBrush
        {
            get
            {
                return m_mouseOverBorderBrush;
            }
            set
            {
                if (m_mouseOverBorderBrush != value)
                {
                    m_mouseOverBorderBrush = value;

                    Utils.PropertyChangedNotify(this, () => MouseOverBorderBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush SelectionBrush
        {
            get
            {
                return m_selectionBrush;
            }
            set
            {
                if (m_selectionBrush != value)
                {
                    m_selectionBrush = value;

                    Utils.PropertyChangedNotify(this, () => SelectionBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush InactiveSelectionBrush
        {
            get
            {
                return m_inactiveSelectionBrush;
            }
            set
            {
                if (m_inactiveSelectionBrush != value)
                {
                    m_inactiveSelectionBrush = value;

                    Utils.PropertyChangedNotify(this, () => InactiveSelectionBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush SelectionBrushWithOpacityForInactiveElement
        {
            get
            {
                return m_selectionBrushWithOpacityForInactiveElement;
            }
            set
            {
                if (m_selectionBrushWithOpacityForInactiveElement != value)
                {
                    m_selectionBrushWithOpacityForInactiveElement = value;

                    Utils.PropertyChangedNotify(this, () => SelectionBrushWithOpacityForInactiveElement, PropertyChanged);
                }
            }
        }
        public SolidColorBrush TextBrush
        {
            get
            {
                return m_textBrush;
            }
            set
            {
                if (m_textBrush != value)
                {
                    m_textBrush = value;

                    Utils.PropertyChangedNotify(this, () => TextBrush, PropertyChanged);
                }
            }
        }
        public SolidColorBrush TextBrushWithOpacityForInactiveElement
        {
            get
            {
                return m_textBrushWithOpacityForInactiveElement;
            }
            set
            {
                if (m_textBrushWithOpacityForInactiveElement != value)
                {
                    m_textBrushWithOpacityForInactiveElement = value;

                    Utils.PropertyChangedNotify(this, () => TextBrushWithOpacityForInactiveElement, PropertyChanged);
                }
            }
        }
        public SolidColorBrush TextBrushInverted
        {
            get
            {
                return m_textBrushInverted;
            }
            set
            {
                if (m_textBrushInverted != value)
                {
                    m_textBrushInverted = value;

                    Utils.PropertyChangedNotify(this, () => TextBrushInverted, PropertyChanged);
                }
            }
        }
        public SolidColorBrush InactiveTextBrush
        {
            get
            {
                return m_inactiveTextBrush;
            }
            set
            {
                if (m_inactiveTextBrush != value)
                {
                    m_inactiveTextBrush = value;

                    Utils.PropertyChangedNotify(this, () => InactiveTextBrush, PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Returns null when no theme was obtained, either at type initialization or on the last
        /// UpdateThemeColors call, so callers must treat null as unknown rather than as light.
        /// </summary>
        public bool? IsDark()
        {
            bool? result = null;
            {
                if (m_mcTheme != null)
                {
                    result = m_mcTheme.IsDark;
                }
            }
            return result;
        }

        /// <summary>
        /// Re-reads the theme and reassigns each theme-derived property through its setter, so
        /// bindings on this instance receive the new brushes. If GetTheme returns null, it stops
        /// before any assignment: the brushes keep their old values while IsDark starts returning
        /// null.
        /// </summary>
        public void UpdateThemeColors()
        {
            m_mcTheme = McContext.GetTheme();
            if (m_mcTheme == null)
            {
                return;
            }

            // Order matters because several helpers read fields instead of recomputing.
            // GetGridLinesBrush reads m_backgroundBrush; GetMouseOverBrush and GetSelectionBrush
            // read m_gridLinesBrush; GetMouseOverBorderBrush reads m_mouseOverBrush;
            // GetInactiveSelectionBrush reads m_selectionBrush. Assigning a dependent before its
            // source would derive it from the previous theme.
            BackgroundBrush = GetBackgroundBrush();
            BorderBrush = GetBorderBrush();
            BorderBrushWithOpacityForInactiveElement = GetBorderBrushWithOpacityForInactiveElement();
            GridLinesBrush = GetGridLinesBrush();
            InactiveTextBrush = GetInactiveTextBrush();
            MouseOverBrush = GetMouseOverBrush();
            MouseOverBorderBrush = GetMouseOverBorderBrush();
            SelectionBrush = GetSelectionBrush();
            InactiveSelectionBrush = GetInactiveSelectionBrush();
            // Recomputes its own inputs through GetBackgroundBrush and GetInactiveSelectionBrush,
            // which reads the m_selectionBrush field set just above.
            SelectionBrushWithOpacityForInactiveElement = GetSelectionBrushWithOpacityForInactiveElement();
            // GetTextBrush recomputes the background itself; only GetTextBrushInverted reads
            // m_textBrush, so TextBrushInverted must stay after this line.
            TextBrush = GetTextBrush();
            TextBrushWithOpacityForInactiveElement = GetTextBrushWithOpacityForInactiveElement();
            TextBrushInverted = GetTextBrushInverted();
        }

        /// <summary>
        /// Converts the theme's Background color from System.Drawing to WPF and freezes the new
        /// brush, which makes it unmodifiable and usable from any thread.
        /// </summary>
        private static SolidColorBrush GetBackgroundBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            SolidColorBrush backgroundBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    m_mcTheme.GetColor(McTheme.ThemeElement.Background)
                )
            );
            backgroundBrush.Freeze();
            return backgroundBrush;
        }

        /// <summary>
        /// Takes nothing from the theme's colors. With a theme present it returns the system
        /// ActiveBorderBrush; the theme only decides between that and the black fallback.
        /// </summary>
        private static SolidColorBrush GetBorderBrush()
        {
            if (m_mcTheme == null)
            {
                return m_defaultColor;
            }

            return SystemColors.ActiveBorderBrush;
        }

        private static SolidColorBrush GetBorderBrushWithOpacityForInactiveElement()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            SolidColorBrush backgroundBrush = GetBackgroundBrush();
            SolidColorBrush borderBrushWithOpacityForInactiveElement = GetBorderBrush();

            // Blends the system border halfway into the background. For example, background
            // (40,40,40) and border (180,180,180) give (110,110,110).
            SolidColorBrush resultBrush = ChangeSolidColorBrushOpacity(backgroundBrush, borderBrushWithOpacityForInactiveElement, m_INACTIVE_ELEMENT_OPACITY);

            resultBrush.Freeze();
            return resultBrush;
        }

        private static SolidColorBrush GetGridLinesBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }


            //как в многокаде, но чуть-чуть темнее
            float changeValue = -0.07f;
            // Darkens the background by 7% on a light theme and 17% on a dark one. A light
            // background channel of 240 becomes 240 * 0.93 = 223.2, truncated to 223.
            if (m_mcTheme.IsDark)
            {
                changeValue = -0.17f;
            }
            SolidColorBrush gridLinesBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    ChangeColorBrightness(
                        ConvertColorTypeMediaToDrawing(m_backgroundBrush.Color),
                        changeValue
                    )
                )
            );
            gridLinesBrush.Freeze();
            return gridLinesBrush;
        }

        private static SolidColorBrush GetTextBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }
            // Starts from the WindowText color and keeps it only if it falls on the other side of
            // IsSolidColorBrushDark from the background. Otherwise it switches to the Window
            // color, and that replacement is not checked for contrast.
            Pelvira.AplicationServices.McTheme.ThemeElement themeElement
                = Pelvira.AplicationServices.McTheme.ThemeElement.WindowText;
            SolidColorBrush firstBrush = GetBackgroundBrush();
            SolidColorBrush secondBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    m_mcTheme.GetColor(themeElement)
                )
            );
            bool isFirstBrushDark = IsSolidColorBrushDark(firstBrush);
            bool isSecondBrushDark = IsSolidColorBrushDark(secondBrush);
            // Example: background (30,30,30) and WindowText (0,0,0) are both dark, so the Window
            // color is used. With WindowText (220,220,220) the WindowText color stays.
            if (isFirstBrushDark == isSecondBrushDark)
            {
                themeElement = Pelvira.AplicationServices.McTheme.ThemeElement.Window;
            }
            SolidColorBrush textBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    m_mcTheme.GetColor(themeElement)
                )
            );
            textBrush.Freeze();
            return textBrush;
        }

        private static SolidColorBrush GetTextBrushWithOpacityForInactiveElement()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            // The base is the half-blend of background and inactive selection, not the plain
            // background. With that base at (150,150,150) and text (0,0,0), the result is
            // (75,75,75).
            SolidColorBrush backgroundBrushWithOpacityForInactiveElement
                = GetSelectionBrushWithOpacityForInactiveElement();
            SolidColorBrush textBrush = GetTextBrush();

            SolidColorBrush resultBrush = ChangeSolidColorBrushOpacity(backgroundBrushWithOpacityForInactiveElement, textBrush, m_INACTIVE_ELEMENT_OPACITY);

            resultBrush.Freeze();
            return resultBrush;
        }

        private static SolidColorBrush GetTextBrushInverted()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            // Flips each RGB channel against 255 and keeps alpha, so (30,60,90) becomes
            // (225,195,165). It reads the m_textBrush field, which must already hold the current
            // text brush.
            SolidColorBrush invertedTextBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    InvertColor(
                        ConvertColorTypeMediaToDrawing(m_textBrush.Color)
                    )
                )
            );

            invertedTextBrush.Freeze();
            return invertedTextBrush;
        }

        /// <summary>
        /// Uses the theme's GrayText color directly, with no contrast check against the background.
        /// </summary>
        private static SolidColorBrush GetInactiveTextBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }
            SolidColorBrush inactiveTextBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    m_mcTheme.GetColor(Pelvira.AplicationServices.McTheme.ThemeElement.GrayText)
                )
            );
            inactiveTextBrush.Freeze();
            return inactiveTextBrush;
        }

        private static SolidColorBrush GetMouseOverBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            //как в многокаде, но чуть-чуть темнее
            float changeValue = -0.25f;
            // Derived from the grid lines, not the background: 25% darker on a light theme, 20%
            // lighter on a dark one. On a dark theme a grid channel of 40 becomes (255 - 40) * 0.2
            // + 40 = 83.
            if (m_mcTheme.IsDark)
            {
                //чуть светлее
                changeValue = 0.2f;
            }


            SolidColorBrush mouseOverBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    ChangeColorBrightness(
                        ConvertColorTypeMediaToDrawing(m_gridLinesBrush.Color),
                        changeValue
                    )
                )
            );
            mouseOverBrush.Freeze();
            return mouseOverBrush;
        }

        private static SolidColorBrush GetMouseOverBorderBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            //как в многокаде, но чуть-чуть темнее
            float changeValue = -0.25f;
            // Takes one more step from the mouse-over fill in the same direction: 25% darker on
            // light themes, 25% lighter on dark ones.
            if (m_mcTheme.IsDark)
            {
                //чуть светлее
                changeValue = 0.25f;
            }

            SolidColorBrush mouseOverBorderBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    ChangeColorBrightness(
                        ConvertColorTypeMediaToDrawing(m_mouseOverBrush.Color),
                        changeValue
                    )
                )
            );
            mouseOverBorderBrush.Freeze();
            return mouseOverBorderBrush;
        }

        private static SolidColorBrush GetSelectionBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            //как в многокаде, но чуть-чуть темнее
            float changeValue = -0.15f;
            // Darkens the grid-line color by 15% on a light theme and 30% on a dark one, so the
            // selection is never lighter than the grid lines.
            if (m_mcTheme.IsDark)
            {
                changeValue = -0.3f;
            }

            SolidColorBrush selectionBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    ChangeColorBrightness(
                        ConvertColorTypeMediaToDrawing(m_gridLinesBrush.Color),
                        changeValue
                    )
                )
            );
            selectionBrush.Freeze();
            return selectionBrush;
        }

        private static SolidColorBrush GetInactiveSelectionBrush()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            // Lightens the selection toward white by 30% on both light and dark themes. A channel
            // of 100 gives (255 - 100) * 0.3 + 100 = 146.5, truncated to 146.
            float changeValue = 0.3f;
            SolidColorBrush inactiveSelectionBrush = new SolidColorBrush(
                ConvertColorTypeDrawingToMedia(
                    ChangeColorBrightness(
                        ConvertColorTypeMediaToDrawing(m_selectionBrush.Color),
                        changeValue
                    )
                )
            );
            inactiveSelectionBrush.Freeze();

            return inactiveSelectionBrush;
        }

        private static SolidColorBrush GetSelectionBrushWithOpacityForInactiveElement()
        {
            if (m_mcTheme == null)
            {
                //default color
                return m_defaultColor;
            }

            // The result is the half-and-half mix of background and inactive selection.
            // GetTextBrushWithOpacityForInactiveElement uses it as its base, so changing it also
            // shifts that text color.
            SolidColorBrush backgroundBrush = GetBackgroundBrush();
            SolidColorBrush inactiveSelectionBrush = GetInactiveSelectionBrush();

            SolidColorBrush resultBrush = ChangeSolidColorBrushOpacity(backgroundBrush, inactiveSelectionBrush, m_INACTIVE_ELEMENT_OPACITY);

            resultBrush.Freeze();
            return resultBrush;
        }

        private static bool IsSolidColorBrushDark(SolidColorBrush solidColorBrush)
        {
            // Counts a color as dark only when all three channels are at most 127, ignoring alpha.
            // (127,127,127) is dark, while (0,0,128) is not, so a deep blue counts as light.
            byte threshold = 127;
            return (solidColorBrush.Color.R <= threshold) && (solidColorBrush.Color.G <= threshold) && (solidColorBrush.Color.B <= threshold);
        }

        private static System.Windows.Media.Color ConvertColorTypeDrawingToMedia(System.Drawing.Color color)
        {
            // Copies A, R, G and B one to one between the System.Drawing colors used by
            // McTheme.GetColor and ChangeColorBrightness and the WPF colors used by brushes, with
            // no color-space conversion.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        private static System.Drawing.Color ConvertColorTypeMediaToDrawing(System.Windows.Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
        private static System.Drawing.Color InvertColor(System.Drawing.Color color)
        {
            byte colorMaxValue = 255;
            // Subtracting a byte from a byte yields an int, which FromArgb accepts. Each result
            // stays within 0..255 because every channel is at most 255.
            return System.Drawing.Color.FromArgb(color.A, colorMaxValue - color.R, colorMaxValue - color.G, colorMaxValue - color.B);
        }
        /// <summary>
        /// A negative correction scales each channel toward black by the factor (1 + correction); a
        /// positive one moves it toward 255 by that fraction of the remaining gap. Alpha is kept
        /// and fractions are truncated. Callers here pass -0.3 to 0.3; outside -1..1 a channel
        /// leaves 0..255 and FromArgb throws ArgumentException.
        /// </summary>
        public static System.Drawing.Color ChangeColorBrightness(System.Drawing.Color color, float correction)
        {
            float red = color.R;
            float green = color.G;
            float blue = color.B;

            if (correction < 0)
            {
                // Example: -0.25 becomes a factor of 0.75, so a channel of 200 turns into 150.
                correction = 1 + correction;
                red *= correction;
                green *= correction;
                blue *= correction;
            }
            else
            {
                red = (255 - red) * correction + red;
                green = (255 - green) * correction + green;
                blue = (255 - blue) * correction + blue;
            }

            return System.Drawing.Color.FromArgb(color.A, (int)red, (int)green, (int)blue);
        }

        /// <summary>
        /// Mixes front over back with the given weight and returns an opaque, unfrozen brush, which
        /// callers here freeze themselves; the inputs' alpha values are ignored. Convert.ToByte
        /// rounds to nearest with ties to even, so 0.5*201 + 0.5*100 = 150.5 becomes 150. If either
        /// argument is null, it returns the shared black fallback.
        /// </summary>
        public static SolidColorBrush ChangeSolidColorBrushOpacity(SolidColorBrush backSolidColorBrush, SolidColorBrush frontSolidColorBrush, double opacity)
        {
            SolidColorBrush newSolidColorBrush = m_defaultColor;
            if (backSolidColorBrush != null && frontSolidColorBrush != null)
            {
                newSolidColorBrush = new SolidColorBrush();
                Color resultingColor = new Color();
                resultingColor.A = 255;
                // An opacity outside 0..1 can push the mixed value outside 0..255, and
                // Convert.ToByte then throws OverflowException.
                resultingColor.R = System.Convert.ToByte(opacity * frontSolidColorBrush.Color.R + (1 - opacity) * backSolidColorBrush.Color.R);
                resultingColor.G = System.Convert.ToByte(opacity * frontSolidColorBrush.Color.G + (1 - opacity) * backSolidColorBrush.Color.G);
                resultingColor.B = System.Convert.ToByte(opacity * frontSolidColorBrush.Color.B + (1 - opacity) * backSolidColorBrush.Color.B);
                newSolidColorBrush.Color = resultingColor;
            }

            return newSolidColorBrush;
        }
    }
}
