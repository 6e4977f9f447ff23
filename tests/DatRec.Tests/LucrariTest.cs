/*
 * Runs DatRec end to end for each command through Sesiune. Each test writes its input files into a
 * temporary folder, runs a command line, then checks the lines of fp_out.txt, the log fp_log.txt
 * or the status bits the log records. The printer process is chosen per session by model, status
 * and options, and PornesteImprimanta restarts it mid-test with new ones. An empty output means
 * success, and each failure case must produce its own ERR code. Runs within one session depend on
 * their order, since the printer keeps totals, receipt numbers and settings between them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DatRec.Tests
{
    /// <summary>
    /// One test a job: DatRec.exe run as a user runs it, against the fiscal printer stand-in.
    /// </summary>
    public class LucrariTest
    {
        /// <summary>
        /// Sales header for FP-550. The other models use the six-column header written inline in
        /// Bon, without ROADTAX and DISCSIGN.
        /// </summary>
        const string Antet550 = "PRODNAME,VAT,PRICESIGN,UNITPRICE,QTY,ROADTAX,DISCSIGN,DISCOUNT";
        const string AntetPlati = "DESCR1,DESCR2,PAYTYPE,AMOUNTSIGN,AMOUNT";

        // A=5.00, B=3.60 on FP-550; F=4.50, G=5.00 on the other models.
        static string[] Bon(Sesiune s, string suma = "20.00")
        {
            // On FP-550, 2 x 2.50 = 5.00 goes to A and 4.00 less 10% = 3.60 goes to B, 8.60 in
            // all. On the other models, 2 x 2.50 less 10% = 4.50 goes to F and 6 x 1.00 less 1.00
            // = 5.00 goes to G.
            if (s.Model == "FP-550")
                s.Scrie("vinzari.csv", Antet550, "\"Paine\",A,,2.50,2,,,", "\"Lapte\",B,,4.00,1,,-,10", "\"Multumim\",X,,,,,,");
            else
                s.Scrie("vinzari.csv", "PRODNAME,VAT,PRICESIGN,UNITPRICE,QTY,DISCOUNT", "\"Paine\",F,,2.50,2,-10", "\"Oua\",G,,1.00,6;-1");
            // The <TOTPRC> line comes first, then cash of suma, 20.00 by default. Passing 1.00
            // leaves the 8.60 receipt unpaid, and FisTxt, FCancel and FClose rely on that.
            s.Scrie("plati.csv", AntetPlati, "\"<TOTPRC>\",,,,", "\"Numerar\",,P,," + suma);
            // Returns the Total/Fiscal counter pair on success or a single ERR code. Callers that
            // ignore it still change the printer's totals.
            return s.Ruleaza("REC", "vinzari.csv", "plati.csv");
        }

        static string Log(Sesiune s)
        {
            // The log holds each command sent, as "Comanda: N" (or "Command: N" with Language
            // ENG), and the status bits of each reply.
            return File.ReadAllText(s.Fisier("fp_log.txt"));
        }

        [Fact]
        public void Printer()
        {
            using (var s = new Sesiune())
            {
                // With the printer answering normally, PRINTER writes nothing to fp_out.txt.
                Assert.Empty(s.Ruleaza("PRINTER"));
                // Restarted with --off, the printer gives no usable reply and PRINTER reports
                // ERR4001.
                s.PornesteImprimanta("FP-550", "000000000000", "--off");
                Assert.Equal(new[] { "ERR4001" }, s.Ruleaza("PRINTER"));
                // A reply that stops half way is given up too.
                s.PornesteImprimanta("FP-550", "000000000000", "--cut 74");
                Assert.Equal(new[] { "ERR4001" }, s.Ruleaza("PRINTER"));
                // No port at all: the wait ends and the command reports the missing reply.
                s.OpresteImprimanta();
                // This checks Contains rather than Equal, so the output may hold more than ERR4001
                // once the port file is gone.
                Assert.Contains("ERR4001", s.Ruleaza("PRINTER"));
            }
            // Language ENG switches the log to English words, so the same command 74 is logged as
            // "Command: 74".
            using (var s = new Sesiune(limba: "ENG"))
            {
                Assert.Empty(s.Ruleaza("PRINTER"));
                Assert.Contains("Command: 74", Log(s));
            }
        }

        [Fact]
        public void Display()
        {
            using (var s = new Sesiune())
            {
                // Two text lines are sent as command 35 and one line as command 47. The log is
                // rewritten on each run, so the earlier 35 is gone after the second run.
                Assert.Empty(s.Ruleaza("DISPLAY", "Sus", "Jos"));
                Assert.Contains("Comanda: 35", Log(s));
                Assert.Empty(s.Ruleaza("DISPLAY", "Sus"));
                Assert.Contains("Comanda: 47", Log(s));
                Assert.DoesNotContain("Comanda: 35", Log(s));
            }
        }

        [Fact]
        public void DateTime_ReadSetAndBadDate()
        {
            using (var s = new Sesiune())
            {
                // A read gives two lines. After a set, the first line is ERR0402 and the second is
                // the date as dd-MM-yy. Seconds are left out of the check because time passes
                // between runs.
                Assert.Equal(2, s.Ruleaza("DATETIME").Length);
                Assert.Empty(s.Ruleaza("DATETIME", "31.12.2026 14:05:09"));
                string[] citit = s.Ruleaza("DATETIME");
                Assert.Equal("ERR0402", citit[0]);
                Assert.StartsWith("31-12-26 14:05:", citit[1]);
                // An impossible month gives ERR0410.
                Assert.Equal(new[] { "ERR0410" }, s.Ruleaza("DATETIME", "31.13.2026 14:05:09"));
            }
        }

        [Fact]
        public void FiscalMem_AlmostFull()
        {
            // The twelve-character status passed to the printer as --status sets the condition
            // that FISCALMEM reports as ERR0502.
            using (var s = new Sesiune(stare: "000000000800"))
                Assert.Equal(new[] { "ERR0502" }, s.Ruleaza("FISCALMEM"));
        }

        [Fact]
        public void Fun_ZAndX()
        {
            using (var s = new Sesiune())
            {
                // After the 8.60 receipt, X reports ClosureNo 0 and the totals by VAT group. Z
                // returns the same totals with ClosureNo 1 and clears them, so the next X shows A
                // at 0.00. An unknown report letter gives ERR3001.
                Bon(s);
                Assert.Equal(new[] { "ClosureNo=0", "TotalVATA=5.00", "TotalVATB=3.60", "TotalVATC=0.00", "TotalVATD=0.00", "TotalVATE=0.00", "RoadTax=0.00" }, s.Ruleaza("FUN", "X"));
                Assert.Equal(new[] { "ClosureNo=1", "TotalVATA=5.00" }, s.Ruleaza("FUN", "Z").Take(2));
                Assert.Equal("TotalVATA=0.00", s.Ruleaza("FUN", "X")[1]);
                Assert.Equal(new[] { "ERR3001" }, s.Ruleaza("FUN", "Q"));
            }
            using (var s = new Sesiune("FP-700"))
            {
                Bon(s);
                string[] z = s.Ruleaza("FUN", "Z");
                // FP-700's Z adds TotalFMNoVAT = 4.50 + 5.00 = 9.50 and lists A to E from index 2,
                // so F and G sit at indexes 7 and 8.
                Assert.Equal(new[] { "ClosureNo=1", "TotalFMNoVAT=9.50", "TotalVATA=0.00" }, z.Take(3));
                Assert.Equal(new[] { "TotalVATF=4.50", "TotalVATG=5.00" }, z.Skip(7));
            }
        }

        [Fact]
        public void Fun_MemoryByDates()
        {
            using (var s = new Sesiune())
            {
                // MEM sends command 79 and MEMDET sends 94, each with the date range. A month of
                // 13 or a one-digit day gives ERR3301.
                Assert.Empty(s.Ruleaza("FUN", "MEM", "01.12.2026", "13.12.2026"));
                Assert.Contains("Comanda: 79", Log(s));
                Assert.Empty(s.Ruleaza("FUN", "MEMDET", "01.12.2026", "13.12.2026"));
                Assert.Contains("Comanda: 94", Log(s));
                Assert.Equal(new[] { "ERR3301" }, s.Ruleaza("FUN", "MEM", "01.13.2026", "13.12.2026"));
                Assert.Equal(new[] { "ERR3301" }, s.Ruleaza("FUN", "MEMDET", "01.12.2026", "1.12.2026"));
                // A report that begins only after 2 seconds is still waited for.
                s.PornesteImprimanta("FP-550", "000000000000", "--slow 79");
                // The run has to wait out the delay; a missing-reply error would make the output
                // non-empty.
                Assert.Empty(s.Ruleaza("FUN", "MEM", "01.12.2026", "13.12.2026"));
            }
        }

        [Fact]
        public void HfOpt()
        {
            using (var s = new Sesiune())
            {
                // Option 0 with 40 characters answers P, and HFOPT I 0 then returns the text cut
                // to 36. A bad value, a missing text or an extra argument each gives ERR5001.
                Assert.Equal(new[] { "P" }, s.Ruleaza("HFOPT", "0", new string('L', 40)));
                Assert.Equal(new[] { new string('L', 36) }, s.Ruleaza("HFOPT", "I", "0"));
                Assert.Equal(new[] { "ERR5001" }, s.Ruleaza("HFOPT", "P", "12"));
                Assert.Equal(new[] { "ERR5001" }, s.Ruleaza("HFOPT", "0"));
                Assert.Equal(new[] { "ERR5001" }, s.Ruleaza("HFOPT", "0", "a", "b"));
            }
        }

        [Fact]
        public void Cop()
        {
            using (var s = new Sesiune())
            {
                // FP-550 takes four values: multiplier, decimals, currency and unused VAT levels.
                // It reads them back one per line with a label, and a multiplier of 4 gives
                // ERR0310.
                Assert.Empty(s.Ruleaza("COP", "2", "3", "EUR", "1"));
                Assert.Equal(new[] { "2, Multiplier", "3, Decimals", "EUR, Currency", "1, Not used VAT levels" }, s.Ruleaza("COP"));
                Assert.Equal(new[] { "ERR0310" }, s.Ruleaza("COP", "4", "0", "EUR", "1"));
            }
            using (var s = new Sesiune("FP-700"))
            {
                // FP-700 takes eleven values. The readback labels the first three, then gives the
                // 0000000 field, then the remaining seven joined by commas.
                Assert.Empty(s.Ruleaza("COP", "2", "0", "EUR", "0000000", "1", "19", "9", "5", "0", "0", "0"));
                Assert.Equal(new[] { "2, Multiplier", "0, Decimals", "EUR, Currency", "0000000", "1,19,9,5,0,0,0" }, s.Ruleaza("COP"));
            }
        }

        [Fact]
        public void FCode()
        {
            using (var s = new Sesiune())
            {
                // A 14-digit fiscal code is stored with the name. A 3-digit code gives ERR0610.
                Assert.Empty(s.Ruleaza("FCODE", "12345678901234", "Firma"));
                Assert.Equal(new[] { "12345678901234,Firma" }, s.Ruleaza("FCODE"));
                Assert.Equal(new[] { "ERR0610" }, s.Ruleaza("FCODE", "123", "Firma"));
            }
        }

        [Fact]
        public void Duplic()
        {
            using (var s = new Sesiune())
            {
                // No receipt yet: the printer refuses the duplicate.
                Assert.Empty(s.Ruleaza("DUPLIC"));
                // Reads byte 0 bit 5, the general error bit, from the last logged reply. DUPLIC
                // still writes nothing to fp_out.txt when that bit is set.
                Assert.True(s.BitInUltimaStare("0 5"));
                Bon(s);
                Assert.Empty(s.Ruleaza("DUPLIC"));
                Assert.False(s.BitInUltimaStare("0 5"));
            }
        }

        [Fact]
        public void Drawer()
        {
            using (var s = new Sesiune())
            {
                // A value of 30 is refused before command 106 is sent, which is why 106 is absent
                // from the log. A value of 10 is sent.
                Assert.Equal(new[] { "ERR0005" }, s.Ruleaza("DRAWER", "30"));
                Assert.DoesNotContain("Comanda: 106", Log(s));
                Assert.Empty(s.Ruleaza("DRAWER", "10"));
                Assert.Contains("Comanda: 106", Log(s));
                // The drawer's reply, never read, does not reach the next run.
                Assert.Equal(new[] { "LastID=0" }, s.Ruleaza("LASTID"));
            }
        }

        [Fact]
        public void AInfo()
        {
            using (var s = new Sesiune())
            {
                Bon(s);
                // Cash=8.60 is the receipt total paid in cash, not the 20.00 handed over.
                // Receipt=1 counts the single receipt.
                Assert.Equal(new[] { "Cash=8.60", "Credit=0.00", "Debit=0.00", "Cheque=0.00", "ClosureNo=0", "Receipt=1" }, s.Ruleaza("AINFO"));
            }
        }

        [Fact]
        public void PayType()
        {
            using (var s = new Sesiune())
            {
                // PAYTYPE sends command 85, and its reply carries no general error bit.
                Assert.Empty(s.Ruleaza("PAYTYPE", "1", "Card"));
                Assert.Contains("Comanda: 85", Log(s));
                Assert.False(s.BitInUltimaStare("0 5"));
            }
        }

        [Fact]
        public void Cash_InOutAndErrors()
        {
            using (var s = new Sesiune())
            {
                // Each CASH run prints the drawer total, the sum paid in and the sum paid out. 100
                // in then 30 out leaves 70.00, and a non-number gives ERR9901.
                Assert.Equal(new[] { "Suma existenta=100.00", "Suma intrari=100.00", "Suma iesiri=0.00" }, s.Ruleaza("CASH", "100"));
                Assert.Equal(new[] { "Suma existenta=70.00", "Suma intrari=100.00", "Suma iesiri=30.00" }, s.Ruleaza("CASH", "-30"));
                // More out than the drawer holds: the printer answers F.
                Assert.Equal(new[] { "ERR9921" }, s.Ruleaza("CASH", "-500"));
                Assert.Equal(new[] { "ERR9901" }, s.Ruleaza("CASH", "abc"));
            }
        }

        [Fact]
        public void LastId()
        {
            using (var s = new Sesiune())
            {
                // LastID is 0 before any receipt and 1 after one Bon.
                Assert.Equal(new[] { "LastID=0" }, s.Ruleaza("LASTID"));
                Bon(s);
                Assert.Equal(new[] { "LastID=1" }, s.Ruleaza("LASTID"));
            }
        }

        [Fact]
        public void FSerie_DoFisc_Diag()
        {
            using (var s = new Sesiune())
            {
                // DOFISC without its argument gives ERR9301. The serial AB1 is refused with
                // ERR0710, while AB0000000001 answers P, after which DOFISC 1 succeeds.
                Assert.Equal(new[] { "ERR9301" }, s.Ruleaza("DOFISC"));
                // Fiscalization before the serial number is set is refused by the printer.
                Assert.Equal(new[] { "ERR9101" }, s.Ruleaza("DOFISC", "1"));
                Assert.Equal(new[] { "ERR0710" }, s.Ruleaza("FSERIE", "1", "AB1", "FM0000000001"));
                Assert.Equal(new[] { "P" }, s.Ruleaza("FSERIE", "1", "AB0000000001", "FM0000000001"));
                Assert.Empty(s.Ruleaza("DOFISC", "1"));
                string[] diag = s.Ruleaza("DIAG", "TOFILE");
                Assert.Equal("FwRev=1.00", diag[0]);
                Assert.Equal(new[] { "Country=1", "Ser=AB0000000001", "FM=FM0000000001" }, diag.Skip(5));
                Assert.Empty(s.Ruleaza("DIAG", "TOFP"));
                Assert.Contains("Comanda: 71", Log(s));
                Assert.Equal(new[] { "ERR6001" }, s.Ruleaza("DIAG", "X"));
            }
            using (var s = new Sesiune("FP-700"))
            {
                string[] diag = s.Ruleaza("DIAG", "TOFILE");
                // On FP-700 the diagnostic begins with a Name line before FwRev.
                Assert.Equal(new[] { "Name=FP-700", "FwRev=1.00" }, diag.Take(2));
            }
        }

        [Fact]
        public void Vat()
        {
            using (var s = new Sesiune())
            {
                // The four FP-550 rates are read back with two decimals on one line. A non-number
                // gives ERR0210.
                Assert.Empty(s.Ruleaza("VAT", "19", "9", "5", "0"));
                Assert.Equal(new[] { "19.00,9.00,5.00,0.00" }, s.Ruleaza("VAT"));
                Assert.Equal(new[] { "ERR0210" }, s.Ruleaza("VAT", "x", "9", "5", "0"));
                // A rate the printer refuses.
                Assert.Equal(new[] { "ERR0202" }, s.Ruleaza("VAT", "190", "9", "5", "0"));
            }
            using (var s = new Sesiune("FP-700"))
            {
                // FP-700 sets rates with the same eleven-value line as COP. Only the seven values
                // from the 1 onward are read back.
                Assert.Empty(s.Ruleaza("VAT", "2", "0", "RON", "0000000", "1", "19", "9", "5", "0", "0", "0"));
                Assert.Equal(new[] { "1.00,19.00,9.00,5.00,0.00,0.00,0.00" }, s.Ruleaza("VAT"));
            }
        }

        [Fact]
        public void DayAmo()
        {
            using (var s = new Sesiune())
            {
                // DAYAMO gives X's totals without ClosureNo, and on FP-700 F and G start at index
                // 5.
                Bon(s);
                Assert.Equal(new[] { "TotalVATA=5.00", "TotalVATB=3.60", "TotalVATC=0.00", "TotalVATD=0.00", "TotalVATE=0.00", "RoadTax=0.00" }, s.Ruleaza("DAYAMO"));
            }
            using (var s = new Sesiune("FP-700"))
            {
                Bon(s);
                Assert.Equal(new[] { "TotalVATF=4.50", "TotalVATG=5.00" }, s.Ruleaza("DAYAMO").Skip(5));
            }
        }

        [Fact]
        public void Rec_FilesErrorsAndResume()
        {
            using (var s = new Sesiune())
            {
                // A missing sales file gives ERR1002, and VAT group Q gives ERR2001.
                Assert.Equal(new[] { "ERR1002" }, s.Ruleaza("REC", "lipsa.csv", "plati.csv"));
                s.Scrie("gresit.csv", Antet550, "\"Paine\",Q,,2.50,2,,,");
                s.Scrie("plati.csv", AntetPlati, "\"Numerar\",,P,,20.00");
                Assert.Equal(new[] { "ERR2001" }, s.Ruleaza("REC", "gresit.csv", "plati.csv"));
                // Total=1 shows that the refused runs were not counted. A finished receipt removes
                // fiscal.dat.
                Assert.Equal(new[] { "Total=1", "Fiscal=1" }, Bon(s));
                Assert.False(File.Exists(s.Fisier("fiscal.dat")));
                // An unknown payment type Z gives ERR2002, and no fiscal.dat is left behind.
                s.Scrie("plati.csv", AntetPlati, "\"Card\",,Z,,2.00", "\"Numerar\",,P,,20.00");
                Assert.Equal(new[] { "ERR2002" }, s.Ruleaza("REC", "vinzari.csv", "plati.csv"));
                Assert.False(File.Exists(s.Fisier("fiscal.dat")));

                // A receipt interrupted after fiscal.dat was written is finished by REC alone.
                var lista = new List<TComanda>();
                // Builds an interrupted receipt of commands 48, 49, 53 and 56, all unexecuted, and
                // writes it with the program's own ScrieInFiscal. The current folder is switched
                // because fiscal.dat is written by relative name, and it is restored in finally.
                foreach (var c in new[] { Tuple.Create(48, ""), Tuple.Create(49, "Paine\tA2.50*2"), Tuple.Create(53, "Numerar\tP5.00"), Tuple.Create(56, "") })
                {
                    lista.Add(new TComanda());
                    lista[lista.Count - 1].Adauga((byte)c.Item1, c.Item2, false);
                }
                string dosar = Environment.CurrentDirectory;
                Environment.CurrentDirectory = s.Dosar;
                try { new Functii().ScrieInFiscal(lista); }
                finally { Environment.CurrentDirectory = dosar; }
                // REC with no files replays the queue. The counters reach 2, fiscal.dat goes away,
                // and A totals 5.00 from Bon plus 2 x 2.50 from the queue, which is 10.00.
                Assert.Equal(new[] { "Total=2", "Fiscal=2" }, s.Ruleaza("REC"));
                Assert.False(File.Exists(s.Fisier("fiscal.dat")));
                Assert.Equal("TotalVATA=10.00", s.Ruleaza("DAYAMO")[0]);
            }
            using (var s = new Sesiune("FP-700"))
            {
                Assert.Equal(new[] { "Total=1", "Fiscal=1" }, Bon(s));
                // The second receipt adds 6 x 1.00 less 0.50 = 5.50 to G's 5.00, giving 10.50 at
                // index 6.
                s.Scrie("vinzari.csv", "PRODNAME,VAT,PRICESIGN,UNITPRICE,QTY,DISCOUNT", "\"Oua\",G,,1.00,6;-0.50");
                Assert.Equal(new[] { "Total=2", "Fiscal=2" }, s.Ruleaza("REC", "vinzari.csv", "plati.csv"));
                Assert.Equal("TotalVATG=10.50", s.Ruleaza("DAYAMO")[6]);
            }
            // A sale whose reply is lost is resent with its sequence number, and not sold twice.
            using (var s = new Sesiune(optiuni: "--lose 49"))
            {
                // After the reply to sale 49 is dropped, a REC with no files finishes the receipt.
                // A stays at 5.00 rather than 10.00.
                Bon(s);
                Assert.Equal(new[] { "Total=1", "Fiscal=1" }, s.Ruleaza("REC"));
                Assert.Equal("TotalVATA=5.00", s.Ruleaza("DAYAMO")[0]);
            }
        }

        [Fact]
        public void FisTxt_PendingReceipt()
        {
            using (var s = new Sesiune())
            {
                // Paid too little: the printer refuses the close and fiscal.dat stays.
                Assert.Equal(new[] { "ERR0510" }, Bon(s, "1.00"));
                // FISTXT writes fiscal.dat as lines of number, parameter and executed flag. The
                // opening 48 ran, and the closing 56 did not.
                Assert.Empty(s.Ruleaza("FISTXT"));
                string[] text = File.ReadAllLines(s.Fisier("fiscal.txt"));
                Assert.Equal("48, , True", text[0]);
                Assert.Equal("56, , False", text[text.Length - 1]);
            }
        }

        [Fact]
        public void FCancel()
        {
            using (var s = new Sesiune())
            {
                Bon(s, "1.00");
                // Byte 2 bit 3 is set after the unpaid receipt, and FCANCEL clears it.
                Assert.True(s.BitInUltimaStare("2 3"));
                Assert.Empty(s.Ruleaza("FCANCEL"));
                Assert.False(s.BitInUltimaStare("2 3"));
            }
        }

        [Fact]
        public void Txt()
        {
            using (var s = new Sesiune())
            {
                s.Scrie("text.txt", "Linia 1", "Linia 2");
                // A text file gives Total=1 and Fiscal=0. A missing file gives ERR2003.
                Assert.Equal(new[] { "Total=1", "Fiscal=0" }, s.Ruleaza("TXT", "text.txt"));
                Assert.Equal(new[] { "ERR2003" }, s.Ruleaza("TXT", "lipsa.txt"));
            }
        }

        [Fact]
        public void FClose()
        {
            using (var s = new Sesiune())
            {
                Bon(s, "1.00");
                // FCLOSE finishes the unpaid receipt, removes fiscal.dat and clears byte 2 bit 3.
                Assert.Empty(s.Ruleaza("FCLOSE"));
                Assert.False(File.Exists(s.Fisier("fiscal.dat")));
                Assert.False(s.BitInUltimaStare("2 3"));
                // A receipt open on the printer with no fiscal.dat here closes without an error.
                Bon(s, "1.00");
                File.Delete(s.Fisier("fiscal.dat"));
                Assert.Empty(s.Ruleaza("FCLOSE"));
                // LastID=2 shows both unpaid receipts were closed on the printer.
                Assert.Equal(new[] { "LastID=2" }, s.Ruleaza("LASTID"));
            }
        }

        [Fact]
        public void StatusGate()
        {
            using (var s = new Sesiune(stare: "200001000000"))
            {
                // Out of paper: printing is refused, LASTID still reaches the printer.
                Assert.Equal(new[] { "ERR2102" }, s.Ruleaza("PRINTER"));
                Assert.Equal(new[] { "ERR7001" }, s.Ruleaza("LASTID"));
                // Each restart sets a new status. VAT then gives ERR0503, PRINTER gives ERR0401
                // while DATETIME still reads two lines, and a receipt gives ERR0103, though
                // PRINTER still succeeds afterwards.
                s.PornesteImprimanta("FP-550", "000000003000");
                Assert.Equal(new[] { "ERR0503" }, s.Ruleaza("VAT"));
                s.PornesteImprimanta("FP-550", "040000000000");
                Assert.Equal(new[] { "ERR0401" }, s.Ruleaza("PRINTER"));
                Assert.Equal(2, s.Ruleaza("DATETIME").Length);
                s.PornesteImprimanta("FP-550", "000800000000");
                Assert.Equal(new[] { "ERR0103" }, Bon(s));
                Assert.Empty(s.Ruleaza("PRINTER"));
            }
        }
    }
}
