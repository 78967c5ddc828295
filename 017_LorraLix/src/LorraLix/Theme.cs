/*
 * Keeps one shared set of WPF brushes for the UI theme and derives most of them from a background
 * colour, a text colour and a dark/light flag. All brushes live in static fields, so every Theme
 * instance reads and writes the same values. The static constructor seeds them from system
 * colours, and UpdateThemeColors later replaces the base brushes and recomputes the derived ones
 * in a fixed order. Derived colours come from brightening or darkening (ChangeColorBrightness),
 * inverting, or blending two brushes (ChangeSolidColorBrushOpacity). Utils provides
 * property-change notification plus small copy and conversion helpers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

using ColorConvDrw = System.Drawing.Color;

namespace LorraLix
{
  /// <summary>
  /// Instance properties are backed by static fields, so a setter on one instance changes what
  /// every instance returns, but only that instance's PropertyChanged listeners are notified.
  /// </summary>
  public class Theme : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    #region Constructors

    /// <summary>
    /// Static field initializers run before this body, so the system brushes are already set. Each
    /// step reads brushes assigned by earlier steps (grid lines read background, mouse-over reads
    /// grid lines, and so on), so the order must be kept.
    /// </summary>
    static Theme()
    {
      m_backgroundBrush = m_systemControlBrush;
      m_borderBrush = GetBorderBrush();
      m_borderBrushWithOpacityForInactiveElement = GetBorderBrushWithOpacityForInactiveElement();
      m_gridLinesBrush = GetGridLinesBrush();
      m_mouseOverBrush = GetMouseOverBrush();
      m_mouseOverBorderBrush = GetMouseOverBorderBrush();
      m_selectionBrush = GetSelectionBrush();
      m_inactiveSelectionBrush = GetInactiveSelectionBrush();
      m_selectionBrushWithOpacityForInactiveElement = GetSelectionBrushWithOpacityForInactiveElement();
      // The text brush is assigned before the next line because
      // GetTextBrushWithOpacityForInactiveElement reads m_textBrush through GetTextBrush.
      m_textBrush = m_systemWindowTextBrush;
      m_textBrushWithOpacityForInactiveElement = GetTextBrushWithOpacityForInactiveElement();
      m_textBrushInverted = GetTextBrushInverted();
      m_inactiveTextBrush = m_systemWindowInactiveTextBrush;
    }

    #endregion Constructors

    #region Getters Setters

    public SolidColorBrush BackgroundBrush
    {
      get { return m_backgroundBrush; }
      set
      {
        // SolidColorBrush comparison here is by reference. The Get... helpers build a new brush on
        // every call, so recomputed properties raise PropertyChanged on every update even when the
        // colour is unchanged.
        if (m_backgroundBrush != value)
        {
          m_backgroundBrush = value;
          // The lambda must be a plain property access, because Utils takes the property name from
          // its MemberExpression.
          Utils.PropertyChangedNotify(this, () => this.BackgroundBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush BorderBrush
    {
      get { return m_borderBrush; }
      set
      {
        if (m_borderBrush != value)
        {
          m_borderBrush = value;
          Utils.PropertyChangedNotify(this, () => this.BorderBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush BorderBrushWithOpacityForInactiveElement
    {
      get { return m_borderBrushWithOpacityForInactiveElement; }
      set
      {
        if (m_borderBrushWithOpacityForInactiveElement != value)
        {
          m_borderBrushWithOpacityForInactiveElement = value;
          Utils.PropertyChangedNotify(this, () => this.BorderBrushWithOpacityForInactiveElement, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush GridLinesBrush
    {
      get { return m_gridLinesBrush; }
      set
      {
        if (m_gridLinesBrush != value)
        {
          m_gridLinesBrush = value;
          Utils.PropertyChangedNotify(this, () => this.GridLinesBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush MouseOverBrush
    {
      get { return m_mouseOverBrush; }
      set
      {
        if (m_mouseOverBrush != value)
        {
          m_mouseOverBrush = value;
          Utils.PropertyChangedNotify(this, () => this.MouseOverBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush MouseOverBorderBrush
    {
      get { return m_mouseOverBorderBrush; }
      set
      {
        if (m_mouseOverBorderBrush != value)
        {
          m_mouseOverBorderBrush = value;
          Utils.PropertyChangedNotify(this, () => this.MouseOverBorderBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush SelectionBrush
    {
      get { return m_selectionBrush; }
      set
      {
        if (m_selectionBrush != value)
        {
          m_selectionBrush = value;
          Utils.PropertyChangedNotify(this, () => this.SelectionBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush InactiveSelectionBrush
    {
      get { return m_inactiveSelectionBrush; }
      set
      {
        if (m_inactiveSelectionBrush != value)
        {
          m_inactiveSelectionBrush = value;
          Utils.PropertyChangedNotify(this, () => this.InactiveSelectionBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush SelectionBrushWithOpacityForInactiveElement
    {
      get { return m_selectionBrushWithOpacityForInactiveElement; }
      set
      {
        if (m_selectionBrushWithOpacityForInactiveElement != value)
        {
          m_selectionBrushWithOpacityForInactiveElement = value;
          Utils.PropertyChangedNotify(this, () => this.SelectionBrushWithOpacityForInactiveElement, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush TextBrush
    {
      get { return m_textBrush; }
      set
      {
        if (m_textBrush != value)
        {
          m_textBrush = value;
          Utils.PropertyChangedNotify(this, () => this.TextBrush, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush TextBrushWithOpacityForInactiveElement
    {
      get { return m_textBrushWithOpacityForInactiveElement; }
      set
      {
        if (m_textBrushWithOpacityForInactiveElement != value)
        {
          m_textBrushWithOpacityForInactiveElement = value;
          Utils.PropertyChangedNotify(this, () => this.TextBrushWithOpacityForInactiveElement, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush TextBrushInverted
    {
      get { return m_textBrushInverted; }
      set
      {
        if (m_textBrushInverted != value)
        {
          m_textBrushInverted = value;
          Utils.PropertyChangedNotify(this, () => this.TextBrushInverted, this.PropertyChanged);
        }
      }
    }

    public SolidColorBrush InactiveTextBrush
    {
      get { return m_inactiveTextBrush; }
      set
      {
        if (m_inactiveTextBrush != value)
        {
          m_inactiveTextBrush = value;
          Utils.PropertyChangedNotify(this, () => this.InactiveTextBrush, this.PropertyChanged);
        }
      }
    }

    #endregion Getters Setters

    #region Public Methods

    /// <summary>
    /// Replaces the three base brushes, then rebuilds every derived brush from them, raising
    /// PropertyChanged on this instance for each one that changes reference.
    /// </summary>
    public void UpdateThemeColors(bool isDark, SolidColorBrush backgroundBrush, SolidColorBrush textBrush, SolidColorBrush inactiveTextBrush)
    {
      // Set first because the brightness helpers read m_isDark to choose between dark and light
      // corrections.
      m_isDark = isDark;
      this.BackgroundBrush = backgroundBrush;
      this.TextBrush = textBrush;
      this.InactiveTextBrush = inactiveTextBrush;

      // Order matters: mouse-over reads m_gridLinesBrush, mouse-over border reads
      // m_mouseOverBrush, and inactive selection reads m_selectionBrush. Each of these fields must
      // be reassigned before the brush that depends on it is computed.
      this.BorderBrush = GetBorderBrush();
      this.BorderBrushWithOpacityForInactiveElement = GetBorderBrushWithOpacityForInactiveElement();
      this.GridLinesBrush = GetGridLinesBrush();
      this.MouseOverBrush = GetMouseOverBrush();
      this.MouseOverBorderBrush = GetMouseOverBorderBrush();
      this.SelectionBrush = GetSelectionBrush();
      this.InactiveSelectionBrush = GetInactiveSelectionBrush();
      this.SelectionBrushWithOpacityForInactiveElement = GetSelectionBrushWithOpacityForInactiveElement();
      this.TextBrushWithOpacityForInactiveElement = GetTextBrushWithOpacityForInactiveElement();
      this.TextBrushInverted = GetTextBrushInverted();
    }

    #endregion Public Methods

    #region Private Methods

    private static SolidColorBrush GetBackgroundBrush()
    {
      return m_backgroundBrush;
    }

    private static SolidColorBrush GetBorderBrush()
    {
      // Border follows the system active-border colour and ignores the dark/light flag and the
      // supplied brushes.
      return SystemColors.ActiveBorderBrush;
    }

    private static SolidColorBrush GetBorderBrushWithOpacityForInactiveElement()
    {
      // Blends the border colour half-and-half over the background to get an opaque, faded border.
      SolidColorBrush backSchBrush = GetBackgroundBrush();
      SolidColorBrush frontSchBrush = GetBorderBrush();
      SolidColorBrush newSchBrush = ChangeSolidColorBrushOpacity(backSchBrush, frontSchBrush, m_INACTIVE_ELEMENT_OPACITY);
      newSchBrush.Freeze();

      return newSchBrush;
    }

    private static SolidColorBrush GetGridLinesBrush()
    {
      // Darkens the background by 7% in light mode or 17% in dark mode; for example a channel of
      // 240 becomes 240 * 0.93 = 223.2, truncated to 223.
      float fltCorrectionForActiveElement = -0.07f;
      if (m_isDark == true)
      {
        fltCorrectionForActiveElement = -0.17f;
      }
      SolidColorBrush gridLinesBrush = new SolidColorBrush(ConvertColorTypeDrawingToMedia(ChangeColorBrightness(ConvertColorTypeMediaToDrawing(m_backgroundBrush.Color), fltCorrectionForActiveElement)));
      gridLinesBrush.Freeze();

      return gridLinesBrush;
    }

    private static SolidColorBrush GetTextBrush()
    {
      return m_textBrush;
    }

    private static SolidColorBrush GetTextBrushWithOpacityForInactiveElement()
    {
      // Recomputes the faded selection brush instead of reading its field, so the result does not
      // depend on that field having been updated yet.
      SolidColorBrush backSchBrush = GetSelectionBrushWithOpacityForInactiveElement();
      SolidColorBrush frontSchBrush = GetTextBrush();
      SolidColorBrush newSchBrush = ChangeSolidColorBrushOpacity(backSchBrush, frontSchBrush, m_INACTIVE_ELEMENT_OPACITY);
      newSchBrush.Freeze();

      return newSchBrush;
    }

    private static SolidColorBrush GetTextBrushInverted()
    {
      // Flips each RGB channel of the text colour and keeps its alpha.
      SolidColorBrush invertedSchBrush = new SolidColorBrush(ConvertColorTypeDrawingToMedia(InvertColor(ConvertColorTypeMediaToDrawing(m_textBrush.Color))));
      invertedSchBrush.Freeze();

      return invertedSchBrush;
    }

    private static SolidColorBrush GetMouseOverBrush()
    {
      // In light mode the grid-line colour is darkened by 25%. In dark mode it is moved 20% toward
      // white, so hover highlights stay visible on both backgrounds.
      float fltCorrectionForActiveElement = -0.25f;
      if (m_isDark == true)
      {
        fltCorrectionForActiveElement = 0.2f;
      }
      SolidColorBrush mouseOverBrush = new SolidColorBrush(ConvertColorTypeDrawingToMedia(ChangeColorBrightness(ConvertColorTypeMediaToDrawing(m_gridLinesBrush.Color), fltCorrectionForActiveElement)));
      mouseOverBrush.Freeze();

      return mouseOverBrush;
    }

    private static SolidColorBrush GetMouseOverBorderBrush()
    {
      float fltCorrectionForActiveElement = -0.25f;
      if (m_isDark == true)
      {
        fltCorrectionForActiveElement = 0.25f;
      }
      // Built from the current m_mouseOverBrush, so GetMouseOverBrush's result must already be
      // stored in that field.
      SolidColorBrush mouseOverBorderBrush = new SolidColorBrush(ConvertColorTypeDrawingToMedia(ChangeColorBrightness(ConvertColorTypeMediaToDrawing(m_mouseOverBrush.Color), fltCorrectionForActiveElement)));
      mouseOverBorderBrush.Freeze();

      return mouseOverBorderBrush;
    }

    private static SolidColorBrush GetSelectionBrush()
    {
      // The selection brush is darker than the grid lines: 15% darker in light mode, 30% darker in
      // dark mode.
      float fltCorrectionForActiveElement = -0.15f;
      if (m_isDark == true)
      {
        fltCorrectionForActiveElement = -0.3f;
      }
      SolidColorBrush newSchBrush = new SolidColorBrush(ConvertColorTypeDrawingToMedia(ChangeColorBrightness(ConvertColorTypeMediaToDrawing(m_gridLinesBrush.Color), fltCorrectionForActiveElement)));
      newSchBrush.Freeze();

      return newSchBrush;
    }

    private static SolidColorBrush GetInactiveSelectionBrush()
    {
      // Positive correction, so the inactive selection is the active selection moved 30% toward
      // white, whatever the mode.
      float fltCorrectionForInactiveElement = 0.3f;
      SolidColorBrush newSchBrush = new SolidColorBrush(ConvertColorTypeDrawingToMedia(ChangeColorBrightness(ConvertColorTypeMediaToDrawing(m_selectionBrush.Color), fltCorrectionForInactiveElement)));
      newSchBrush.Freeze();

      return newSchBrush;
    }

    private static SolidColorBrush GetSelectionBrushWithOpacityForInactiveElement()
    {
      SolidColorBrush backSchBrush = GetBackgroundBrush();
      // Calls GetInactiveSelectionBrush directly instead of reading m_inactiveSelectionBrush.
      SolidColorBrush frontSchBrush = GetInactiveSelectionBrush();
      SolidColorBrush newSchBrush = ChangeSolidColorBrushOpacity(backSchBrush, frontSchBrush, m_INACTIVE_ELEMENT_OPACITY);
      newSchBrush.Freeze();

      return newSchBrush;
    }

    #endregion Private Methods

    #region Static Methods

    /// <summary>
    /// Copies the four ARGB bytes unchanged between the WPF and System.Drawing colour types; the
    /// brightness and inversion helpers work on the System.Drawing type.
    /// </summary>
    private static ColorConvDrw ConvertColorTypeMediaToDrawing(Color color)
    {
      int A = color.A;
      int R = color.R;
      int G = color.G;
      int B = color.B;

      return ColorConvDrw.FromArgb(A, R, G, B);
    }

    private static Color ConvertColorTypeDrawingToMedia(ColorConvDrw color)
    {
      byte A = color.A;
      byte R = color.R;
      byte G = color.G;
      byte B = color.B;

      return Color.FromArgb(A, R, G, B);
    }

    /// <summary>
    /// Example: (R,G,B) = (30, 200, 255) becomes (225, 55, 0).
    /// </summary>
    private static ColorConvDrw InvertColor(ColorConvDrw color)
    {
      byte rgbInversor = 255;
      byte A = color.A;
      byte R = (byte)(rgbInversor - color.R);
      byte G = (byte)(rgbInversor - color.G);
      byte B = (byte)(rgbInversor - color.B);

      return ColorConvDrw.FromArgb(A, R, G, B);
    }

    /// <summary>
    /// A negative correction scales each RGB channel toward black by (1 + correction). A positive
    /// one moves each channel that fraction of the way to 255. Alpha is kept. Corrections outside
    /// -1..1 produce channels outside 0..255, which Color.FromArgb rejects with an
    /// ArgumentException.
    /// </summary>
    public static ColorConvDrw ChangeColorBrightness(ColorConvDrw color, float correction)
    {
      float A = color.A;
      float R = color.R;
      float G = color.G;
      float B = color.B;

      if (correction < 0f)
      {
        correction = 1f + correction;
        R *= correction;
        G *= correction;
        B *= correction;
      }
      else
      {
        // Example: correction 0.2 on a channel of 40 gives (255 - 40) * 0.2 + 40 = 83.
        R = (255f - R) * correction + R;
        G = (255f - G) * correction + G;
        B = (255f - B) * correction + B;
      }

      // Casting to int truncates fractions, so 223.9 becomes 223.
      return ColorConvDrw.FromArgb((int)A, (int)R, (int)G, (int)B);
    }

    /// <summary>
    /// Mixes front over back as front * opacity + back * (1 - opacity) per channel. The result is
    /// always fully opaque and ignores both inputs' alpha.
    /// </summary>
    public static SolidColorBrush ChangeSolidColorBrushOpacity(SolidColorBrush backSolidColorBrush, SolidColorBrush frontSolidColorBrush, double opacity)
    {
      // Returned unchanged when either brush is null, so callers get black instead of an
      // exception.
      SolidColorBrush newSchBrush = m_defaultColor;
      if (backSolidColorBrush != null && frontSolidColorBrush != null)
      {
        // Convert.ToByte rounds halves to even. For example, at opacity 0.5 with front R 0 and
        // back R 255, 127.5 becomes 128.
        newSchBrush = new SolidColorBrush()
        {
          Color = new Color()
          {
            A = 255,
            R = Convert.ToByte((opacity * frontSolidColorBrush.Color.R) + ((1.0 - opacity) * backSolidColorBrush.Color.R)),
            G = Convert.ToByte((opacity * frontSolidColorBrush.Color.G) + ((1.0 - opacity) * backSolidColorBrush.Color.G)),
            B = Convert.ToByte((opacity * frontSolidColorBrush.Color.B) + ((1.0 - opacity) * backSolidColorBrush.Color.B)),
          }
        };
      }

      return newSchBrush;
    }

    #endregion Static Methods

    #region Fields

    /// <summary>
    /// Weight of the front colour in every faded blend; 0.5 is an even mix.
    /// </summary>
    private const double m_INACTIVE_ELEMENT_OPACITY = 0.5;

    private static bool m_isDark = false;
    /// <summary>
    /// Fallback result of ChangeSolidColorBrushOpacity when an input brush is null.
    /// </summary>
    private static SolidColorBrush m_defaultColor = Brushes.Black;

    /// <summary>
    /// Read once, when the type is initialized. Later system colour changes do not reach these
    /// fields unless UpdateThemeColors is called.
    /// </summary>
    private static SolidColorBrush m_systemControlBrush = SystemColors.ControlBrush;
    private static SolidColorBrush m_systemWindowTextBrush = SystemColors.WindowTextBrush;
    private static SolidColorBrush m_systemWindowInactiveTextBrush = SystemColors.InactiveCaptionTextBrush;

    private static SolidColorBrush m_backgroundBrush;
    private static SolidColorBrush m_borderBrush;
    private static SolidColorBrush m_borderBrushWithOpacityForInactiveElement;
    private static SolidColorBrush m_gridLinesBrush;
    private static SolidColorBrush m_mouseOverBrush;
    private static SolidColorBrush m_mouseOverBorderBrush;
    private static SolidColorBrush m_selectionBrush;
    private static SolidColorBrush m_inactiveSelectionBrush;
    private static SolidColorBrush m_selectionBrushWithOpacityForInactiveElement;
    private static SolidColorBrush m_textBrush;
    private static SolidColorBrush m_textBrushWithOpacityForInactiveElement;
    private static SolidColorBrush m_textBrushInverted;
    private static SolidColorBrush m_inactiveTextBrush;

    #endregion Fields
  }

  internal static class Utils
  {
    public static void PropertyChangedNotify<T>(object sender, Expression<Func<T>> propertyExpression, PropertyChangedEventHandler propertyChanged)
    {
      if (propertyChanged != null)
      {
        // Reads the member name from the lambda body. A lambda that is not a direct member access
        // throws InvalidCastException here. The name is only extracted when at least one handler
        // is attached.
        string propertyName = ((MemberExpression)propertyExpression.Body).Member.Name;
        propertyChanged(sender, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>
    /// Deep-copies an object by round-tripping it through Json.NET, so only what Json.NET
    /// serializes is carried over. Any failure is swallowed and yields null; a null input also ends
    /// up as null once obj.GetType() throws inside the try.
    /// </summary>
    public static object CreateObjectCopy(this object obj)
    {
      object objCopy = null;
      try
      {
        // Auto type-name handling writes type information where a value's runtime type differs
        // from its declared type, so derived-type members come back as the same types.
        var serializationSettings = new Newtonsoft.Json.JsonSerializerSettings
        {
          TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto
        };
        string strSerializedObj = Newtonsoft.Json.JsonConvert.SerializeObject(obj, serializationSettings);
        // Deserializes as the source object's runtime type, so the copy has the same concrete type
        // as the original, not object.
        objCopy = Newtonsoft.Json.JsonConvert.DeserializeObject(strSerializedObj, obj.GetType(), serializationSettings);
      }
      catch (Exception)
      {
      }

      return objCopy;
    }

    /// <summary>
    /// Returns false for null, and for any text bool.TryParse rejects, since TryParse leaves its
    /// out value false on failure.
    /// </summary>
    public static bool ConvertStringToBool(this string str)
    {
      bool bRes = false;
      if (str != null)
      {
        bool.TryParse(str, out bRes);
      }
      return bRes;
    }

    public static byte[] ConvertBitmapToByteArray(System.Drawing.Bitmap bitmap)
    {
      System.Drawing.ImageConverter bitmapConverter = new System.Drawing.ImageConverter();
      // Lets ImageConverter encode the bitmap into a byte array.
      byte[] bitmap_byteArray = (byte[])bitmapConverter.ConvertTo(bitmap, typeof(byte[]));

      return bitmap_byteArray;
    }
  }
}
