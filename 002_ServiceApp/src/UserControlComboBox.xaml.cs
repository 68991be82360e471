using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ServiceApp
{
    /// <summary>
    /// A combo box whose entries show an image and a title and carry data of their own. Entries are
    /// found by title.
    /// </summary>
    public partial class UserControlComboBox : UserControl
    {
        /// <summary>
        /// Raised with the newly selected entry as sender; not raised when nothing is selected.
        /// </summary>
        public event EventHandler SelectionChanged;

        public UserControlComboBox()
        {
            InitializeComponent();
        }

        public void AddItem(string imagePath, string title, object data)
        {
            comboBox.Items.Add(new UserControlComboBoxItem(imagePath, title, data));
        }

        public void Clear()
        {
            comboBox.Items.Clear();
        }

        /// <summary>
        /// Title of the selected entry. Setting it selects the first entry with that title, or
        /// none.
        /// </summary>
        public string SelectedItem
        {
            get { return SelectedItemData.Title; }
            set { comboBox.SelectedItem = Find(value); }
        }

        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
        }

        /// <summary>
        /// The selected entry, or an entry with no title ("") and no data when nothing is selected.
        /// </summary>
        public UserControlComboBoxItem SelectedItemData
        {
            get { return (UserControlComboBoxItem)comboBox.SelectedItem ?? new UserControlComboBoxItem("", "", null); }
        }

        /// <summary>
        /// The data of every entry, in list order.
        /// </summary>
        public List<object> ItemDataList
        {
            get
            {
                List<object> list = new List<object>();
                foreach (UserControlComboBoxItem item in comboBox.Items)
                    list.Add(item.AsignedData);
                return list;
            }
        }

        /// <summary>
        /// Gives the entry with this title new data, without selecting it.
        /// </summary>
        public void SetSelectedItem(string title, object data)
        {
            UserControlComboBoxItem item = Find(title);
            if (item != null)
                item.AsignedData = data;
        }

        private UserControlComboBoxItem Find(string title)
        {
            foreach (UserControlComboBoxItem item in comboBox.Items)
                if (item.Title == title)
                    return item;
            return null;
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox.SelectedItem != null && SelectionChanged != null)
                SelectionChanged(comboBox.SelectedItem, EventArgs.Empty);
        }
    }

    public class UserControlComboBoxItem
    {
        public UserControlComboBoxItem(string imagePath, string title, object data)
        {
            Title = title;
            AsignedData = data;
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imagePath);
            if (File.Exists(path))
                Image = new BitmapImage(new Uri(path));
        }

        public string Title { get; private set; }
        public object AsignedData { get; set; }
        public BitmapImage Image { get; private set; }
    }
}
