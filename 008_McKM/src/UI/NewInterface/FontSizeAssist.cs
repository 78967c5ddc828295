/*
 * Lets Ctrl plus the mouse wheel raise or lower an inherited BaseFontSize attached value, and
 * keeps that value in step across elements that share a GroupName. IsFontSizeAssistEnabled hooks
 * the wheel handler. SynchronizeBaseFontSize enrolls the element in a static map from group name
 * to weak references, so group membership never keeps an element alive. Loaded and Unloaded
 * handlers rejoin or leave the group as the element enters or leaves the tree. A new member first
 * adopts the size of an existing member, and a size change on one member is copied to the other
 * live members whose FontSize is bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using System.Windows.Documents;

namespace McKM.UI.NewInterface
{
    public static class FontSizeAssist
    {
        /// <summary>
        /// Declared above GroupNameProperty because static fields initialize in textual order, and
        /// that property's metadata reads this field as its default.
        /// </summary>
        private static string DEFAULT_GROUP_NAME = string.Empty;

        /// <summary>
        /// Shared by every element that uses this class: each group name maps to weak references to
        /// its members, and UpdateBaseFontSizeGroup prunes dead entries after each add or remove.
        /// </summary>
        private static Dictionary<string, HashSet<WeakReference>> sBaseFontSizeGroupDictionary = new Dictionary<string, HashSet<WeakReference>>();

        /// <summary>
        /// Enrolls elem only while SynchronizeBaseFontSize is true, and maps a null GroupName to
        /// DEFAULT_GROUP_NAME; any exception is swallowed.
        /// </summary>
        private static void AddToBaseFontSizeGroup(FrameworkElement elem)
        {
            if (elem == null) return;
            try
            {
                if ((bool)elem.GetValue(SynchronizeBaseFontSizeProperty) == false) return;

                string groupName = (string)elem.GetValue(GroupNameProperty);
                if (groupName == null) groupName = DEFAULT_GROUP_NAME;
                bool exists = false;
                if (sBaseFontSizeGroupDictionary.ContainsKey(groupName))
                {
                    // The scan is needed because HashSet compares WeakReference objects by
                    // reference, so a fresh WeakReference to an element already present would
                    // otherwise be added a second time.
                    exists = sBaseFontSizeGroupDictionary[groupName].FirstOrDefault(w => w.IsAlive && w.Target == elem) != null;
                }
                if (exists == false)
                {
                    if (!sBaseFontSizeGroupDictionary.ContainsKey(groupName)) sBaseFontSizeGroupDictionary[groupName] = new HashSet<WeakReference>();

                    bool useExisting = false;
                    double existingFontSize = 12;
                    // Runs before elem is added, so the newcomer takes the size of whichever live
                    // member the set yields first; e.g. joining a group whose member is at 15 sets
                    // elem to 15 even if it was at 12.
                    var w = sBaseFontSizeGroupDictionary[groupName].FirstOrDefault(q => q.IsAlive && q.Target is FrameworkElement);
                    if (w != null)
                    {
                        var fe = w.Target as FrameworkElement;
                        if (fe != null)
                        {
                            existingFontSize = (double)fe.GetValue(BaseFontSizeProperty);
                            useExisting = true;
                        }
                    }
                    sBaseFontSizeGroupDictionary[groupName].Add(new WeakReference(elem));
                    if (useExisting == true)
                    {
                        // This SetValue runs BaseFontSize_Changed for elem, which can in turn push
                        // the size to other members.
                        elem.SetValue(BaseFontSizeProperty, existingFontSize);
                    }
                }
                // Pruning runs even when elem was already a member.
                UpdateBaseFontSizeGroup();
            }
            catch { }
        }
        /// <summary>
        /// Takes the group name as a parameter because GroupName_Changed must leave the old group
        /// after GroupName already holds the new name; null means DEFAULT_GROUP_NAME.
        /// </summary>
        private static void RemoveFromBaseFontSizeGroup(FrameworkElement elem, string GroupName = null)
        {
            if (elem == null) return;
            try
            {
                string groupName = DEFAULT_GROUP_NAME;
                if (GroupName != null) groupName = GroupName;

                if (sBaseFontSizeGroupDictionary.ContainsKey(groupName))
                {
                    sBaseFontSizeGroupDictionary[groupName].RemoveWhere(w => w.IsAlive && w.Target == elem);
                }
                UpdateBaseFontSizeGroup();
            }
            catch { }
        }
        /// <summary>
        /// Only the sets are changed, never the dictionary, so enumerating Keys stays valid; groups
        /// left empty are kept.
        /// </summary>
        private static void UpdateBaseFontSizeGroup()
        {
            try
            {
                foreach (string key in sBaseFontSizeGroupDictionary.Keys)
                {
                    if (sBaseFontSizeGroupDictionary[key] != null)
                    {
                        sBaseFontSizeGroupDictionary[key].RemoveWhere(w => (w.IsAlive == false) || (w.Target == null));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Only FrameworkElement targets react; on any other DependencyObject the value is stored
        /// but the callback returns early.
        /// </summary>
        public static readonly DependencyProperty IsFontSizeAssistEnabledProperty =
           DependencyProperty.RegisterAttached("IsFontSizeAssistEnabled",
                                               typeof(bool), typeof(FontSizeAssist),
                                               new UIPropertyMetadata(false, new PropertyChangedCallback(IsFontSizeAssistEnabled_Changed)));

        public static void SetIsFontSizeAssistEnabled(DependencyObject target, bool value)
        {
            target.SetValue(IsFontSizeAssistEnabledProperty, value);
        }
        public static bool GetIsFontSizeAssistEnabled(DependencyObject target)
        {
            return (bool)target.GetValue(IsFontSizeAssistEnabledProperty);
        }

        /// <summary>
        /// Enabling hooks the wheel, Unloaded and Loaded handlers. Disabling unhooks only the wheel
        /// handler.
        /// </summary>
        private static void IsFontSizeAssistEnabled_Changed(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement elem = target as FrameworkElement;
            if (elem == null) return;

            bool newValue = false;

            // A NewValue that is not a bool counts as false and takes the unhook branch.
            if (e.NewValue is bool) newValue = (bool)e.NewValue;

            if (newValue == true)
            {
                elem.PreviewMouseWheel += new MouseWheelEventHandler(OnPreviewMouseWheel);
                elem.Unloaded += FrameworkElement_Unloaded;
                // SynchronizeBaseFontSize_Changed attaches the same Loaded and Unloaded pair, so
                // each handler may run more than once per event; repeated runs add no duplicate
                // group entry and leave a single wheel handler.
                elem.Loaded += FrameworkElement_Loaded;
            }
            else
                elem.PreviewMouseWheel -= new MouseWheelEventHandler(OnPreviewMouseWheel);
        }
        /// <summary>
        /// On unload the element stops reacting to the wheel and leaves its group; loading it
        /// again restores both.
        /// </summary>
        private static void FrameworkElement_Unloaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null) return;
            elem.PreviewMouseWheel -= new MouseWheelEventHandler(OnPreviewMouseWheel);
            // Uses the current GroupName; a null name falls back to DEFAULT_GROUP_NAME inside
            // RemoveFromBaseFontSizeGroup.
            RemoveFromBaseFontSizeGroup(elem, (string)elem.GetValue(GroupNameProperty));
        }
        private static void FrameworkElement_Loaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement elem = sender as FrameworkElement;
            if (elem == null) return;
            // Removing first means repeated Loaded events leave one wheel subscription. The
            // handler is added back only while IsFontSizeAssistEnabled is still true, so an
            // element disabled while unloaded stays unhooked.
            elem.PreviewMouseWheel -= new MouseWheelEventHandler(OnPreviewMouseWheel);
            if (GetIsFontSizeAssistEnabled(elem)) elem.PreviewMouseWheel += new MouseWheelEventHandler(OnPreviewMouseWheel);
            // Returns early unless SynchronizeBaseFontSize is true, so an element that uses only
            // the wheel feature never joins a group.
            AddToBaseFontSizeGroup(elem);
        }
        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Without Ctrl the event stays unhandled, so normal scrolling goes ahead.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl)) return;

            DependencyObject target = sender as DependencyObject;
            if (target == null) return;

            try
            {
                // Reads the effective value, which may be inherited from an ancestor; the SetValue
                // below gives the target a local value that then flows to its descendants.
                double newFontSize = (double)target.GetValue(BaseFontSizeProperty);

                // Steps by one per event, whatever the size of Delta; e.g. wheel up turns 12 into
                // 13, and wheel down turns 12 into 11 only when Pelvira.Util.FGT(12, 1) holds.
                if (e.Delta < 0)
                {
                    if (Pelvira.Util.FGT(newFontSize, 1d)) newFontSize--;
                }
                else
                    newFontSize++;

                target.SetValue(BaseFontSizeProperty, newFontSize);
            }
            catch
            {
            }

            // Set even when the read or write failed, so a Ctrl+wheel gesture over the element
            // does not also scroll it.
            e.Handled = true;
        }

        /// <summary>
        /// Inherits, so a value set on a container reaches every descendant that has no local
        /// value, and this callback also runs on descendants whose inherited value changes.
        /// </summary>
        public static readonly DependencyProperty BaseFontSizeProperty =
            DependencyProperty.RegisterAttached("BaseFontSize", typeof(double), typeof(FontSizeAssist),
                                                new FrameworkPropertyMetadata(12d, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(BaseFontSize_Changed)));
        public static void SetBaseFontSize(DependencyObject target, double value)
        {
            target.SetValue(BaseFontSizeProperty, value);
        }
        public static double GetBaseFontSize(DependencyObject target)
        {
            return (double)target.GetValue(BaseFontSizeProperty);
        }
        private static void BaseFontSize_Changed(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                double baseFontSize = (double)e.NewValue;
                FrameworkElement elem = target as FrameworkElement;
                if (elem == null) return;

                bool sync = (bool)elem.GetValue(SynchronizeBaseFontSizeProperty);
                if (sync == false) return;

                string groupName = (string)elem.GetValue(GroupNameProperty);
                // Unlike the add and remove paths, this one does not map a null GroupName to
                // DEFAULT_GROUP_NAME, so an element with a null group pushes its size to no one.
                if (groupName == null) return;

                if (!sBaseFontSizeGroupDictionary.ContainsKey(groupName)) return;
                HashSet<WeakReference> set = sBaseFontSizeGroupDictionary[groupName];
                if (set == null) return;

                // Each SetValue below re-enters this callback for that member while this loop is
                // still running; that path does not add to or remove from the set.
                foreach (var w in set)
                {
                    if ((w != null) &&
                        (w.IsAlive) &&
                        (w.Target != null))
                    {
                        if (elem != null)
                        {
                            if (elem != (w.Target as DependencyObject))
                            {
                                FrameworkElement elemTemp = w.Target as FrameworkElement;
                                if (elemTemp != null)
                                {
                                    if ((!Pelvira.Util.FEQ((double)elemTemp.GetValue(FontSizeAssist.BaseFontSizeProperty), (double)baseFontSize)))
                                    {
                                        // Only members whose TextElement.FontSize carries a
                                        // binding receive the new size; the others keep their own
                                        // BaseFontSize.
                                        if (elemTemp.GetBindingExpression(TextElement.FontSizeProperty) != null)
                                        {
                                            elemTemp.SetValue(BaseFontSizeProperty, baseFontSize);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        public static readonly DependencyProperty SynchronizeBaseFontSizeProperty =
            DependencyProperty.RegisterAttached("SynchronizeBaseFontSize", typeof(bool), typeof(FontSizeAssist),
                                                new UIPropertyMetadata(false, new PropertyChangedCallback(SynchronizeBaseFontSize_Changed)));

        public static void SetSynchronizeBaseFontSize(DependencyObject target, bool value)
        {
            target.SetValue(SynchronizeBaseFontSizeProperty, value);
        }
        public static bool GetSynchronizeBaseFontSize(DependencyObject target)
        {
            return (bool)target.GetValue(SynchronizeBaseFontSizeProperty);
        }

        /// <summary>
        /// Enabling hooks Unloaded and Loaded and joins the group named by GroupName. Disabling
        /// leaves that group.
        /// </summary>
        private static void SynchronizeBaseFontSize_Changed(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement elem = target as FrameworkElement;
            if (elem == null) return;

            bool newValue = false;
            if (e.NewValue is bool) newValue = (bool)e.NewValue;

            if (newValue == true)
            {
                elem.Unloaded += FrameworkElement_Unloaded;
                elem.Loaded += FrameworkElement_Loaded;
                AddToBaseFontSizeGroup(elem);
            }
            else
            {
                // Leaves the group named by the current GroupName. Loaded and Unloaded stay
                // attached, but AddToBaseFontSizeGroup ignores the element while this property is
                // false.
                RemoveFromBaseFontSizeGroup(elem, (string)elem.GetValue(GroupNameProperty));
            }
        }

        /// <summary>
        /// The default comes from DEFAULT_GROUP_NAME, so all elements that set no GroupName share
        /// one group.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
           DependencyProperty.RegisterAttached("GroupName", typeof(string), typeof(FontSizeAssist),
                                               new UIPropertyMetadata(DEFAULT_GROUP_NAME, new PropertyChangedCallback(GroupName_Changed)));

        public static void SetGroupName(DependencyObject target, string value)
        {
            target.SetValue(GroupNameProperty, value);
        }
        public static string GetGroupName(DependencyObject target)
        {
            return (string)target.GetValue(GroupNameProperty);
        }

        private static void GroupName_Changed(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement elem = target as FrameworkElement;
            if (elem == null) return;

            string oldValue = DEFAULT_GROUP_NAME;
            // An old value that is not a string, null included, counts as DEFAULT_GROUP_NAME, so
            // an element whose GroupName was null leaves the default group.
            if (e.OldValue is string) oldValue = (string)e.OldValue;

            if (oldValue != null)
            {
                RemoveFromBaseFontSizeGroup(elem, oldValue);
            }
            // Joins the new group only while SynchronizeBaseFontSize is true, and adopts that
            // group's current size if it already has a live member.
            AddToBaseFontSizeGroup(elem);
        }
    }
}
