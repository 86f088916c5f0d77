using System.Diagnostics;
using System.Text;

namespace BasicUtils
{
    /// <summary>
    /// Sends printer commands to a print queue unchanged, past any driver.
    /// </summary>
    public static class RawPrinterHelper
    {
        /// <summary>
        /// The text goes to the CUPS queue as raw bytes, one byte a character; true when the
        /// queue took the job.
        /// </summary>
        public static bool SendStringToPrinter(string printerName, string text)
        {
            var lp = new ProcessStartInfo("lp", "-d \"" + printerName + "\" -o raw")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(lp))
            {
                var bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(text);
                process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                process.StandardInput.Close();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }
}
