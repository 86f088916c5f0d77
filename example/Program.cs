/*
 * Builds sample order and receipt rows and runs each report list through load, save and print on
 * the Reports queue. It then prints an auto-login label and a declaration twice on the Labels
 * queue, and writes the report-server user to the console. The static settings are set first: the
 * signed-in user, whose name the reports show as operater (the tests check this), and spool
 * regulation, so each label job waits for an empty Labels queue. The SBPL switch is turned on
 * between the two declaration jobs, so the same data prints once as GDI pages and once as raw
 * commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalriDex.AAA;
using GalriDex.Porudzbine;
using GalriDex.Prijem;
using MSWData;
using MSWData.AAA;
using SELVAROBasicUtils;
using SELVAROData.SELVAROArtikli;

namespace GalriDex.Example
{
    /// <summary>
    /// Runs every job of the library as the warehouse program does: reports go to the Reports
    /// printer and their PDFs to a folder, labels go to the Labels printer.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // CreateDirectory also returns a folder that already exists, so repeated runs
            // overwrite the same PDF names. Without an argument, the folder sits in the temp
            // directory.
            var folder = Directory.CreateDirectory(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "GalriDexExample")).FullName;
            Authorization.credentials = new Credentials { username = "marko" };
            Preferences.LblSpoolRegulation = true;

            // Two lines share order P-101 and one is English, so the rows cover two orders and two
            // language codes.
            var porudzbine = new List<MSW_VW_PorudzbineKomplet>
            {
                new MSW_VW_PorudzbineKomplet { brojPorudzbine = "P-101", artikalno = "08.123", artikal = "Filter ulja", kolicina = 4, masa = 1.2m, kodJezika = "sr" },
                new MSW_VW_PorudzbineKomplet { brojPorudzbine = "P-101", artikalno = "08.456", artikal = "Svjećica", kolicina = 8, masa = 0.4m, kodJezika = "sr" },
                new MSW_VW_PorudzbineKomplet { brojPorudzbine = "P-102", artikalno = "11.020", artikal = "Brake pad", kolicina = 2, masa = 2.5m, kodJezika = "en" }
            };
            using (var lista = new ListaNedostajucihStub())
            {
                lista.LoadReport(porudzbine);
                lista.SaveOnly(Path.Combine(folder, "ListaNedostajucih.pdf"));
                lista.PrintAndSave(Path.Combine(folder, "ListaNedostajucihFinal.pdf"), "Reports");
            }
            using (var lista = new ListaZaPakovanjeStub())
            {
                lista.LoadReport(porudzbine);
                lista.PrintAndSave(Path.Combine(folder, "ListaZaPakovanje.pdf"), "Reports");
            }
            using (var lista = new ListaNeslaganjaStub())
            {
                lista.LoadReport(new List<MSW_VW_PrijemiKomplet>
                {
                    new MSW_VW_PrijemiKomplet { brojPrijema = "PR-7", artikalno = "08.123", artikal = "Filter ulja", kolicina = 10, primljeno = 9 }
                });
                lista.PrintAndSave(Path.Combine(folder, "ListaNeslaganja.pdf"), "Reports");
            }

            using (var autologin = new AutologinStub())
            {
                autologin.Print(new Korisnici { uID = 1, login = "marko", pass = "tajna", ime = "Marko Marković" }, "Labels");
            }
            var deklaracija = new DeklaracijaData { artikal = "Filter ulja", artikalno = "08.123", primena = "Putnička vozila", proizvodjac = "Proizvođač filtera d.o.o. Beograd", zemlja = "Srbija", brojPolice = "A-01-02", brojPolice2 = "B-03", barkodstr = "8600123456789", brojKopija = 2 };
            using (var deklaracije = new DeklaracijaStub())
            {
                deklaracije.Print(deklaracija, "Deklaracija", "Labels");
            }
            // The setting is static and stays on after this line, so only the second declaration
            // job goes out as raw SBPL.
            Preferences.lblSBPLPrinting = true;
            using (var deklaracije = new DeklaracijaStub())
            {
                deklaracije.Print(deklaracija, "DeklaracijaSBPL", "Labels");
            }

            var credentials = new CustomReportCredentials("marko", "tajna");
            // NetworkCredentials is cast to NetworkCredential, the type the tests also read back.
            Console.WriteLine("Report server user: " + ((System.Net.NetworkCredential)credentials.NetworkCredentials).UserName);
            Console.WriteLine("PDFs saved in " + folder);
        }
    }
}
