using System;
using System.IO;

namespace LinePrint.Tests
{
    /// <summary>
    /// A folder of the test's own for the stand-ins of stubs/: USBPRINTDLL_DIR and WINSPOOL_DIR
    /// point at it while the test runs.
    /// </summary>
    internal sealed class StandInFolder : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "lineprint-" + Guid.NewGuid().ToString("N"));

        /// <param name="printers">the USB printers plugged in</param>
        public StandInFolder(params string[] printers)
        {
            Directory.CreateDirectory(Dir);
            System.IO.File.WriteAllLines(File("printers"), printers);
            Environment.SetEnvironmentVariable("USBPRINTDLL_DIR", Dir);
            Environment.SetEnvironmentVariable("WINSPOOL_DIR", Dir);
        }

        public string File(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary>What was written to the USB printer, read as the default encoding writes it.</summary>
        public string Printed(string printer)
        {
            return System.IO.File.Exists(File(printer + ".prn")) ? System.IO.File.ReadAllText(File(printer + ".prn")) : "";
        }

        public void SetStatus(string printer, string hex)
        {
            System.IO.File.WriteAllText(File(printer + ".status"), hex);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
