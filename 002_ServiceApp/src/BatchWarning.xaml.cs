/*
 * Confirmation dialog that lists the descriptions of the packets about to be processed, with a
 * warning text chosen by direction and by whether the operation works through files. Continue or
 * Cancel sets the accepted flag and closes the window. The caller then calls Accepted, which for
 * file operations also asks for a folder, a file or both, and stores them for SelectedDir and
 * SelectedFile.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ServiceApp;

namespace ServiceApp
{
    /// <summary>
    /// Interaction logic for BatchWarning.xaml
    /// </summary>
    public partial class BatchWarning : Window
    {
        /// <summary>
        /// Starts false; set by the Continue handlers and cleared by Cancel.
        /// </summary>
        private bool accepted;
        Dictionary<string, Packet> AvailablePackets;
        private string direction = "";
        private bool fsOperation = false;
        private bool inpExpNeedFile = false;
        private bool inpExpNeedDir = false;

        private string m_selectedDir = "";
        private string m_selectedFile = "";

        /// <summary>
        /// Does not call InitializeComponent, so this constructor sets up none of the named
        /// controls.
        /// </summary>
        public BatchWarning()
        {
        }

        public BatchWarning(List<string> taskListToExecute, Dictionary<string, Packet> inAvailablePackets, string inDirection, bool fsOperation, bool inpExpNeedFile, bool inpExpNeedDir)
        {
            InitializeComponent();
            direction = inDirection;
            // AvailablePackets must be set before loadSelected, which looks up each task in it,
            // and fsOperation before labelText, which reads it. The two need flags are read only
            // later, in Accepted.
            AvailablePackets = inAvailablePackets;
            loadSelected(taskListToExecute);
            this.fsOperation = fsOperation;
            labelText();
            this.cancelButton.Content = ServiceApp.Properties.Resources.Cancel;
            this.continueButton.Content = ServiceApp.Properties.Resources.Continue;
            this.continueButton.MouseDown += new MouseButtonEventHandler(continueButton_MouseDown);
            this.inpExpNeedFile = inpExpNeedFile;
            this.inpExpNeedDir = inpExpNeedDir;



        }

        private void labelText()
        {
            // Only "IN" and "OUT" set a text; any other direction leaves the label unchanged.
            switch (direction)
            { 
                case "IN":
                    this.batchWarningLabel.Content = ServiceApp.Properties.Resources.batchWarningLabelIn;
                    break;
                case "OUT":
                    if(this.fsOperation==true)
                    {
                        this.batchWarningLabel.Content = ServiceApp.Properties.Resources.batchWarningLabelOutToFile;
                    }
                    else
                    {
                        this.batchWarningLabel.Content = ServiceApp.Properties.Resources.batchWarningLabelOut;
                    }
                    break;
            }
            
        }

        private void continueButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks acceptance without closing the window.
            accepted = true;
        }

        private void loadSelected(List<string> taskListToExecute)
        {
            System.Collections.Generic.List<string> iconList = new System.Collections.Generic.List<string>();
            // Each task is compared as a string with every packet's PacketID. A task that matches
            // no packet adds nothing, and the list follows the task order.
            foreach (string task in taskListToExecute)
            {
                foreach (System.Collections.Generic.KeyValuePair<string, Packet> packet in AvailablePackets)
                {
                    if (packet.Value.PacketID.ToString() == task.ToString())
                    {
                        iconList.Add(packet.Value.PacketDescription.ToString());
                    }
                }

            }
            listBox1.ItemsSource = iconList;
        }

        private void continueButton_Click(object sender, RoutedEventArgs e)
        {
            accepted = true;
            this.Close();
        }

        public string SelectedDir
        { 
            get
            {
                return this.m_selectedDir;            
            }
        }

        public string SelectedFile
        {
            get
            {
                return this.m_selectedFile;
            }
        }


        /// <summary>
        /// Prompts only when the operation uses files and the user accepted: first a folder if
        /// inpExpNeedDir is set, then a file if inpExpNeedFile is set. Cancelling any picker
        /// returns false even though accepted is still true, and each call shows the pickers again.
        /// </summary>
        public bool Accepted()
        {
            if (this.fsOperation == true && accepted == true)
            {
                if (this.inpExpNeedDir == true)
                {
                    System.Windows.Forms.FolderBrowserDialog folderBrowser = new System.Windows.Forms.FolderBrowserDialog();
                    if (folderBrowser.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
                    m_selectedDir = folderBrowser.SelectedPath;
                }
                if(this.inpExpNeedFile==true)
                {
                    // Direction "IN" reads from an existing file; any other direction writes, so a
                    // save dialog is used instead.
                    if (direction == "IN")
                    {
                        System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();
                        openFile.CheckFileExists = true;
                        if (openFile.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
                        m_selectedFile = openFile.FileName;
                    }
                    else
                    {
                        System.Windows.Forms.SaveFileDialog saveFile = new System.Windows.Forms.SaveFileDialog();
                        saveFile.OverwritePrompt = true;
                        if (saveFile.ShowDialog() != System.Windows.Forms.DialogResult.OK) return false;
                        // Opens the chosen file for append, which creates it if it is absent, then
                        // sets its length to 0, so the file exists and is empty before the export
                        // writes to it.
                        StreamWriter sw = new StreamWriter(saveFile.FileName, true, Encoding.Default);
                        sw.BaseStream.SetLength(0);
                        sw.Close();
                        this.m_selectedFile = saveFile.FileName;
                    }

                }

            }
            return accepted;
        }


        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.accepted = false;
            this.Close();
        }
    }
}
