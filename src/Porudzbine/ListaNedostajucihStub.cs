/*
 * Builds a local RDLC report from a list of order rows and writes it to PDF, optionally also
 * sending it to a printer. LoadReport must be called first, because it creates the LocalReport
 * that SaveOnly and PrintAndSave read. Both of those methods do nothing while the report is null.
 * The operator name is read once at construction from the current credentials and is passed into
 * the report as a parameter. Dispose releases the report.
 */
using GalriDex.AAA;
using Microsoft.Reporting.WinForms;
using MSWData;
using MSWData.AAA;
using System;
using System.Collections.Generic;
using System.Printing;

namespace GalriDex.Porudzbine
{
    public class ListaNedostajucihStub : IDisposable
    {
        private string username;
        private LocalReport report;
        private bool disposing = false;

        public ListaNedostajucihStub()
        {
            username = Authorization.credentials.username;
        }
        public void LoadReport(List<MSW_VW_PorudzbineKomplet> porudzbine)
        {
            // Uses the current time as the date and marks the report as not final.
            LoadReport(porudzbine, DateTime.Now, false);
        }
        public void LoadReport(List<MSW_VW_PorudzbineKomplet> porudzbine, DateTime datum, bool final)
        {
            var DataSource = new System.Windows.Forms.BindingSource();
            report = new LocalReport();

            var reportDataSource1 = new ReportDataSource();
            // This name has to match the dataset that the RDLC definition declares.
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = DataSource;
            report.DataSources.Add(reportDataSource1);

            report.ReportEmbeddedResource = "GalriDex.Porudzbine.ListaNedostajucih.rdlc";

            // The type assignment is replaced at once by the list itself, which becomes the rows
            // bound as DataSet1.
            DataSource.DataSource = typeof(ListaPorudzbinaData);
            DataSource.DataSource = porudzbine;

            // Every parameter is passed as a string: datum uses the current culture's date format,
            // and final becomes "True" or "False".
            report.SetParameters(new ReportParameter[]
            {
                new ReportParameter("datum", datum.ToString()),
                new ReportParameter("operater", username),
                new ReportParameter("final", final.ToString())
            });

        }
        public void SaveOnly(string path)
        {
            if (report != null)
            {
                var pathinfo = new System.IO.FileInfo(path);
                using (var printer = new ReportPrinter(report))
                {
                    printer.DocumentName = pathinfo.Name;
                    // Writes the rendered report as a PDF to the full path, and the bare file name
                    // becomes the document name.
                    printer.OutputToPDF(pathinfo.FullName);
                }
            }
        }

        public void PrintAndSave(string path, string printername)
        {
            if (report != null)
            {
                var pathinfo = new System.IO.FileInfo(path);
                using (var printer = new ReportPrinter(report))
                {
                    printer.DocumentName = pathinfo.Name;
                    // The PDF is written first; only then is the printer chosen and the job
                    // printed.
                    printer.OutputToPDF(pathinfo.FullName);
                    printer.PrinterSettings.PrinterName = printername;
                    printer.Print();
                }
            }
        }

        public void Dispose()
        {
            // The report is set to null after disposal, so a second Dispose call and any later
            // save or print calls skip their work.
            if (!disposing && report != null)
            {
                report.Dispose();
                report = null;
            }
        }
    }

    /// <summary>
    /// Empty subclass of the row list, used only as the type that is first assigned to the binding
    /// source.
    /// </summary>
    public class ListaPorudzbinaData : List<MSW_VW_PorudzbineKomplet>
    {
        public ListaPorudzbinaData() : base()
        {
        }

    }
}
