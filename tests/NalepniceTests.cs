/*
 * Checks each label job by what reaches the Labels queue. Stampaj prints one declaration through
 * DeklaracijaStub and returns the job that Stampac.Posao gives back; Barkod reads an image size
 * out of a PostScript job; Stampac.Stranice counts pages. The constructor and Dispose switch both
 * static Preferences off around each test, because xUnit makes one instance per test, so a test
 * that turns on SBPL or spool regulation does not carry it into the next. SBPL jobs are compared
 * as text built from ESC-prefixed commands.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalriDex.Prijem;
using MSWData;
using SELVAROBasicUtils;
using SELVAROData.SELVAROArtikli;
using Xunit;
using ZXing;

namespace GalriDex.Tests
{
    /// <summary>
    /// The label jobs share the static Preferences, so they run one after another in this class.
    /// </summary>
    public class NalepniceTests : IDisposable
    {
        private const string ESC = "\x1B";

        public NalepniceTests()
        {
            Preferences.lblSBPLPrinting = false;
            Preferences.LblSpoolRegulation = false;
        }

        public void Dispose()
        {
            Preferences.lblSBPLPrinting = false;
            Preferences.LblSpoolRegulation = false;
        }

        private static DeklaracijaData Deklaracija(int brojKopija, string proizvodjac = "Proizvođač filtera d.o.o. Beograd")
        {
            return new DeklaracijaData { artikal = "Svjećica", artikalno = "08.123", primena = "Putnička vozila", proizvodjac = proizvodjac, zemlja = "Srbija", brojPolice = "A-01", brojPolice2 = "B-03", barkodstr = "8600123456789", brojKopija = brojKopija };
        }

        private static string Stampaj(DeklaracijaData deklaracija)
        {
            using (var stub = new DeklaracijaStub())
            {
                return Stampac.Posao("Labels", () => stub.Print(deklaracija, "Deklaracija", "Labels"));
            }
        }

        /// <summary>
        /// The size of the barcode image in a PostScript job: the GDI layout draws it upright, the
        /// Magacin layout lying.
        /// </summary>
        private static Size Barkod(string posao)
        {
            // Only the first Width and Height pair is read; a job with no image gives Size.Empty.
            var slika = Regex.Match(posao, @"/Width (\d+)\s+/Height (\d+)");
            return slika.Success ? new Size(int.Parse(slika.Groups[1].Value), int.Parse(slika.Groups[2].Value)) : Size.Empty;
        }

        [Fact]
        public void AutologinPrintsOneLabel()
        {
            using (var stub = new AutologinStub())
            {
                var posao = Stampac.Posao("Labels", () => stub.Print(new Korisnici { uID = 7, login = "ana", pass = "tajna", ime = "Ana Anić" }, "Labels"));
                Assert.Equal(1, Stampac.Stranice(posao));
                Assert.NotEqual(Size.Empty, Barkod(posao));
            }
        }

        [Fact]
        public void AutologinCodeDecodesToLoginAndPassword()
        {
            // PreviewPrintController keeps each page as an image instead of sending it, so the
            // barcode can be decoded from the page. PripremiStampu runs before Print to hand the
            // user over.
            var controller = new PreviewPrintController();
            using (var printer = new PrinterAutoLoginova())
            {
                printer.PrinterSettings.PrinterName = "Labels";
                printer.PrintController = controller;
                printer.PripremiStampu(new Korisnici { uID = 7, login = "ana", pass = "tajna", ime = "Ana Anić" });
                printer.Print();
            }

            var stranice = controller.GetPreviewPageInfo();
            Assert.Single(stranice);
            var reader = new BarcodeReader { Options = { PossibleFormats = new[] { BarcodeFormat.PDF_417 }, TryHarder = true } };
            // The PDF417 code holds login and password joined by a bar: ana and tajna give
            // ana|tajna.
            Assert.Equal("ana|tajna", reader.Decode((Bitmap)stranice[0].Image)?.Text);
        }

        [Fact]
        public void DeklaracijaPrintsOnePageACopy()
        {
            var deklaracija = Deklaracija(2);

            var posao = Stampaj(deklaracija);

            // Two copies give two pages, and the GDI layout draws the barcode upright.
            Assert.Equal(2, Stampac.Stranice(posao));
            var barkod = Barkod(posao);
            Assert.True(barkod.Height > barkod.Width);
            Assert.True(deklaracija.odstampana);
        }

        /// <summary>
        /// A Magacin declaration prints in the PELTAVIO layout; no copies give one blank page.
        /// </summary>
        [Fact]
        public void DeklaracijaLayoutAndCopies()
        {
            var magacin = Deklaracija(1);
            magacin.tipID = (short)DeklaracijaType.Magacin;
            var barkod = Barkod(Stampaj(magacin));
            Assert.True(barkod.Width > barkod.Height);

            // Zero copies still give one page, with no barcode image on it.
            var prazna = Stampaj(Deklaracija(0));
            Assert.Equal(1, Stampac.Stranice(prazna));
            Assert.Equal(Size.Empty, Barkod(prazna));
        }

        [Fact]
        public void SBPLDeklaracijaSendsTheCommandsRaw()
        {
            Preferences.lblSBPLPrinting = true;
            var deklaracija = Deklaracija(3);

            var posao = Stampaj(deklaracija);

            // The job opens with whatever initStampe returns, followed by the barcode command that
            // carries barkodstr.
            Assert.StartsWith(new SBPLPrinterDeklaracija().initStampe() + ESC + "A" + ESC + "PS" + ESC + "%1" + ESC + "H0020" + ESC + "V0310" + ESC + "B3030508600123456789", posao);
            // Diacritics are stripped before sending: Svjećica goes out as Svjecica.
            Assert.Contains(ESC + "L0102" + ESC + "XSSvjecica", posao);
            // The long manufacturer is split into two lines, Proizvodac filtera and d.o.o.
            // Beograd, and the second goes in a command with another V value.
            Assert.Contains(ESC + "V0171" + ESC + "L0101" + ESC + "SProizvodac filtera" + ESC, posao);
            Assert.Contains(ESC + "V0196" + ESC + "L0101" + ESC + "Sd.o.o. Beograd" + ESC, posao);
            // The count after Q follows brojKopija, here 3.
            Assert.EndsWith(ESC + "Q3" + ESC + "Z", posao);
            Assert.True(deklaracija.odstampana);
        }

        /// <summary>
        /// A short manufacturer takes one line, and no copies still print one label.
        /// </summary>
        [Fact]
        public void SBPLDeklaracijaShortManufacturerAndNoCopies()
        {
            Preferences.lblSBPLPrinting = true;

            var posao = Stampaj(Deklaracija(0, "Filteri Beograd"));

            Assert.Contains(ESC + "V0171" + ESC + "L0101" + ESC + "SFilteri Beograd" + ESC, posao);
            // A short manufacturer needs no second line, and zero copies are sent as Q1.
            Assert.DoesNotContain("V0196", posao);
            Assert.EndsWith(ESC + "Q1" + ESC + "Z", posao);
        }

        [Fact]
        public void SpoolRegulationWaitsForAnEmptyQueue()
        {
            Preferences.LblSpoolRegulation = true;
            // lp -H hold parks a job in the Labels queue so that the queue is not empty; the job's
            // id is read from lp's output.
            var zadrzan = Process.Start(new ProcessStartInfo("lp", "-d Labels -H hold /etc/hostname") { UseShellExecute = false, RedirectStandardOutput = true });
            var id = Regex.Match(zadrzan.StandardOutput.ReadToEnd(), @"Labels-\d+").Value;
            zadrzan.WaitForExit();
            // The held job is cancelled after 1.5 s, and the label may only be sent after that. So
            // the print takes at least about that long, and the upper bound stops a stuck wait
            // from passing.
            Task.Delay(1500).ContinueWith(t => Process.Start("cancel", id).WaitForExit());
            var sat = Stopwatch.StartNew();

            var posao = Stampaj(Deklaracija(1));

            Assert.InRange(sat.ElapsedMilliseconds, 1400, 9000);
            Assert.Equal(1, Stampac.Stranice(posao));
        }
    }
}
