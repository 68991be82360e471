/*
 * Builds a paged, printable list of goods from a dictionary of PLU records and sends it to a print
 * dialog. The constructor reads the last opened database name, stores the records and the chosen
 * column labels, shows a progress window and then calls FilDocumentWithData straight away, so the
 * print dialog opens while the control is still being constructed. FilDocumentWithData fills one
 * StackPanel per page: a header from CreateHeaders, up to recordsOnPage rows and a footer. It
 * copies each panel into a FixedPage sized by CreatePage and adds that page to ourDocument. The
 * document and the PrintDialog are fields, so print_Click reuses them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using EditForms;
using ServiceApp.Properties;

namespace ServiceApp {
    /// <summary>
    ///     Interaction logic for PrintFromDB.xaml
    /// </summary>
    public partial class PrintFromDB : UserControl {
        #region Variables

        /// <summary>
        /// Holds every generated page; both the dialog at the end of FilDocumentWithData and
        /// print_Click print its paginator.
        /// </summary>
        private readonly FixedDocument ourDocument = new FixedDocument();
        private readonly Settings appSettings = Settings.Default;
        private readonly List<string> columnList = new List<string>();
        private int numbersOfPlu = 0;
        /// <summary>
        /// Number of data rows per printed page; it drives the page count, the page breaks and the
        /// blank-row padding on the last page.
        /// </summary>
        private int recordsOnPage = 47;
        private int pageCounter = 1;
        private readonly PrintDialog pd = new PrintDialog();
        public System.ComponentModel.BackgroundWorker BackgroundWorker1 = new System.ComponentModel.BackgroundWorker();
        private string selectedDevice;
        private string selectedDatabase;
        private string programVersion;
        private Dictionary<int, PrintPLU> ourListOfPlu;
        private double pagetotal;
        private PrintingProgress pp;

        #endregion

        #region Constructors

        /// <summary>
        /// Takes the records to print and the list of visible column labels, keeping references to
        /// both rather than copies. The progress window must exist before FilDocumentWithData runs,
        /// because that method writes to it and closes it.
        /// </summary>
        public PrintFromDB(Dictionary<int, PrintPLU> listOfPlu, List<string> colList) {
            InitializeComponent();

            var dbf = new DBNamePathTouple();
            dbf.LoadSettings(Properties.Settings.Default.LastOpenDatabase);
            selectedDatabase = dbf.DbName;
            selectedDevice = appSettings.LastSelectedDevice;
            ourListOfPlu = listOfPlu;
            columnList = colList;

            StartProgress();
            FilDocumentWithData();
        }

        private void StartProgress() {
            pp = new PrintingProgress();
            pp.Show();

        }

        /// <summary>
        /// Passes the worker's reported percentage to the progress window.
        /// </summary>
        void BackgroundWorker1ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
            pp.ProgressValue = e.ProgressPercentage;
        }

        /// <summary>
        /// Closes the progress window when the worker finishes.
        /// </summary>
        void BackgroundWorker1RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e) {
            pp.Close();
        }
        #endregion

        #region Eventhandlers

        private void FilDocumentWithData() {
            pageCounter = 1;
            pagetotal = 1;
            var plusik = 1;
            numbersOfPlu = ourListOfPlu.Count;
            // Page count is a ceiling division. For example, 100 records give 100 % 47 = 6, so
            // pagetotal = 100 / 47 + 1 = 3. With no records, pagetotal is 0 and the loop below
            // adds no pages.
            double reszta = numbersOfPlu % recordsOnPage;

            if (reszta > 0) pagetotal = numbersOfPlu / recordsOnPage + 1;
            else pagetotal = numbersOfPlu / recordsOnPage;

            // Each page is the printer's printable area plus 90 units in both width and height.
            ourDocument.DocumentPaginator.PageSize = new Size(pd.PrintableAreaWidth + 90, pd.PrintableAreaHeight + 90);

            bool pageCreated = false;

            StackPanel stack = new StackPanel();
            CreateHeaders(ref stack);

            // The counter plusik is 1-based, so the page break test below fires after the 47th,
            // 94th and later records, and after the last one.
            foreach (var item in ourListOfPlu) {
                StackPanel rawStackPanel = new StackPanel();
                rawStackPanel.Orientation = Orientation.Horizontal;
                TextBox name = new TextBox();
                name.Width = 250;
                name.BorderThickness = new Thickness(0);
                name.Text = item.Value.name;
                name.FontSize = 12;
                var namemargin = name.Margin;
                namemargin.Right = 20;
                name.Margin = namemargin;

                rawStackPanel.Children.Add(name);

                // Optional columns are matched by exact label in columnList. The same labels are
                // checked in CreateHeaders, so header and row cells appear together.
                if (columnList.Contains("Kod towaru EAN")) {
                    TextBox code = new TextBox();
                    code.Width = 100;
                    code.BorderThickness = new Thickness(0);
                    code.Text = item.Value.code;
                    code.TextAlignment = TextAlignment.Right;
                    code.FontSize = 12;
                    var codemargin = code.Margin;
                    codemargin.Right = 20;
                    code.Margin = codemargin;
                    rawStackPanel.Children.Add(code);
                }

                if (columnList.Contains("Kod krótki")) {
                    TextBox codeShort = new TextBox();
                    codeShort.Width = 80;
                    codeShort.BorderThickness = new Thickness(0);
                    codeShort.Text = item.Value.index;
                    codeShort.TextAlignment = TextAlignment.Right;
                    codeShort.FontSize = 12;
                    var cscodemargin = codeShort.Margin;
                    cscodemargin.Right = 20;
                    codeShort.Margin = cscodemargin;
                    rawStackPanel.Children.Add(codeShort);
                }

                TextBox price = new TextBox();
                price.Width = 50;
                price.BorderThickness = new Thickness(0);
                price.Text = item.Value.price;
                price.TextAlignment = TextAlignment.Right;
                price.FontSize = 12;
                var pricemargin = price.Margin;
                pricemargin.Right = 20;
                price.Margin = pricemargin;

                rawStackPanel.Children.Add(price);

                TextBox ptu = new TextBox();
                ptu.Width = 50;
                ptu.BorderThickness = new Thickness(0);
                ptu.Text = item.Value.ptu;
                ptu.TextAlignment = TextAlignment.Center;
                ptu.FontSize = 12;
                var ptumargin = ptu.Margin;
                ptumargin.Right = 20;
                ptu.Margin = ptumargin;

                rawStackPanel.Children.Add(ptu);

                stack.Children.Add(rawStackPanel);
                if (plusik % recordsOnPage == 0 || plusik == numbersOfPlu) {

                    // Progress is the share of pages finished, e.g. page 1 of 3 gives 33. ostatni
                    // is reset to 1 on every break, so any value above 1 is written to the bar.
                    int procent = (int)(((float)pageCounter / pagetotal) * 100f);
                    int ostatni = 1;
                    if (procent > ostatni) {
                        ostatni = procent;
                        pp.progressBar1.Value = procent;
                    }

                    TextBox emptyRow = new TextBox();
                    emptyRow.Text = "";
                    emptyRow.BorderThickness = new Thickness(0);
                    stack.Children.Add(emptyRow);

                    StackPanel pageFooters = new StackPanel();
                    pageFooters.Orientation = Orientation.Horizontal;

                    TextBox footer1 = new TextBox();
                    footer1.Text = "Wydruk z programu NSerwis - wersja " + appSettings.CurrentVersion;
                    footer1.TextAlignment = TextAlignment.Left;
                    footer1.BorderThickness = new Thickness(0);
                    footer1.Width = 530;
                    pageFooters.Children.Add(footer1);

                    TextBox footer2 = new TextBox();
                    footer2.Text = pageCounter + "/" + pagetotal;
                    footer2.TextAlignment = TextAlignment.Right;
                    footer2.BorderThickness = new Thickness(0);
                    footer2.Width = 100;

                    if (plusik == numbersOfPlu) {
                        // On the last page, blank rows pad the page out to a full page's height,
                        // so the footer sits where it would on a full page. The loop adds pozycji
                        // - 1 rows: with 100 records on 3 pages, that is 3 * 47 - 100 = 41.
                        int pozycji = (int)pagetotal * recordsOnPage - plusik + 1;
                        StackPanel emptyRows = new StackPanel();
                        for (int i = 1; i < pozycji; i++) {
                            TextBox emptyRows1 = new TextBox();
                            emptyRows1.Text = "";
                            emptyRows1.BorderThickness = new Thickness(0);
                            emptyRows.Children.Add(emptyRows1);
                        }
                        stack.Children.Add(emptyRows);
                    }
                    pageFooters.Children.Add(footer2);
                    stack.Children.Add(pageFooters);
                    FixedPage page = new FixedPage();
                    // pageCreated is true after the first page, so this sizing runs only once.
                    // Later pages get their size from the CreatePage call after they have been
                    // added to the document.
                    if (!pageCreated)
                        pageCreated = CreatePage(ref page);
                    // Round-trips the panel through XAML, so the page receives a separate copy of
                    // the element tree. The working stack is then replaced with a fresh panel that
                    // starts with the headers.
                    var str = XamlWriter.Save(stack);
                    var strr = new StringReader(str);
                    var xmlrr = XmlReader.Create(strr);
                    var root = (StackPanel)XamlReader.Load(xmlrr);
                    page.Children.Add(root);
                    stack = new StackPanel();
                    CreateHeaders(ref stack);

                    PageContent pagecontent = new PageContent();
                    ((System.Windows.Markup.IAddChild)pagecontent).AddChild(page);
                    ourDocument.Pages.Add(pagecontent);
                    pageCreated = CreatePage(ref page);
                    pageCounter++;
                }

                plusik++;
            }


            pd.PageRangeSelection = PageRangeSelection.AllPages;
            pd.UserPageRangeEnabled = false;
            // pageCounter has already been advanced past the last page, so MaxPage ends up one
            // above the number of pages added (3 pages give 4). With no records it stays 1.
            pd.MaxPage = (uint)pageCounter;
            pd.MinPage = 1;
            // The progress window is closed before the modal print dialog opens. Printing happens
            // only if the user confirms the dialog.
            pp.Close();
            var dialogresult = pd.ShowDialog();
            if (dialogresult == true) {
                pd.PrintDocument(ourDocument.DocumentPaginator, "Baza towarów");
            }
        }

        /// <summary>
        /// Adds the bold database title and a bold column-header row to the given panel. The header
        /// widths and margins differ from the data rows in FilDocumentWithData but follow the same
        /// column conditions.
        /// </summary>
        private void CreateHeaders(ref StackPanel stack) {
            TextBox dbFileName = new TextBox();
            dbFileName.TextAlignment = TextAlignment.Center;
            dbFileName.Text = "Baza towarów - " + selectedDatabase;
            dbFileName.FontSize = 24;
            dbFileName.FontWeight = FontWeights.Bold;
            stack.Children.Add(dbFileName);

            StackPanel stackheaders = new StackPanel();
            stackheaders.Orientation = Orientation.Horizontal;
            TextBox name = new TextBox();
            name.Width = 250;
            name.BorderThickness = new Thickness(0);
            name.Text = "NAZWA";
            name.FontSize = 14;
            name.FontWeight = FontWeights.Bold;
            var namemargin = name.Margin;
            namemargin.Right = 80;
            name.Margin = namemargin;
            stackheaders.Children.Add(name);

            if (columnList.Contains("Kod towaru EAN")) {
                TextBox code = new TextBox();
                code.Width = 70;
                code.BorderThickness = new Thickness(0);
                code.Text = "KOD";
                code.FontSize = 14;
                code.FontWeight = FontWeights.Bold;
                var codemargin = code.Margin;
                codemargin.Right = 15;
                code.Margin = codemargin;
                stackheaders.Children.Add(code);
            }

            if (columnList.Contains("Kod krótki")) {
                TextBox codeShort = new TextBox();
                codeShort.Width = 75;
                codeShort.BorderThickness = new Thickness(0);
                codeShort.Text = "K. KRÓTKI";
                codeShort.FontSize = 14;
                codeShort.FontWeight = FontWeights.Bold;
                var cscodemargin = codeShort.Margin;
                cscodemargin.Right = 10;
                codeShort.Margin = cscodemargin;
                stackheaders.Children.Add(codeShort);
            }

            TextBox price = new TextBox();
            price.Width = 50;
            price.BorderThickness = new Thickness(0);
            price.Text = "CENA";
            price.TextAlignment = TextAlignment.Right;
            price.FontSize = 14;
            price.FontWeight = FontWeights.Bold;
            var pricemargin = price.Margin;
            pricemargin.Right = 10;
            price.Margin = pricemargin;

            stackheaders.Children.Add(price);

            TextBox ptu = new TextBox();
            ptu.Width = 50;
            ptu.BorderThickness = new Thickness(0);
            ptu.Text = "PTU";
            ptu.FontSize = 14;
            ptu.FontWeight = FontWeights.Bold;
            stackheaders.Children.Add(ptu);

            stack.Children.Add(stackheaders);
        }

        /// <summary>
        /// Sizes the page from the paginator's page size and sets a 96-unit margin on every side.
        /// It always returns true, which FilDocumentWithData stores in pageCreated.
        /// </summary>
        private bool CreatePage(ref FixedPage page) {
            page.Width = ourDocument.DocumentPaginator.PageSize.Width;
            page.Height = ourDocument.DocumentPaginator.PageSize.Height;
            page.Margin = new Thickness(96);
            Console.WriteLine("page created");
            return true;
        }

        /// <summary>
        /// Prints the already built document at once, using the dialog's current settings and the
        /// job name "test". Any exception only has its message written to the console. The dialog
        /// is shown afterwards and its result is not used.
        /// </summary>
        private void print_Click(object sender, RoutedEventArgs e) {
            try {
                pd.PrintDocument(ourDocument.DocumentPaginator, "test");
            }
            catch (Exception z) {
                Console.WriteLine(z.Message);
            }
            pd.ShowDialog();
        }
        #endregion
    }
}
