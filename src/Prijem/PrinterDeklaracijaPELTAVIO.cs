/*
 * Prints 50 × 40 mm declaration labels through System.Drawing printing, with a layout of its own.
 * It uses the same queue-and-page cycle as the other label printer. UcitajDeklaraciju makes a
 * horizontal barcode bitmap once and queues one entry per copy. Print then raises the
 * PrintDocument events, and OnPrintPage takes one entry per page. Each page is a column of rows:
 * the article description, which may take two lines, then the manufacturer number, a set of fixed
 * origin, manufacturer and importer lines, and the barcode text. A 48 × 7 mm barcode image goes
 * under the rows. The ruler positions here are locals, not shared fields.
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
    public class PrinterDeklaracijaPELTAVIO : PrintDocument, IPrinterDeklaracija 
    {
        /// <summary>
        /// These explicit interface members only pass through to PrintDocument, so callers holding
        /// the interface reach the base printing machinery. The interface's Dispose is met by the
        /// inherited public Dispose.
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
        /// Holds one entry per copy, with the same object reference repeated. Each page removes one
        /// entry.
        /// </summary>
        Queue<DeklaracijaData> deklaracije; 
        /// <summary>
        /// Sizes are in hundredths of an inch. The barcode box is 48 mm wide (189) by 7 mm tall
        /// (28), a wide strip under the text.
        /// </summary>
        private static int BCw = ToHoInch(48);
        private static int BCh =  ToHoInch( 7); 
        private static int topLeftOffset = ToHoInch(1);
        private static int topOffset = ToHoInch(1);
        /// <summary>
        /// Both gaps convert to 0, so the rows sit directly under each other, spaced by their
        /// measured text heights alone.
        /// </summary>
        private static int prored = ToHoInch(0);
        private static int manjiprored = ToHoInch(0);

        /// <summary>
        /// Labels use Arial Narrow, values use bold Arial 7, the fixed lines use Arial 6, and the
        /// barcode caption uses Arial 7.
        /// </summary>
        private static Font font_a6 = new Font("Arial",6, FontStyle.Regular);
        private static Font font_a7 = new Font("Arial",7, FontStyle.Regular);
        private static Font font_a7b = new Font("Arial",7 , FontStyle.Bold) ;
        private static Font font_a7n = new Font("Arial Narrow",7, FontStyle.Regular);
        private static Size defaultPageSize = new Size(ToHoInch(50), ToHoInch(40));
        private static Margins defaultMargins = new Margins(ToHoInch(0), ToHoInch(0), ToHoInch(0), ToHoInch(0));

        public PrinterDeklaracijaPELTAVIO()
        {
            deklaracije = new Queue<DeklaracijaData>();
            _pageSettings = new PageSettings();
            // 50 × 40 mm is set as a custom paper size of 197 × 157 hundredths of an inch, with
            // zero margins.
            _pageSettings.PaperSize = new PaperSize(PaperKind.Custom.ToString(), defaultPageSize.Width, defaultPageSize.Height);
            _pageSettings.Margins = defaultMargins;
            base.PrintController = new StandardPrintController();
        }

        /// <summary>
        /// Gives the declaration its barcode bitmap if needed, then queues it once per copy.
        /// </summary>
        public void UcitajDeklaraciju(DeklaracijaData dekl)
        {
            // The bitmap is built only when there is barcode text and no existing bitmap. It is
            // stored on the caller's object, so all copies share it.
            if (dekl.barkod == null && dekl.barkodstr != null)
            {
                dekl.barkod = generisiBarkod(dekl);
            }
            // If brojKopija is zero or negative, nothing is queued.
            for (int i = 0; i < dekl.brojKopija; i++)
            {
                deklaracije.Enqueue(dekl);
            }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            // Reset at the start of each print job.
            _currentPage = 0;
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);
        }

        /// <summary>
        /// Draws one queued label per page. Each row is measured, drawn, and then moves topRuler
        /// down by its own height.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            // If the queue is empty, the page is still printed, but only the white fill is drawn.
            DeklaracijaData dekl = deklaracije.Count > 0 ? deklaracije.Dequeue() : null;
            if (dekl != null)
            {
                Rectangle tbounds = new Rectangle(e.PageBounds.Left, e.PageBounds.Top, e.PageBounds.Width, e.PageBounds.Height);

                // The start point is 4 from the left and 8 from the top, because the 1 mm offset
                // is added twice to the top.
                int leftRuler = tbounds.Left + e.PageSettings.Margins.Left + topLeftOffset;
                int topRuler = tbounds.Top + e.PageSettings.Margins.Top + topLeftOffset + topOffset;

                RectangleF rect ;   
                string txt;
                SizeF txtsz, txtsz2 ;
                Font font = font_a7n;
                e.Graphics.Clear(Color.White);
                //red 1
                txt = "OPIS ARTIKLA: ";
                // The label is measured so that the value can start right after it on the same
                // line.
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                font = font_a7b;
                txt = dekl.artikal;
                {
                    txtsz2 = e.Graphics.MeasureString(txt, font);
                    // The description gets a two-line box if label plus value would run past the
                    // page width. For example, with leftRuler 4, label 60 and value 140, 204 >
                    // 197. With a value of 130, the total is 194, which fits on one line.
                    if(leftRuler + txtsz.Width + txtsz2.Width > tbounds.Width)
                    {
                        rect = new RectangleF(leftRuler + txtsz.Width, topRuler, tbounds.Width - txtsz.Width, txtsz.Height*2);
                        e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                        // The advance uses the label's height, doubled for the two-line case.
                        // Casting to int drops the fraction, so a height of 11.7 moves down by 11.
                        topRuler += (int)txtsz.Height * 2 + prored;
                    } else 
                    {
                        rect = new RectangleF(leftRuler + txtsz.Width, topRuler, tbounds.Width - txtsz.Width, txtsz.Height);
                        e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                        topRuler += (int)txtsz.Height + prored;
                    }
                }
                //red2 
                font = font_a7n;  
                txt = "Proizvođačev br.: ";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                txt = dekl.artikalno;
                font = font_a7b;
                // The value is drawn at a point with no bounding box, so a long manufacturer
                // number is neither wrapped nor clipped.
                e.Graphics.DrawString(txt, font, Brushes.Black, leftRuler + txtsz.Width, topRuler);
                topRuler += (int)txtsz.Height + prored;
                //red 3
                font = font_a6;
                // Rows 3 to 9 are fixed text in the smaller font. Only topRuler moves between
                // them.
                txt = "Zemlja porijekla: Nemačka";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                // Because the gap is zero, each fixed row starts exactly one truncated line height
                // below the one before.
                topRuler += (int)txtsz.Height + manjiprored;
                //red 4
                txt = "Proizvođač: FEBI SYTEZA";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                topRuler += (int)txtsz.Height + manjiprored;
                //red 5
                txt = "Adresa: Musterstr. 1, 12345 Musterstadt";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                topRuler += (int)txtsz.Height + manjiprored;
                //red 6
                txt = "Br. telefona: ";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                topRuler += (int)txtsz.Height + manjiprored;
                //red 7
                txt = "Uvoznik: Auto Galrobex d.o.o.";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                topRuler += (int)txtsz.Height + manjiprored;
                //red 8
                txt = "Adresa: Primerna br.1";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                topRuler += (int)txtsz.Height + manjiprored;
                //red 9
                txt = "Lokacija: Banja Luka";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                topRuler += (int)txtsz.Height + prored;
                font = font_a7;
                // The barcode caption is followed by the raw barkodstr text in bold. If barkodstr
                // is null, nothing is drawn for the value.
                txt = "Barkod:";
                txtsz = e.Graphics.MeasureString(txt, font);
                rect = new RectangleF(leftRuler, topRuler, txtsz.Width, txtsz.Height);
                e.Graphics.DrawString(txt, font, Brushes.Black, rect);
                font = font_a7b;
                txt = dekl.barkodstr;
                e.Graphics.DrawString(txt, font, Brushes.Black, leftRuler + txtsz.Width, topRuler);
                topRuler += (int)txtsz.Height + manjiprored;

                // The image is drawn only if a bitmap exists. It goes directly under the caption
                // row and is stretched into the 189 × 28 box.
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

                _currentPage++;
            }
            // Printing continues while entries remain, so a single Print call prints the whole
            // queue.
            e.HasMorePages = deklaracije.Count > 0;

            base.OnPrintPage(e);
        }

        private byte[] generisiBarkod(DeklaracijaData deklaracija)
        {
            // This class uses the unrotated render, unlike the tall, rotated barcode of the other
            // label layout.
            return new BarCodeCreator(deklaracija.barkodstr).renderToBMP();
        }

        protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
        {
            // Every page gets a fresh clone of the fixed settings. Base is not called, so
            // QueryPageSettings handlers are not raised.
            e.PageSettings = (PageSettings)_pageSettings.Clone();
        }

        // Konvertuj milimetre u HoInch.
        // (1inch = 25.4 mm)
        private static int ToHoInch(int millimeters)
        {
            // For example, 48 mm gives 1.8898 inches, which becomes 188.98 and rounds to 189.
            double inches = millimeters / 25.4;                          // converting millimeters to inches
            return (int)Math.Round(inches / 0.01);                            // HoInch offsets
        }

        private static int ToHoInch(double millimeters)
        {
            // For example, 0 mm gives 0, which is how both spacing gaps end up as zero.
            double inches = millimeters / 25.4;                          // converting millimeters to inches
            return (int)Math.Round(inches / 0.01);                            // HoInch offsets
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first. The queue is then cleared once, guarded by the field of
            // the same name rather than by the parameter.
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
