using System.Windows;

namespace ServiceApp
{
    /// <summary>
    /// Shows how far the printout has been built, in percent.
    /// </summary>
    public partial class PrintingProgress : Window
    {
        public PrintingProgress()
        {
            InitializeComponent();
        }

        public int ProgressValue
        {
            set { progressBar1.Value = value; }
        }
    }
}
