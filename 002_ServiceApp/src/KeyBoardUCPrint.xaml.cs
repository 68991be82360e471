/*
 * Rebuilds a canvas from a list of Windows Forms buttons and prints it. printAllButtons must run
 * before print_Click, or the printout is empty. Each key becomes a one-pixel black border around
 * centred, wrapped text, placed at the button's Left and Top. The canvas grows to cover the
 * farthest right and bottom edges.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ComponentsLibWPF
{
    /// <summary>
    /// The keyboard as the keyboard editor lays it out, one framed text a key, ready to print.
    /// </summary>
    public partial class KeyBoardUCPrint : Window
    {
        public KeyBoardUCPrint()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places a copy of each key button at the button's position and size.
        /// </summary>
        public void printAllButtons(List<System.Windows.Forms.Button> buttons)
        {
            // Cleared first, so a second call replaces the keys instead of stacking new ones on
            // the old.
            keyboardCanvas.Children.Clear();
            foreach (System.Windows.Forms.Button button in buttons)
            {
                Border key = new Border();
                key.BorderBrush = Brushes.Black;
                key.BorderThickness = new Thickness(1);
                key.Width = button.Width;
                key.Height = button.Height;
                TextBlock text = new TextBlock();
                text.Text = button.Text;
                text.TextWrapping = TextWrapping.Wrap;
                text.TextAlignment = TextAlignment.Center;
                text.VerticalAlignment = VerticalAlignment.Center;
                key.Child = text;
                Canvas.SetLeft(key, button.Left);
                Canvas.SetTop(key, button.Top);
                keyboardCanvas.Children.Add(key);
                // A canvas with no Width set reports NaN, and NaN > 0 is false, so the first
                // button starts from 0. Example: buttons whose right edges are 120 and 300 leave a
                // width of 300.
                keyboardCanvas.Width = System.Math.Max(keyboardCanvas.Width > 0 ? keyboardCanvas.Width : 0, button.Right);
                keyboardCanvas.Height = System.Math.Max(keyboardCanvas.Height > 0 ? keyboardCanvas.Height : 0, button.Bottom);
            }
        }

        private void print_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog dialog = new PrintDialog();
            // ShowDialog returns bool?, so a cancelled or null result prints nothing. The window's
            // Title names the print job.
            if (dialog.ShowDialog() == true)
                dialog.PrintVisual(keyboardCanvas, Title);
        }
    }
}
