// Stand-in for Microsoft.Reporting.WinForms.LocalReport (Report Viewer: not served, and its engine
// does not run on Mono): a plain renderer of the RDLC it is given. It lists each parameter as
// "name: value", then the data set's field names, then one line a row with those fields' values,
// as a small text PDF or as PNG page images. It lays out nothing more.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A report definition with its data sources and parameter values.
    /// </summary>
    public class LocalReport : IDisposable
    {
        private const int linesPerPage = 50;
        private XDocument definition;
        private string embeddedResource;
        private Assembly resourceAssembly;
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

        public LocalReport()
        {
            DataSources = new List<ReportDataSource>();
        }

        public IList<ReportDataSource> DataSources { get; private set; }

        /// <summary>
        /// The definition is read from this resource of the assembly that sets it.
        /// </summary>
        public string ReportEmbeddedResource
        {
            get { return embeddedResource; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                embeddedResource = value;
                resourceAssembly = Assembly.GetCallingAssembly();
                definition = null;
            }
        }

        public void LoadReportDefinition(Stream report)
        {
            definition = XDocument.Load(report);
            embeddedResource = null;
        }

        /// <summary>
        /// Refuses a parameter that the definition doesn't declare.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            var declared = Names(Definition(), "ReportParameter");
            foreach (var parameter in parameters)
            {
                if (!declared.Contains(parameter.Name))
                {
                    throw new ArgumentException("An attempt was made to set a report parameter '" + parameter.Name + "' that is not defined in this report.");
                }
                this.parameters[parameter.Name] = parameter.Value;
            }
        }

        /// <summary>
        /// Renders "PDF" into one stream, or "Image" into one PNG stream a page.
        /// </summary>
        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            // This stub ignores deviceInfo, whereas the real LocalReport reads it for output
            // format, page size and margins. The warnings here are always empty.
            var pages = Pages(Lines(Definition()));
            warnings = new Warning[0];
            if (string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
            {
                var bytes = Pdf(pages);
                createStream("PDF", "pdf", null, "application/pdf", false).Write(bytes, 0, bytes.Length);
            }
            else if (string.Equals(format, "Image", StringComparison.OrdinalIgnoreCase))
            {
                for (int i = 0; i < pages.Count; i++)
                {
                    using (var bitmap = Png(pages[i]))
                    {
                        bitmap.Save(createStream("Image" + i, "png", null, "image/png", true), ImageFormat.Png);
                    }
                }
            }
            else
            {
                throw new ArgumentException("The rendering extension '" + format + "' is not supported.");
            }
        }

        public void Dispose()
        {
            DataSources.Clear();
            parameters.Clear();
        }

        private XDocument Definition()
        {
            if (definition == null && embeddedResource != null)
            {
                using (var stream = resourceAssembly.GetManifestResourceStream(embeddedResource))
                {
                    if (stream != null)
                    {
                        definition = XDocument.Load(stream);
                    }
                }
            }
            if (definition == null)
            {
                throw new InvalidOperationException("The report definition for the report has not been specified.");
            }
            return definition;
        }

        private static List<string> Names(XDocument rdlc, string element)
        {
            return rdlc.Descendants().Where(e => e.Name.LocalName == element).Select(e => (string)e.Attribute("Name")).ToList();
        }

        /// <summary>
        /// Refuses a data set that has no data source of its name.
        /// </summary>
        private List<string> Lines(XDocument rdlc)
        {
            var lines = Names(rdlc, "ReportParameter").Select(name => name + ": " + (parameters.ContainsKey(name) ? parameters[name] : "")).ToList();
            foreach (var dataSet in rdlc.Descendants().Where(e => e.Name.LocalName == "DataSet"))
            {
                var name = (string)dataSet.Attribute("Name");
                var source = DataSources.FirstOrDefault(ds => ds.Name == name);
                if (source == null)
                {
                    throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + name + "'.");
                }
                var fields = dataSet.Descendants().Where(e => e.Name.LocalName == "DataField").Select(e => e.Value).ToList();
                lines.Add(string.Join(" | ", fields));
                foreach (var item in (source.Value as IEnumerable ?? new object[0]))
                {
                    var properties = TypeDescriptor.GetProperties(item);
                    lines.Add(string.Join(" | ", fields.Select(f => properties[f]?.GetValue(item))));
                }
            }
            return lines;
        }

        private static List<List<string>> Pages(List<string> lines)
        {
            var pages = new List<List<string>>();
            // Pages break every 50 lines here, not by the report's layout, and no lines still give
            // one empty page. With 60 rows, the parameter and header lines push the output to two
            // pages, which the receipt test counts.
            for (int i = 0; i == 0 || i < lines.Count; i += linesPerPage)
            {
                pages.Add(lines.Skip(i).Take(linesPerPage).ToList());
            }
            return pages;
        }

        /// <summary>
        /// An A4 page of 827 x 1169 pixels (100 dpi), each line drawn at a point.
        /// </summary>
        private static Bitmap Png(List<string> lines)
        {
            var bitmap = new Bitmap(827, 1169);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 10))
            {
                graphics.Clear(Color.White);
                for (int i = 0; i < lines.Count; i++)
                {
                    graphics.DrawString(lines[i], font, Brushes.Black, 70, 70 + i * 20);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// A PDF of A4 pages in Helvetica; text outside Latin-1 is replaced.
        /// </summary>
        private static byte[] Pdf(List<List<string>> pages)
        {
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            for (int i = 0; i < pages.Count; i++)
            {
                var text = new StringBuilder("BT /F1 10 Tf 14 TL 50 790 Td\n");
                foreach (var line in pages[i])
                {
                    text.Append("(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '\n");
                }
                text.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + Encoding.GetEncoding("ISO-8859-1").GetByteCount(text.ToString()) + " >>\nstream\n" + text + "\nendstream");
            }
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append(o.ToString("D10") + " 00000 n \n"));
            pdf.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.GetEncoding("ISO-8859-1").GetBytes(pdf.ToString());
        }
    }
}
