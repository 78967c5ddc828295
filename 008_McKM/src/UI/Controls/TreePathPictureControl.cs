/*
 * Draws a tree row's connector lines, snapped to whole device pixels. Render reads the system DPI
 * once and turns it into the size of one device pixel in WPF units, and SnapToDevicePixels rounds
 * lengths to that size. TreePathPictureControl picks its shape from TreePathLine and draws it with
 * a normal pen and an active pen made from its two brushes. The pens come from a static cache
 * shared by all instances, and each of the three properties redraws the control when it changes.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Pelvira;
using McKM.ProjectManager.ViewModels;
using Pelvira.Wpf.Controls;

namespace McKM.UI.Controls
{
  public static class Render
  {
    //Размер стороне физического пикселя.
    public static double DevicePixelSize { get; private set; }

    //DPI системы.
    public static int Dpi { get; private set; }

    //Полоса пикселей, занимаемая линией.
    private static readonly double HalfDevicePixelSize;

    /// <summary>
    /// Runs once before Render is first used, reading the non-public static Dpi property of
    /// SystemParameters by reflection; at 120 DPI a device pixel is 96 / 120 = 0.8 units and the
    /// half size 0.4.
    /// </summary>
    static Render()
    {
      PropertyInfo dpiProperty = typeof(SystemParameters).GetProperty("Dpi",
        BindingFlags.NonPublic | BindingFlags.Static);
      Dpi = (int)dpiProperty.GetValue(null, null);
      DevicePixelSize = 96.0 / Dpi;
      HalfDevicePixelSize = DevicePixelSize / 2.0;
    }

    //Привязывает координату к пиксельной сетке экрана.
    //Это нужно для того, чтобы линия визуальной группы
    //всегда занимала ровно один пиксель.
    public static double SnapToDevicePixels(double logicalPixelsValue)
    {
      // Adding half a pixel and then truncating rounds to the nearest whole pixel: at 120 DPI, 1.0
      // becomes 1.4, 1.4 / 0.8 = 1.75 truncates to 1, giving 0.8, while at 96 DPI the result stays
      // 1.0.
      logicalPixelsValue += HalfDevicePixelSize;

      int integerPart = (int)((logicalPixelsValue * 1000.0) / (DevicePixelSize * 1000.0));
      return integerPart * DevicePixelSize;
    }
  }


  public class TreePathPictureControl : FrameworkElement
  {
    public TreePathPictureControl()
    {
    }


    #region Dependency properties
    /// <summary>
    /// DependencyProperty для задания типа линии.
    /// </summary>
    public static readonly DependencyProperty TreePathLineProperty = DependencyProperty.Register(
      "TreePathLine", typeof(eTreePathLine), typeof(TreePathPictureControl),
      new FrameworkPropertyMetadata(eTreePathLine.eNone, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Тип линии, который нужно нарисовать.
    /// </summary>
    public eTreePathLine TreePathLine
    {
      get
      {return (eTreePathLine)GetValue(TreePathLineProperty);}

      set
      {SetValue(TreePathLineProperty, value);}
    }

    /// <summary>
    /// DependencyProperty для задания цвета рисуемых линий невизуальной группы.
    /// </summary>
    public static readonly DependencyProperty LineBrushProperty = DependencyProperty.Register(
      "LineBrush", typeof(SolidColorBrush), typeof(TreePathPictureControl),
      new FrameworkPropertyMetadata(Brushes.LightGray, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Цвет рисуемых линий невизуальной группы.
    /// </summary>
    public SolidColorBrush LineBrush
    {
      get
      {return (SolidColorBrush)GetValue(LineBrushProperty);}

      set
      {SetValue(LineBrushProperty, value);}
    }

    /// <summary>
    /// DependencyProperty для задания цвета рисуемых линий активной группы.
    /// </summary>
    public static readonly DependencyProperty ActiveGroupLineBrushProperty = DependencyProperty.Register(
      "ActiveGroupLineBrush", typeof(SolidColorBrush), typeof(TreePathPictureControl),
      new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Цвет рисуемых линий активной группы.
    /// </summary>
    public SolidColorBrush ActiveGroupLineBrush
    {
      get
      {return (SolidColorBrush)GetValue(ActiveGroupLineBrushProperty);}

      set
      {SetValue(ActiveGroupLineBrushProperty, value);}
    }
    #endregion Dependency properties

    /// <summary>
    /// Линия.
    /// </summary>
    private static double sLINE_THICKNESS_LOGICAL_UNITS = 1;

    /// <summary>
    /// Кисти.
    /// </summary>
    static private Dictionary<Color, Dictionary<double, Pen>> sLinePensDictionary =
      new Dictionary<Color, Dictionary<double, Pen>>();

    /// <summary>
    /// Pens are cached by brush color and thickness in a static map, so every control asking for
    /// the same color and snapped width shares one pen, which keeps the brush of the first request.
    /// </summary>
    private Pen GetPen(SolidColorBrush brush, double thickness)
    {
      Pen p = null;
      if ((sLinePensDictionary.ContainsKey(brush.Color)) && (sLinePensDictionary[brush.Color].ContainsKey(thickness)))
      {
        p = sLinePensDictionary[brush.Color][thickness];
      }

      if (p!= null)
        return p;

      p = new Pen(brush, thickness);

      // A frozen pen can no longer change, which lets WPF share it between drawings without
      // tracking changes.
      if (p.CanFreeze)
        p.Freeze();

      // The inner map for a new color is created on demand before the pen is stored.
      if (!sLinePensDictionary.ContainsKey(brush.Color))
        sLinePensDictionary[brush.Color] = new Dictionary<double, Pen>();

      sLinePensDictionary[brush.Color][thickness] = p;
      return p;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      if (drawingContext == null)
        return;

      //Получим размеры контрола.
      Size renderSize = RenderSize;
      if ((renderSize.Width.FLE(0)) || (renderSize.Height.FLE(0)))
        return;

      //Если нужно ничего не рисовать, выходим.
      if (TreePathLine == eTreePathLine.eNone)
        return;

      //Привяжем линию к сетке.
      double lineThicknessDev = Render.SnapToDevicePixels(sLINE_THICKNESS_LOGICAL_UNITS);

      //Сетка для команд рисования.
      double width = renderSize.Width;
      double height = renderSize.Height;
      double halfWidth = renderSize.Width / 2.0;
      double halfHeight = renderSize.Height / 2.0;

      // Guidelines at both edges, the centre and both sides of the centred line make WPF align
      // these coordinates to device pixels, so a line one device pixel wide covers one pixel
      // column or row instead of blurring over two.
      GuidelineSet guidelines = new GuidelineSet();
      guidelines.GuidelinesX.Add(0);
      guidelines.GuidelinesX.Add(halfWidth);
      guidelines.GuidelinesX.Add(halfWidth - (lineThicknessDev / 2));
      guidelines.GuidelinesX.Add(halfWidth + (lineThicknessDev / 2));
      guidelines.GuidelinesX.Add(width);
      guidelines.GuidelinesY.Add(0);
      guidelines.GuidelinesY.Add(halfHeight);
      guidelines.GuidelinesY.Add(halfHeight - (lineThicknessDev / 2));
      guidelines.GuidelinesY.Add(halfHeight + (lineThicknessDev / 2));
      guidelines.GuidelinesY.Add(height);
      // The guideline set stays in force for every line drawn below.
      drawingContext.PushGuidelineSet(guidelines);

      // Both pens are fetched for every shape, and they come from the cache after the first
      // render.
      Pen linePen = GetPen(LineBrush, lineThicknessDev);
      Pen activeLinePen = GetPen(ActiveGroupLineBrush, lineThicknessDev);

      switch (TreePathLine)
      {
        //Нарисуем линию в дереве.
        case eTreePathLine.eVerticalLine_W:
          {
            // Full-height vertical line through the centre in the normal pen; the next case draws
            // the same line with the active pen.
            Point p1_mid = new Point(halfWidth, 0);
            Point p2_mid = new Point(halfWidth, height);
            drawingContext.DrawLine(linePen, p1_mid, p2_mid);
            break;
          }

        case eTreePathLine.eVerticalLine_Y:
          {
            Point p1_mid = new Point(halfWidth, 0);
            Point p2_mid = new Point(halfWidth, height);
            drawingContext.DrawLine(activeLinePen, p1_mid, p2_mid);
            break;
          }

        case eTreePathLine.eHalfVerticalHalfHorizontalLines_W:
          {
            // The top half of the vertical ends at the centre, and a line then runs to the right
            // edge, forming a corner.
            Point p1_mid = new Point(halfWidth, 0);
            Point p2_mid = new Point(halfWidth, halfHeight);
            drawingContext.DrawLine(linePen, p1_mid, p2_mid);

            p1_mid = new Point(halfWidth, halfHeight);
            p2_mid = new Point(width, halfHeight);
            drawingContext.DrawLine(linePen, p1_mid, p2_mid);

            break;
          }

        case eTreePathLine.eHalfVerticalHalfHorizontalLines_Y:
          {
            Point p1_mid = new Point(halfWidth, 0);
            Point p2_mid = new Point(halfWidth, halfHeight);
            drawingContext.DrawLine(activeLinePen, p1_mid, p2_mid);

            p1_mid = new Point(halfWidth, halfHeight);
            p2_mid = new Point(width, halfHeight);
            drawingContext.DrawLine(activeLinePen, p1_mid, p2_mid);

            break;
          }

        case eTreePathLine.eVerticalHalfHorizontalLines_W:
          {
            // A full vertical line plus a branch from the centre to the right edge.
            Point p1_mid = new Point(halfWidth, 0);
            Point p2_mid = new Point(halfWidth, height);
            drawingContext.DrawLine(linePen, p1_mid, p2_mid);

            p1_mid = new Point(halfWidth, halfHeight);
            p2_mid = new Point(width, halfHeight);
            drawingContext.DrawLine(linePen, p1_mid, p2_mid);

            break;
          }
        case eTreePathLine.eVerticalHalfHorizontalLines_YW:
          {
            // Same shape as the case above, but the vertical is drawn in the active pen after the
            // normal branch, so it lies on top where they meet.
            Point p1_mid = new Point(halfWidth, halfHeight);
            Point p2_mid = new Point(width, halfHeight);
            drawingContext.DrawLine(linePen, p1_mid, p2_mid);

            p1_mid = new Point(halfWidth, 0);
            p2_mid = new Point(halfWidth, height);
            drawingContext.DrawLine(activeLinePen, p1_mid, p2_mid);

            break;
          }

        case eTreePathLine.eVerticalHalfHorizontalLines_WY:
          {
            // The lower half of the vertical is in the normal pen, while the upper half and the
            // right branch are in the active pen.
            Point p1_mid = new Point(halfWidth, halfHeight);
            Point p2_mid = new Point(halfWidth, height);
            drawingContext.DrawLine(linePen, p1_mid, p2_mid);

            p1_mid = new Point(halfWidth, 0);
            p2_mid = new Point(halfWidth, halfHeight);
            drawingContext.DrawLine(activeLinePen, p1_mid, p2_mid);

            p1_mid = new Point(halfWidth, halfHeight);
            p2_mid = new Point(width, halfHeight);
            drawingContext.DrawLine(activeLinePen, p1_mid, p2_mid);

            break;
          }

          // eNone already returned earlier, and any value not listed draws nothing.
          default:
            return;
      }
    }
  }
}
