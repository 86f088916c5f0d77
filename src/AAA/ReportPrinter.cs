/*
 * Wraps a LocalReport in a PrintDocument. Starting a print renders the whole report as images, one
 * memory stream a page. Each page event draws the next image over the page bounds, and the end of
 * the job disposes the streams. OutputToPDF renders on its own into a file and needs no print job.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using Microsoft.Reporting.WinForms;

namespace GalriDex.AAA
{
    /// <summary>
    /// Prints a LocalReport as one rendered page image a page, and saves it as PDF.
    /// </summary>
    public class ReportPrinter : PrintDocument
    {
        private readonly LocalReport report;
        private List<MemoryStream> stranice;
        private int trenutnaStranica;

        public ReportPrinter(LocalReport report)
        {
            this.report = report;
        }

        public void OutputToPDF(string path)
        {
            using (var fajl = File.Create(path))
            {
                Warning[] upozorenja;
                // The callback hands back the same file stream for every stream the renderer asks
                // for; the using block closes it after Render returns.
                report.Render("PDF", null, (name, extension, encoding, mimeType, willSeek) => fajl, out upozorenja);
            }
        }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            stranice = new List<MemoryStream>();
            Warning[] upozorenja;
            report.Render("Image", null, (name, extension, encoding, mimeType, willSeek) =>
            {
                var stream = new MemoryStream();
                stranice.Add(stream);
                return stream;
            }, out upozorenja);
            trenutnaStranica = 0;
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            // Rewind first, since writing the page left the stream at its end.
            stranice[trenutnaStranica].Position = 0;
            using (var slika = Image.FromStream(stranice[trenutnaStranica]))
            {
                e.Graphics.DrawImage(slika, e.PageBounds);
            }
            trenutnaStranica++;
            // With two rendered pages, the first event leaves 1 < 2, so another page follows; the
            // second leaves 2 < 2 false and the job ends.
            e.HasMorePages = trenutnaStranica < stranice.Count;
        }

        protected override void OnEndPrint(PrintEventArgs e)
        {
            base.OnEndPrint(e);
            stranice.ForEach(s => s.Dispose());
        }
    }
}
