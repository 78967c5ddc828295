using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Pelvira.Wpf.Models;

namespace Pelvira.Wpf.Controls.McGanttChart
{
    /// <summary>
    /// The chart header: the cells of the coarser timeline in the upper row and of the finer
    /// one in the lower row, each with its label.
    /// </summary>
    public class McTimelineHeader : FrameworkElement
    {
        /// <summary>
        /// AffectsRender redraws when the collection is replaced. Adds and removes are caught
        /// through CollectionChanged. Changes inside a Timeline are not watched.
        /// </summary>
        public static readonly DependencyProperty TimelinesProperty =
            DependencyProperty.Register("Timelines", typeof(ObservableCollection<Timeline>), typeof(McTimelineHeader),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, TimelinesChangedCallback));

        private static readonly Pen BorderPen = new Pen(Brushes.Gray, 1);
        private static readonly Typeface LabelTypeface = new Typeface("Segoe UI");

        public ObservableCollection<Timeline> Timelines
        {
            get { return (ObservableCollection<Timeline>)GetValue(TimelinesProperty); }
            set { SetValue(TimelinesProperty, value); }
        }

        private static void TimelinesChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var header = (McTimelineHeader)sender;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            // The old collection is unhooked so it no longer redraws this header.
            if (oldItems != null) oldItems.CollectionChanged -= header.TimelinesOnCollectionChanged;
            var newItems = e.NewValue as INotifyCollectionChanged;
            if (newItems != null) newItems.CollectionChanged += header.TimelinesOnCollectionChanged;
        }

        private void TimelinesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.WhiteSmoke, null, new Rect(RenderSize));
            if (Timelines == null || Timelines.Count == 0)
                return;

            // The upper row holds the coarser type (the smaller TimelineType value).
            TimelineType upperType = Timelines.Min(item => item.Type);
            // Two rows of half the height each. Every type but the smallest goes to the lower row.
            double rowHeight = ActualHeight / 2;
            // The DPI of this element keeps the text scaled to the current display.
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            foreach (Timeline timeline in Timelines)
            {
                double top = timeline.Type == upperType ? 0 : rowHeight;
                var cell = new Rect(timeline.Left, top, timeline.Width, rowHeight);
                drawingContext.DrawRectangle(null, BorderPen, cell);

                // The font size is three quarters of the row height, e.g. a 20 px row gives 15.
                // The text is one line, trimmed with an ellipsis to the cell width less the 2 px
                // indent. That width is kept at least 1, so very narrow cells still give a
                // positive width.
                var text = new FormattedText(timeline.Name, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    LabelTypeface, rowHeight * 0.75, Brushes.Black, pixelsPerDip)
                { MaxTextWidth = System.Math.Max(1, timeline.Width - 2), MaxLineCount = 1, Trimming = TextTrimming.CharacterEllipsis };
                // Clipped to the cell so a label never spills into its neighbour; Pop ends this
                // clip.
                drawingContext.PushClip(new RectangleGeometry(cell));
                drawingContext.DrawText(text, new Point(timeline.Left + 2, top));
                drawingContext.Pop();
            }
        }
    }
}
