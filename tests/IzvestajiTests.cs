/*
 * Drives the three report lists through the stub LocalReport and checks their PDF text and the
 * page count of the Reports job that Stampac.Posao returns for an action. The constructor sets the
 * user to ana before each test, since xUnit makes a new instance per test, and that name comes
 * back as the operater parameter. The stub PDF writes each line as a literal string, so a whole
 * line can be matched as "(text)".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalriDex.AAA;
using GalriDex.Porudzbine;
using GalriDex.Prijem;
using MSWData;
using MSWData.AAA;
using Xunit;

namespace GalriDex.Tests
{
    public class IzvestajiTests
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "GalriDexTests")).FullName;

        public IzvestajiTests()
        {
            Authorization.credentials = new Credentials { username = "ana" };
        }

        private static List<MSW_VW_PorudzbineKomplet> Porudzbine(params string[] jezici)
        {
            // One order per language code, numbered by position: ("sr", "en") gives P-0 / 08.120 /
            // sr and P-1 / 08.121 / en.
            return jezici.Select((j, i) => new MSW_VW_PorudzbineKomplet { brojPorudzbine = "P-" + i, artikalno = "08.12" + i, artikal = "Filter", kolicina = 4, masa = 1.5m, kodJezika = j }).ToList();
        }

        [Fact]
        public void ListaNedostajucihSavesParametersAndRows()
        {
            var path = Path.Combine(folder, "nedostajuci.pdf");
            var datum = new DateTime(2026, 3, 1, 8, 30, 0);
            using (var lista = new ListaNedostajucihStub())
            {
                lista.LoadReport(Porudzbine("sr", "en"), datum, true);
                lista.SaveOnly(path);
            }

            var pdf = File.ReadAllText(path);
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("(datum: " + datum + ")", pdf);
            Assert.Contains("(operater: ana)", pdf);
            // The third LoadReport argument comes back as the final parameter, which bool formats
            // as True.
            Assert.Contains("(final: True)", pdf);
            // The header line lists the data set's DataField values in definition order.
            Assert.Contains("(brojPorudzbine | artikalno | artikal | kolicina | masa | kodJezika)", pdf);
            Assert.Contains("(P-1 | 08.121 | Filter | 4 | 1.5 | en)", pdf);
        }

        [Fact]
        public void ListaZaPakovanjePrintsAndSaves()
        {
            var path = Path.Combine(folder, "pakovanje.pdf");
            using (var lista = new ListaZaPakovanjeStub())
            {
                lista.LoadReport(Porudzbine("sr"));
                var posao = Stampac.Posao("Reports", () => lista.PrintAndSave(path, "Reports"));
                Assert.Equal(1, Stampac.Stranice(posao));
            }
            // LoadReport given only the rows still sets stampajMase to True.
            Assert.Contains("(stampajMase: True)", File.ReadAllText(path));
        }

        /// <summary>
        /// The most used language picks the layout, and a file for it beside the assembly wins
        /// over the embedded one; that file must still define every parameter the list sets.
        /// </summary>
        [Fact]
        public void ListaZaPakovanjeLayoutFollowsMostUsedLanguage()
        {
            // The override files go in a Porudzbine folder beside the assembly that holds the
            // list.
            var porudzbine = Path.Combine(Path.GetDirectoryName(typeof(ListaZaPakovanjeStub).Assembly.Location), "Porudzbine");
            Directory.CreateDirectory(porudzbine);
            var neutralni = typeof(ListaZaPakovanjeStub).Assembly.GetManifestResourceStream("GalriDex.Porudzbine.ListaZaPakovanje.rdlc");
            var rdlc = new StreamReader(neutralni).ReadToEnd();
            // The de file swaps the masa column for kodJezika, so a header with kodJezika twice
            // shows the de file was used.
            File.WriteAllText(Path.Combine(porudzbine, "ListaZaPakovanje_de.rdlc"), rdlc.Replace("<DataField>masa</DataField>", "<DataField>kodJezika</DataField>"));
            // The fr file renames the stampajMase parameter, so setting that parameter in
            // LoadReport hits the stub's ArgumentException for an undeclared parameter.
            File.WriteAllText(Path.Combine(porudzbine, "ListaZaPakovanje_fr.rdlc"), rdlc.Replace("\"stampajMase\"", "\"stampajTezine\""));
            var path = Path.Combine(folder, "pakovanje_de.pdf");

            using (var lista = new ListaZaPakovanjeStub())
            {
                lista.LoadReport(Porudzbine("de", "en", "de"));
                lista.PrintAndSave(path, "Reports");
                Assert.Contains("(brojPorudzbine | artikalno | artikal | kolicina | kodJezika | kodJezika)", File.ReadAllText(path));

                // Now en leads two to one. No _en file is written, and the masa header shows the
                // embedded layout.
                lista.LoadReport(Porudzbine("de", "en", "en"));
                lista.PrintAndSave(path, "Reports");
                Assert.Contains("(brojPorudzbine | artikalno | artikal | kolicina | masa | kodJezika)", File.ReadAllText(path));

                Assert.Throws<ArgumentException>(() => lista.LoadReport(Porudzbine("fr")));

                lista.LoadReport(new List<MSW_VW_PorudzbineKomplet>());
                // An empty list loads without error. Printing it then throws
                // InvalidOperationException, the type the stub LocalReport gives for a missing
                // definition or data source.
                Assert.Throws<InvalidOperationException>(() => lista.PrintAndSave(path, "Reports"));
            }
        }

        [Fact]
        public void ListaNeslaganjaPrintsOnePageImageAPage()
        {
            var path = Path.Combine(folder, "neslaganja.pdf");
            // 60 rows plus the header and parameter lines pass the stub's 50 lines a page. So both
            // the print job and the PDF have two pages, and the last row lands on the second.
            var prijemi = Enumerable.Range(1, 60).Select(i => new MSW_VW_PrijemiKomplet { brojPrijema = "PR-" + i, artikalno = "08.123", artikal = "Filter", kolicina = 10, primljeno = 9 }).ToList();
            using (var lista = new ListaNeslaganjaStub())
            {
                lista.LoadReport(prijemi);
                var posao = Stampac.Posao("Reports", () => lista.PrintAndSave(path, "Reports"));
                Assert.Equal(2, Stampac.Stranice(posao));
            }

            var pdf = File.ReadAllText(path);
            Assert.Contains("/Count 2", pdf);
            Assert.Contains("(operater: ana)", pdf);
            Assert.Contains("(PR-60 | 08.123 | Filter | 10 | 9)", pdf);
        }

        [Fact]
        public void CustomReportCredentialsGivesNetworkCredentialsOnly()
        {
            var credentials = new CustomReportCredentials("ana", "tajna");

            var network = (System.Net.NetworkCredential)credentials.NetworkCredentials;
            Assert.Equal("ana", network.UserName);
            Assert.Equal("tajna", network.Password);
            Assert.Null(credentials.ImpersonationUser);
            // Forms sign-in is refused; only the network credentials carry the user.
            Assert.False(credentials.GetFormsCredentials(out _, out _, out _, out _));
        }
    }
}
