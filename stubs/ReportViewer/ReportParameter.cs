// Stand-in for Microsoft.Reporting.WinForms (Report Viewer: not served, and its engine does not
// run on Mono): the parts of its surface that the library calls.
using System.Collections.Generic;
using System.Net;
using System.Security.Principal;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A named value for one parameter that the report definition declares.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The rows of the data set whose name it carries; Value is any enumerable of items.
    /// </summary>
    public class ReportDataSource
    {
        public string Name { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// What the Report Viewer asks for when it signs in to a report server.
    /// </summary>
    public interface IReportServerCredentials
    {
        WindowsIdentity ImpersonationUser { get; }
        ICredentials NetworkCredentials { get; }
        bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority);
    }

    /// <summary>
    /// A note that rendering gives beside its output; this stand-in gives none.
    /// </summary>
    public class Warning
    {
        public string Message { get; set; }
    }

    public delegate System.IO.Stream CreateStreamCallback(string name, string extension, System.Text.Encoding encoding, string mimeType, bool willSeek);
}
