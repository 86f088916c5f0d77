/*
 * Builds a local RDLC discrepancy report over a list of receipt rows, then writes it to PDF and
 * prints it. LoadReport must run first, because it creates the LocalReport that PrintAndSave
 * needs; without it, PrintAndSave does nothing. The operator name is taken from the current
 * credentials at construction and goes into the report together with the date.
 */
using GalriDex.AAA;
using Microsoft.Reporting.WinForms;
using MSWData;
using MSWData.AAA;
using System;
using System.Collections.Generic;
using System.Printing;

namespace GalriDex.Prijem
{
    public class ListaNeslaganjaStub : IDisposable
    {
        private string username;
        private LocalReport report;
        private bool disposing = false;

        public ListaNeslaganjaStub()
        {
            username = Authorization.credentials.username;
        }
        public void LoadReport(List<MSW_VW_PrijemiKomplet> prijemi)
        {
            // Uses the current time as the report date.
            LoadReport(prijemi, DateTime.Now);
        }
        public void LoadReport(List<MSW_VW_PrijemiKomplet> prijemi, DateTime datum)
        {
            var DataSource = new System.Windows.Forms.BindingSource();
            report = new LocalReport();

            var reportDataSource1 = new ReportDataSource();
            // This name has to match the dataset that the embedded RDLC definition declares.
            reportDataSource1.Name = "DataSet1";
            reportDataSource1.Value = DataSource;
            report.DataSources.Add(reportDataSource1);

            report.ReportEmbeddedResource = "GalriDex.Prijem.PrijemListaNeslaganja.rdlc";

            // The type assignment is replaced at once by the list, which becomes the DataSet1
            // rows.
            DataSource.DataSource = typeof(ListaPrijemaData);
            DataSource.DataSource = prijemi;

            // Both values are passed as strings, with the date in the current culture's format.
            report.SetParameters(new ReportParameter[]
            {
                new ReportParameter("datum", datum.ToString()),
                new ReportParameter("operater", username),
            });

        }
        
        public void PrintAndSave(string path, string printername)
        {
            if (report != null)
            {
                var pathinfo = new System.IO.FileInfo(path);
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

    /// <summary>
    /// Subclass of the receipt row type, used only as the type first given to the binding source.
    /// </summary>
    public class ListaPrijemaData : MSW_VW_PrijemiKomplet
    {
        public ListaPrijemaData() : base()
        {

        }

    }
}
