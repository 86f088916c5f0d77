/*
 * Builds a packing-list report from order rows in the language that most of the rows carry, then
 * writes it to PDF and prints it. LoadReport picks the report definition in this order: an .rdlc
 * file beside the executable with a language suffix, then an embedded resource with that suffix,
 * then the embedded resource without one. With a null or empty list it creates an empty
 * LocalReport that has no definition, data or parameters. PrintAndSave renders whatever report was
 * loaded, and Dispose releases it.
 */
using GalriDex.AAA;
using Microsoft.Reporting.WinForms;
using MSWData;
using MSWData.AAA;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.IO;

namespace GalriDex.Porudzbine
{
    public class ListaZaPakovanjeStub : IDisposable
    {
        private string username;
        private LocalReport report;
        private bool disposing = false;

        public ListaZaPakovanjeStub()
        {
            username = Authorization.credentials.username;
        }

        public void LoadReport(List<MSW_VW_PorudzbineKomplet> porudzbine)
        {
            // Defaults: print-all is off, the report is not final, masses are printed, and the
            // date is the current time.
            LoadReport(porudzbine, false, false, true, DateTime.Now);
        }
        public void LoadReport(List<MSW_VW_PorudzbineKomplet> porudzbine, bool PrintAllQTY, bool final, bool stampajMase, DateTime datum)
        {
            string reportPostfix = "";
            string jezik = null;
            FileInfo rdlcFile = null;

            var dataSource = new System.Windows.Forms.BindingSource();
            report = new LocalReport();

            var reportDataSource1 = new ReportDataSource();
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = dataSource;
            report.DataSources.Add(reportDataSource1);

            if (porudzbine != null && porudzbine.Any())
            {
                // Groups the rows by language code and takes the key of the largest group; for
                // example, codes en, en, de give en. On a tie, the group that appears first wins,
                // because OrderByDescending is stable. A null key leaves the suffix empty.
                jezik = porudzbine.GroupBy(pr => pr.kodJezika).OrderByDescending(grp => grp.Count()).FirstOrDefault()?.Key;

                if (jezik != null)
                {
                    reportPostfix = "_" + jezik;
                }

                try
                {
                    // Looks in a Porudzbine folder next to the executing assembly, for example for
                    // ListaZaPakovanje_en.rdlc when the language is en. A file found there is used
                    // instead of any embedded definition.
                    rdlcFile = new FileInfo(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Porudzbine\\ListaZaPakovanje" + reportPostfix + ".rdlc");
                    if (rdlcFile.Exists)
                    {
                        // If reading the file fails, the outer catch reports the file.
                        using (var stream = rdlcFile.OpenRead())
                        {
                            report.LoadReportDefinition(stream);
                        }
                    }
                    else
                    { // ako ne postoji fajl sa postfiksom ugrađen

                        // Exceptions raised while choosing the embedded resource are dropped here,
                        // so the outer handler never reports them.
                        try
                        {
                            var rdlc = "GalriDex.Porudzbine.ListaZaPakovanje" + reportPostfix + ".rdlc";
                            // Falls back to the embedded definition without a suffix when no
                            // embedded resource with the suffix exists.
                            if (!Assembly.GetExecutingAssembly().GetManifestResourceNames().Contains(rdlc)) { rdlc = "GalriDex.Porudzbine.ListaZaPakovanje.rdlc"; }
                            report.ReportEmbeddedResource = rdlc;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                    // A failing path lookup or override file reaches this point.
                    throw new Exception("Ne mogu da učitam RDLC fajl: '" + rdlcFile?.FullName + "', za jezik: " + jezik + ".");
                }

                // The type assignment is replaced at once by the list, which becomes the DataSet1
                // rows.
                dataSource.DataSource = typeof(ListaPorudzbinaData);
                dataSource.DataSource = porudzbine;

                // The same five parameters are passed whichever language variant was loaded, so
                // every variant has to declare all of them.
                report.SetParameters(new ReportParameter[]
                {
                    new ReportParameter("stampajSve", PrintAllQTY.ToString()),
                    new ReportParameter("datum", datum.ToString()),
                    new ReportParameter("operater", username),
                    new ReportParameter("final", final.ToString()),
                    new ReportParameter("stampajMase", stampajMase.ToString()),
                });
            }
        }

        public void PrintAndSave(string path, string printername)
        {
            if (report != null)
            {
                var pathinfo = new FileInfo(path);
                using (var printer = new ReportPrinter(report))
                {
                    printer.DocumentName = pathinfo.Name;
                    // The PDF is written before the printer name is set and the job is printed.
                    printer.OutputToPDF(pathinfo.FullName);
                    printer.PrinterSettings.PrinterName = printername;
                    printer.Print();
                }
            }
        }

        public void Dispose()
        {
            // The report is set to null after disposal, so repeated calls and later print calls
            // skip their work.
            if (!disposing && report != null)
            {
                report.Dispose();
                report = null;
            }
        }
    }

}
