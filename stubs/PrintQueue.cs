// Stand-in for System.Printing (the Windows print spooler, which Mono lacks): the queue is the
// CUPS queue of the same name, and its jobs are the ones that lpstat lists as not completed.
using System;
using System.Diagnostics;

namespace System.Printing
{
    /// <summary>
    /// The local print server: hands out its print queues by name.
    /// </summary>
    public class LocalPrintServer : IDisposable
    {
        public PrintQueue GetPrintQueue(string printQueueName)
        {
            return new PrintQueue(printQueueName);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One CUPS queue; NumberOfJobs holds the count read at creation or at the last Refresh.
    /// </summary>
    public class PrintQueue : IDisposable
    {
        private readonly string name;

        public PrintQueue(string name)
        {
            this.name = name;
            Refresh();
        }

        /// <summary>
        /// CUPS keeps no printed jobs in a queue, so this is false unless the caller sets it.
        /// </summary>
        public bool KeepPrintedJobs { get; set; }

        public int NumberOfJobs { get; private set; }

        public void Refresh()
        {
            var lpstat = new ProcessStartInfo("lpstat", "-o \"" + name + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(lpstat))
            {
                var jobs = process.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                process.WaitForExit();
                NumberOfJobs = jobs.Length;
            }
        }

        public void Dispose()
        {
        }
    }
}
