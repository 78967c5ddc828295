/*
 * Provides the toggle button that a tree view item uses to expand and collapse, with a glyph whose
 * look is driven by a glyph type plus fill and stroke brushes for four states: plain, highlighted,
 * expanded, and highlighted and expanded. The static constructor registers every dependency
 * property and points the default style key at this type, so its own theme style applies. When the
 * button is checked, it looks up the McTreeViewItem above it and, if that item is expanded, asks
 * it for a layout pass.
 */
using Pelvira.Wpf.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Pelvira.Wpf.Controls
{
  public class McTreeViewItemExpander: ToggleButton
  {
    /// <summary>
    /// These fields are assigned only in the static constructor. None of the eight brush properties
    /// has metadata, so each stays null until a style, binding or setter gives it a value.
    /// </summary>
    public static readonly DependencyProperty GlyphTypeProperty;
    public static readonly DependencyProperty GlyphFillProperty;
    public static readonly DependencyProperty GlyphStrokeProperty;
    public static readonly DependencyProperty HighlightedGlyphFillProperty;
    public static readonly DependencyProperty HighlightedGlyphStrokeProperty;
    public static readonly DependencyProperty ExpandedGlyphFillProperty;
    public static readonly DependencyProperty ExpandedGlyphStrokeProperty;
    public static readonly DependencyProperty HighlightedExpandedGlyphFillProperty;
    public static readonly DependencyProperty HighlightedExpandedGlyphStrokeProperty;

    static McTreeViewItemExpander()
    {
      // GlyphType falls back to ExpanderGlyphType.Default when nothing else sets it.
      GlyphTypeProperty =
          DependencyProperty.Register("GlyphType",
          typeof(ExpanderGlyphType), typeof(McTreeViewItemExpander),
          new FrameworkPropertyMetadata(ExpanderGlyphType.Default));

      GlyphFillProperty =
         DependencyProperty.Register("GlyphFill",
         typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      GlyphStrokeProperty =
          DependencyProperty.Register("GlyphStroke",
          typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      HighlightedGlyphFillProperty =
         DependencyProperty.Register("HighlightedGlyphFill",
         typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      HighlightedGlyphStrokeProperty =
          DependencyProperty.Register("HighlightedGlyphStroke",
          typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      ExpandedGlyphFillProperty =
         DependencyProperty.Register("ExpandedGlyphFill",
         typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      ExpandedGlyphStrokeProperty =
          DependencyProperty.Register("ExpandedGlyphStroke",
          typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      HighlightedExpandedGlyphFillProperty =
         DependencyProperty.Register("HighlightedExpandedGlyphFill",
         typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      HighlightedExpandedGlyphStrokeProperty =
          DependencyProperty.Register("HighlightedExpandedGlyphStroke",
          typeof(System.Windows.Media.Brush), typeof(McTreeViewItemExpander));

      // Without this override, the inherited default style key would still be ToggleButton's, and
      // the control would get the base ToggleButton style instead of a style keyed to this type.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(McTreeViewItemExpander),
        new FrameworkPropertyMetadata(typeof(McTreeViewItemExpander)));
    }

    public McTreeViewItemExpander()
    {
    }

    /// <summary>
    /// XAML, styles and bindings set these values through the dependency property system without
    /// calling the wrapper setters, so logic added to a setter would not run for them.
    /// </summary>
    public ExpanderGlyphType GlyphType
    {
      get { return (ExpanderGlyphType)GetValue(GlyphTypeProperty); }
      set { SetValue(GlyphTypeProperty, value); }
    }

    public System.Windows.Media.Brush GlyphFill
    {
      get { return (System.Windows.Media.Brush)GetValue(GlyphFillProperty); }
      set { SetValue(GlyphFillProperty, value); }
    }

    public System.Windows.Media.Brush GlyphStroke
    {
      get { return (System.Windows.Media.Brush)GetValue(GlyphStrokeProperty); }
      set { SetValue(GlyphStrokeProperty, value); }
    }

    public System.Windows.Media.Brush HighlightedGlyphFill
    {
      get { return (System.Windows.Media.Brush)GetValue(HighlightedGlyphFillProperty); }
      set { SetValue(HighlightedGlyphFillProperty, value); }
    }

    public System.Windows.Media.Brush HighlightedGlyphStroke
    {
      get { return (System.Windows.Media.Brush)GetValue(HighlightedGlyphStrokeProperty); }
      set { SetValue(HighlightedGlyphStrokeProperty, value); }
    }

    public System.Windows.Media.Brush ExpandedGlyphFill
    {
      get { return (System.Windows.Media.Brush)GetValue(ExpandedGlyphFillProperty); }
      set { SetValue(ExpandedGlyphFillProperty, value); }
    }

    public System.Windows.Media.Brush ExpandedGlyphStroke
    {
      get { return (System.Windows.Media.Brush)GetValue(ExpandedGlyphStrokeProperty); }
      set { SetValue(ExpandedGlyphStrokeProperty, value); }
    }

    public System.Windows.Media.Brush HighlightedExpandedGlyphFill
    {
      get { return (System.Windows.Media.Brush)GetValue(HighlightedExpandedGlyphFillProperty); }
      set { SetValue(HighlightedExpandedGlyphFillProperty, value); }
    }

    public System.Windows.Media.Brush HighlightedExpandedGlyphStroke
    {
      get { return (System.Windows.Media.Brush)GetValue(HighlightedExpandedGlyphStrokeProperty); }
      set { SetValue(HighlightedExpandedGlyphStrokeProperty, value); }
    }

    /// <summary>
    /// The result can be null when no McTreeViewItem ancestor is found, so callers must check for
    /// it, as OnChecked does.
    /// </summary>
    public McTreeViewItem GetParentItemContainer()
    {
      McTreeViewItem parent = this.FindVisualParent<McTreeViewItem>();

      return parent;
    }

    protected override void OnChecked(RoutedEventArgs e)
    {
      // The base call raises Checked with e first. Any handler that marks the event handled makes
      // the method return before the layout step below.
      base.OnChecked(e);

      if (e.Handled)
        return;

      var itemContainer = GetParentItemContainer();
      if (itemContainer != null &&
        itemContainer.IsExpanded)
      {
        // A synchronous layout pass runs only when there is a parent container and it is expanded.
        // A missing or collapsed parent is left untouched.
        itemContainer.UpdateLayout();
      }
    }

  }
}
