using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

// Mono's printing is not safe across threads: two jobs printed at once may cancel each other.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GalriDex.Tests
{
    /// <summary>
    /// Reads the jobs that land on a stand-in printer (stubs/printers/setup.sh).
    /// </summary>
    public static class Stampac
    {
        /// <summary>
        /// Runs the print and returns the text of the one new job that it lands on the printer,
        /// once the jobs printed before it have landed.
        /// </summary>
        public static string Posao(string printer, Action stampa)
        {
            using (var red = new System.Printing.PrintQueue(printer))
            {
                for (int i = 0; i < 100 && red.NumberOfJobs > 0; i++)
                {
                    Thread.Sleep(100);
                    red.Refresh();
                }
            }
            var folder = new DirectoryInfo("/var/spool/standin/" + printer);
            var ranije = folder.Exists ? folder.GetFiles("*.prn").Select(f => f.Name).ToList() : new System.Collections.Generic.List<string>();
            stampa();
            for (int i = 0; i < 300; i++)
            {
                folder.Refresh();
                var novi = folder.Exists ? folder.GetFiles("*.prn").FirstOrDefault(f => !ranije.Contains(f.Name)) : null;
                if (novi != null)
                {
                    return File.ReadAllText(novi.FullName, Encoding.GetEncoding("ISO-8859-1"));
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("No job landed on " + printer);
        }

        public static int Stranice(string postScript)
        {
            return Regex.Matches(postScript, "^%%Page:", RegexOptions.Multiline).Count;
        }
    }
}
