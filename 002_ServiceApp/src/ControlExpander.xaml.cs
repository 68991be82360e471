/*
 * A WPF control that lists items as rows in the ExpanderContent panel. Each row is a horizontal
 * StackPanel holding a Label and, for AddCheckBox rows, a CheckBox in front of it. Every added
 * data object is kept in itemsData. When that object is an IndexPacIDListBoxField, its Tag holds
 * the row's CheckBox and MyNew holds its Label, which is how the check handlers reach each item's
 * box. The CheckBoxAllGroup box sets every item box at once. Each item change recounts the checked
 * items, reports the changed item through onCheckBoxStateChange and updates the group box's look.
 * Clicking a label raises ItemClicked, and rows are tinted alternately and highlighted while the
 * mouse is over them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Threading;
namespace ServiceApp
{
    /// <summary>
    /// Interaction logic for UserControlExpander.xaml
    /// </summary>
    public partial class UserControlExpander : UserControl
    {
        /// <summary>
        /// Image and Text are dependency properties so XAML can bind them; the defaults are null
        /// and an empty string.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(UserControlExpander), new UIPropertyMetadata(null));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(UserControlExpander), new UIPropertyMetadata(""));

        /// <summary>
        /// Holds one entry per added row, in the order added. The check handlers cast every entry
        /// to IndexPacIDListBoxField, so only such objects may be added once any checkbox handler
        /// can run.
        /// </summary>
        private List<object> itemsData;
        public delegate void CheckBoxStateChange(UserControlExpander control, IndexPacIDListBoxField item, bool check);

        public List<object> ItemsData
        {
            get { return itemsData; }
        }

        /// <summary>
        /// Shared by every row: ChangeBgColor saves the hovered element's background here and
        /// RevertBgColor puts it back on leave, which only works because one row is hovered at a
        /// time.
        /// </summary>
        Brush bgPanel;

        /// <summary>
        /// Called after an item box changes, with the item and its new state. It is optional and
        /// skipped when null.
        /// </summary>
        public CheckBoxStateChange onCheckBoxStateChange = null;
        /// <summary>
        /// Count of checked items whose CanBeImpExpByFs is set. It is rebuilt from scratch on each
        /// item check change.
        /// </summary>
        private int m_impExpByFsCount = 0;

        public UserControlExpander()
        {

        }

        /// <summary>
        /// This constructor is the one that loads the XAML and creates itemsData. The parameterless
        /// one does neither, so Add* calls only work on instances built here.
        /// </summary>
        public UserControlExpander(bool disableCheckbox)
        {
            InitializeComponent();
            itemsData = new List<object>();

            // Wired here, and removed and re-added inside cb_Checked and cb_Unchecked so that
            // setting the group box from code does not re-run these loops.
            CheckBoxAllGroup.Checked += CheckBoxAllGroup_Checked;
            CheckBoxAllGroup.Unchecked += CheckBoxAllGroup_Unchecked;

            // With the group box collapsed, rows can still have their own checkboxes; only the
            // select-all control is hidden.
            if (disableCheckbox)
            {
                CheckBoxAllGroup.Visibility = Visibility.Collapsed;
            }


        }

        /// <summary>
        /// Clears every item checkbox. Rows added by AddLabel or AddReport have a null Tag and are
        /// skipped. Each change fires cb_Unchecked on that box, so the count and the callback
        /// follow per item.
        /// </summary>
        void CheckBoxAllGroup_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in itemsData)
            {
                if (((IndexPacIDListBoxField)item).Tag != null)
                {
                    ((CheckBox)((IndexPacIDListBoxField)item).Tag).IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Mirror of the unchecked handler: ticks every item checkbox, and each tick runs
        /// cb_Checked for that item.
        /// </summary>
        void CheckBoxAllGroup_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var item in itemsData)
            {
                if (((IndexPacIDListBoxField)item).Tag != null)
                {
                    ((CheckBox)((IndexPacIDListBoxField)item).Tag).IsChecked = true;
                }
            }
        }

        #region GETTER SETTER
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event EventHandler ItemClicked;

        #endregion

        /// <summary>
        /// Adds a row with a checkbox and a 180-wide label. The row's background depends on how
        /// many rows exist already, so rows keep alternating only if they are added in order.
        /// </summary>
        public void AddCheckBox(string text, object data)
        {
            CheckBox cb = new CheckBox();
            cb.VerticalAlignment = VerticalAlignment.Center;
            cb.Margin = new Thickness(6, 0, 0, 0);

            cb.Checked += cb_Checked;
            cb.Unchecked += cb_Unchecked;

            // Linking the box to the item through Tag lets the group handlers and cb_Checked find
            // it by walking itemsData.
            if (data is IndexPacIDListBoxField)
                ((IndexPacIDListBoxField)data).Tag = cb;
            

            Label lb = new Label();
            lb.FontSize = 14;
            lb.Content = text;
            lb.VerticalAlignment = VerticalAlignment.Center;
            lb.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            lb.Tag = data;
            lb.Width = 180;

            // Runs after Content and Width are set, because the measurement reads both from the
            // label.
            setToolTipIfNeed(lb, text);

            if(data is IndexPacIDListBoxField)
                ((IndexPacIDListBoxField)data).MyNew = lb;

            lb.MouseDown += lb_MouseDown;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.MouseEnter += panel_MouseEnter;
            sp.MouseLeave += panel_MouseLeave;
            sp.Children.Add(cb);
            sp.Children.Add(lb);

            // Must run before the row is added to ExpanderContent, since the tint is chosen from
            // the current child count.
            ChangeBackground(sp);

            ExpanderContent.Children.Add(sp);

            itemsData.Add(data);
        }

        /// <summary>
        /// Adds a row holding only a 200-wide label indented by 20. Items with no checkbox keep a
        /// null Tag, so the check handlers leave them alone, but they still count in
        /// itemsData.Count.
        /// </summary>
        public void AddLabel(string text, object data)
        {
            Label l = new Label();
            l.Content = text;
            l.FontSize = 14;
            l.Tag = data;
            l.Width = 200;
            l.Margin = new Thickness(20, 0, 0, 0);


            setToolTipIfNeed(l, text);
            if (data is IndexPacIDListBoxField)
                ((IndexPacIDListBoxField)data).MyNew = l;

            l.MouseDown += lb_MouseDown;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.MouseEnter += panel_MouseEnter;
            sp.MouseLeave += panel_MouseLeave;
            sp.Children.Add(l);

            ChangeBackground(sp);

            ExpanderContent.Children.Add(sp);

            itemsData.Add(data);
        }
        /// <summary>
        /// Same as AddLabel but without the left margin.
        /// </summary>
        public void AddReport(string text, object data)
        {
            Label l = new Label();
            l.Content = text;
            l.FontSize = 14;
            l.Tag = data;
            l.Width = 200;

            setToolTipIfNeed(l, text);
            if (data is IndexPacIDListBoxField)
                ((IndexPacIDListBoxField)data).MyNew = l;

            l.MouseDown += lb_MouseDown;

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;
            sp.MouseEnter += panel_MouseEnter;
            sp.MouseLeave += panel_MouseLeave;
            sp.Children.Add(l);

            ChangeBackground(sp);

            ExpanderContent.Children.Add(sp);

            itemsData.Add(data);
        }

        /// <summary>
        /// MouseEnter and MouseLeave are attached to the row StackPanel, so the whole row
        /// highlights, not just the label.
        /// </summary>
        void panel_MouseLeave(object sender, MouseEventArgs e)
        {
            RevertBgColor(sender);
        }

        void panel_MouseEnter(object sender, MouseEventArgs e)
        {
            ChangeBgColor(sender);
        }


        /// <summary>
        /// Reflects the state after the most recent item check change; it stays false until some
        /// item box has been toggled.
        /// </summary>
        public bool AnyImpExpByFsIsChecked
        {
            get
            {
                if (m_impExpByFsCount > 0)
                    return true;
                return false;
            }

        }

        /// <summary>
        /// Runs for each item box ticked, whether by the user or by the group box's loop.
        /// </summary>
        void cb_Checked(object sender, RoutedEventArgs e)
        {
            // Detaching first stops the group box changes below from triggering
            // CheckBoxAllGroup_Checked or Unchecked, which would otherwise re-tick or clear every
            // item from inside this handler.
            CheckBoxAllGroup.Checked -= new RoutedEventHandler(CheckBoxAllGroup_Checked);
            CheckBoxAllGroup.Unchecked -= new RoutedEventHandler(CheckBoxAllGroup_Unchecked);

            int count = itemsData.Count;
            int countC = 0;
            IndexPacIDListBoxField item = null;
            // Rebuilt during the same pass that counts ticked boxes, so it always matches the
            // boxes' current state.
            m_impExpByFsCount = 0;
            foreach (var obj in itemsData)
            {
                if (((IndexPacIDListBoxField)obj).Tag != null)
                {
                    IndexPacIDListBoxField field = (IndexPacIDListBoxField)obj;
                    if (((CheckBox)field.Tag).IsChecked == true)
                    {
                        countC++;
                        if(field.CanBeImpExpByFs)
                            m_impExpByFsCount++;
                    }
                    // e.Source is the box that raised the event; matching it against each Tag
                    // identifies which item changed.
                    if (field.Tag == e.Source)
                    {
                        item = field;
                    }
                }
            }

            // The callback runs before the group box is updated and while the group handlers are
            // detached.
            if (item != null && onCheckBoxStateChange != null)
                onCheckBoxStateChange(this, item, true);

            // The grey background marks a partial selection. The next two checks override it: none
            // ticked clears the box, and all ticked gives a full tick on light grey. With 3 items
            // and 1 ticked, the box is ticked on grey.
            if (countC <= count)
            {
                CheckBoxAllGroup.IsChecked = true;
                CheckBoxAllGroup.Background = Brushes.Gray;
            }

            if (countC == 0)
            {
                CheckBoxAllGroup.IsChecked = false;
                CheckBoxAllGroup.Background = Brushes.LightGray;
            }

            if (countC == count)
            {
                CheckBoxAllGroup.IsChecked = true;
                CheckBoxAllGroup.Background = Brushes.LightGray;
            }

            // Re-attaching here restores the select-all behaviour for the user's next click on the
            // group box.
            CheckBoxAllGroup.Checked += new RoutedEventHandler(CheckBoxAllGroup_Checked);
            CheckBoxAllGroup.Unchecked += new RoutedEventHandler(CheckBoxAllGroup_Unchecked);
        }

        /// <summary>
        /// Same counting and callback as cb_Checked, reporting false for the changed item. The
        /// group box ends ticked on grey unless no box is ticked, in which case it is cleared on
        /// light grey.
        /// </summary>
        void cb_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBoxAllGroup.Checked -= new RoutedEventHandler(CheckBoxAllGroup_Checked);
            CheckBoxAllGroup.Unchecked -= new RoutedEventHandler(CheckBoxAllGroup_Unchecked);

            int count = itemsData.Count;
            int countC = 0;
            IndexPacIDListBoxField item = null;
            m_impExpByFsCount = 0;
            foreach (var obj in itemsData)
            {
                if (((IndexPacIDListBoxField)obj).Tag != null)
                {
                    IndexPacIDListBoxField field = (IndexPacIDListBoxField)obj;
                    if (((CheckBox)field.Tag).IsChecked == true)
                    {
                        countC++;
                        if(field.CanBeImpExpByFs)
                            m_impExpByFsCount++;
                    }
                    if (field.Tag == e.Source)
                    {
                        item = field;
                    }
                }
            }

            if (item != null && onCheckBoxStateChange != null)
                onCheckBoxStateChange(this, item, false);

            // There is no all-ticked branch here, so a partial look remains even if the remaining
            // ticked boxes cover every item.
            if (countC <= count)
            {
                CheckBoxAllGroup.IsChecked = true;
                CheckBoxAllGroup.Background = Brushes.Gray;
            }

            if (countC == 0)
            {
                CheckBoxAllGroup.IsChecked = false;
                CheckBoxAllGroup.Background = Brushes.LightGray;
            }

            CheckBoxAllGroup.Checked += new RoutedEventHandler(CheckBoxAllGroup_Checked);
            CheckBoxAllGroup.Unchecked += new RoutedEventHandler(CheckBoxAllGroup_Unchecked);
        }

        /// <summary>
        /// Public so that handlers can be shared. The row labels are the senders, and each label's
        /// Tag carries the row's data object to ItemClicked listeners.
        /// </summary>
        public void lb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ItemClicked != null)
            {
                // A StackPanel sender is ignored, so only label clicks are reported.
                if (sender is StackPanel) return;

                ItemClicked(sender, new EventArgs());
            }
        }

        /// <summary>
        /// The count is read before the new row is added. The first row (count 0) gets the bluish
        /// tint and the second the near-white one, and so on alternately; both are partly
        /// transparent at alpha 120.
        /// </summary>
        private void ChangeBackground(UIElement element)
        {
            SolidColorBrush brush = new SolidColorBrush();
            // The odd/even test counts every child of ExpanderContent, so any non-row child added
            // there shifts the pattern.
            if (ExpanderContent.Children.Count % 2 == 0)
                brush.Color = System.Windows.Media.Color.FromArgb(120, 234, 242, 246);
            else
                brush.Color = System.Windows.Media.Color.FromArgb(120, 251, 251, 251);

            if (element is Control)
                ((Control)element).Background = brush;

            else if (element is Panel)
                ((Panel)element).Background = brush;

        }

        /// <summary>
        /// Restores whatever ChangeBgColor last saved, which may be a different element's
        /// background if enter and leave events do not pair up.
        /// </summary>
        private void RevertBgColor(object sender)
        {
            if (sender is Panel)
                ((Panel)sender).Background = bgPanel;


            if (sender is Control)
                ((Control)sender).Background = bgPanel;

        }
        /// <summary>
        /// Builds a horizontal gradient from a translucent blue at the left edge to opaque white at
        /// the right. The element's previous background is saved before it is replaced.
        /// </summary>
        private void ChangeBgColor(object sender)
        {
            LinearGradientBrush brush = new LinearGradientBrush();
            brush.StartPoint = new Point(0, 0.5);
            brush.EndPoint = new Point(1, 0.5);
            brush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(120, 130, 182, 221), 0.0));
            brush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromArgb(255, 255, 255, 255), 1.0));

            if (sender is Panel)
            {
                // Saving before overwriting is what lets RevertBgColor return the row to its
                // alternating tint.
                bgPanel = ((Panel)sender).Background;
                ((Panel)sender).Background = brush;
            }


            if (sender is Control)
            {
                bgPanel = ((Control)sender).Background;
                ((Control)sender).Background = brush;
            }
        }
        /// <summary>
        /// Measures the label's content in its own typeface, size and current culture, and adds a
        /// tooltip with the full text only when the text is wider than the label's fixed width.
        /// </summary>
        private void setToolTipIfNeed(Label label, string text)
        {
            Typeface tf = new Typeface(label.FontFamily, label.FontStyle, label.FontWeight, label.FontStretch);
            FormattedText ft = new FormattedText((string)label.Content, Thread.CurrentThread.CurrentCulture, label.FlowDirection, tf, label.FontSize, label.Foreground);
            // Width must already be set, otherwise it is NaN and the comparison is false, so no
            // tooltip would be set.
            if (label.Width < ft.Width)
                label.ToolTip = text;



        }
    }

}
