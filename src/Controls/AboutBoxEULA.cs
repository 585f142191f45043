/*
 * Shows the licence text from an embedded resource in a read-only box and prints it. Printing
 * wraps the licence in a FlowDocument and hands its paginator to the nested
 * DocumentPaginatorWrapper. The wrapper forwards page count, size and source to that paginator.
 * For each page it builds a new visual: the original content scaled down, a bold title, a logo and
 * a "Page n of m" footer, all shifted by the margin.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;



namespace melleVan.Controls
{
    /// <summary>
    /// Interaction logic for AboutBoxEULA.xaml
    /// </summary>
    public partial class AboutBoxEULA : Window 
    {

        #region Nested Classes

        /// <summary>
        /// Decorates another DocumentPaginator. GetPage asks the wrapped paginator for the page and
        /// composes extra visuals around it. The other members read or write the wrapped
        /// paginator's state directly.
        /// </summary>
        public class DocumentPaginatorWrapper : DocumentPaginator
        {
            #region Private Variables

            /// <summary>
            /// Full page size returned with every composed page.
            /// </summary>
            Size m_PageSize;
            /// <summary>
            /// Offset added on each side. The page and its bleed and content boxes are shifted by
            /// this amount.
            /// </summary>
            Size m_Margin;
            DocumentPaginator m_Paginator;
            /// <summary>
            /// Created on the first GetPage call and reused for both header and footer.
            /// </summary>
            Typeface m_Typeface;
            Point m_titleTopLeft;
            Size m_logoSize;

            #endregion

            #region constructors
            public DocumentPaginatorWrapper(DocumentPaginator paginator, Size pageSize, Size margin)
            {
                m_PageSize = pageSize;
                m_Margin = margin;
                m_Paginator = paginator;

                // set some page geometry values
                m_titleTopLeft = new Point(80, 70);
                m_logoSize = new Size(202, 40);

                // The wrapped paginator lays out only the area inside the margins. For example, an
                // 816x1056 page with a 48x48 margin gives it 720x960; the print button passes a
                // zero margin, so the size is unchanged there.
                m_Paginator.PageSize = new Size(m_PageSize.Width - (margin.Width * 2), m_PageSize.Height - (margin.Height * 2));
                PageSize = m_Paginator.PageSize;
                ComputePageCount();
            }

            #endregion

            #region Private Methods

            /// <summary>
            /// Translates a page box by the margin to match the TranslateTransform applied to the
            /// visual. An empty Rect is returned as is because its infinite and negative values
            /// cannot be passed to the Rect constructor.
            /// </summary>
            private Rect Move(Rect rect)
            {
                if (rect.IsEmpty)
                {
                    return rect;
                }
                else
                {
                    return new Rect(rect.Left + m_Margin.Width, rect.Top + m_Margin.Height, rect.Width, rect.Height);
                }
            }

            #endregion

            #region Overrides

            /// <summary>
            /// pageNumber is zero-based, as the footer's +1 shows.
            /// </summary>
            public override DocumentPage GetPage(int pageNumber)
            {

                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                // get the page for given info from the stored source.
                DocumentPage page = m_Paginator.GetPage(pageNumber);

                // make a new visual to hold the contents
                ContainerVisual newpagevisual = new ContainerVisual();

                // make a DrawingVisual whic will hold the added parts.
                DrawingVisual headervisual = new DrawingVisual();


                double TitleX;
                double TitleY;
                // Draw out the title.
                using (DrawingContext dc = headervisual.RenderOpen())
                {

                    // make some text.
                    if (m_Typeface == null)
                    {
                        m_Typeface = new Typeface("MS Sans Serif");
                    }
                    FormattedText itemText = new FormattedText("Terms and Conditions", System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, m_Typeface, 12, System.Windows.Media.Brushes.Black);
                    itemText.SetFontWeight(FontWeights.Bold);

                    // draw the text near the top-left corner.
                    dc.DrawText(itemText, m_titleTopLeft);

                    // The title's right and bottom edges decide where the logo goes.
                    TitleX = m_titleTopLeft.X + itemText.Width;
                    TitleY = m_titleTopLeft.Y + itemText.Height;

                };


                // Draw in the logo
                DrawingVisual headervisual1 = new DrawingVisual();
                using (DrawingContext dc = headervisual1.RenderOpen())
                {

                    Rect  logoRect;
                    // If the title reaches into the logo's column, the logo sits above the title,
                    // ending at its top y of 70. Otherwise its bottom lines up with the title's
                    // bottom. Example: ContentBox.Right 700 puts the logo at x 498, and a title
                    // ending at x 210 takes the second branch.
                    if (TitleX >= page.ContentBox.Right - m_logoSize.Width)
                        logoRect = new Rect(page.ContentBox.Right - m_logoSize.Width, m_titleTopLeft.Y - m_logoSize.Height, m_logoSize.Width, m_logoSize.Height);
                    else
                        logoRect = new Rect(page.ContentBox.Right - m_logoSize.Width, TitleY - m_logoSize.Height, m_logoSize.Width, m_logoSize.Height);
                    BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/ngadminX;component/Images/CorporateIdentity/CorporateFlagLogin.png"));

                    dc.DrawImage(logo, logoRect);

                }


                // Draw a footer with a right aligned text.
                DrawingVisual footervisual = new DrawingVisual();
                using (DrawingContext dc = footervisual.RenderOpen())
                {
                    // make some text.
                    FormattedText itemText = new FormattedText("Page " + (pageNumber + 1).ToString() + " of " + PageCount.ToString(), System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, m_Typeface, 12, System.Windows.Media.Brushes.Black);

                    // draw the text near the bottom-right corner.
                    dc.DrawText(itemText, new Point(page.ContentBox.Right - itemText.Width, page.ContentBox.Bottom - itemText.Height));
                }

                // transform the original visual
                ContainerVisual transformedpage = new ContainerVisual();
                transformedpage.Children.Add(page.Visual);
                // Scales the original content to 90% and shifts it by 2.5% of the content box.
                // Example: a 600-wide box gives 540-wide content moved 15 right.
                transformedpage.Transform = new MatrixTransform(0.9, 0, 0, 0.9, 0.025 * page.ContentBox.Width, 0.025 * page.ContentBox.Height);

                // add everything to the new visual.
                newpagevisual.Children.Add(transformedpage);
                // Added after the page content so the header, logo and footer are drawn on top of
                // it.
                newpagevisual.Children.Add(headervisual);
                newpagevisual.Children.Add(headervisual1);
                newpagevisual.Children.Add(footervisual);
                newpagevisual.Transform = new TranslateTransform(m_Margin.Width, m_Margin.Height);

                //return a new page.
                return new DocumentPage(newpagevisual, m_PageSize, Move(page.BleedBox), Move(page.ContentBox));
            }

            public override bool IsPageCountValid
            {
                get { return m_Paginator.IsPageCountValid; }
            }

            public override int PageCount
            {
                get { return m_Paginator.PageCount; }
            }
            public override Size PageSize
            {

                get { return m_Paginator.PageSize; }
                set { m_Paginator.PageSize = value; }
            }
            public override IDocumentPaginatorSource Source
            {
                get { return m_Paginator.Source; }
            }

            #endregion
        }

        #endregion

        /// <summary>
        /// Never assigned here; the licence is read straight from the resource stream.
        /// </summary>
        System.IO.StreamReader m_Reader;

        public AboutBoxEULA()
        {
            InitializeComponent();
            Title = "Terms and Conditions";
            this.Focus();
            LoadText();
        }

        /// <summary>
        /// Does nothing if the box already holds text, or if the EULA resource is absent. Otherwise
        /// the whole resource is read into a byte array and decoded as UTF-8.
        /// </summary>
        private void LoadText()
        {
            if (m_Licence.Text.Length != 0)
                return;
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream strm = asm.GetManifestResourceStream("melleVan.Resources.EULA.txt");
            if (strm == null)
                return;
            byte[] data = new byte[strm.Length];
            strm.Read(data, 0, (int)strm.Length);
            strm.Close();
            string licenseText =  System.Text.Encoding.UTF8.GetString(data, 0, data.Length);
            m_Licence.Text = licenseText;
            this.Cursor = Cursors.Arrow;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void m_PrintLic_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog prnDlg = new PrintDialog();
            if (prnDlg.ShowDialog() == true)
            {
                System.Windows.Input.Mouse.OverrideCursor = Cursors.Wait;
                // The print copy is rebuilt from the TextBox contents, so it matches what is
                // displayed.
                FlowDocument doc = new FlowDocument(new Paragraph(new Run(m_Licence.Text)));
                doc.FontFamily = new FontFamily("MS Sans Serif");
                doc.FontSize = 12;
                // set the pagenation off of the document's pagenator and
                // create a local document paginator.
                doc.ColumnWidth = prnDlg.PrintableAreaWidth;
                // The 150 top padding leaves room for the title drawn at y 70 and the 40-high
                // logo.
                doc.PagePadding = new Thickness(80, 150, 60, 50);
                DocumentPaginator paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;
                paginator.PageSize = new Size(prnDlg.PrintableAreaWidth, prnDlg.PrintableAreaHeight);

                // wrap doc into our new processing wrapper class.
                prnDlg.PrintDocument(new DocumentPaginatorWrapper(paginator, paginator.PageSize, new Size(0, 0)), this.Title);
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }
    }
}
