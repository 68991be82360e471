/*
 * Shows a settings window that loads the application's saved user settings into checkboxes, a
 * language list and a database folder box, then writes them back and saves them on Apply or Save.
 * The constructor fills labels, loads values and only afterwards wires the change handlers, so
 * loading never marks anything as changed. Two handlers track whether the dual-code option or the
 * language differs from the saved value. SaveAllSettings uses those flags to ask before dropping
 * the PLU table and may refuse to save, and the Save button uses them to ask for a restart. On
 * close, the optional callback runs after one more settings save.
 */
using ComponentsLib;
using ComponentsLibWPF;
using ServiceApp.Properties;
using System;
using System.Windows;
using Forms = System.Windows.Forms;

namespace ServiceApp
{
    public partial class ProgramSettings : Window
    {
        public delegate void OnCloseDelegate();
        /// <summary>
        /// Optional callback run from Window_Closed; when it is null, closing skips both the
        /// callback and the extra settings save.
        /// </summary>
        OnCloseDelegate onCloseHandle = null;

        /// <summary>
        /// Set while the dual-code checkbox differs from its saved value, and cleared once the user
        /// answers the drop-table prompt, so that prompt is not shown again.
        /// </summary>
        private bool changedTwoCodes = false;
        /// <summary>
        /// Set and cleared together with changedTwoCodes, but kept after the prompt is answered, so
        /// Save can still ask for a restart.
        /// </summary>
        private bool changedTwoCodes2 = false;
        private bool changedLanguage = false;

        DatabaseAccess.DBDataExchange dataBase = null;
        /// <summary>
        /// The same object as Properties.Settings.Default, so writes through either name reach one
        /// store.
        /// </summary>
        Properties.Settings AppSettings = Properties.Settings.Default;

        public ProgramSettings(OnCloseDelegate onClose,DatabaseAccess.DBDataExchange db)
        {
            // The title is set before InitializeComponent, so a Title given in the window's XAML
            // would replace it.
            onCloseHandle = onClose;
            this.Title = Properties.Resources.settingsWindow;
            InitializeComponent();
            prepareContent();
            LoadAllSettings();
            // Subscribed after LoadAllSettings, so setting the checkbox from the saved value does
            // not raise a false change.
            twoCodes.Checked += new RoutedEventHandler(twoCodes_Checked);
            twoCodes.Unchecked += new RoutedEventHandler(twoCodes_Checked);
            dataBase = db;
            langSelection.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(langSelection_SelectionChanged);
        }
        /// <summary>
        /// Marks a language change only while the pick differs from the saved value. For example,
        /// saved "PL": picking EN sets the flag, and picking PL again clears it. The comparison
        /// uses the item texts set in prepareContent.
        /// </summary>
        void langSelection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (AppSettings.Language != ((System.Windows.Controls.ContentControl)langSelection.SelectedItem).Content.ToString())
                changedLanguage = true;
            else
                changedLanguage = false;
        }

        /// <summary>
        /// Handles both Checked and Unchecked. Toggling twice brings the box back to the saved
        /// value and clears both flags.
        /// </summary>
        private void twoCodes_Checked(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.TwoCodes != twoCodes.IsChecked.Value)
            {
                changedTwoCodes = true;
                changedTwoCodes2 = true;
            }
            else
            {
                changedTwoCodes = false;
                changedTwoCodes2 = false;
            }
        }

        /// <summary>
        /// Copies each saved setting into its control. The checkbox values are later read with
        /// IsChecked.Value, so each box must stay two-state and never hold null.
        /// </summary>
        private void LoadAllSettings()
        {
            deleteCheckbox.IsChecked = Properties.Settings.Default.DeleteDbOnRead;
            offlineCheckbox.IsChecked = Properties.Settings.Default.GlobalOffline;
            twoCodes.IsChecked = Properties.Settings.Default.TwoCodes;
            warningImportPLU.IsChecked = Properties.Settings.Default.WarningImportBoxPLU;
            warningExportPLU.IsChecked = Properties.Settings.Default.WarningExportBoxPLU;
            warningChanegeDevice.IsChecked = Properties.Settings.Default.WarningChangeDevice;
            warningNewDb.IsChecked = Properties.Settings.Default.WarningNewDB;
            showStartupHelp.IsChecked = Properties.Settings.Default.ShowStartupHelp;
            warningDeleteInDevice.IsChecked = Properties.Settings.Default.WarningDeleteInDevice;
            pickFolderTextBox.Text = Properties.Settings.Default.DBPath;

            otherCleanDBList.IsChecked = Properties.Settings.Default.CleanRecentDBList;
            otherLogDB.IsChecked = Properties.Settings.Default.LogDB;
            otherAutoUpdate.IsChecked = Properties.Settings.Default.CheckForUpdateOnStartup;
            uniquePluName.IsChecked = Properties.Settings.Default.UniquePluName;

            // The RU item is disabled, so the user cannot pick it, yet the switch below still
            // selects it when the saved language is "RU".
            ruLang.IsEnabled = false;

            switch (Properties.Settings.Default.Language)
            {
                case "PL":
                    plLang.IsSelected = true;
                    break;
                case "RU":
                    ruLang.IsSelected = true;
                    break;
                // Any saved language other than "PL" or "RU", including an empty one, is shown as
                // EN.
                default:
                    enLang.IsSelected = true;
                    break;

            }
        }

        
        /// <summary>
        /// Saves all settings
        /// </summary>
        /// <returns>Returns true if save is successful, false on cancel</returns>
        private bool SaveAllSettings()
        {
            // A changed dual-code option first needs confirmation. Yes and then Yes drops the PLU
            // table before saving. Yes and then No, or Cancel, puts the checkbox back and returns
            // false with nothing saved. No keeps the new option and leaves the table as it is.
            if(changedTwoCodes)
            {
                MessageBoxResult result1 = System.Windows.MessageBox.Show(Properties.ProgramSettings.DeletePLUTableWarning, Properties.ProgramSettings.Warning, MessageBoxButton.YesNoCancel);
                if (result1 == MessageBoxResult.Yes)
                {
                    MessageBoxResult result2 = System.Windows.MessageBox.Show(Properties.ProgramSettings.DeletePLUTableWarning2, Properties.ProgramSettings.Warning, MessageBoxButton.YesNo);
                    if (result2 == MessageBoxResult.Yes)
                    {
                        dataBase.DropWholeTableInDB("Table_PLU");
                    }
                    else if (result2 == MessageBoxResult.No)
                    {
                        // Restoring the saved value runs twoCodes_Checked again, which recomputes both
                        // flags from the saved value.
                        twoCodes.IsChecked = Properties.Settings.Default.TwoCodes;
                        return false;
                    }
                    changedTwoCodes = false;
                }
                else if(result1 == MessageBoxResult.No)
                {
                    changedTwoCodes = false;
                }
                else if(result1 == MessageBoxResult.Cancel)
                {
                    // Cancel restores the saved value, as No on the second prompt does.
                    twoCodes.IsChecked = Properties.Settings.Default.TwoCodes;
                    return false;
                }
            }

            // The recent database list is cleared and saved at once, before the other values are
            // written.
            if (otherCleanDBList.IsChecked == true)
            {
                AppSettings.KnowDatabaseList.Clear();
                AppSettings.Save();
            }

            // EN is stored whenever neither PL nor RU is selected.
            if (plLang.IsSelected)
            {
                Properties.Settings.Default.Language = "PL";
            }
            else if (ruLang.IsSelected)
            {
                Properties.Settings.Default.Language = "RU";
            }
            else
            {
                Properties.Settings.Default.Language = "EN";
            }

            Properties.Settings.Default.GlobalOffline = offlineCheckbox.IsChecked.Value;
            Properties.Settings.Default.DeleteDbOnRead = deleteCheckbox.IsChecked.Value;
            Properties.Settings.Default.WarningChangeDevice = warningChanegeDevice.IsChecked.Value;
            Properties.Settings.Default.TwoCodes = twoCodes.IsChecked.Value;
            Properties.Settings.Default.WarningImportBoxPLU = warningImportPLU.IsChecked.Value;
            Properties.Settings.Default.WarningExportBoxPLU = warningExportPLU.IsChecked.Value;
            Properties.Settings.Default.WarningNewDB = warningNewDb.IsChecked.Value;
            Properties.Settings.Default.ShowStartupHelp = showStartupHelp.IsChecked.Value;
            Properties.Settings.Default.WarningDeleteInDevice = warningDeleteInDevice.IsChecked.Value;
            Properties.Settings.Default.DBPath = pickFolderTextBox.Text;
            Properties.Settings.Default.CleanRecentDBList = otherCleanDBList.IsChecked.Value;
            Properties.Settings.Default.LogDB = otherLogDB.IsChecked.Value;
            Properties.Settings.Default.CheckForUpdateOnStartup = otherAutoUpdate.IsChecked.Value;
            Properties.Settings.Default.UniquePluName = uniquePluName.IsChecked.Value;


            // All values are persisted in one save after they are written. The return of true
            // tells saveButton_Click to close.
            Properties.Settings.Default.Save();
            return true;
        }

        private void prepareContent()
        {
            // These texts must match the strings in LoadAllSettings and SaveAllSettings, because
            // langSelection_SelectionChanged compares the saved language against them.
            plLang.Content = "PL";
            enLang.Content = "EN";
            ruLang.Content = "RU";

            labelLangSelection.Content = Properties.ProgramSettings.labelLangSelection;
            otherSettings.Content = Properties.ProgramSettings.otherSettings;
            otherCleanDBList.Content = Properties.ProgramSettings.otherCleanDBList;
            otherLogDB.Content = Properties.ProgramSettings.otherLogDB;
            otherAutoUpdate.Content = Properties.ProgramSettings.otherAutoUpdate;
            warningSettings.Content = Properties.ProgramSettings.warningSettings;
            generalSettings.Content = Properties.ProgramSettings.generalSettings;
            offlineCheckbox.Content = Properties.ProgramSettings.offline;
            twoCodes.Content = Properties.ProgramSettings.twoCodes;
            cancelButton.Content = Properties.ProgramSettings.cancelButton;
            saveButton.Content = Properties.ProgramSettings.saveButton;
            applyButton.Content = Properties.ProgramSettings.applyButton;
            restartRequired.Content = Properties.ProgramSettings.restartRequired;
            warningImportPLU.Content = Properties.ProgramSettings.warningImportPLU;
            warningExportPLU.Content = Properties.ProgramSettings.warningExportPLU;
            warningChanegeDevice.Content = Properties.ProgramSettings.warningChanegeDevice;
            warningNewDb.Content = Properties.ProgramSettings.warningChangeDB;
            showStartupHelp.Content = Properties.ProgramSettings.showStartupHelp;
            warningDeleteInDevice.Content = Properties.ProgramSettings.warningDeleteInDevice;
            pickFolderButton.Content = Properties.ProgramSettings.browse;
            dbPathLabel.Content = Properties.ProgramSettings.dbPathLabel;
            deleteCheckbox.Content = Properties.ProgramSettings.deleteDB;
            uniquePluName.Content = Properties.ProgramSettings.uniquePluName;
        }

        /// <summary>
        /// Closes without SaveAllSettings, but Window_Closed still saves whatever is already in
        /// Settings.Default, such as a folder chosen with Browse.
        /// </summary>
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The result is ignored. After a refusal the window just stays open with the checkbox
        /// restored.
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            SaveAllSettings();
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            if (SaveAllSettings())
            {
                // changedTwoCodes2 is still set after the drop-table prompt cleared
                // changedTwoCodes, so a changed dual-code option or language asks for a restart.
                if (changedTwoCodes2 || changedLanguage)
                    System.Windows.MessageBox.Show(Properties.ProgramSettings.ProgramRestart);
                Close();
            }
            // Runs only when the save was refused and the window stays open; that path has already
            // restored the checkbox and cleared the flag.
            changedTwoCodes = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (onCloseHandle != null)
            {
                // Saved again on every close that has a callback, so the callback sees persisted
                // values.
                Properties.Settings.Default.Save();
                onCloseHandle();
            }
        }

        private void pickFolderButton_Click(object sender, RoutedEventArgs e)
        {

            Forms.FolderBrowserDialog browserDialog = new Forms.FolderBrowserDialog();
            browserDialog.Description = Properties.ProgramSettings.pickFolderDescription;
            // The dialog tree starts at the computer root.
            browserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;

            if (browserDialog.ShowDialog() == Forms.DialogResult.OK)
            {
                // On OK the path goes straight into settings as well as the text box. It is
                // persisted by the next save, or by Window_Closed even after Cancel. A dismissed
                // dialog changes nothing.
                AppSettings.DBPath = browserDialog.SelectedPath;
                pickFolderTextBox.Text = browserDialog.SelectedPath;
            }
        }
    }
}
