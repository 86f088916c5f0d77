/*
 * Prints declaration labels on 50 × 40 mm paper with System.Drawing printing. UcitajDeklaraciju
 * turns each declaration's barcode text into a bitmap once and queues the declaration once per
 * copy. Print then drives the PrintDocument cycle: OnBeginPrint resets the page counter,
 * OnQueryPageSettings gives each page a copy of the fixed page settings, and OnPrintPage takes one
 * queued entry per page. That entry is drawn as a tall barcode on the left with a text column to
 * its right. The page positions and measured font heights are static fields, so every instance of
 * this class shares them.
 */
using SELVAROData.SELVAROArtikli;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using SELVAROBasicUtils;

namespace GalriDex.Prijem
{
    public class PrinterDeklaracija : PrintDocument, IPrinterDeklaracija 
    {
        /// <summary>
        /// These explicit interface members only pass through to the matching PrintDocument
        /// members, so code that holds the interface drives the same printing machinery. The
        /// interface's Dispose is met by the public Dispose inherited from PrintDocument.
        /// </summary>
        void IPrinterDeklaracija.Print() => base.Print();
        PageSettings IPrinterDeklaracija.DefaultPageSettings { get => base.DefaultPageSettings; set => base.DefaultPageSettings = value; }
        string IPrinterDeklaracija.DocumentName {get => base.DocumentName; set => base.DocumentName = value; }
        bool IPrinterDeklaracija.OriginAtMargins { get => base.OriginAtMargins; set => base.OriginAtMargins = value; }
        PrintController IPrinterDeklaracija.PrintController { get => base.PrintController; set => base.PrintController = value; }
        PrinterSettings IPrinterDeklaracija.PrinterSettings { get => base.PrinterSettings; set => base.PrinterSettings = value; }
        event PrintEventHandler IPrinterDeklaracija.BeginPrint { add => base.BeginPrint += value; remove => base.BeginPrint -= value; }
        event PrintEventHandler IPrinterDeklaracija.EndPrint { add => base.EndPrint += value; remove => base.EndPrint -= value; }
        event PrintPageEventHandler IPrinterDeklaracija.PrintPage { add => base.PrintPage += value; remove => base.PrintPage -= value; }
        event QueryPageSettingsEventHandler IPrinterDeklaracija.QueryPageSettings { add => base.QueryPageSettings += value; remove => base.QueryPageSettings -= value; }

        private short _currentPage;
        private PageSettings _pageSettings;
        /// <summary>
        /// Holds one entry per copy to print, and OnPrintPage removes one entry per page. The
        /// copies of a declaration are the same object reference, queued several times.
        /// </summary>
        Queue<DeklaracijaData> deklaracije; 
        /// <summary>
        /// Every size is in hundredths of an inch, the unit the page bounds and margins use. The
        /// barcode box is 7 mm wide (28) by 37 mm tall (146).
        /// </summary>
        private static int BCw = ToHoInch(7);
        private static int BCh =  ToHoInch(37); 
        private static int topLeftOffset = ToHoInch(1);
        private static int topOffset = ToHoInch(1);
        private static int gutter1 = ToHoInch(1.6);
        private static int txtW = ToHoInch(39);
        /// <summary>
        /// These are written again at the start of every page. Because they are static, all
        /// instances share the same values.
        /// </summary>
        private static int leftRuler, topRuler;
        /// <summary>
        /// Line heights measured from the first page's Graphics and then kept for all later pages
        /// and instances. A value of 0 means they have not been measured yet.
        /// </summary>
        private static int txtH1 = 0,  txtH2 =0 , txtH3 = 0;
        private static int prored = ToHoInch(0.5); 

        private static Font font1 = new Font("Arial",6, FontStyle.Bold);
        private static Font font2 = new Font("Arial",7, FontStyle.Regular);
        private static Font font2b = new Font("Arial",7 , FontStyle.Bold) ;
        private static Font font3 = new Font("Arial",11, FontStyle.Bold);
        /// <summary>
        /// 50 × 40 mm works out to 197 × 157 hundredths of an inch.
        /// </summary>
        private static Size defaultPageSize = new Size(ToHoInch(50), ToHoInch(40));
        private static Margins defaultMargins = new Margins(ToHoInch(0), ToHoInch(0), ToHoInch(0), ToHoInch(0));

        public PrinterDeklaracija()
        {
            deklaracije = new Queue<DeklaracijaData>();
            _pageSettings = new PageSettings();
            // PaperSize takes its size in hundredths of an inch. The margins are all zero, so
            // drawing starts at the page edge plus the fixed offsets.
            _pageSettings.PaperSize = new PaperSize(PaperKind.Custom.ToString(), defaultPageSize.Width, defaultPageSize.Height);
            _pageSettings.Margins = defaultMargins;
            PrintController = new StandardPrintController();
        }

        /// <summary>
        /// Gives the declaration its barcode bitmap if needed, then adds it to the print queue once
        /// per copy.
        /// </summary>
        public void UcitajDeklaraciju(DeklaracijaData dekl)
        {
            // A bitmap is built only when there is none yet and there is barcode text. It is
            // stored on the caller's object, so every queued copy reuses it, and so does any later
            // call with the same object.
            if (dekl.barkod == null && dekl.barkodstr != null)
            {
                dekl.barkod = generisiBarkod(dekl);
            }
            // If brojKopija is zero or negative, nothing is queued.
            for (int i = 0; i< dekl.brojKopija;i++)
            {
                deklaracije.Enqueue(dekl); 
            }

           
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            // Reset at the start of each print job so that the page count starts from zero.
            _currentPage = 0;
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);
        }

        /// <summary>
        /// Draws one label per call. The left edge starts at 4 (page left + margin + 1 mm). The top
        /// starts at 8, because the 1 mm offset is added twice.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            // If the queue is empty, this page is still printed but stays blank apart from the
            // white fill. This happens, for example, when Print is called without any declarations
            // loaded.
            DeklaracijaData dekl = deklaracije.Count > 0 ? deklaracije.Dequeue() : null;
            if (dekl != null)
            {
                int width; 
                Rectangle tbounds = new Rectangle(e.PageBounds.Left, e.PageBounds.Top, e.PageBounds.Width, e.PageBounds.Height);

                leftRuler = tbounds.Left + e.PageSettings.Margins.Left + topLeftOffset;
                topRuler  = tbounds.Top + e.PageSettings.Margins.Top + topLeftOffset + topOffset;
                // The heights are measured only once, on the first page printed in this process,
                // and are then reused.
                if (txtH1 == 0)
                {
                    txtH1 =  Convert.ToInt32(e.Graphics.MeasureString("TEST", font1).Height);
                    txtH2 = Convert.ToInt32(e.Graphics.MeasureString("TEST", font2).Height);
                    txtH3 = Convert.ToInt32(e.Graphics.MeasureString("TEST", font3).Height);
                }

                // Fills the page with white before anything is drawn, so every label starts from
                // an empty background.
                e.Graphics.Clear(Color.White);

                if (dekl.barkod != null)
                {
                    using (var ms = new MemoryStream(dekl.barkod))
                    {
                        using (var bmp = new Bitmap(ms))
                        {
                            e.Graphics.DrawImage(bmp, new Rectangle(leftRuler, topRuler, BCw, BCh));
                        }
                    }
                }

                // The text column starts 34 units (28 + 6) to the right of the barcode's left
                // edge. This is true even when no barcode was drawn.
                leftRuler += BCw + gutter1;
                Rectangle txtrect = new Rectangle(leftRuler, topRuler, txtW, txtH2);

                if (!dekl.deljena)
                {
                    e.Graphics.DrawString(dekl.artikal, font2b, Brushes.Black, txtrect);
                }
                // Advancing by only 90% of the line height (95% below) packs the two shelf-number
                // lines closer than their full font height.
                topRuler += Convert.ToInt32(txtH2 * 0.9);
                txtrect.Y = topRuler;
                Rectangle txtrect2 = txtrect;
                txtrect2.Height = txtH3;
                e.Graphics.DrawString(dekl.brojPolice, font3, Brushes.Black, txtrect2);
                topRuler += Convert.ToInt32(txtH3 * 0.95);
                txtrect2.Y = topRuler; 
                txtrect2.Height = txtH3; 
                e.Graphics.DrawString(dekl.brojPolice2, font3, Brushes.Black, txtrect2);

                topRuler += txtH3 + prored;
                txtrect.Y = topRuler;
                txtrect.Height = txtH3;
                txtrect2 = txtrect;
                width = Convert.ToInt32(e.Graphics.MeasureString("Kataloški br: ", font2).Width);
                txtrect2.X += width;
                txtrect2.Width -= width;
                txtrect2.Height = txtH3;
                // Moves the larger value text up by half the height difference so it lines up with
                // the smaller label. For example, with txtH3 = 18 and txtH2 = 12, it moves up by
                // 3.
                txtrect2.Y -= Convert.ToInt32((txtH3 - txtH2) / 2.0);
                if (!dekl.deljena)
                {
                    e.Graphics.DrawString("Kataloški br: ", font2, Brushes.Black, txtrect);
                }
                e.Graphics.DrawString(dekl.artikalno, font3, Brushes.Black, txtrect2);

                // When deljena is set, the article name, the catalogue label and this whole lower
                // block are left out. The shelf numbers and the catalogue value are still printed.
                if (!dekl.deljena)
                {
                    topRuler += txtH2 + prored;
                    txtrect.Y = topRuler;
                    txtrect.Height = txtH1;
                    e.Graphics.DrawString("Primena: " + dekl.primena, font1, Brushes.Black, txtrect);

                    topRuler += txtH1;
                    txtrect.Y = topRuler;
                    txtrect.Height = txtH1 * 2;
                    txtrect2 = txtrect;
                    width = Convert.ToInt32(e.Graphics.MeasureString("Proizvođač: ", font1).Width);
                    txtrect2.X += width;
                    txtrect2.Width -= width;
                    e.Graphics.DrawString("Proizvođač: ", font1, Brushes.Black, txtrect);
                    e.Graphics.DrawString(dekl.proizvodjac, font1, Brushes.Black, txtrect2);

                    topRuler += txtH1 * 2 + prored;
                    txtrect.Y = topRuler;
                    txtrect.Height = txtH1;
                    e.Graphics.DrawString("Zemlja porekla: " + dekl.zemlja, font1, Brushes.Black, txtrect);
                    topRuler += txtH1 + prored;
                    txtrect.Y = topRuler;
                    txtrect.Height = txtH1;
                    e.Graphics.DrawString("Rok upotrebe neograničen.", font1, Brushes.Black, txtrect);
                    topRuler += txtH1 + prored;
                    txtrect.Y = topRuler;
                    txtrect.Height = txtH1;
                    txtrect2 = txtrect;
                    width = Convert.ToInt32(e.Graphics.MeasureString("Uvoznik: ", font1).Width);
                    txtrect2.X += width;
                    txtrect2.Width -= width;
                    e.Graphics.DrawString("Uvoznik: ", font1, Brushes.Black, txtrect);
                    e.Graphics.DrawString("Ferdinand Syteza South", font1, Brushes.Black, txtrect2);
                    txtrect2.Y += txtH1;
                    // The second line of the importer text starts 16 units further left and gets
                    // 18 more width, so it can use space under the label.
                    txtrect2.X -= 16;
                    txtrect2.Width += 18;
                    e.Graphics.DrawString("EAST, NOVI GRAD Primerna 12", font1, Brushes.Black, txtrect2);
                }
                _currentPage++;
            }
            // Printing continues while entries remain, so one Print call empties the queue.
            e.HasMorePages = deklaracije.Count > 0;

            base.OnPrintPage(e);
        }

        private byte[] generisiBarkod(DeklaracijaData deklaracija)
        {
            return new BarCodeCreator(deklaracija.barkodstr).renderToRotatedBMP();
        }

        /// <summary>
        /// Each page gets its own clone, so any change made to e.PageSettings does not change the
        /// stored template. Base is not called, so QueryPageSettings handlers are not raised.
        /// </summary>
        protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
        {
            e.PageSettings = (PageSettings)_pageSettings.Clone();
        }

        // Konvertuj milimetre u HoInch.
        // (1inch = 25.4 mm)
        private static int ToHoInch(int millimeters)
        {
            // For example, 7 mm gives 0.2756 inches, which becomes 27.56 hundredths and rounds to
            // 28. The division by 25.4 is done in floating point even though the argument is an
            // int.
            double inches = millimeters / 25.4;                          // converting millimeters to inches
            return (int)Math.Round(inches / 0.01);                            // HoInch offsets
        }

        private static int ToHoInch(double millimeters)
        {
            // For example, 1.6 mm gives 6.30, which rounds to 6, and 0.5 mm gives 1.97, which
            // rounds to 2.
            double inches = millimeters / 25.4;                          // converting millimeters to inches
            return (int)Math.Round(inches / 0.01);                            // HoInch offsets
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The queue is then cleared only once, guarded by the field
            // of the same name rather than by the parameter.
            base.Dispose(disposing);
            if (!this.disposing)
            {
                this.disposing = true;
                if (deklaracije != null)
                {
                    deklaracije.Clear();
                }
            }
        }

        private bool disposing;
    }
}
