/*
 * Calls the program's classes directly, without the printer process. It covers frame building and
 * reply parsing in Program, header and footer option checks, Functii's CSV readers, line
 * formatters and fiscal.dat file, and the settings window. Each test runs in a new temporary
 * folder made the current directory, because these files are read and written by relative name.
 * Dispose restores the folder, deletes it and reloads the settings, so a Model changed in memory
 * does not reach the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DatRec.Properties;
using Xunit;

namespace DatRec.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the program's own classes.
    /// </summary>
    public class RegulileTest : IDisposable
    {
        readonly string dosarInitial = Environment.CurrentDirectory;
        readonly string dosar = Path.Combine(Path.GetTempPath(), "datrec-" + Guid.NewGuid().ToString("N"));
        readonly Functii fct = new Functii();

        public RegulileTest()
        {
            Directory.CreateDirectory(dosar);
            Environment.CurrentDirectory = dosar;
        }

        public void Dispose()
        {
            Settings.Default.Reload();
            Environment.CurrentDirectory = dosarInitial;
            Directory.Delete(dosar, true);
        }

        [Fact]
        public void RequestFrame_LengthSequenceAndChecksum()
        {
            // The frame for command 74 with data X is 0x01, length 0x25, sequence, command, data,
            // 0x05, four checksum characters and 0x03. The checksum sums the bytes from the length
            // through 0x05 and writes each nibble plus 0x30. With sequence 0x21 the sum is
            // 37+33+74+88+5 = 237 = 0x00ED, sent as 0x30 0x30 0x3E 0x3D.
            byte[] cadru = fct.HexStringToByteArray(Program.creazaComanda(74, "X"));
            Assert.Equal(new byte[] { 0x01, 0x25 }, cadru.Take(2));
            Assert.Equal(new byte[] { 74, (byte)'X', 0x05 }, cadru.Skip(3).Take(3));
            int suma = 0x25 + cadru[2] + 74 + 'X' + 0x05;
            Assert.Equal(new byte[] { (byte)(0x30 + (suma >> 12)), (byte)(0x30 + (suma >> 8 & 15)), (byte)(0x30 + (suma >> 4 & 15)), (byte)(0x30 + (suma & 15)), 0x03 }, cadru.Skip(6));
            byte[] urmator = fct.HexStringToByteArray(Program.creazaComanda(62, ""));
            // The sequence rises by one per frame and wraps from 0x7F to 0x21. A frame with no
            // data is 10 bytes long.
            Assert.Equal(cadru[2] == 0x7F ? 0x21 : cadru[2] + 1, urmator[2]);
            Assert.Equal(10, urmator.Length);
        }

        [Fact]
        public void Reply_StatusBytesDataAndShortFrame()
        {
            // The reply is 0x01, length, sequence, command 99, data "123", 0x04, six status bytes,
            // 0x05, checksum and 0x03. Byte 0 is 0x20, which sets bit 5, so IsError is true. A
            // two-byte frame is marked WrongStructure, and its status stays at zero.
            var octeti = new List<byte> { 0x01, 0x2E, 0x21, 99 };
            octeti.AddRange(new byte[] { (byte)'1', (byte)'2', (byte)'3', 0x04, 0x20, 0x01, 0x08, 0x00, 0x30, 0x80, 0x05, 0x30, 0x30, 0x30, 0x30, 0x03 });
            StareImprimanta stare = Program.PrelucreazaRaspuns(fct.ByteArrayToHexString(octeti.ToArray()));
            Assert.Equal("123", stare.DateRaspuns);
            Assert.Equal(new byte[] { 0x20, 0x01, 0x08, 0x00, 0x30, 0x80 }, new[] { stare._0_GeneralPurpose, stare._1_GeneralPurpose, stare._2_GeneralPurpose, stare._3_Switches, stare._4_FiscalMemory, stare._5_FiscalMemory });
            Assert.True(stare.IsError());
            Assert.False(stare.WrongStructure);

            StareImprimanta scurt = Program.PrelucreazaRaspuns("0102");
            Assert.True(scurt.WrongStructure);
            Assert.False(scurt.IsError());
        }

        [Fact]
        public void HeaderFooterOptions_AcceptedCutAndRefused()
        {
            // Option 7 cuts a 40-character text to 36. P takes four digits of 0 or 1, and
            // lower-case option letters are refused.
            string text = new string('x', 40);
            Assert.True(Program.ProcessHFO("7", ref text));
            Assert.Equal(36, text.Length);
            foreach (var bun in new[] { new[] { "P", "1010" }, new[] { "C", "1" }, new[] { "I", "A" } })
                Assert.True(Program.ProcessHFO(bun[0], ref bun[1]));
            foreach (var rau in new[] { new[] { "P", "10" }, new[] { "P", "1020" }, new[] { "L", "2" }, new[] { "I", "Z" }, new[] { "p", "1010" }, new[] { "8", "x" } })
                Assert.False(Program.ProcessHFO(rau[0], ref rau[1]));
        }

        [Fact]
        public void SaleLines_BothModelsAndDiscounts()
        {
            // The CSV's backslash-n becomes a newline. FP-550 appends the road tax after # and the
            // signed discount after a comma.
            File.WriteAllLines("v.csv", new[] { "antet", "\"Paine\\nAlba\",A,,2.50,2,0.10,-,10" });
            Assert.Equal("Paine\nAlba\tA2.50*2#0.10,-10", fct.FillLiniiTranz("v.csv").Select(fct.LinieTranzPrelucrata).Single());

            // The Model setting picks the format. FP-700 has no road tax and keeps the price sign.
            // It passes 6;-1 through and drops an empty quantity and a zero discount.
            Settings.Default.Model = "FP-700";
            File.WriteAllLines("v.csv", new[] { "antet", "\"Lapte\",B,-,4.00,1,-10", "\"Oua\",C,,1.00,6;-1", "\"Apa\",D,,2.00,,0" });
            Assert.Equal(new[] { "Lapte\tB-4.00*1,-10", "Oua\tC1.00*6;-1", "Apa\tD2.00" }, fct.FillLiniiTranz("v.csv").Select(fct.LinieTranzPrelucrata));
        }

        [Fact]
        public void PaymentAndSubtotalLines()
        {
            File.WriteAllLines("p.csv", new[] { "antet", "\"<TOTPRC>\",,,-,5", "\"Card\",\"Visa\",C,,12.50", "\"Numerar\",,,," });
            List<TPlatiTranz> plati = fct.FillPlatiTranz("p.csv");
            // The first two flags become the digits 1 or 0, and the third picks ";" or "," before
            // the signed amount. A line with no sign or amount gives only the digits.
            Assert.Equal("10;-5", fct.LiniePlataSubTotalPrelucrata(plati[0], true, false, true));
            Assert.Equal("01,-5", fct.LiniePlataSubTotalPrelucrata(plati[0], false, true, false));
            Assert.Equal("11", fct.LiniePlataSubTotalPrelucrata(plati[2], true, true, true));
            Assert.Equal("Card\nVisa\tC12.50", fct.LiniePlataPrelucrata(plati[1]));
            Assert.Equal("Numerar\t", fct.LiniePlataPrelucrata(plati[2]));
        }

        [Fact]
        public void FiscalDat_RoundTripAndForeignTypeRefused()
        {
            var comanda = new TComanda();
            comanda.Adauga(49, "Paine\tA2.50", true);
            fct.ScrieInFiscal(new List<TComanda> { comanda, new TComanda() });
            List<TComanda> citit = fct.CitesteDinFiscal();
            Assert.Equal(2, citit.Count);
            Assert.Equal(new object[] { (byte)49, "Paine\tA2.50", true }, new object[] { citit[0].NR_COMANDA, citit[0].PARAMETRU, citit[0].EXECUTAT });

            // A fiscal.dat holding a list of another type makes CitesteDinFiscal throw
            // SerializationException.
            using (var s = new FileStream("fiscal.dat", FileMode.Create))
                new BinaryFormatter().Serialize(s, new List<Version> { new Version(1, 0) });
            Assert.Throws<SerializationException>(() => fct.CitesteDinFiscal());
        }

        [Fact]
        public void SettingsWindow_SavedFieldIsWhatSettingsHold()
        {
            using (var forma = new FormaSetari())
            {
                // Show creates the controls, and PerformClick then saves and closes the window.
                // Reload reads the saved values back from disk, and Reset puts the defaults back.
                forma.Show();
                forma.comboModel.Text = "FP-700";
                forma.textOutFile.Text = "iesire.txt";
                forma.butonSalveaza.PerformClick();
            }
            Settings.Default.Reload();
            Assert.Equal("FP-700", Settings.Default.Model);
            Assert.Equal("iesire.txt", Settings.Default.OutFile);
            Settings.Default.Reset();
        }
    }
}
