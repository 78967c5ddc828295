/*
 * Gives a ListViewItem a popup that opens when the bound element view model reports itself
 * selected after a left click, and places that popup beside the surrounding list box. The static
 * constructor makes WPF use a style keyed to this type, which supplies PART_Popup. OnApplyTemplate
 * then hooks two things to that popup: the placement callback and a mouse-down filter. The filter
 * stops presses inside the popup unless they land on a list item or a scroll bar.
 */
using Pelvira.Wpf.Extensions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using McKM.UI.ViewModels;

namespace McKM.UI.Controls
{
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class DBElement_ListViewItem : ListViewItem
    {
        /// <summary>
        /// These three style properties set the popup's look; AffectsRender makes a change to any
        /// of them re-render this item.
        /// </summary>
        public static readonly DependencyProperty PopupBackgroundBrushProperty =
            DependencyProperty.Register("PopupBackgroundBrush", typeof(Brush), typeof(DBElement_ListViewItem),
                new FrameworkPropertyMetadata(
                    new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff")),
                    FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty PopupBorderBrushProperty =
            DependencyProperty.Register("PopupBorderBrush", typeof(Brush), typeof(DBElement_ListViewItem),
                new FrameworkPropertyMetadata(
                    new SolidColorBrush((Color)ColorConverter.ConvertFromString("#bebebe")),
                    FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty PopupBorderThicknessProperty =
            DependencyProperty.Register("PopupBorderThickness", typeof(Thickness), typeof(DBElement_ListViewItem),
                new FrameworkPropertyMetadata(
                    new Thickness(1),
                    FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Without this override WPF would apply the plain ListViewItem style, and no PART_Popup
        /// would exist to hook.
        /// </summary>
        static DBElement_ListViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DBElement_ListViewItem),
                new FrameworkPropertyMetadata(typeof(DBElement_ListViewItem)));
        }

        public Brush PopupBackgroundBrush
        {
            get => (Brush)GetValue(PopupBackgroundBrushProperty);
            set => SetValue(PopupBackgroundBrushProperty, value);
        }
        public Brush PopupBorderBrush
        {
            get => (Brush)GetValue(PopupBorderBrushProperty);
            set => SetValue(PopupBorderBrushProperty, value);
        }
        public Thickness PopupBorderThickness
        {
            get => (Thickness)GetValue(PopupBorderThicknessProperty);
            set => SetValue(PopupBorderThicknessProperty, value);
        }

        /// <summary>
        /// The base handler runs first, so the item's own selection handling comes before the
        /// IsSelected check; a DataContext of another type is ignored, and exceptions are
        /// discarded.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            try
            {
                base.OnMouseLeftButtonDown(e);

                var element_vm = DataContext as dbElementViewModel;
                if (element_vm != null)
                {
                    // This only opens the popup; nothing here sets ShowPopup back to false.
                    if (element_vm.IsSelected && !element_vm.ShowPopup)
                    {
                        element_vm.ShowPopup = true;
                    }
                }
            }
            catch { }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // If the template has no popup with this name, no handlers are attached and the popup
            // keeps its default placement.
            if (Template.FindName("PART_Popup", this) is Popup popup)
            {
                popup.CustomPopupPlacementCallback += placePopup;
                popup.PreviewMouseDown += Popup_PreviewMouseDown;
            }
        }

        private void Popup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The pressed element counts if it is, or sits visually inside, a ListBoxItem;
            // ListViewItem derives from ListBoxItem, so list view rows match too.
            if (!(e.OriginalSource is ListBoxItem popup))
            {
                popup = ((DependencyObject)e.OriginalSource).FindVisualParent<ListBoxItem>();
            }

            if (!(e.OriginalSource is ScrollBar popup_scrollbar))
            {
                popup_scrollbar = ((DependencyObject)e.OriginalSource).FindVisualParent<ScrollBar>();
            }

            // Presses on the popup's background or border are marked handled in the tunneling
            // phase, so neither child controls nor bubbling handlers see them.
            if (popup == null && popup_scrollbar == null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// WPF tries the returned candidates in order and uses the first that fits on screen.
        /// Example: a 300-wide list box with this item at X=10 and a 200-wide popup gives (290,0),
        /// which is flush right of the list box, then (-210,0), which is flush left.
        /// </summary>
        private CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            var placementPopup = new List<CustomPopupPlacement>();

            var listViewItemPopup = this as DependencyObject;
            {
                if (listViewItemPopup != null)
                {
                    // With no ListBox ancestor, only the fallback candidate below is offered.
                    if (listViewItemPopup.FindVisualParent<ListBox>() is ListBox listBoxPopup)
                    {
                        var translatedPointLBPopup = TranslatePoint(new Point(0, 0), listBoxPopup);

                        placementPopup.Add(new CustomPopupPlacement(
                        new Point((listBoxPopup.ActualWidth - translatedPointLBPopup.X), 0), PopupPrimaryAxis.None));
                        placementPopup.Add(new CustomPopupPlacement(
                        new Point(-popupSize.Width - translatedPointLBPopup.X, 0), PopupPrimaryAxis.None));
                    }
                }
            }

            // Last resort: the popup's corner at the item's own origin, overlapping the item.
            placementPopup.Add(new CustomPopupPlacement(new Point(0, 0), PopupPrimaryAxis.None));

            return placementPopup.ToArray();
        }
    }
}
