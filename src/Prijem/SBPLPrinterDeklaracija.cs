/*
 * Builds a declaration label as a string of ESC-prefixed printer commands and sends it raw to a
 * named printer, with no drawing API involved. PrintDeclaration joins the setup block from
 * initStampe with the label block from composeDeklaracija and sends both in one call. Each field
 * is written as a position, scale and font command followed by text. Non-ASCII characters in that
 * text are transliterated with Unidecode. The manufacturer name is split over two lines at about
 * 24 characters, using two instance fields that are refilled on every compose.
 */
using SELVAROData.SELVAROArtikli;
using System;
using BasicUtils;
using BinaryAnalysis.UnidecodeSharp;

namespace GalriDex.Prijem
{

    public class SBPLPrinterDeklaracija : IDisposable
    {

        public string DocumentName { get; set; }

        /// <summary>
        /// Printer font codes placed after ESC, just in front of each field's text.
        /// </summary>
        private const string font1 = "XS";
        private const string font1b = "XU";
        private const string font2 = "S";
        private const string font3 = "M";
        private const string font1_exp = "L0101";
        private const string font1b_exp = "L0101";
        private const string font2_exp = "L0101";
        private const string font2b_exp = "L0101";

        /// <summary>
        /// Filled by SplitNaDva on every compose. proizvodjac2 is null when the name fits on one
        /// line.
        /// </summary>
        private string proizvodjac1;
        private string proizvodjac2;
        private const string H_brpolice = "Broj police:";
        private const string H_katbr = "Kataloski br:";
        private const string H_primena = "Primena:";
        private const string H_proizv = "Proizvodjac:";
        private const string H_zemlja = "Zemlja porekla:";
        private const string C_RokUpo = "Rok upotrebe neogranicen";
        private const string H_uvoznik = "Uvoznik:";
        private const string uvoznik1 = "Ferdinand Syteza South East";
        private const string uvoznik2 = "NOVI GRAD Primerna 12";
        private const double DPI = 203.0;
        
        public SBPLPrinterDeklaracija()
        {
        }    
            
        private char ESC = '\x1B';
        private int printSpeed = 4;
        private double labelH = 1.576;
        private double labelV = 1.97;

        /// <summary>
        /// Returns the setup command block. It starts and ends like a label block, so it can be
        /// sent just ahead of one.
        /// </summary>
        public string initStampe()
        {
            string result = "";
            result += ESC + "A";
            /* Erease buffer*/
            result += ESC + "EX0";
            /*Print orientation*/
            result += ESC + "AR";
            /* Label origin*/
            result += ESC + "A3V+0001H+0001";
            /* Print speed*/
            result += ESC + "CS" + printSpeed.ToString();
            result += ESC + "#E3B";
            /* Label width*/
            result += ESC + "A103200400";
            /* Print mirror */
            result += ESC + "PM0";
            /*Print*/
            result += ESC + "PO3+00";
            /* Label gap configuration : OFF*/
            result += ESC + "YE0";
            /* Abort printer with ESC + A */
            result += ESC + "IG1";
            /* # of the labels for printer pause OFF*/
            result += ESC + "PH0";
            /* Leave buffer*/
            result += ESC + "Z";
            return result;
        }

        /// <summary>
        /// Sends setup plus label as one raw string. If deklaracija is null, composeDeklaracija
        /// returns null, the concatenation adds nothing, and only the setup block is sent.
        /// </summary>
        public void PrintDeclaration(DeklaracijaData deklaracija, string printername)
        {

            string imgStr;
            imgStr = initStampe();
            imgStr += composeDeklaracija(deklaracija);
            RawPrinterHelper.SendStringToPrinter(printername, imgStr);
 
        }

        /// <summary>
        /// Builds one label block. Every field is ESC H, then ESC V, then ESC L, then the font
        /// code, then the text, at fixed coordinates.
        /// </summary>
        private string composeDeklaracija(DeklaracijaData dd)
        {

            string imgStr = null;

            if (dd != null)
            {
                // The name is transliterated first so the 24-character split counts ASCII
                // characters.
                SplitNaDva(skiniNasaSL(dd.proizvodjac), 24, ref proizvodjac1, ref proizvodjac2);

                imgStr += ESC + "A";
                imgStr += ESC + "PS";
                // The barcode commands are emitted only when there is barcode text.
                if (dd.barkodstr != null)
                {
                    imgStr += ESC + "%1";
                    imgStr += ESC + "H0020" + ESC + "V0310" ;
                    imgStr += ESC + "B303050" + dd.barkodstr;
                }
                // Sent whether or not a barcode was written, so the text fields always start from
                // the same setting.
                imgStr += ESC + "%0";
                imgStr += ESC + "H0081" + ESC + "V0054" + ESC + "L0202" + ESC + font1  + dd.brojPolice;
                // The second shelf line is added only when it has a value.
                if (dd.brojPolice2 != null)
                {
                    imgStr += ESC + "H0081" + ESC + "V0087" + ESC + "L0202" + ESC + font1 + dd.brojPolice2;
                }
                imgStr += ESC + "H0198" + ESC + "V0123" + ESC + "L0101" + ESC + font3 + skiniNasaSL(dd.artikalno);
                // When deljena is set, only the barcode, the shelf numbers and the catalogue value
                // are printed.
                if (!dd.deljena)
                {
                    imgStr += ESC + "H0081" + ESC + "V0014" + ESC + "L0102" + ESC + font1  + skiniNasaSL(dd.artikal);
                    imgStr += ESC + "H0081" + ESC + "V0123" + ESC + "L0101" + ESC + font1 + H_katbr;
                    imgStr += ESC + "H0081" + ESC + "V0147" + ESC + "L0101" + ESC + font1 + H_primena;
                    imgStr += ESC + "H0164" + ESC + "V0147" + ESC + "L0101" + ESC + font1  + skiniNasaSL(dd.primena);
                    imgStr += ESC + "H0081" + ESC + "V0171" + ESC + "L0101" + ESC + font1 + H_proizv;
                    imgStr += ESC + "H0190" + ESC + "V0171" + ESC + "L0101" + ESC + font2 + proizvodjac1;
                    // The second manufacturer line is written only when the split produced one.
                    if (proizvodjac2 != null)
                    {
                        imgStr += ESC + "H0190" + ESC + "V0196" + ESC + "L0101" + ESC + font2 + proizvodjac2;
                    }
                    imgStr += ESC + "H0081" + ESC + "V0220" + ESC + "L0101" + ESC + font1 + H_zemlja;
                    imgStr += ESC + "H0220" + ESC + "V0220" + ESC + "L0101" + ESC + font1  + skiniNasaSL(dd.zemlja);
                    imgStr += ESC + "H0081" + ESC + "V0245" + ESC + "L0101" + ESC + font1  + C_RokUpo;
                    imgStr += ESC + "H0081" + ESC + "V0269" + ESC + "L0101" + ESC + font1 + H_uvoznik;
                    imgStr += ESC + "H0156" + ESC + "V0269" + ESC + "L0102" + ESC + font1b + uvoznik1;
                    imgStr += ESC + "H0156" + ESC + "V0293" + ESC + "L0102" + ESC + font1b + uvoznik2;

                }

                int n_brojKopija;
                // A copy count of zero or negative still prints one label. For example, 0 gives Q1
                // and 3 gives Q3.
                if (dd.brojKopija <= 0)
                {
                    n_brojKopija = 1;
                }
                else
                {
                    n_brojKopija = dd.brojKopija;
                }
                imgStr += ESC + "Q" + n_brojKopija.ToString();
                imgStr += ESC + "Z";
            }
            return imgStr;

        }


       

        /// <summary>
        /// Rounds inches times 203. For example, 1.576 inches gives 319.9, which rounds to 320
        /// dots.
        /// </summary>
        private static int ToDots(int inches)
        {
            return (int)Math.Round(inches * DPI);
        }

        private static int ToDots(double inches)
        {
            return (int)Math.Round(inches * DPI);
        }

        /// <summary>
        /// Splits instr for two lines of about charP characters each. Both outputs are reset to
        /// null first, and a null input leaves them null.
        /// </summary>
        private static void SplitNaDva(string instr, int charP, ref string outstr1, ref string outstr2)
        {
            outstr1 = null;
            outstr2 = null;
            if (instr != null)
            {
                if (instr.Length > charP)
                {
                    // Looks for the last space within the first charP characters. For example,
                    // "ABC DEFGH IJ" with charP 5 gives "ABC" and "DEFGH IJ".
                    int poslednjiRazmak = instr.Substring(0, charP).LastIndexOf(' ');
                    // A space at index 0, or no space at all, falls back to a hard cut. For
                    // example, "ABCDEFGHIJ" with charP 4 gives "ABCD" and "EFGHIJ".
                    if (poslednjiRazmak > 0)
                    {
                        outstr1 = instr.Substring(0, poslednjiRazmak);
                        // The second part is not shortened, so it can be longer than charP.
                        outstr2 = instr.Substring(poslednjiRazmak).TrimStart();
                    }
                    else
                    {
                        outstr1 = instr.Substring(0, charP);
                        outstr2 = instr.Substring(charP);
                    }
                }
                else
                {
                    outstr1 = instr;
                    outstr2 = null;
                }

            }
           
        }

        /// <summary>
        /// Transliterates text to ASCII with Unidecode and passes null through as null, so the
        /// fields built from it simply get no text.
        /// </summary>
        private static string skiniNasaSL(string instr)
        {
            string outstr = null; 
            if (instr != null)
            {
                outstr = Unidecoder.Unidecode(instr);
            }
            return outstr; 
        }



        /// <summary>
        /// Only sets the disposed flag. The class holds no resources to release.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
            }
        }

        private bool disposed;
    }
}
