using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

// DatRec kills itself when another DatRec runs, and the tests share the stand-in's script.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DatRec.Tests
{
    /// <summary>
    /// A folder of its own where DatRec.exe runs as a user runs it (stubs/datrec.sh), against the
    /// fiscal printer stand-in linked there as COM1.
    /// </summary>
    sealed class Sesiune : IDisposable
    {
        public static readonly string Radacina = CautaRadacina();
        public readonly string Dosar = Path.Combine(Path.GetTempPath(), "datrec-" + Guid.NewGuid().ToString("N"));
        public readonly string Model;
        Process imprimanta;

        public Sesiune(string model = "FP-550", string stare = "000000000000", string optiuni = "", string limba = "ROM")
        {
            Model = model;
            Directory.CreateDirectory(Dosar);
            ScrieSetari(model, limba);
            PornesteImprimanta(model, stare, optiuni);
        }

        static string CautaRadacina()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs")))
                d = Path.GetDirectoryName(d.TrimEnd('/'));
            return d;
        }

        /// <summary>
        /// Writes the user settings where the program reads them: user.config in the folder that
        /// Mono keeps for this DatRec.exe under HOME.
        /// </summary>
        void ScrieSetari(string model, string limba)
        {
            string exe = Directory.GetFiles(Path.Combine(Radacina, "src", "bin"), "DatRec.exe", SearchOption.AllDirectories)
                .OrderByDescending(File.GetLastWriteTime).First();
            byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(new Uri(exe).AbsoluteUri));
            string dosar = Path.Combine(Dosar, ".local", "share", "DatRec", "DatRec.exe_Url_" + string.Concat(hash.Select(b => b.ToString("x2"))));
            Directory.CreateDirectory(dosar);
            File.WriteAllText(Path.Combine(dosar, "user.config"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><userSettings><DatRec.Properties.Settings>"
                + "<setting name=\"Model\" serializeAs=\"String\"><value>" + model + "</value></setting>"
                + "<setting name=\"Language\" serializeAs=\"String\"><value>" + limba + "</value></setting>"
                + "</DatRec.Properties.Settings></userSettings></configuration>");
        }

        public void PornesteImprimanta(string model, string stare, string optiuni = "")
        {
            OpresteImprimanta();
            imprimanta = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" COM1 --model {1} --status {2} {3}",
                Path.Combine(Radacina, "stubs", "fiscal_printer.py"), model, stare, optiuni)) { WorkingDirectory = Dosar, UseShellExecute = false });
            for (int i = 0; i < 100 && !File.Exists(Fisier("COM1")); i++)
                System.Threading.Thread.Sleep(50);
        }

        public void OpresteImprimanta()
        {
            if (imprimanta == null) return;
            imprimanta.Kill();
            imprimanta.WaitForExit();
            File.Delete(Fisier("COM1"));
            imprimanta = null;
        }

        /// <summary>
        /// Runs one command line and returns the lines of the output file.
        /// </summary>
        public string[] Ruleaza(params string[] argumente)
        {
            var start = new ProcessStartInfo("bash", "\"" + Path.Combine(Radacina, "stubs", "datrec.sh") + "\" "
                + string.Join(" ", argumente.Select(a => "\"" + a + "\""))) { WorkingDirectory = Dosar, UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = Dosar;
            using (Process p = Process.Start(start))
                Assert.True(p.WaitForExit(120000), "DatRec did not end");
            return File.Exists(Fisier("fp_out.txt")) ? File.ReadAllLines(Fisier("fp_out.txt")) : new string[0];
        }

        public string Fisier(string nume)
        {
            return Path.Combine(Dosar, nume);
        }

        public void Scrie(string nume, params string[] linii)
        {
            File.WriteAllLines(Fisier(nume), linii);
        }

        /// <summary>
        /// Whether the bit ("2 3" is byte 2, bit 3) was set in the last status that fp_log.txt shows.
        /// </summary>
        public bool BitInUltimaStare(string bit)
        {
            return File.ReadAllLines(Fisier("fp_log.txt")).Last(l => l.StartsWith(bit + " [")).StartsWith(bit + " [x]");
        }

        public void Dispose()
        {
            OpresteImprimanta();
            Directory.Delete(Dosar, true);
        }
    }
}
