/*
 * A message window built entirely in code: the text, a checkbox that stays hidden unless asked
 * for, and a right-aligned row of buttons. The caller calls SetButtons, and SetCheckbox if wanted,
 * before showing the window. After it closes, the caller reads DialogBoxResult and
 * CheckboxChecked. Any button records its result and closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace CustomMessageBox
{
    /// <summary>
    /// Which button closed a MsgBox; None when it was closed without one.
    /// </summary>
    public enum DialogBoxResult
    {
        None,
        Button1,
        Button2
    }

    /// <summary>
    /// A message window with the buttons given to SetButtons (the first is Button1) and an
    /// optional checkbox.
    /// </summary>
    public class MsgBox : Window
    {
        private StackPanel buttonsPanel = new StackPanel();
        private CheckBox checkBox = new CheckBox();
        /// <summary>
        /// Stays None when the window is closed from its title bar or by any route other than a
        /// button.
        /// </summary>
        private DialogBoxResult dialogBoxResult = DialogBoxResult.None;

        public MsgBox(string text, string caption)
        {
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(10);
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 500 });
            // Collapsed rather than hidden, so it takes no space until SetCheckbox shows it.
            checkBox.Visibility = Visibility.Collapsed;
            checkBox.Margin = new Thickness(0, 10, 0, 0);
            panel.Children.Add(checkBox);
            buttonsPanel.Orientation = Orientation.Horizontal;
            buttonsPanel.HorizontalAlignment = HorizontalAlignment.Right;
            buttonsPanel.Margin = new Thickness(0, 10, 0, 0);
            panel.Children.Add(buttonsPanel);
            Content = panel;
        }

        public void SetButtons(string[] captions)
        {
            // Clears first, so a second call replaces the buttons.
            buttonsPanel.Children.Clear();
            for (int i = 0; i < captions.Length; i++)
            {
                Button button = new Button { Content = captions[i], MinWidth = 80, Margin = new Thickness(5, 0, 0, 0) };
                // Only the first caption maps to Button1; every later one maps to Button2. With
                // three captions, the second and third give the same result.
                DialogBoxResult result = i == 0 ? DialogBoxResult.Button1 : DialogBoxResult.Button2;
                // The lambda captures result, which is a new variable each time round the loop, so
                // each button keeps its own value.
                button.Click += (sender, e) => { dialogBoxResult = result; Close(); };
                buttonsPanel.Children.Add(button);
            }
        }

        public void SetCheckbox(string text)
        {
            checkBox.Content = text;
            checkBox.Visibility = Visibility.Visible;
        }

        public DialogBoxResult DialogBoxResult
        {
            get { return dialogBoxResult; }
        }

        public bool CheckboxChecked
        {
            // IsChecked is bool?, so the indeterminate state (null) counts as unchecked.
            get { return checkBox.IsChecked == true; }
        }
    }
}
