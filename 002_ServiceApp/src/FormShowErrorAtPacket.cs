/*
 * Shows an error dialog for a failed packet, containing a main message, an optional table of field
 * names and values, and a help button whose tooltip carries the additional message. Three buttons
 * close the dialog with Abort, Ignore or Retry as its DialogResult. The caller can disable Retry.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EditForms.Properties;

namespace ServiceApp
{
    public partial class FormShowErrorAtPacket : Form
    {
        /// <summary>
        /// The constructor always replaces this with the additional message, which both help
        /// handlers show.
        /// </summary>
        private String helpMessage = Resources.CheckDocumentation;
        private String imageFilePath;

        public FormShowErrorAtPacket(String message, String additonalMessage, TypesLib.DataCollection errorData, Boolean disableRetry)
        {
            InitializeComponent();
            // button3 is the Retry button, so disableRetry leaves only Abort and Ignore.
            if(disableRetry)
                button3.Enabled = false;
            // The code "17D" is replaced by a fixed text in both messages before display.
            if (message == "17D") message = "Wymagany przycisk serwisowy";
            if (additonalMessage == "17D") additonalMessage = "Wymagany przycisk serwisowy";

            this.labelMessage.Text = message;

            prepareToolTipForError(additonalMessage);

            if (errorData != null)
            {
                this.dataGridViewError.Columns.Add(Resources.Field, ServiceApp.Properties.Resources.Field);
                // Widths are fractions of the grid width at construction: for a 300-pixel grid,
                // 100 for names and 150 for values.
                this.dataGridViewError.Columns[0].Width = this.dataGridViewError.Width / 3;
                this.dataGridViewError.Columns.Add(Resources.Value, ServiceApp.Properties.Resources.Value);
                this.dataGridViewError.Columns[1].Width = this.dataGridViewError.Width / 2;
                // Without this, the grid would show an empty new-row line below the data.
                this.dataGridViewError.AllowUserToAddRows = false;

                for (int i = 0; i < errorData.Count; i++)
                {
                    int idx = this.dataGridViewError.Rows.Add();
                    this.dataGridViewError.Rows[idx].Cells[0].Value = errorData.Get(i).Name;
                    // A null Value is shown as an empty cell.
                    this.dataGridViewError.Rows[idx].Cells[1].Value = errorData.Get(i).Value?.ToString();
                }
            }
            else
            {
                // With no data the grid is hidden and only the message remains.
                this.dataGridViewError.Visible = false;
            }
        }

        private void prepareToolTipForError(String message)
        {
            // Image.FromFile throws if help.png is missing from the icons folder under the data
            // folder, which aborts building the dialog.
            this.imageFilePath = Application.StartupPath + "\\" + TypesLib.GlobalSettings.DATA_FOLDER + "\\icons\\help.png";
            this.buttonHelp.Image = System.Drawing.Image.FromFile(imageFilePath);
            this.buttonHelp.BackColor = System.Drawing.Color.Transparent;
            this.buttonHelp.ForeColor = System.Drawing.Color.Transparent;

            helpMessage = message;
        }

        private void FormShowErrorAtPacket_Load(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Ignore;
            this.Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.Close();
        }

        private void buttonHelp_Click(object sender, EventArgs e)
        {
            // Each click and each hover attaches a fresh ToolTip carrying helpMessage to the
            // button.
            ToolTip helpTip = new ToolTip();
            helpTip.SetToolTip((Button)sender, helpMessage);
        }

        private void buttonHelp_MouseHover(object sender, EventArgs e)
        {
            ToolTip helpTip = new ToolTip();
            helpTip.SetToolTip((Button)sender, helpMessage);
        }

    }
}
