/*
 * Prints small labels of two kinds. One kind carries a PDF417 barcode of a user's login and
 * password, with the user's name below it; the other is a declaration printed through one of
 * several printer classes. When spool regulation is on, both stub classes first wait for the
 * target print queue to empty, checking every 100 ms for up to 100 checks. AutologinStub queues
 * one user on its PrinterAutoLoginova and starts a job. The document's page handler dequeues
 * users, caches each barcode by user id for the job, and draws it at page width, centred
 * vertically. DeklaracijaStub creates an SBPL printer at construction, or on first print a printer
 * chosen by declaration type, and reuses it afterwards.
 */
using MSWData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Printing;
using System.Threading;
using SELVAROBasicUtils;
using ZXing;
using ZXing.QrCode;
using System.IO;
using SELVAROData.SELVAROArtikli;

namespace GalriDex.Prijem
{
    /// <summary>
    /// Owns one PrinterAutoLoginova for its lifetime, and Dispose releases it only once.
    /// </summary>
    public class AutologinStub : IDisposable
    {
        private IDisposable deklp;
        private bool disposing = false;

        public AutologinStub()
        {
            deklp = new PrinterAutoLoginova();
        }

        public void Print(Korisnici userData, string printername)
        {
            // manje timeouts za spool...
            int spoolresponsetimeout = 100; // ovoliko puta proveri da li je spool prazan...
            // The event is never signalled, so WaitOne serves only as a 100 ms pause between queue
            // checks.
            var manualEvent = new ManualResetEvent(false);

            if (Preferences.LblSpoolRegulation)
            {
                using (var _LocalPrintServer = new LocalPrintServer())
                {
                    using (var _PrintQueue = _LocalPrintServer.GetPrintQueue(printername))
                    {
                        if (_PrintQueue != null && !_PrintQueue.KeepPrintedJobs)
                        {
                            // With 100 checks of 100 ms each, the wait ends after about 10 seconds
                            // even if jobs are still queued.
                            while (_PrintQueue.NumberOfJobs > 0 && spoolresponsetimeout-- > 0)
                            {
                                manualEvent.WaitOne(100);
                                _PrintQueue.Refresh();
                            }
                        }
                    }
                }
            }

            if (deklp != null && userData != null)
            {
                // deklp is always a PrinterAutoLoginova, set in the constructor, so this cast
                // holds.
                var printer = (PrinterAutoLoginova)deklp;
                printer.DocumentName = "Autologin_" + userData.login;
                printer.PrinterSettings.PrinterName = printername;
                // Queues the user; Print then raises the page events that consume the queue.
                printer.PripremiStampu(userData);
                printer.Print();
            }
        }

        public void Dispose()
        {
            if (!disposing)
            {
                disposing = true;

                if (deklp != null)
                {
                    deklp.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// A print document whose pages are taken one per user from a queue that PripremiStampu fills.
    /// </summary>
    public class PrinterAutoLoginova : PrintDocument
    {
        private short _currentPage;
        private PageSettings _pageSettings;

        private Queue<Korisnici> korisnici;
        /// <summary>
        /// Barcode BMP bytes keyed by user id, reused within one print job and cleared when the job
        /// ends.
        /// </summary>
        private Dictionary<int, byte[]> kodovi;        

        public PrinterAutoLoginova()
        {
            korisnici = new Queue<Korisnici>();
            kodovi = new Dictionary<int, byte[]>();               

            _pageSettings = new PageSettings();
            // Sets a custom paper size of 50 x 40 mm, which is 197 x 157 in hundredths of an inch.
            _pageSettings.PaperSize = new PaperSize(PaperKind.Custom.ToString(), defaultPageSize.Width, defaultPageSize.Height);
            _pageSettings.Margins = defaultMargins;

            // StandardPrintController prints without showing a progress dialog.
            PrintController = new StandardPrintController();
        }

        public void PripremiStampu(Korisnici userData)
        {
            korisnici.Enqueue(userData);
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            // Resets the page counter at the start of every print job.
            _currentPage = 0;
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);
            kodovi.Clear();
        }

        /// <summary>
        /// These values are converted from millimetres to hundredths of an inch, the unit used for
        /// System.Drawing printing; for example, 7 mm gives 28.
        /// </summary>
        static int BCw = ToHoInch(7);
        static int BCh = ToHoInch(37);
        static int BCMargin = 10;
        static int topLeftOffset = ToHoInch(1);
        static int topOffset = ToHoInch(1);
        static int gutter1 = ToHoInch(1.6);

        static int txtW = ToHoInch(39);
        static int txtH1 = 0;
        static int txtH2 = 0;
        static int txtH3 = 0;

        static int prored = ToHoInch(0.5);
        /// <summary>
        /// leftRuler and topRuler are static, so all instances share them, and they are set anew on
        /// every page.
        /// </summary>
        static int leftRuler;
        static int topRuler;

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            int printWidth = 0;
            // Dequeue throws on an empty queue, so every page requested needs one queued user.
            var u = korisnici.Dequeue();
            byte[] barcodedata = null;
            Font tf = targetFont;

            if (u != null)
            {
                var bounds = new Rectangle(e.PageBounds.Left, e.PageBounds.Top, e.PageBounds.Width, e.PageBounds.Height);

                // With zero margins, leftRuler becomes 4 (the 1 mm offset) and topRuler becomes 8
                // (two 1 mm offsets).
                leftRuler = bounds.Left + e.PageSettings.Margins.Left + topLeftOffset;
                topRuler = bounds.Top + e.PageSettings.Margins.Top + topLeftOffset + topOffset;
                // Leaves the left offset on both sides; for example, a page 197 wide gives 197 -
                // 2*4 = 189, which is the width passed to the barcode generator.
                printWidth = e.PageBounds.Width - leftRuler * 2;

                // The barcode text is the login and password joined by '|', and it is generated
                // only once per user id in each job.
                if (!kodovi.ContainsKey(u.uID))
                {
                    string stringzabarkod = u.login + "|" + u.pass;

                    var barcode = generisiBarkod(stringzabarkod, printWidth);
                    kodovi.Add(u.uID, barcode);
                }

                if (kodovi.TryGetValue(u.uID, out barcodedata))
                {
                    e.Graphics.Clear(Color.White);

                    int width = bounds.Width;
                    int height = 0;

                    using (MemoryStream ms = new MemoryStream(barcodedata))
                    using (Bitmap bitmap = new Bitmap(ms))
                    {
                        width = bounds.Width;
                        // Keeps the bitmap's aspect ratio at full page width; for example, a
                        // 400x100 bitmap on a page 197 wide gives 197/400*100 ≈ 49.
                        height = Convert.ToInt32((double)bounds.Width / bitmap.Width * bitmap.Height);
                        e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                        // Centres the barcode vertically and overrides the earlier topRuler; for
                        // example, (157 - 49) / 2 = 54. After the image is drawn, topRuler points
                        // just below it.
                        topRuler = Convert.ToInt32(Math.Round(((double)bounds.Height - height) / 2, 0));
                        e.Graphics.DrawImage(bitmap, new Rectangle(leftRuler, topRuler, width, height));
                        topRuler += height;
                    }

                    var size = e.Graphics.MeasureString(u.ime, tf);
                    var cnt = 0;
                    // Shrinks the font one point at a time from the 12 pt target until the name is
                    // narrower than the barcode width or the size reaches 6. Each temporary font
                    // is disposed, but the shared static font never is.
                    while (size.Width >= width && tf.Size > 6)
                    {
                        if (tf != targetFont) { tf.Dispose(); }
                        tf = new Font(targetFont.FontFamily, targetFont.Size - (cnt += 1), targetFont.Style);
                        size = e.Graphics.MeasureString(u.ime, tf);
                    }


                    // A name that is still wider than the page is not drawn at all.
                    if (size.Width < bounds.Width)
                    {
                        // Centres the name across the page width, shifted by leftRuler, and places
                        // it two line gaps (2*2 = 4 hundredths) below the barcode.
                        e.Graphics.DrawString(u.ime, tf, Brushes.Black, leftRuler + (bounds.Width - size.Width) / 2, topRuler + prored * 2);
                    }
                    if (tf != targetFont) { tf.Dispose(); }

                    _currentPage++;
                }
            }

            // Asks for another page while any users remain in the queue.
            e.HasMorePages = korisnici.Count > 0;
            base.OnPrintPage(e);
        }

        /// <summary>
        /// Encodes the text as a PDF417 barcode of the given width and returns the bytes from
        /// renderToBMP, which are later read back as a Bitmap.
        /// </summary>
        private byte[] generisiBarkod(string barkodStr, int sirina)
        {
            var barCode = new BarCodeCreator(barkodStr);

            barCode.Format = BarcodeFormat.PDF_417;
            barCode.Width = sirina;

            return barCode.renderToBMP();
        }

        /// <summary>
        /// Divides millimetres by 0.254 (mm per hundredth of an inch) and rounds; for example, 37
        /// mm gives 146.
        /// </summary>
        static int ToHoInch(int millimeters)
        {
            return (int)Math.Round(millimeters / 0.254);
        }

        /// <summary>
        /// Same conversion for fractional millimetres; for example, 1.6 mm gives 6 and 0.5 mm gives
        /// 2.
        /// </summary>
        static int ToHoInch(double millimeters)
        {
            return (int)Math.Round(millimeters / 0.254);
        }
        protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
        {
            // Gives each page its own copy of the 50 x 40 mm settings, so a change to one page's
            // settings does not reach the template.
            e.PageSettings = (PageSettings)_pageSettings.Clone();
        }

        /// <summary>
        /// This font is shared by all instances; the page handler disposes only the smaller fonts
        /// it creates from it.
        /// </summary>
        static Font targetFont = new Font("Arial", 12, FontStyle.Bold);
        static Size defaultPageSize = new Size(ToHoInch(50), ToHoInch(40));
        static Margins defaultMargins = new Margins(ToHoInch(0), ToHoInch(0), ToHoInch(0), ToHoInch(0));

        bool disposing = false;

        /// <summary>
        /// Clears the user queue and the barcode cache only on the first call, after the base
        /// document has been released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!this.disposing)
            {
                this.disposing = true;

                if (korisnici != null)
                {
                    korisnici.Clear();
                }

                if (kodovi != null)
                {
                    kodovi.Clear();
                }
            }
        }
    }

    public class DeklaracijaPrintJob
    {
        public DeklaracijaData deklaracija { get; set; }
        public short copies { get; set; }
    }

    /// <summary>
    /// Holds one printer object, created when first needed, and reuses it for every later
    /// declaration.
    /// </summary>
    public class DeklaracijaStub : IDisposable
    {
        private IDisposable deklp;
        private bool disposing = false;

        public DeklaracijaStub()
        {
            // With SBPL printing on, the printer is created here; otherwise Print creates it on
            // first use.
            if (Preferences.lblSBPLPrinting)
            {
                deklp = new SBPLPrinterDeklaracija();
            }
        }

        public void Print(DeklaracijaData deklaracija, string docname, string printername)
        {
            // manje timeouts za spool...
            int spoolresponsetimeout = 100; // ovoliko puta proveri da li je spool prazan...
            var manualEvent = new ManualResetEvent(false);

            if (Preferences.LblSpoolRegulation)
            {
                using (var _LocalPrintServer = new LocalPrintServer())
                {
                    using (var _PrintQueue = _LocalPrintServer.GetPrintQueue(printername))
                    {
                        if (_PrintQueue != null && !_PrintQueue.KeepPrintedJobs)
                        {
                            while (_PrintQueue.NumberOfJobs > 0 && spoolresponsetimeout-- > 0)
                            {
                                manualEvent.WaitOne(100);
                                _PrintQueue.Refresh();
                            }
                        }
                    }
                }
            }

            if (deklaracija != null)
            {
                if (!Preferences.lblSBPLPrinting)
                {
                    if (deklp == null)
                    {
                        // The type of the first declaration printed fixes the printer class for
                        // this stub's lifetime, and declarations of another type printed later
                        // reuse it.
                        if (deklaracija.tipID == (short)DeklaracijaType.Magacin)
                        {
                            deklp = new PrinterDeklaracijaPELTAVIO();
                        }
                        else
                        {
                            deklp = new PrinterDeklaracija();
                        }
                    }

                    // Both non-SBPL printer classes are cast to IPrinterDeklaracija here, so each
                    // of them has to implement it.
                    var printer = (IPrinterDeklaracija)deklp;
                    printer.DocumentName = docname;
                    printer.PrinterSettings.PrinterName = printername;
                    printer.UcitajDeklaraciju(deklaracija);
                    printer.Print();

                    // Marks the declaration as printed once Print returns.
                    deklaracija.odstampana = true;
                }
                else
                {
                    // deklp is null here only if SBPL printing was turned on after construction;
                    // in that case nothing is printed and odstampana stays unchanged.
                    if (deklp != null)
                    {
                        var printer = (SBPLPrinterDeklaracija)deklp;
                        printer.DocumentName = docname;
                        // The SBPL printer takes the printer name as an argument instead of
                        // through PrinterSettings.
                        printer.PrintDeclaration(deklaracija, printername);

                        deklaracija.odstampana = true;
                    }
                }
            }
        }

        public void Dispose()
        {
            // Disposes the printer object only on the first call; it may be null if Print never
            // created one.
            if (!disposing)
            {
                disposing = true;

                if (deklp != null)
                {
                    deklp.Dispose();
                }
            }
        }
    }
}
