/*
 * Drives a fiscal printer over a serial port from the command line. With no arguments it opens the
 * settings form; otherwise args[0] names one operation that Main runs and reports. Every operation
 * follows the same cycle: a _NN_ sender records ComandaCurenta and frames the command with
 * creazaComanda, SendData writes it, and AsteaptaRaspuns polls CitestePort until a whole reply is
 * decoded into Stare or a timeout ends the wait. The caller then turns Stare into messages in
 * listaMesaje. Receipts are first stored as a command list in fiscal.dat and replayed one step at
 * a time, so a later bare REC run can resume an interrupted receipt.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DatRec.Properties;

namespace DatRec
{
    /// <summary>
    /// All state is static and shared by every method. This relies on one command being in flight
    /// at a time, since Stare, RaspunsImprimanta, t0 and ComandaCurenta always describe the most
    /// recent exchange.
    /// </summary>
    public class Program
    {

        /// <summary>
        /// The single port that every command is written to and every reply is read from. OpenPort
        /// configures it, and CitestePort ends a wait at once if it is not open.
        /// </summary>
        static SerialPort comport = new SerialPort();

        /// <summary>
        /// Supplies the baud rate, port name, language and model. settings.Model selects parameter
        /// formats and reply layouts throughout.
        /// </summary>
        static DatRec.Properties.Settings settings = DatRec.Properties.Settings.Default;

        /// <summary>
        /// Hex text of the reply gathered so far. AsteaptaRaspuns clears it before each wait, and
        /// CitestePort appends to it on every poll.
        /// </summary>
        static string RaspunsImprimanta = string.Empty;

        /// <summary>
        /// Sequence number placed in every frame. After the first IncSeqNo it cycles through
        /// 0x21..0x7F.
        /// </summary>
        static int SeqNo;

        /// <summary>
        /// Helper object used for logging, checksums, hex conversion, and for the fiscal.dat and
        /// transaction files.
        /// </summary>
        static Functii Fct = new Functii();

        /// <summary>
        /// Output of the run, filled by every branch and written by Fct.OutputLista at the end of
        /// Main. It is created only on the command-line path, so the settings-form path never
        /// touches it.
        /// </summary>
        static List<String> listaMesaje;

        /// <summary>
        /// Decoded status of the last reply. CitestePort replaces it with a new object when a full
        /// frame arrives, so callers read it only after AsteaptaRaspuns returns.
        /// </summary>
        static StareImprimanta Stare = new StareImprimanta();

        /// <summary>
        /// Start time of the current wait, from which CitestePort measures all of its timeouts.
        /// </summary>
        static DateTime t0;

        /// <summary>
        /// Becomes true only when InitializareImprimanta accepts the printer state. FCLOSE failures
        /// clear it again, so the main switch is skipped.
        /// </summary>
        static bool SePotTrimiteComenzi = false;

        /// <summary>
        /// Loop flag for AsteaptaRaspuns. CitestePort clears it on a full reply, on a timeout or
        /// when the port is closed.
        /// </summary>
        static Boolean _continue;

        //Lista de comenzi ce urmeaza a fi inregistrate in fiscal
        static List<TComanda> ListaComenzi = new List<TComanda>();

        //Lista temporara pentru citire din fisierul fiscal 
        static List<TComanda> TempListaComenzi = new List<TComanda>();

        // Comanda curenta primita ca parametru si ce trebuie prelucrata
        static byte ComandaCurenta;

        /// <summary>
        /// Set when a replayed receipt step gets an error reply. ExecutaFiscal then skips its
        /// remaining passes for the rest of the run.
        /// </summary>
        static bool EroareBon = false;
        /// <summary>
        /// A fixed culture, so decimals are parsed and printed with a point whatever the machine's
        /// regional settings are. An amount such as 12.50 is read the same everywhere.
        /// </summary>
        static CultureInfo culture = CultureInfo.GetCultureInfo("en-US");
        /// <summary>
        /// Set when a receipt step fails with the day-amounts bit. ParcurgeComenziFiscal then stops
        /// rewriting fiscal.dat, which InterpreteazaEroare has already deleted.
        /// </summary>
        static bool TrebuieZ = false;
        /// <summary>
        /// Language- and model-dependent texts for log markers and status-bit labels. They are
        /// filled by SetareValori at the start of the command-line path.
        /// </summary>
        static OctetiStare octeti = new OctetiStare();


        /// <summary>
        /// Runs the single-instance check, then either shows the settings form or runs one
        /// operation. Each case sends its command and waits. It maps a missing reply to ERR4001, an
        /// error reply to a case-specific code and a good reply to PrelucreazaRaspunsComanda
        /// output. Cases use break to stop early, and any messages already added are still written
        /// at the end.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Used only to pick the starting sequence number.
            var random = new Random();

            // VAT groups accepted on sale lines for the special-cased model; other models use the
            // longer list below. X is accepted separately on both and turns a line into a
            // free-text line.
            var VATlist = new List<string>() { "A", "B", "C", "D", "E" };
            var VATlistALL = new List<string>() { "A", "B", "C", "D", "E", "F", "G" };
            var ListaSemne = new List<string>() { "+", "-" };
            // Payment type codes accepted on payment lines. An empty type is accepted as well.
            var TipuriPlati = new List<string>() { "P", "N", "C", "D", "I", "J", "K", "L" };

            // Counts processes that share this executable's file name, including this one. A
            // second copy therefore ends itself at once and never opens the port.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Count() > 1)
                Process.GetCurrentProcess().Kill();

            //random SEQNO
            SeqNo = 0x20 + random.Next(40);

            // Locals shared by several cases; each case assigns them before use.
            string CommandParam;
            TimeSpan t2;
            DateTime mydtStart, mydtEnd;
            string dtStart, dtEnd;
            int decimals, multi;
            decimal mult, cota1, cota1n, cota2, cota2n, cota3, cota3n;
            //GET PARAMETERS

            if (args.Length == 0)
            {
                // With no arguments the program only shows the settings form. No port is opened
                // and no messages are output.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new FormaSetari());
            }
            else
            {

                // Must run before the first log call, because the start and stop markers and the
                // status labels come from octeti.
                octeti.SetareValori(settings.Language, settings.Model);
                CommandParam = string.Empty;

                //Open port
                OpenPort();

                listaMesaje = new List<String>();
                // The start marker here and the stop marker at the end of Main bracket every frame
                // logged in this run.
                Fct.ScrieLog(octeti.StartS + DateTime.Now.ToString("dd/MM/yyyy HH:mm"), false);

                // The second argument, uppercased, is passed to InitializareImprimanta so that
                // checks depending on a subcommand, such as FUN Z, can see it.
                if (args.Length > 1)
                    CommandParam = args[1].ToUpper();
                else
                    CommandParam = "";

                // Reads the printer status and refuses the run when a condition blocks this
                // operation. On refusal the reason is already in listaMesaje and only the final
                // logging and output run.
                if (InitializareImprimanta(args[0].ToUpper(), CommandParam))
                    SePotTrimiteComenzi = true;

                // FCLOSE and a bare REC are handled before the switch. The switch has no FCLOSE
                // case, and its REC case does nothing without file arguments.
                if (SePotTrimiteComenzi)
                    if (args[0].ToUpper() == "FCLOSE")
                    {
                        // Finishes an open receipt with a total whose parameter is a single tab,
                        // then closes it. Only whether each reply arrived is checked, not its
                        // error bits.
                        _53_Total("\t");
                        AsteaptaRaspuns();
                        if (Stare.Completat)
                        {
                            _56_CloseFiscal();
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                // Once both steps have replied, fiscal.dat is removed so that a
                                // later bare REC has nothing left to replay.
                                if (File.Exists("fiscal.dat"))
                                    StergeFiscal();
                            }
                            else
                            {
                                listaMesaje.Add("ERR4001");
                                SePotTrimiteComenzi = false;
                            }
                        }
                        else
                        {
                            listaMesaje.Add("ERR4001");
                            SePotTrimiteComenzi = false;
                        }
                    }
                    else
                    {
                        // A bare REC resumes the receipt stored in fiscal.dat from its first step
                        // that is not marked as executed.
                        if (args[0].ToUpper() == "REC" && args.Length == 1)
                        {
                            if (File.Exists("fiscal.dat"))
                            {
                                ExecutaFiscal();
                                if (!File.Exists("fiscal.dat"))
                                    SePotTrimiteComenzi = true;
                            }
                            else
                                SePotTrimiteComenzi = true;
                        }
                    }

                // Dispatches on the uppercased operation name. An unknown name matches no case,
                // and only the log and the messages gathered so far are written.
                if (SePotTrimiteComenzi)
                    switch (args[0].ToUpper())
                    {
                        #region PRINTER
                        case "PRINTER": // 0
                            // Status request with parameter X, judged only by Stare.IsError.
                            // PRINTER therefore reports ERR4001 for either an error reply or no
                            // reply, and nothing on success.
                            _74_GetStatus("X");
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError())
                                {
                                    listaMesaje.Add("ERR4001");
                                }
                            }
                            else
                            {
                                listaMesaje.Add("ERR4001");
                            }
                            break;
                        #endregion

                        #region DISPLAY
                        case "DISPLAY": //1
                            // Sends the top line and then the bottom line. A missing argument
                            // throws, and the catch ends the case without a message. Replies are
                            // not checked.
                            try
                            {
                                _47_WriteDisplayTop(args[1]);
                                AsteaptaRaspuns();
                                _35_WriteDisplayBottom(args[2]);
                                AsteaptaRaspuns();

                            }
                            catch
                            {
                                break;
                            }
                            break;
                        #endregion

                        #region DATETIME
                        case "DATETIME": // 2
                            DateTime printerDate = new DateTime();
                            if (args.Length == 1)
                            {
                                _62_GetDateTime();
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError())
                                    {
                                        listaMesaje.Add("ERR0401");
                                        break;
                                    }
                                    else
                                    {
                                        string dateStr = GetBrokenString(Stare.DateRaspuns, 0, ' ');
                                        string timeStr = GetBrokenString(Stare.DateRaspuns, 1, ' ');
                                        try
                                        {
                                            // The reply is parsed by fixed offsets in the dd-MM-yy
                                            // HH:mm:ss layout: day at 0, month at 3, two-digit
                                            // year at 6 with 2000 added, hour at 9, minute at 12
                                            // and second at 15. A shorter or non-numeric reply
                                            // throws and gives ERR0401.
                                            printerDate = new DateTime(2000 + Convert.ToInt16(Stare.DateRaspuns.Substring(6, 2)), //an
                                                                        Convert.ToInt16(Stare.DateRaspuns.Substring(3, 2)),     //luna
                                                                        Convert.ToInt16(Stare.DateRaspuns.Substring(0, 2)),     //zi
                                                                        Convert.ToInt16(Stare.DateRaspuns.Substring(9, 2)),     // ora
                                                                        Convert.ToInt16(Stare.DateRaspuns.Substring(12, 2)),    // minut
                                                                        Convert.ToInt16(Stare.DateRaspuns.Substring(15, 2)));   // seconds
                                        }
                                        catch
                                        {
                                            listaMesaje.Add("ERR0401");
                                            break;
                                        }

                                        // Drift beyond five minutes either way adds ERR0402, but
                                        // the printer time and the PC time are still both
                                        // reported, printer first.
                                        t2 = DateTime.Now - printerDate;
                                        if (Math.Abs(t2.TotalMinutes) > 5)
                                        {
                                            listaMesaje.Add("ERR0402");
                                        }
                                        listaMesaje.Add(Stare.DateRaspuns);
                                        listaMesaje.Add(DateTime.Now.ToString("dd-MM-yy HH:mm:ss"));
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The argument uses a four-digit year: day at 0, month at 3,
                                    // year at 6, hour at 11, minute at 14 and second at 17, with
                                    // any separator characters between them. It is re-formatted to
                                    // the printer's two-digit-year layout before sending.
                                    printerDate = new DateTime(Convert.ToInt16(args[1].Substring(6, 4)), //an
                                                                            Convert.ToInt16(args[1].Substring(3, 2)),//luna
                                                                            Convert.ToInt16(args[1].Substring(0, 2)),//zi
                                                                            Convert.ToInt16(args[1].Substring(11, 2)),// ora
                                                                            Convert.ToInt16(args[1].Substring(14, 2)),// minut
                                                                            Convert.ToInt16(args[1].Substring(17, 2)));// seconds
                                }
                                catch
                                {
                                    listaMesaje.Add("ERR0410");
                                    break;
                                }

                                _61_SetDateTime(printerDate.ToString("dd-MM-yy HH:mm:ss"));
                                AsteaptaRaspuns();
                                // Only an error reply is reported. A missing reply leaves no
                                // message in this branch.
                                if (Stare.Completat)
                                    if (Stare.IsError())
                                    {
                                        listaMesaje.Add("ERR0420");
                                        break;
                                    }

                            }
                            break;
                        #endregion

                        #region FISCALMEM
                        case "FISCALMEM": // 3
                            _74_GetStatus("X");
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                // Reports ERR0502 when bit 3 of fiscal-memory byte 4 is set. A
                                // good reply with that bit clear adds nothing.
                                if (Stare.VerificaBit(Stare._4_FiscalMemory, 3)) listaMesaje.Add("ERR0502");
                            }
                            else
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region FUN
                        case "FUN": // 4
                            // Accepts FUN Z or FUN X with exactly two arguments, and FUN MEM or
                            // FUN MEMDET with exactly four. Anything else, for example FUN Z
                            // extra, gives ERR3001. The subcommand is matched case-insensitively.
                            if (!(args.Length >= 2 && (args.Length != 2 || args[1].ToUpper() == "Z" || args[1].ToUpper() == "X") && (args.Length <= 2 || (args.Length == 4 && (args[1].ToUpper() == "MEM" || args[1].ToUpper() == "MEMDET")))))
                            {
                                listaMesaje.Add("ERR3001");
                                break;
                            }

                            if (args[1].ToUpper() == "Z")
                            {
                                // Option 0 is sent for Z and option 2 for X. Passing true means no
                                // N suffix is added. Both parse their reply through the command-69
                                // layout, since ComandaCurenta is 69 here.
                                _69_DailyClosure("0", true);
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR3201");
                                    else
                                    {
                                        PrelucreazaRaspunsComanda(ComandaCurenta);
                                    }
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }

                            if (args[1].ToUpper() == "X")
                            {
                                _69_DailyClosure("2", true);
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR3101");
                                    else
                                    {
                                        PrelucreazaRaspunsComanda(ComandaCurenta);
                                    }
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }

                            if (args[1].ToUpper() == "MEM")
                            {
                                try
                                {
                                    // Both dates are read by offset as dd?MM?yyyy and sent as
                                    // ddMMyy. An unreadable or missing date gives ERR3301 before
                                    // anything is sent.
                                    mydtStart = new DateTime(Convert.ToInt16(args[2].Substring(6, 4)), //an
                                                                        Convert.ToInt16(args[2].Substring(3, 2)),//luna
                                                                        Convert.ToInt16(args[2].Substring(0, 2))); // zi

                                    mydtEnd = new DateTime(Convert.ToInt16(args[3].Substring(6, 4)), //an
                                                                Convert.ToInt16(args[3].Substring(3, 2)),//luna
                                                                Convert.ToInt16(args[3].Substring(0, 2))); // zi
                                    dtStart = mydtStart.ToString("ddMMyy");
                                    dtEnd = mydtEnd.ToString("ddMMyy");

                                }
                                catch (Exception)
                                {
                                    listaMesaje.Add("ERR3301");
                                    break;
                                }

                                // Commands 79 and 94 get the longer timeouts in CitestePort.
                                // Nothing is parsed from a good reply.
                                _79_FiscalMemoryByDateSummary(dtStart, dtEnd);
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR3302");
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }

                            if (args[1].ToUpper() == "MEMDET")
                            {
                                try
                                {
                                    mydtStart = new DateTime(Convert.ToInt16(args[2].Substring(6, 4)), //an
                                                                        Convert.ToInt16(args[2].Substring(3, 2)),//luna
                                                                        Convert.ToInt16(args[2].Substring(0, 2))); // zi

                                    mydtEnd = new DateTime(Convert.ToInt16(args[3].Substring(6, 4)), //an
                                                                Convert.ToInt16(args[3].Substring(3, 2)),//luna
                                                                Convert.ToInt16(args[3].Substring(0, 2))); // zi
                                    dtStart = mydtStart.ToString("ddMMyy");
                                    dtEnd = mydtEnd.ToString("ddMMyy");

                                }
                                catch (Exception)
                                {
                                    listaMesaje.Add("ERR3301");
                                    break;
                                }

                                _94_FiscalMemoryByDateDetailed(dtStart, dtEnd);
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR3302");
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }
                            break;
                        #endregion

                        #region HFOPT
                        case "HFOPT": // 5
                            // Needs a section code and a value. ProcessHFO may shorten the value,
                            // and the parameter is the code followed directly by the value: P with
                            // 1010 sends P1010.
                            if (args.Length != 3)
                            {
                                listaMesaje.Add("ERR5001");
                                break;
                            }
                            string text = args[2];
                            if (ProcessHFO(args[1], ref text))
                            {
                                _43_PrintingOptions(args[1] + text);
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR5002");
                                    else
                                        PrelucreazaRaspunsComanda(43);
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }
                            else
                                listaMesaje.Add("ERR5001");
                            break;
                        #endregion

                        #region COP
                        case "COP": //6
                            if (args.Length == 1)
                            {
                                _83_CurrencyOptions("");
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR0301"); else
                                        PrelucreazaRaspunsComanda(83);
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }
                            else
                            {
                                // Takes four fields: decimals 0..3, multiplier 0..5, a
                                // three-character currency code and a last value 0..3. Any
                                // conversion failure or out-of-range value gives ERR0310.
                                if (settings.Model == "FP-550")
                                {
                                    try
                                    {
                                        decimals = Convert.ToInt16(args[1]);
                                        multi = Convert.ToInt16(args[2]);
                                        cota3 = Convert.ToInt16(args[4]);
                                        if (decimals < 0 || decimals > 3 || multi < 0 || multi > 5 || args[3].Length != 3 || cota3 < 0 || cota3 > 3)
                                        {
                                            listaMesaje.Add("ERR0310");
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                        listaMesaje.Add("ERR0310");
                                        break;
                                    }
                                    _83_CurrencyOptions(args[1] + "," + args[2] + "," + args[3] + " ," + args[4]);
                                    AsteaptaRaspuns();
                                    if (Stare.Completat)
                                    {
                                        if (Stare.IsError())
                                        {
                                            // On an error reply, bit 1 of general-purpose byte 1
                                            // selects ERR0002, and any other error gives ERR0302.
                                            // A good reply adds nothing.
                                            if (Stare.VerificaBit(Stare._1_GeneralPurpose, 1)) listaMesaje.Add("ERR0002");
                                            else
                                                listaMesaje.Add("ERR0302");
                                        }
                                    }
                                    else
                                        listaMesaje.Add("ERR4001");
                                }
                                else
                                {
                                    // Other models need eleven fields: two small integers, a
                                    // three-character field, a seven-character field, then seven
                                    // decimals read with en-US rules. A missing or unreadable
                                    // field gives ERR0210, while an out-of-range value gives
                                    // ERR0310.
                                    try
                                    {
                                        decimals = Convert.ToInt16(args[1]);
                                        multi = Convert.ToInt16(args[2]);
                                        if (decimals < 0 || decimals > 3 || multi < 0 || multi > 5 || args[3].Length != 3 || args[4].Length != 7)
                                        {
                                            listaMesaje.Add("ERR0310");
                                            break;
                                        }
                                        mult = Convert.ToDecimal(args[5], culture);
                                        cota1 = Convert.ToDecimal(args[6], culture);
                                        cota2 = Convert.ToDecimal(args[7], culture);
                                        cota3 = Convert.ToDecimal(args[8], culture);
                                        cota1n = Convert.ToDecimal(args[9], culture);
                                        cota2n = Convert.ToDecimal(args[10], culture);
                                        cota3n = Convert.ToDecimal(args[11], culture);
                                    }
                                    catch
                                    {
                                        listaMesaje.Add("ERR0210");
                                        break;
                                    }

                                    // Commas in the decimal fields are replaced by points before
                                    // sending, and the currency code is uppercased.
                                    _83_CurrencyOptions(args[1] + ',' + args[2] + ',' + args[3].ToUpper() + ',' + args[4] + ',' + args[5].Replace(",", ".") + ',' + args[6].Replace(",", ".") + ',' + args[7].Replace(",", ".") + ',' + args[8].Replace(",", ".") + ',' + args[9].Replace(",", ".") + ',' + args[10].Replace(",", ".") + ',' + args[11].Replace(",", "."));
                                    AsteaptaRaspuns();
                                    if (Stare.Completat)
                                    {
                                        if (Stare.IsError())
                                        {
                                            if (Stare.VerificaBit(Stare._1_GeneralPurpose, 1)) listaMesaje.Add("ERR0002");
                                            else
                                                listaMesaje.Add("ERR0302");
                                        }
                                    }
                                    else
                                        listaMesaje.Add("ERR4001");
                                }
                            }
                            break;
                        #endregion

                        #region FCODE
                        case "FCODE": // 7
                            if (args.Length == 1)
                            {
                                // Without arguments the fiscal code is read, and a good reply is
                                // output unchanged.
                                _99_GetFiscalCode();
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR0601"); else
                                        PrelucreazaRaspunsComanda(99);
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }
                            else
                            {
                                // Setting needs a code and a name. _98_SetFiscalCode takes the
                                // first 14 characters of the code, so a shorter code or a missing
                                // name throws and ends in the catch as ERR0610.
                                try
                                {
                                    _98_SetFiscalCode(args[1], args[2]);
                                    AsteaptaRaspuns();
                                    if (Stare.Completat)
                                    {
                                        if (Stare.IsError()) listaMesaje.Add("ERR0602"); else
                                            PrelucreazaRaspunsComanda(98);
                                    }
                                    else
                                        listaMesaje.Add("ERR4001");

                                }
                                catch
                                {
                                    listaMesaje.Add("ERR0610");
                                }
                            }
                            break;
                        #endregion

                        #region DUPLIC
                        case "DUPLIC": // 8
                            // The reply is awaited but not inspected, so DUPLIC adds no message
                            // either way.
                            _109_PrintReceiptDuplicate();
                            AsteaptaRaspuns();
                            break;
                        #endregion

                        #region DRAWER
                        case "DRAWER": //9
                            // The pulse length is optional. When given, it must be 5..25 and is
                            // sent as typed. With no argument an empty parameter is sent, and 15
                            // is only the value that gets checked. The command is sent without
                            // waiting for a reply.
                            bool isError = false;
                            string impulse = "";
                            int pulsel = 15;
                            try
                            {
                                if (args.Length > 1)
                                {
                                    pulsel = Convert.ToInt16(args[1]);
                                    if (pulsel < 5 || pulsel > 25)
                                    {
                                        listaMesaje.Add("ERR0005");
                                        isError = true;
                                    }
                                    else
                                        impulse = args[1];
                                }
                            }
                            catch
                            {
                                listaMesaje.Add("ERR0005");
                                isError = true;
                            }
                            if (!isError)
                                _106_OpenCashDrawer(impulse);
                            break;
                        #endregion

                        #region AINFO
                        case "AINFO": //10
                            _110_ExtraInformation();
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError()) listaMesaje.Add("ERR7102"); else
                                    PrelucreazaRaspunsComanda(110);
                            }
                            else
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region PAYTYPE
                        case "PAYTYPE": //11
                            // Needs exactly two values, which are joined with a comma. Any other
                            // count ends the case silently without sending.
                            if (args.Length != 3) break;
                            _85_PayTypeName(args[1] + "," + args[2]);
                            AsteaptaRaspuns();
                            if (!Stare.Completat)
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region CASH
                        case "CASH": // 12
                            // The amount is parsed with en-US rules, printed with the current
                            // culture, and any comma is turned into a point. A PC that uses a
                            // comma decimal still sends 12.5 for 12.5. A missing or unreadable
                            // amount gives ERR9901.
                            decimal cashin;
                            try
                            {
                                cashin = Convert.ToDecimal(args[1], culture);
                            }
                            catch
                            {
                                listaMesaje.Add("ERR9901");
                                break;
                            }

                            _70_UseCashDrawer(cashin.ToString().Replace(",", "."));
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError()) listaMesaje.Add("ERR9911"); else
                                    PrelucreazaRaspunsComanda(70);
                            }
                            else
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region LASTID
                        case "LASTID": // 13
                            _113_GetLastID();
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError()) listaMesaje.Add("ERR7001"); else
                                    PrelucreazaRaspunsComanda(113);
                            }
                            else
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region FSERIE
                        case "FSERIE":
                            // The country must be a number 0..9, and both serial fields must be
                            // exactly 12 characters. Every failure gives ERR0710.
                            if (args.Length != 4)
                            {
                                listaMesaje.Add("ERR0710");
                                break;
                            }
                            try
                            {
                                int country = Convert.ToInt16(args[1]);
                                if (country < 0 || country > 9 || args[2].Length != 12 || args[3].Length != 12)
                                {
                                    listaMesaje.Add("ERR0710");
                                    break;
                                }
                            }
                            catch
                            {
                                listaMesaje.Add("ERR0710");
                                break;
                            }
                            _91_SetSerialAndCountry(args[1] + "," + args[2] + "," + args[3]);
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError()) listaMesaje.Add("ERR0702"); else
                                    PrelucreazaRaspunsComanda(91);
                            }
                            else
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region DOFISC
                        case "DOFISC":
                            // Only args[1] is forwarded; further arguments are ignored.
                            if (args.Length < 2)
                            {
                                listaMesaje.Add("ERR9301");
                                break;
                            }

                            _72_FiscalSetup(args[1]);
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError()) listaMesaje.Add("ERR9101"); else
                                    PrelucreazaRaspunsComanda(72);
                            }
                            else
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region DIAG
                        case "DIAG": // 16
                            if (args.Length < 2)
                            {
                                listaMesaje.Add("ERR6001");
                                break;
                            }
                            // TOFILE reads the information with parameter 1 and reports it through
                            // the command-90 parser. TOFP prints it and reports only errors. The
                            // subcommand is matched case-insensitively.
                            if (args[1].ToUpper() == "TOFILE")
                            {
                                _90_GetDiagnosticInformation("1");
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError())
                                    {
                                        listaMesaje.Add("ERR6101");
                                        break;
                                    } else
                                    PrelucreazaRaspunsComanda(90);
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }
                            else if (args[1].ToUpper() == "TOFP")
                            {
                                _71_PrintDiagnosticInformation();
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR6102");
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }
                            else
                            {
                                listaMesaje.Add("ERR6001");
                                break;
                            }
                            break;
                        #endregion

                        #region VAT
                        case "VAT": // 17
                            if (args.Length == 1)
                            {
                                _97_GetVATPercents();
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError()) listaMesaje.Add("ERR0201"); else
                                        PrelucreazaRaspunsComanda(97);
                                }
                                else
                                    listaMesaje.Add("ERR4001");
                            }
                            else
                            {
                                // The special-cased model takes four decimals, sent with command
                                // 96. Beyond the error bits, the reply must be exactly P,
                                // otherwise ERR0250 is added.
                                if (settings.Model == "FP-550")
                                {
                                    try
                                    {
                                        cota1 = Convert.ToDecimal(args[1], culture);
                                        cota2 = Convert.ToDecimal(args[2], culture);
                                        cota3 = Convert.ToDecimal(args[3], culture);
                                        mult = Convert.ToDecimal(args[4], culture);
                                    }
                                    catch
                                    {
                                        listaMesaje.Add("ERR0210");
                                        break;
                                    }

                                    _96_SetVATPercent(args[1].Replace(",", "."), args[2].Replace(",", "."), args[3].Replace(",", "."), args[4].Replace(",", "."));
                                    AsteaptaRaspuns();
                                    if (Stare.Completat)
                                    {
                                        if (Stare.IsError())
                                            if (Stare.VerificaBit(Stare._1_GeneralPurpose, 1)) listaMesaje.Add("ERR0002");
                                            else
                                                listaMesaje.Add("ERR0202");
                                        else if (Stare.DateRaspuns != "P")
                                            listaMesaje.Add("ERR0250");
                                    }
                                    else
                                        listaMesaje.Add("ERR4001");
                                }
                                else
                                {
                                    // Other models send the same eleven-field layout as COP
                                    // through command 83. Every validation miss gives ERR0210, and
                                    // an error reply gives ERR0202 unless the overflow bit selects
                                    // ERR0002.
                                    try
                                    {
                                        decimals = Convert.ToInt16(args[1]);
                                        multi = Convert.ToInt16(args[2]);
                                        if (decimals < 0 || decimals > 3 || multi < 0 || multi > 5 || args[3].Length != 3 || args[4].Length != 7)
                                        {
                                            listaMesaje.Add("ERR0210");
                                            break;
                                        }
                                        mult = Convert.ToDecimal(args[5], culture);
                                        cota1 = Convert.ToDecimal(args[6], culture);
                                        cota2 = Convert.ToDecimal(args[7], culture);
                                        cota3 = Convert.ToDecimal(args[8], culture);
                                        cota1n = Convert.ToDecimal(args[9], culture);
                                        cota2n = Convert.ToDecimal(args[10], culture);
                                        cota3n = Convert.ToDecimal(args[11], culture);
                                    }
                                    catch
                                    {
                                        listaMesaje.Add("ERR0210");
                                        break;
                                    }
                                    _83_CurrencyOptions(args[1] + ',' + args[2] + ',' + args[3].ToUpper() + ',' + args[4] + ',' + args[5].Replace(",", ".") + ',' + args[6].Replace(",", ".") + ',' + args[7].Replace(",", ".") + ',' + args[8].Replace(",", ".") + ',' + args[9].Replace(",", ".") + ',' + args[10].Replace(",", ".") + ',' + args[11].Replace(",", "."));
                                    AsteaptaRaspuns();
                                    if (Stare.Completat)
                                    {
                                        if (Stare.IsError())
                                        {
                                            if (Stare.VerificaBit(Stare._1_GeneralPurpose, 1)) listaMesaje.Add("ERR0002");
                                            else
                                                listaMesaje.Add("ERR0202");
                                        }
                                    }
                                    else
                                        listaMesaje.Add("ERR4001");
                                }
                            }
                            break;
                        #endregion

                        #region DAYAMO
                        case "DAYAMO": // 18
                            _65_GetDailyAmountsByVAT();
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError()) listaMesaje.Add("ERR7101"); else
                                    PrelucreazaRaspunsComanda(65);
                            }
                            else
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region REC
                        case "REC": // 19
                            // Position of the line-break marker in an over-long product name; -1
                            // when it is absent.
                            int pozitieRC = -1;

                            if (args.Length > 1)
                            {
                                bool EroareLiniiTranz = false;
                                bool EroarePlatiTranz = false;
                                StreamReader LiniiTranzFile;
                                StreamReader PlatiTranzFile;
                                // Both files are opened only to prove they exist and can be read.
                                // A missing payments argument also throws here and gives ERR1002.
                                try
                                {
                                    LiniiTranzFile = new StreamReader(args[1]);
                                    PlatiTranzFile = new StreamReader(args[2]);
                                    LiniiTranzFile.Close();
                                    PlatiTranzFile.Close();
                                }
                                catch
                                {
                                    listaMesaje.Add("ERR1002");
                                    break;
                                }

                                List<TLiniiTranz> ListaLiniiTranz;
                                List<TPlatiTranz> ListaPlatiTranz;

                                try
                                {
                                    ListaLiniiTranz = Fct.FillLiniiTranz(args[1]);
                                }
                                catch
                                {
                                    listaMesaje.Add("ERR2001");
                                    break;
                                }

                                try
                                {
                                    ListaPlatiTranz = Fct.FillPlatiTranz(args[2]);
                                }
                                catch
                                {
                                    listaMesaje.Add("ERR2002");
                                    break;
                                }

                                // The command list starts with open receipt (48). Lines and
                                // payments follow in file order, and the close (56) is added only
                                // when every check has passed.
                                AdaugaComandaInLista(48, "", false);

                                foreach (TLiniiTranz lt in ListaLiniiTranz)
                                {
                                    // For the special-cased model, a non-text name over 25
                                    // characters must contain the two-character backslash-n marker
                                    // at index 24 or earlier. The VAT group must be A..E, the
                                    // signs must be + or - or empty, and the quantity must have at
                                    // most 11 characters. Other models allow groups A..G and skip
                                    // the name and discount-sign checks.
                                    if (settings.Model == "FP-550")
                                    {
                                        if (lt.VAT != "X")
                                        {
                                            if (lt.PRODNAME.Length > 25)
                                            {
                                                pozitieRC = lt.PRODNAME.IndexOf("\\n");
                                                if (pozitieRC == -1 || pozitieRC > 24)
                                                    EroareLiniiTranz = true;
                                            }
                                        }
                                        if (!VATlist.Contains(lt.VAT) && lt.VAT != "X" || !ListaSemne.Contains(lt.PRICESIGN) && lt.PRICESIGN != "" || !ListaSemne.Contains(lt.DISCSIGN) && lt.DISCSIGN != "" || lt.QTY.Length > 11)
                                            EroareLiniiTranz = true;
                                    }
                                    else
                                    {
                                        if (!VATlistALL.Contains(lt.VAT) && lt.VAT != "X" || !ListaSemne.Contains(lt.PRICESIGN) && lt.PRICESIGN != "" || lt.QTY.Length > 11)
                                            EroareLiniiTranz = true;
                                    }
                                    // Lines with VAT X become free text (54) carrying the product
                                    // name, and the rest become sales (49) formatted by
                                    // Fct.LinieTranzPrelucrata. Commands are appended even for
                                    // invalid lines, but the list reaches fiscal.dat only when no
                                    // error was found.
                                    if (lt.VAT == "X")
                                    {
                                        AdaugaComandaInLista(54, lt.PRODNAME, false);
                                    }
                                    else
                                    {
                                        AdaugaComandaInLista(49, Fct.LinieTranzPrelucrata(lt), false);
                                    }
                                }

                                foreach (TPlatiTranz lp in ListaPlatiTranz)
                                {
                                    // Payment signs are checked on every payment line, subtotal
                                    // lines included.
                                    if (!ListaSemne.Contains(lp.AMOUNTSIGN) && lp.AMOUNTSIGN != "")
                                        EroarePlatiTranz = true;

                                    //+ comanda Subtotal
                                    if (lp.DESCR1 == "<TOTPRC>")
                                    {
                                        // A payment line whose DESCR1 is <TOTPRC> becomes a
                                        // subtotal (51); every other payment line becomes a total
                                        // step (53).
                                        AdaugaComandaInLista(51, Fct.LiniePlataSubTotalPrelucrata(lp, true, true, true), false);
                                    }
                                    else
                                    {
                                        // The first invalid payment line stops the payment loop
                                        // and rejects the file, so nothing is sent.
                                        if (!TipuriPlati.Contains(lp.PAYTYPE) && lp.PAYTYPE != "" || !ListaSemne.Contains(lp.AMOUNTSIGN) && lp.AMOUNTSIGN != "")
                                        {
                                            EroarePlatiTranz = true;
                                            break; //nu are sens sa continui pe platitranz daca am eroare
                                        }

                                        //+ comanda Total
                                        AdaugaComandaInLista(53, Fct.LiniePlataPrelucrata(lp), false);
                                    }
                                }
                                // Both errors can be reported together. When there is none, the
                                // list is saved to fiscal.dat before anything is sent and then
                                // replayed. A crash or lost reply mid-receipt therefore leaves the
                                // remaining steps for a bare REC run.
                                if (EroareLiniiTranz || EroarePlatiTranz)
                                {
                                    if (EroareLiniiTranz) listaMesaje.Add("ERR2001");
                                    if (EroarePlatiTranz) listaMesaje.Add("ERR2002");
                                }
                                else
                                {
                                    AdaugaComandaInLista(56, "", false);
                                    Fct.ScrieInFiscal(ListaComenzi);
                                    ExecutaFiscal();
                                }
                            }
                            break;
                        #endregion

                        #region Fiscaltext
                        case "FISTXT": //20
                            // Reads the stored receipt and hands it to Fct.ScrieFiscalText. Apart
                            // from the status check, no command is sent.
                            TempListaComenzi = Fct.CitesteDinFiscal();
                            Fct.ScrieFiscalText(TempListaComenzi);
                            break;
                        #endregion

                        #region FCANCEL
                        case "FCANCEL":
                            _60_CancelFiscal();
                            AsteaptaRaspuns();
                            if (!Stare.Completat)
                                listaMesaje.Add("ERR4001");
                            break;
                        #endregion

                        #region NFREC
                        case "TXT": // 22

                            #region Check if readable
                            // Set when a line fails, so that the close step is skipped.
                            bool eroareLinie = false;
                            try
                            {
                                StreamReader file = new StreamReader(args[1]);
                                file.Close();
                            }
                            catch
                            {
                                listaMesaje.Add("ERR2003");
                                break;
                            }
                            #endregion

                            #region Open non-fiscal
                            _38_OpenNonFiscal();
                            AsteaptaRaspuns();
                            // An error reply stops the case only when bit 0 of general-purpose
                            // byte 2 is set. Other error replies still let the lines be printed.
                            if (Stare.Completat)
                            {
                                if (Stare.IsError())
                                {
                                    if (Stare.VerificaBit(Stare._2_GeneralPurpose, 0))
                                    {
                                        listaMesaje.Add("ERR2102");
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                listaMesaje.Add("ERR4001");
                                break;
                            }
                            #endregion

                            #region FromFile
                            // Each line of the file is sent as one print command, in order,
                            // stopping at the first error or missing reply.
                            List<string> lstNF = Fct.CitesteFisierInLista(args[1]);
                            foreach (string raw in lstNF)
                            {
                                _42_PrintNonFiscal(raw);
                                AsteaptaRaspuns();
                                if (Stare.Completat)
                                {
                                    if (Stare.IsError())
                                    {
                                        listaMesaje.Add("ERR2102");
                                        // A failed line skips closing the non-fiscal receipt.
                                        eroareLinie = true;
                                        break;
                                    }
                                }
                                else
                                {
                                    listaMesaje.Add("ERR4001");
                                    eroareLinie = true;
                                    break;
                                }
                            }
                            if (eroareLinie) break;
                            #endregion

                            #region Close non-fiscal
                            _39_CloseNonFiscal();
                            AsteaptaRaspuns();
                            if (Stare.Completat)
                            {
                                if (Stare.IsError())
                                {
                                    listaMesaje.Add("ERR2102");
                                    break;
                                }
                            }
                            else
                            {
                                listaMesaje.Add("ERR4001");
                                break;
                            }

                            // Reports the two counters from the close reply as Total= and Fiscal=.
                            PrelucreazaRaspunsComanda(39);
                            #endregion
                            break;
                            #endregion

                    }

                // Runs for every command-line operation, refused ones included. It logs the stop
                // time, writes all messages, then deletes fiscal.dat if the file records an
                // executed close.
                Fct.ScrieLog(octeti.StopS + DateTime.Now.ToString("dd/MM/yyyy HH:mm"), true);
                Fct.OutputLista(listaMesaje);
                if (File.Exists("fiscal.dat")) VerificaFiscalSiSterge();
            }
        }

        /// <summary>
        /// Blocks until CitestePort ends the wait. Stare, the timer and the buffer are reset first,
        /// so the checks after the call see only this command's reply. Stare.Completat is set only
        /// when a whole frame was decoded. The loop polls without pausing.
        /// </summary>
        public static void AsteaptaRaspuns()
        {
            Stare.InitializareStare();
            t0 = DateTime.Now;
            RaspunsImprimanta = string.Empty;
            _continue = true;
            while (_continue)
            {
                CitestePort();
            }
        }

        /// <summary>
        /// Steps the sequence number, wrapping from 0x7F to 0x21. Main starts it at 0x20..0x47, so
        /// the first frame uses 0x21..0x48; the sequence then runs 0x7E, 0x7F, 0x21.
        /// </summary>
        public static void IncSeqNo()
        {
            if (SeqNo == 0x7F) SeqNo = 0x21; else SeqNo += 1;
        }

        #region PRELUCREAZA_RASPUNS

        public static bool ProcessHFO(String Item, ref String text)
        {
            List<String> Sectiuni = new List<String>() { "0", "1", "2", "3", "4", "5", "6", "7", "A", "P", "L", "C", "I" };
            List<Char> cifreBinare = new List<Char>() { '0', '1' };
            if (!(Sectiuni.Contains(Item) && Item.Length == 1))
            {
                return false;
            }
            else
            {
                switch (Item)
                {
                    case "0":
                    case "1":
                    case "2":
                    case "3":
                    case "4":
                    case "5":
                    case "6":
                    case "7":
                        if (text.Length > 36)
                            text = text.Substring(0, 36);
                        break;
                    case "P":
                        if (text.Length != 4)
                            return false;
                        for (int i = 0; i <= 3; i++)
                        {
                            if (!cifreBinare.Contains(text[i])) return false;
                        }
                        break;
                    case "C":
                    case "L":
                    case "A":
                        if ((text.Length != 1) || (!cifreBinare.Contains(text[0])))
                            return false;
                        break;
                    case "I":
                        if ((text.Length != 1) || (!Sectiuni.Contains(text[0].ToString())))
                            return false;
                        break;
                }
                return true;
            }
        }

        /// <summary>
        /// Turns the data part of the last reply into output lines for a given command number.
        /// Numeric fields are read through GetFloatValue or GetIntegerValue, which return a default
        /// for a missing or unreadable field. A short reply therefore yields zeros, or -1 for
        /// command 110, rather than an exception. Codes not listed add nothing.
        /// </summary>
        public static void PrelucreazaRaspunsComanda(byte Comanda)
        {
            string text;
            switch (Comanda)
            {
                case 39: // inchidere nefiscal
                case 56: // inchidere fiscal
                    // Fields 0 and 1 of the close reply: 12,345 gives Total=12 and Fiscal=345.
                    listaMesaje.Add("Total=" + GetIntegerValue(Stare.DateRaspuns, 0, ',', 0).ToString());
                    listaMesaje.Add("Fiscal=" + GetIntegerValue(Stare.DateRaspuns, 1, ',', 0).ToString());
                    break;
                case 43: // hfopt
                case 99: // Fcode
                    listaMesaje.Add(Stare.DateRaspuns);
                    break;
                case 65: // sume zilnice
                    try
                    {
                        // Amounts here are printed with the current culture, unlike the VAT and
                        // currency cases, which use en-US. The sixth field is road tax for the
                        // special-cased model and group F for the others, followed by G.
                        listaMesaje.Add("TotalVATA=" + GetFloatValue(Stare.DateRaspuns, 0, ',', 0).ToString());
                        listaMesaje.Add("TotalVATB=" + GetFloatValue(Stare.DateRaspuns, 1, ',', 0).ToString());
                        listaMesaje.Add("TotalVATC=" + GetFloatValue(Stare.DateRaspuns, 2, ',', 0).ToString());
                        listaMesaje.Add("TotalVATD=" + GetFloatValue(Stare.DateRaspuns, 3, ',', 0).ToString());
                        listaMesaje.Add("TotalVATE=" + GetFloatValue(Stare.DateRaspuns, 4, ',', 0).ToString());
                        if (settings.Model == "FP-550")
                            listaMesaje.Add("RoadTax=" + GetFloatValue(Stare.DateRaspuns, 5, ',', 0).ToString());
                        else
                        {
                            listaMesaje.Add("TotalVATF=" + GetFloatValue(Stare.DateRaspuns, 5, ',', 0).ToString());
                            listaMesaje.Add("TotalVATG=" + GetFloatValue(Stare.DateRaspuns, 6, ',', 0).ToString());
                        }
                    }
                    catch { break; }
                    break;
                case 69: // z
                    try
                    {
                        // The closure reply starts with the closure number. The special-cased
                        // model then lists groups A..E and road tax; others list an amount without
                        // VAT followed by A..G.
                        if (settings.Model == "FP-550")
                        {
                            listaMesaje.Add("ClosureNo=" + GetFloatValue(Stare.DateRaspuns, 0, ',', 0).ToString());
                            listaMesaje.Add("TotalVATA=" + GetFloatValue(Stare.DateRaspuns, 1, ',', 0).ToString());
                            listaMesaje.Add("TotalVATB=" + GetFloatValue(Stare.DateRaspuns, 2, ',', 0).ToString());
                            listaMesaje.Add("TotalVATC=" + GetFloatValue(Stare.DateRaspuns, 3, ',', 0).ToString());
                            listaMesaje.Add("TotalVATD=" + GetFloatValue(Stare.DateRaspuns, 4, ',', 0).ToString());
                            listaMesaje.Add("TotalVATE=" + GetFloatValue(Stare.DateRaspuns, 5, ',', 0).ToString());
                            listaMesaje.Add("RoadTax=" + GetFloatValue(Stare.DateRaspuns, 6, ',', 0).ToString());
                        }
                        else
                        {
                            listaMesaje.Add("ClosureNo=" + GetFloatValue(Stare.DateRaspuns, 0, ',', 0).ToString());
                            listaMesaje.Add("TotalFMNoVAT=" + GetFloatValue(Stare.DateRaspuns, 1, ',', 0).ToString());
                            listaMesaje.Add("TotalVATA=" + GetFloatValue(Stare.DateRaspuns, 2, ',', 0).ToString());
                            listaMesaje.Add("TotalVATB=" + GetFloatValue(Stare.DateRaspuns, 3, ',', 0).ToString());
                            listaMesaje.Add("TotalVATC=" + GetFloatValue(Stare.DateRaspuns, 4, ',', 0).ToString());
                            listaMesaje.Add("TotalVATD=" + GetFloatValue(Stare.DateRaspuns, 5, ',', 0).ToString());
                            listaMesaje.Add("TotalVATE=" + GetFloatValue(Stare.DateRaspuns, 6, ',', 0).ToString());
                            listaMesaje.Add("TotalVATF=" + GetFloatValue(Stare.DateRaspuns, 7, ',', 0).ToString());
                            listaMesaje.Add("TotalVATG=" + GetFloatValue(Stare.DateRaspuns, 8, ',', 0).ToString());
                        }
                    }
                    catch { break; }
                    break;
                case 70: //cash in no VAT
                    // The first field must be P. The next three are the existing amount, the
                    // amount in and the amount out, in that order.
                    if (GetBrokenString(Stare.DateRaspuns, 0, ',') != "P") listaMesaje.Add("ERR9921"); else
                    {
                        listaMesaje.Add("Suma existenta=" + GetFloatValue(Stare.DateRaspuns, 1, ',', 0).ToString());
                        listaMesaje.Add("Suma intrari=" + GetFloatValue(Stare.DateRaspuns, 2, ',', 0).ToString());
                        listaMesaje.Add("Suma iesiri=" + GetFloatValue(Stare.DateRaspuns, 3, ',', 0).ToString());
                    }
                    break;
                case 72: // dofisc
                    // Commands 72 and 98 count as successful only when the whole data part is
                    // exactly P.
                    if (Stare.DateRaspuns != "P") listaMesaje.Add("ERR9201");
                    break;
                case 83: // cop
                    // The special-cased model returns multiplier, decimals, currency and a count
                    // of unused VAT levels. Other models add a raw fourth field and seven decimals
                    // printed with en-US rules. A missing text field throws, and the catch keeps
                    // the lines added before it.
                    if (settings.Model == "FP-550")
                    {
                        try
                        {
                            listaMesaje.Add(GetIntegerValue(Stare.DateRaspuns, 0, ',', 0).ToString() + ", Multiplier");
                            listaMesaje.Add(GetIntegerValue(Stare.DateRaspuns, 1, ',', 0).ToString() + ", Decimals");
                            listaMesaje.Add(GetBrokenString(Stare.DateRaspuns, 2, ',') + ", Currency");
                            listaMesaje.Add(GetIntegerValue(Stare.DateRaspuns, 3, ',', 0).ToString() + ", Not used VAT levels");
                        }
                        catch { break; }
                    }
                    else
                    {
                        try
                        {
                            listaMesaje.Add(GetIntegerValue(Stare.DateRaspuns, 0, ',', 0).ToString() + ", Multiplier");
                            listaMesaje.Add(GetIntegerValue(Stare.DateRaspuns, 1, ',', 0).ToString() + ", Decimals");
                            listaMesaje.Add(GetBrokenString(Stare.DateRaspuns, 2, ',') + ", Currency");
                            listaMesaje.Add(GetBrokenString(Stare.DateRaspuns, 3, ','));
                            listaMesaje.Add(GetFloatValue(Stare.DateRaspuns, 4, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 5, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 6, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 7, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 8, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 9, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 10, ',', 0).ToString(culture));
                        }
                        catch { break; }
                    }
                    break;
                case 90: // diag
                    try
                    {
                        // The firmware field holds revision, date and time separated by spaces.
                        // For the special-cased model it is the first field; for others it is the
                        // second, after a name.
                        if (settings.Model == "FP-550")
                        {
                            text = GetBrokenString(Stare.DateRaspuns, 0, ',');
                            listaMesaje.Add("FwRev=" + GetBrokenString(text, 0, ' '));
                            listaMesaje.Add("FwDate=" + GetBrokenString(text, 1, ' '));
                            listaMesaje.Add("FwTime=" + GetBrokenString(text, 2, ' '));
                            listaMesaje.Add("Chk=" + GetBrokenString(Stare.DateRaspuns, 1, ','));
                            listaMesaje.Add("Sw=" + GetBrokenString(Stare.DateRaspuns, 2, ','));
                            listaMesaje.Add("Country=" + GetBrokenString(Stare.DateRaspuns, 3, ','));
                            listaMesaje.Add("Ser=" + GetBrokenString(Stare.DateRaspuns, 4, ','));
                            listaMesaje.Add("FM=" + GetBrokenString(Stare.DateRaspuns, 5, ','));
                        }
                        else
                        {
                            listaMesaje.Add("Name=" + GetBrokenString(Stare.DateRaspuns, 0, ','));
                            text = GetBrokenString(Stare.DateRaspuns, 1, ',');
                            listaMesaje.Add("FwRev=" + GetBrokenString(text, 0, ' '));
                            listaMesaje.Add("FwDate=" + GetBrokenString(text, 1, ' '));
                            listaMesaje.Add("FwTime=" + GetBrokenString(text, 2, ' '));
                            listaMesaje.Add("Chk=" + GetBrokenString(Stare.DateRaspuns, 2, ','));
                            listaMesaje.Add("Sw=" + GetBrokenString(Stare.DateRaspuns, 3, ','));
                            listaMesaje.Add("Ser=" + GetBrokenString(Stare.DateRaspuns, 4, ','));
                            listaMesaje.Add("FM=" + GetBrokenString(Stare.DateRaspuns, 5, ','));
                        }
                    }
                    catch { break; }
                    break;
                case 91: // Fserie
                    // A good reply is exactly P, so the line added is P itself.
                    if (Stare.DateRaspuns != "P") listaMesaje.Add("ERR0750"); else listaMesaje.Add(GetBrokenString(Stare.DateRaspuns, 0, ','));
                    break;
                case 97: // cote TVA
                    try
                    {
                        // Four rates for the special-cased model and seven otherwise, joined with
                        // commas and printed with en-US rules.
                        if (settings.Model == "FP-550")
                        {
                            listaMesaje.Add(GetFloatValue(Stare.DateRaspuns, 0, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 1, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 2, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 3, ',', 0).ToString(culture));
                        }
                        else
                        {
                            listaMesaje.Add(GetFloatValue(Stare.DateRaspuns, 0, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 1, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 2, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 3, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 4, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 5, ',', 0).ToString(culture) + "," + GetFloatValue(Stare.DateRaspuns, 6, ',', 0).ToString(culture));
                        }
                    }
                    catch { }
                    break;
                case 98: // set Fcode
                    if (Stare.DateRaspuns != "P") listaMesaje.Add("ERR0650");
                    break;
                case 110: // informatii suplimentare
                    // The -1 defaults mark fields the reply did not contain.
                    listaMesaje.Add("Cash=" + GetFloatValue(Stare.DateRaspuns, 0, ',', -1).ToString());
                    listaMesaje.Add("Credit=" + GetFloatValue(Stare.DateRaspuns, 1, ',', -1).ToString());
                    listaMesaje.Add("Debit=" + GetFloatValue(Stare.DateRaspuns, 2, ',', -1).ToString());
                    listaMesaje.Add("Cheque=" + GetFloatValue(Stare.DateRaspuns, 3, ',', -1).ToString());
                    listaMesaje.Add("ClosureNo=" + GetFloatValue(Stare.DateRaspuns, 4, ',', -1).ToString());
                    listaMesaje.Add("Receipt=" + GetFloatValue(Stare.DateRaspuns, 5, ',', -1).ToString());
                    break;
                case 113: // LastID
                    try
                    {
                        // The whole data part must be an integer; otherwise nothing is added.
                        listaMesaje.Add("LastID=" + Convert.ToInt32(Stare.DateRaspuns).ToString());
                    }
                    catch { break; }
                    break;
            }
        }

        /// <summary>
        /// Returns the zero-based APart-th piece between delimiters, and empty pieces count: part 1
        /// of a,,b is empty. Too few pieces throws IndexOutOfRangeException, which the two numeric
        /// helpers catch but direct callers do not.
        /// </summary>
        public static string GetBrokenString(string AString, int APart, char ADelimitator)
        {
            string[] pieces = AString.Split(ADelimitator);
            return pieces[APart];
        }

        /// <summary>
        /// Reads one field as a decimal with en-US rules: part 1 of 1.5,2.25 gives 2.25. Any
        /// failure, including a missing field, returns DefaultValue.
        /// </summary>
        public static decimal GetFloatValue(string AString, int APart, char ADelimitator, int DefaultValue)
        {
            decimal Result;
            try
            {
                Result = Convert.ToDecimal(GetBrokenString(AString, APart, ADelimitator), culture);
            }
            catch
            {
                Result = DefaultValue;
            }
            return Result;
        }

        /// <summary>
        /// Reads one field as an integer with the current culture. A value such as 12.0, an empty
        /// field or a missing field returns DefaultValue.
        /// </summary>
        public static int GetIntegerValue(string AString, int APart, char ADelimitator, int DefaultValue)
        {
            int Result;
            try
            {
                Result = Convert.ToInt32(GetBrokenString(AString, APart, ADelimitator));
            }
            catch
            {
                Result = DefaultValue;
            }

            return Result;
        }

        #endregion

        #region FUNCTII COMENZI CU PARAMETRII
        /// <summary>
        /// Each sender stores its command number in ComandaCurenta, then frames and writes the
        /// command. CitestePort uses that number to choose timeouts, and FUN uses it to pick the
        /// reply parser.
        /// </summary>
        public static void _35_WriteDisplayBottom(string TextJos)
        {
            ComandaCurenta = 35;
            SendData(creazaComanda(35, TextJos));
        }

        public static void _38_OpenNonFiscal()
        {
            ComandaCurenta = 38;
            SendData(creazaComanda(38, "")); // no parameter
        }

        public static void _39_CloseNonFiscal()
        {
            ComandaCurenta = 39;
            SendData(creazaComanda(39, "")); // no parameter
        }

        public static void _42_PrintNonFiscal(string Parametru)
        {
            ComandaCurenta = 42;
            SendData(creazaComanda(42, Parametru));
        }

        public static void _43_PrintingOptions(string Parametru)
        {
            ComandaCurenta = 43;
            SendData(creazaComanda(43, Parametru));
        }

        public static void _47_WriteDisplayTop(string TextSus)
        {
            ComandaCurenta = 47;
            SendData(creazaComanda(47, TextSus));
        }

        /// <summary>
        /// Opens a receipt as operator 1 on till 1, with password 0000 for the special-cased model
        /// and 1 otherwise, giving 1,0000,1. withoutPaymentMode is appended with no separator and
        /// is empty.
        /// </summary>
        public static void _48_OpenFiscal()
        {
            string operatorCode = "1", operatorPass, tillNumber = "1", withoutPaymentMode = "";
            if (settings.Model == "FP-550")
            {
                // model 550 parola operator
                operatorPass = "0000";
            }
            else
            {
                operatorPass = "1";
            }
            ComandaCurenta = 48;
            SendData(creazaComanda(48, operatorCode + "," + operatorPass + "," + tillNumber + withoutPaymentMode));
        }

        public static void _49_SellFiscal(string Parametru)
        {
            ComandaCurenta = 49;
            SendData(creazaComanda(49, Parametru));
        }

        public static void _51_Subtotal(string Parametru)
        {
            ComandaCurenta = 51;
            SendData(creazaComanda(51, Parametru));
        }

        /// <summary>
        /// Does not set ComandaCurenta, so the following wait uses the timeouts of whichever
        /// command was sent before.
        /// </summary>
        public static void _53_Total(string Parametru)
        {
            SendData(creazaComanda(53, Parametru));
        }

        public static void _54_PrintFiscal(string Parametru)
        {
            ComandaCurenta = 54;
            SendData(creazaComanda(54, Parametru));
        }

        /// <summary>
        /// Also leaves ComandaCurenta unchanged, so its wait inherits the previous command's
        /// timeouts.
        /// </summary>
        public static void _56_CloseFiscal()
        {
            SendData(creazaComanda(56, "")); //no parameter
        }

        public static void _60_CancelFiscal()
        {
            ComandaCurenta = 60;
            SendData(creazaComanda(60, "")); // no parameter
        }

        public static void _61_SetDateTime(string DataNoua)
        {
            ComandaCurenta = 61;
            SendData(creazaComanda(61, DataNoua));
        }

        public static void _62_GetDateTime()
        {
            ComandaCurenta = 62;
            SendData(creazaComanda(62, "")); // no parameters
        }

        public static void _65_GetDailyAmountsByVAT()
        {
            ComandaCurenta = 65;
            SendData(creazaComanda(65, "")); // no parameters
        }

        /// <summary>
        /// Appends N when operator amounts are not to be emptied. Main always passes true, so 0 and
        /// 2 are sent unchanged.
        /// </summary>
        public static void _69_DailyClosure(string Option, bool EmptyOperatorAmounts)
        {
            if (!EmptyOperatorAmounts)
                Option += "N";
            ComandaCurenta = 69;
            SendData(creazaComanda(69, Option));
        }

        public static void _70_UseCashDrawer(string Parametru)
        {
            ComandaCurenta = 70;
            SendData(creazaComanda(70, Parametru));
        }

        public static void _71_PrintDiagnosticInformation()
        {
            ComandaCurenta = 71;
            SendData(creazaComanda(71, ""));
        }

        public static void _72_FiscalSetup(string Parametru)
        {
            ComandaCurenta = 72;
            SendData(creazaComanda(72, Parametru));
        }

        /// <summary>
        /// The status request used by InitializareImprimanta, PRINTER and FISCALMEM, always with
        /// parameter X.
        /// </summary>
        public static void _74_GetStatus(string BufferWait)
        {
            ComandaCurenta = 74;
            SendData(creazaComanda(74, BufferWait));
        }

        public static void _79_FiscalMemoryByDateSummary(string dStart, string dEnd)
        {
            ComandaCurenta = 79;
            SendData(creazaComanda(79, dStart + "," + dEnd));
        }

        public static void _83_CurrencyOptions(string Parametrii)
        {
            ComandaCurenta = 83;
            SendData(creazaComanda(83, Parametrii));
        }

        public static void _85_PayTypeName(string Parametru)
        {
            ComandaCurenta = 85;
            SendData(creazaComanda(85, Parametru));
        }

        public static void _90_GetDiagnosticInformation(string Parametru)
        {
            ComandaCurenta = 90;
            SendData(creazaComanda(90, Parametru));
        }

        public static void _91_SetSerialAndCountry(string Parametru)
        {
            ComandaCurenta = 91;
            SendData(creazaComanda(91, Parametru));
        }

        public static void _94_FiscalMemoryByDateDetailed(string dStart, string dEnd)
        {
            ComandaCurenta = 94;
            SendData(creazaComanda(94, dStart + "," + dEnd));
        }

        /// <summary>
        /// The four rates are sent comma-separated in the order A, B, C, D.
        /// </summary>
        public static void _96_SetVATPercent(string VATA, string VATB, string VATC, string VATD)
        {
            ComandaCurenta = 96;
            SendData(creazaComanda(96, VATA + "," + VATB + "," + VATC + "," + VATD));
        }

        public static void _97_GetVATPercents()
        {
            ComandaCurenta = 97;
            SendData(creazaComanda(97, "")); // no parameters
        }

        /// <summary>
        /// Only the first 14 characters of the code are sent. A shorter code throws
        /// ArgumentOutOfRangeException before anything is sent.
        /// </summary>
        public static void _98_SetFiscalCode(string text, string name)
        {
            ComandaCurenta = 98;
            SendData(creazaComanda(98, text.Substring(0, 14) + "," + name));

        }

        public static void _99_GetFiscalCode()
        {
            ComandaCurenta = 99;
            SendData(creazaComanda(99, "")); // no parameters
        }

        /// <summary>
        /// Sent without setting ComandaCurenta; DRAWER does not wait for a reply.
        /// </summary>
        public static void _106_OpenCashDrawer(string Parametru)
        {
            SendData(creazaComanda(106, Parametru));
        }

        /// <summary>
        /// Always asks for exactly one duplicate.
        /// </summary>
        public static void _109_PrintReceiptDuplicate()
        {
            ComandaCurenta = 109;
            SendData(creazaComanda(109, "1"));
        }

        public static void _110_ExtraInformation()
        {
            ComandaCurenta = 110;
            SendData(creazaComanda(110, ""));
        }

        public static void _113_GetLastID()
        {
            ComandaCurenta = 113;
            SendData(creazaComanda(113, "")); // no parameters
        }

        #endregion

        #region FUNCTII
        /// <summary>
        /// Reopens the shared port with 8 data bits, no parity and one stop bit, at the configured
        /// speed and name. An open failure is swallowed and the port stays closed. Each wait then
        /// ends at once with no reply, and each write adds its exception text to the messages.
        /// </summary>
        private static void OpenPort()
        {
            if (comport.IsOpen) comport.Close();
            comport.BaudRate = settings.BaudRate;
            comport.DataBits = 8;
            comport.Parity = Parity.None;
            comport.StopBits = StopBits.One;
            comport.PortName = settings.PortName;
            try
            {
                comport.Open();
            }
            catch
            {
                // workaround for the incomplete report to fiscal
            }
        }

        /// <summary>
        /// Builds one frame as hex text: SOH, length, sequence number, command, data characters,
        /// ENQ, four checksum digits, ETX. The length byte is the data length plus 4 plus 0x20, so
        /// a one-character parameter gives 0x25; it fits a byte only up to 219 data characters. The
        /// checksum adds length, sequence, command, ENQ and Fct.SumaControl of the data. Each of
        /// its four hex digits is sent as 0x30 plus the digit, so 0x01AB becomes 30 31 3a 3b.
        /// </summary>
        public static String creazaComanda(byte Comanda, string dateComanda) // data - > string
        {
            byte Lungime = 0;
            string Comanda_Hexa = string.Empty;
            int X_EXT = 0x20;
            int suma = 0;
            byte SOH = 0x01;
            byte ENQ = 0x05;
            byte ETX = 0x03;
            string sumaTrans = string.Empty;
            // The sequence number advances before every frame. A receipt step resent after a
            // missing reply keeps its number (ExecutaComenziFiscal steps it back).
            IncSeqNo();
            // Every frame is logged with its command number before being built.
            Fct.ScrieLog(octeti.ComandaText + Comanda.ToString(), true);
            Lungime = (byte)(4 + dateComanda.Length + X_EXT);
            suma = Lungime + SeqNo + Comanda + Fct.SumaControl(dateComanda) + ENQ;
            Comanda_Hexa += Convert.ToString(SOH, 16).PadLeft(2, '0');
            Comanda_Hexa += Convert.ToString(Lungime, 16).PadLeft(2, '0');
            Comanda_Hexa += Convert.ToString(SeqNo, 16).PadLeft(2, '0');
            Comanda_Hexa += Convert.ToString(Comanda, 16).PadLeft(2, '0');
            // Each data character is written as its numeric code in hex padded to two digits, so
            // every character must fit in one byte.
            for (int i = 0; i < dateComanda.Length; i++)
            {
                Comanda_Hexa += Convert.ToString(dateComanda[i], 16).PadLeft(2, '0');
            }
            Comanda_Hexa += Convert.ToString(ENQ, 16).PadLeft(2, '0');
            sumaTrans = Convert.ToString(suma, 16).PadLeft(4, '0');
            for (int i = 0; i < sumaTrans.Length; i++)
            {
                Comanda_Hexa = Comanda_Hexa + '3' + sumaTrans[i];
            }
            Comanda_Hexa += Convert.ToString(ETX, 16).PadLeft(2, '0');
            return Comanda_Hexa;
        }
        /// <summary>
        /// Converts the hex text back to bytes and writes them in one call. A write failure, such
        /// as on a closed port, is not thrown but added to the messages as the exception text, and
        /// the following wait then times out.
        /// </summary>
        private static void SendData(String Sir)
        {
            try
            {
                Byte[] data = Fct.HexStringToByteArray(Sir);
                comport.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                listaMesaje.Add(e.ToString());
            }
        }


        /// <summary>
        /// Makes one polling pass over the port: it appends whatever bytes have arrived and decides
        /// whether the wait is over. AsteaptaRaspuns calls it in a loop until _continue is cleared.
        /// If the port is closed, the wait ends with no reply.
        /// </summary>
        public static void CitestePort()
        {
            TimeSpan t2;
            Control ctr = new Control();
            if (!comport.IsOpen)
            {
                _continue = false;
                return;
            }
            // BytesToRead is sampled once; bytes that arrive after this point are taken on the
            // next pass.
            int ReceiveCount = comport.BytesToRead;
            byte[] data = new byte[ReceiveCount];
            // Mono's Read waits for data even when asked for none, so it is called only when bytes
            // have arrived; otherwise a silent printer would never let the wait time out.
            if (ReceiveCount > 0)
                comport.Read(data, 0, ReceiveCount);
            // ASCII SYN bytes (0x16) are dropped before anything is stored, so they never count
            // toward the frame length.
            byte[] dateFaraSYN = data.Where(b => b != 0x16).ToArray();
            RaspunsImprimanta = RaspunsImprimanta + Fct.ByteArrayToHexString(dateFaraSYN);
            // Elapsed time since the command was sent, counted from t0.
            t2 = DateTime.Now - t0;


            // If nothing at all has arrived, the wait gives up after 1.5 seconds for most
            // commands. Commands 69, 79 and 94 are excluded here and instead get 20 seconds of
            // silence before the wait stops.
            if ((RaspunsImprimanta.Length == 0) && (t2.TotalMilliseconds > 1500) && (ComandaCurenta != 69) && (ComandaCurenta != 79) && (ComandaCurenta != 94))
            {
                _continue = false;
            }
            else
                if (((ComandaCurenta == 69) || (ComandaCurenta == 79) || (ComandaCurenta == 94)) && (t2.TotalMilliseconds > 20000) && (RaspunsImprimanta.Length == 0))
                _continue = false;

            // The whole buffer is decoded again on every pass. Byte 1 of a reply holds its length
            // plus 32, and the frame is complete when the total is that length plus 6: 0x40 there
            // means 38 bytes. A buffer longer than that never matches and ends by timeout.
            byte[] octetiRaspuns = Fct.HexStringToByteArray(RaspunsImprimanta);
            if ((octetiRaspuns.Length > 1))
            {
                if (octetiRaspuns.Length == octetiRaspuns[1] - 32 + 6)
                {
                    // Completat marks the reply as received for every caller. The decoded status
                    // is also written to the log bit by bit.
                    Stare = PrelucreazaRaspuns(RaspunsImprimanta);
                    Stare.Completat = true;
                    Stare.WrongStructure = false;
                    _continue = false;
                    Fct.ScrieLogStareImprimanta(StructureToStringList(Stare),true);
                }
                else
                {
                    // A partial reply is given up after 3 seconds, or after 23 seconds for the
                    // commands 69, 79 and 94, whose reply may begin only after 20 seconds.
                    if ((t2.TotalMilliseconds > 3000) && (ComandaCurenta != 69) && (ComandaCurenta != 79) && (ComandaCurenta != 94) || (t2.TotalMilliseconds > 23000))
                        _continue = false;
                }
            }
        }

        /// <summary>
        /// Splits a complete frame into six status bytes and the data text by counting from the
        /// end. The status bytes run from Length-12 to Length-7, and the data runs from index 4
        /// through Length-14; in a 38-byte frame that is status 26..31 and data 4..24. A frame too
        /// short for these indexes throws, and the method returns a reset status with
        /// WrongStructure set.
        /// </summary>
        public static StareImprimanta PrelucreazaRaspuns(string Raspuns)
        {
            StareImprimanta Stare = new StareImprimanta();

            string d = string.Empty;
            byte[] bytes = Fct.HexStringToByteArray(Raspuns);

            try
            {
                Stare._0_GeneralPurpose = bytes[bytes.Length - 12];
                Stare._1_GeneralPurpose = bytes[bytes.Length - 11];
                Stare._2_GeneralPurpose = bytes[bytes.Length - 10];
                Stare._3_Switches = bytes[bytes.Length - 9];
                Stare._4_FiscalMemory = bytes[bytes.Length - 8];
                Stare._5_FiscalMemory = bytes[bytes.Length - 7];
                Stare.CommandSucceded = true;

                for (int i = 4; i <= bytes.Length - 1 - 13; i++)
                {
                    // Each data byte becomes the char with the same numeric code.
                    d = d + Convert.ToChar(bytes[i]);
                }
                Stare.DateRaspuns = d;

            }
            catch
            {
                Stare.InitializareStare();
                Stare.WrongStructure = true;
                return Stare;
            }
            return Stare;
        }

        /// <summary>
        /// Queues a step in ListaComenzi for the receipt being built, passing number, parameter and
        /// execCmd to TComanda.Adauga; every call here passes false. Nothing is sent until the list
        /// is written to fiscal.dat and replayed.
        /// </summary>
        public static void AdaugaComandaInLista(byte nrCmd, string paramCmd, bool execCmd)
        {
            TComanda cmd = new TComanda();
            cmd.Adauga(nrCmd, paramCmd, execCmd);
            ListaComenzi.Add(cmd);
        }

        /// <summary>
        /// Replays fiscal.dat by running one pass per stored step. Each pass executes at most one
        /// pending step and saves the flags, so a step with no reply is retried on the next pass
        /// and uses one up. With 48, 49, 53, 56 and every reply received, the four passes run one
        /// step each. After an error reply the remaining passes do nothing, and unfinished steps
        /// stay in the file for a later bare REC.
        /// </summary>
        public static void ExecutaFiscal()
        {
            TempListaComenzi = Fct.CitesteDinFiscal();
            for (int i = 0; i < TempListaComenzi.Count; i++)
                if (!EroareBon)
                    ParcurgeComenziFiscal(TempListaComenzi);
        }

        /// <summary>
        /// Runs the first step not marked executed, marks it on success and writes the whole list
        /// back to fiscal.dat, so progress survives a crash. The objects are shared with
        /// TempListaComenzi, so the next pass sees the mark. After a successful close the file is
        /// written again here, and VerificaFiscalSiSterge later removes it. No write happens while
        /// TrebuieZ is set.
        /// </summary>
        public static void ParcurgeComenziFiscal(List<TComanda> comanda)
        {
            List<TComanda> LocalListaComenzi = new List<TComanda>();
            bool comOK = false;
            bool terminat = false;

            foreach (TComanda cmd in comanda)
            {
                if (!cmd.EXECUTAT && !comOK && !terminat)
                {
                    if (ExecutaComenziFiscal(cmd.NR_COMANDA, cmd.PARAMETRU))
                    {
                        cmd.EXECUTAT = true; comOK = true;
                    }
                    else terminat = true;
                }
                LocalListaComenzi.Add(cmd);
            }
            if (!TrebuieZ)
                Fct.ScrieInFiscal(LocalListaComenzi);
        }

        /// <summary>
        /// Deletes fiscal.dat when any stored close step (56) is marked executed, that is, when the
        /// receipt was finished.
        /// </summary>
        public static void VerificaFiscalSiSterge()
        {
            List<TComanda> LocalList = Fct.CitesteDinFiscal();
            foreach (TComanda cmd in LocalList)
            {
                if (cmd.NR_COMANDA == 56 && cmd.EXECUTAT == true)
                    StergeFiscal();
            }
        }

        /// <summary>
        /// Sends one stored step, waits, and returns true only for a reply without error bits. An
        /// error reply is explained through InterpreteazaEroare as for REC and stops the replay
        /// through EroareBon. Codes other than the six listed send nothing, so the wait ends with
        /// no reply and counts as a retryable failure.
        /// </summary>
        public static bool ExecutaComenziFiscal(byte cmd, string param)
        {
            bool b = false;
            switch (cmd)
            {
                case 48:
                    _48_OpenFiscal();
                    break;
                case 54:
                    _54_PrintFiscal(param);
                    break;
                case 49:
                    _49_SellFiscal(param);
                    break;
                case 51:
                    _51_Subtotal(param);
                    break;
                case 53:
                    _53_Total(param);
                    break;
                case 56:
                    _56_CloseFiscal();
                    break;
            }
            AsteaptaRaspuns();
            if (Stare.Completat)
            {
                if (!Stare.IsError()) b = true;
                else
                {
                    InterpreteazaEroare("REC", "");
                    EroareBon = true;
                }
            }
            else
            {
                // With no reply the step may still have run. Its resend keeps this sequence
                // number, so the printer then only repeats its reply instead of running it twice.
                SeqNo--;
                b = false;
            }

            // A completed close deletes fiscal.dat and reports the receipt counters from the close
            // reply.
            if (cmd == 56 && b == true)
                {
                    StergeFiscal();
                    PrelucreazaRaspunsComanda(56);
                }
            return b;
        }

        /// <summary>
        /// Removes the stored receipt from the working directory. Failures, such as a missing file,
        /// are ignored.
        /// </summary>
        public static void StergeFiscal()
        {
            try
            {
                File.Delete("fiscal.dat");
            }
            catch { }

        }

        /// <summary>
        /// Checks the printer status before any operation and returns false with one error code
        /// when the operation must not run. Under Stare.IsError, fiscal-memory bits block the
        /// listed commands, and general bits block an unpaid receipt, an open non-fiscal receipt
        /// for listed commands, and overflow. Then, whatever IsError says, further status bits
        /// block REC, every command, every command but DATETIME, and finally PRINTER and REC. A
        /// missing reply gives ERR4001.
        /// </summary>
        public static bool InitializareImprimanta(string param1, string param2)
        {
            // get status and if there is problem send answer or abort if you want to print
            _74_GetStatus("X");
            AsteaptaRaspuns();

            if (Stare.Completat)
            {
                if (Stare.IsError()) //eraor flag on General Purpos 0
                {
                    if (Stare.VerificaBit(Stare._4_FiscalMemory, 5))
                    {
                        // param2 is the uppercased second argument, so FUN Z is blocked here but
                        // FUN X is not.
                        if ((Stare.VerificaBit(Stare._4_FiscalMemory, 4) || Stare.VerificaBit(Stare._5_FiscalMemory, 0)) //internal fiscal error or printer not fiscalised
                        && (param1 == "VAT" || param1 == "COP" || param1 == "FCODE" || param1 == "FSERIE" || param1 == "REC" ||
                        (param1 == "FUN" && param2 == "Z") || param1 == "HFOPT" || param1 == "DOFISC" || param1 == "FCLOSE" || param1 == "PAYTYPE" || param1 == "PRINTER"))
                        { //this commands need to be fiscalized in order to work
                            // Bit 4 of byte 4 takes precedence over bit 0 of byte 5 when both are
                            // set.
                            if (Stare.VerificaBit(Stare._4_FiscalMemory, 4))
                            {
                                listaMesaje.Add("ERR0503");
                                return false;
                            }
                            else
                            {
                                listaMesaje.Add("ERR0500");
                                return false;
                            }
                        }
                    }

                    if (Stare.VerificaBit(Stare._0_GeneralPurpose, 5))
                    {
                        if (Stare.VerificaBit(Stare._1_GeneralPurpose, 2)) //close receipt without paying
                        {
                            listaMesaje.Add("ERR0510");
                            return false;
                        }

                        if (Stare.VerificaBit(Stare._2_GeneralPurpose, 0) && (param1 == "PRINTER" || param1 == "REC" || param1 == "FUN" ||
                        param1 == "VAT" || param1 == "COP" || param1 == "TXT" || (param1 == "DIAG" && param2 == "TOFP") || param1 == "PAYTYPE" || param1 == "CASH"))
                        {
                            listaMesaje.Add("ERR2102");
                            return false;
                        }

                        if (Stare.VerificaBit(Stare._1_GeneralPurpose, 1)) // numeric overflow
                        {
                            listaMesaje.Add("ERR0002");
                            return false;
                        }
                    }
                }

                // general condition - Day Amounts Overflow
                if (param1 == "REC" && Stare.VerificaBit(Stare._1_GeneralPurpose, 3))
                {
                    // This check and the ones after it run even when IsError is false, so a status
                    // bit alone can refuse the operation.
                    listaMesaje.Add("ERR0103");
                    return false;
                }

                if (Stare.VerificaBit(Stare._1_GeneralPurpose, 2))
                {
                    listaMesaje.Add("ERR0510");
                    return false;
                }

                //Wrong Date and Time after fiscal RAM Reset
                if (Stare.VerificaBit(Stare._0_GeneralPurpose, 2))
                {
                    if (param1 != "DATETIME") // if command is not date time then abort with error
                    {
                        listaMesaje.Add("ERR0401");
                        return false;
                    }
                }

                //out of paper or open drawer
                if ((param1 == "PRINTER" || param1 == "REC") &&
                (Stare.VerificaBit(Stare._3_Switches, 2) || Stare.VerificaBit(Stare._0_GeneralPurpose, 3)))
                    if (Stare.VerificaBit(Stare._3_Switches, 2))
                    {
                        // Bit 2 of byte 3 is reported before bit 3 of byte 0 when both are set.
                        listaMesaje.Add("ERR0101");
                        return false;
                    }
                    else
                    if (Stare.VerificaBit(Stare._0_GeneralPurpose, 3))
                    {
                        listaMesaje.Add("ERR0102");
                        return false;
                    }
            }
            else
            {
                listaMesaje.Add("ERR4001");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds every error code that matches the status of a failed receipt step; unlike
        /// InitializareImprimanta, it does not stop at the first match. Day-amount overflow also
        /// deletes fiscal.dat and sets TrebuieZ so the replay does not rewrite the file, which
        /// drops the pending receipt.
        /// </summary>
        public static void InterpreteazaEroare(string param1, string param2) // used in rec command for some errors
        {
            //memoria fiscala plina
            if (Stare.VerificaBit(Stare._4_FiscalMemory, 5))
            {
                if (Stare.VerificaBit(Stare._4_FiscalMemory, 4) && (param1 == "VAT" || param1 == "COP" || param1 == "FCODE" || param1 == "FSERIE" || param1 == "REC" ||
                        (param1 == "FUN" && param2 == "Z") || param1 == "HFOPT" || param1 == "DOFISC" || param1 == "FCLOSE" || param1 == "PAYTYPE" || param1 == "PRINTER"))
                {
                    listaMesaje.Add("ERR0503");
                }
            }

            if (Stare.VerificaBit(Stare._0_GeneralPurpose, 5))
            {

                if (Stare.VerificaBit(Stare._1_GeneralPurpose, 3)) //sume zi overflow
                {
                    listaMesaje.Add("ERR0103");
                    StergeFiscal();
                    TrebuieZ = true;
                }
                if (Stare.VerificaBit(Stare._1_GeneralPurpose, 2)) // inchide bon neachitat
                {
                    listaMesaje.Add("ERR0510");
                }
                if (Stare.VerificaBit(Stare._0_GeneralPurpose, 2)) // data timp incorecta
                {
                    listaMesaje.Add("ERR0401");
                }

                if (Stare.VerificaBit(Stare._2_GeneralPurpose, 0)
                && (param1 == "PRINTER" || param1 == "REC" || param1 == "FUN" || param1 == "VAT" || param1 == "COP" || param1 == "TXT" || (param1 == "DIAG" && param2 == "TOFP") || param1 == "PAYTYPE" || param1 == "CASH"))
                {
                    listaMesaje.Add("ERR2102");
                }
            }

            // This check sits outside the byte 0, bit 5, block, so it adds ERR0401 only when that
            // block has not.
            if (Stare.VerificaBit(Stare._0_GeneralPurpose, 2) && !Stare.VerificaBit(Stare._0_GeneralPurpose, 5))
            {
                listaMesaje.Add("ERR0401");
            }
        }

        /// <summary>
        /// Formats the six status bytes for the log. It writes one line with all bytes in binary,
        /// then, for each byte, eight lines from bit 7 down to bit 0 with blank lines between
        /// groups. Each line shows [x] for a set bit and the label from octeti. String index i
        /// holds bit 7-i, so 0x21 marks bits 5 and 0.
        /// </summary>
        public static List<string> StructureToStringList(StareImprimanta AStructure)
        {
            string[] byte0 = new String[] { octeti._0_0_SyntaxError, octeti._0_1_InvalidCommand, octeti._0_2_WrongDateTimeAfterRAMReset, octeti._0_3_MissingDisplay, octeti._0_4_PrinterFailure, octeti._0_5_GeneralError, octeti._0_6_, octeti._0_7_ };
            string[] byte1 = new String[] { octeti._1_0_Overflow, octeti._1_1_WrongCommand, octeti._1_2_RAMReset, octeti._1_3_, octeti._1_4_RAMDestroyed, octeti._1_5_PrinterOpen, octeti._1_6_, octeti._1_7_ };
            string[] byte2 = new String[] { octeti._2_0_OutOfPaper, octeti._2_1_AlmostOutOfPaper, octeti._2_2_LogOutOfPaper, octeti._2_3_FiscalReceiptOpen, octeti._2_4_LogAlmostOutOfPaper, octeti._2_5_NonFiscalReceiptOpen, octeti._2_6_, octeti._2_7_ };
            string[] byte3 = new String[] { octeti._3_0_AutomaticCut, octeti._3_1_Switch2, octeti._3_2_Display, octeti._3_3_Speed, octeti._3_4_, octeti._3_5_, octeti._3_6_, octeti._3_7_ };
            string[] byte4 = new String[] { octeti._4_0_FiscalMemoryError, octeti._4_1_, octeti._4_2_, octeti._4_3_MemoryAlmostFull, octeti._4_4_MemoryFull, octeti._4_5_GeneralError, octeti._4_6_, octeti._4_7_ };
            string[] byte5 = new String[] { octeti._5_0_MemoryReadOnly,octeti._5_1_MemoryFormatted, octeti._5_2_, octeti._5_3_Fiscalized, octeti._5_4_VATPercentsSet, octeti._5_5_SerialsSet,octeti._5_6_, octeti._5_7_ };

            List<string> lst = new List<string>();
            lst.Add(String.Format(octeti.PrinterStatus + "{0} {1} {2} {3} {4} {5}", ByteToBinaryUnpacked(AStructure._0_GeneralPurpose), ByteToBinaryUnpacked(AStructure._1_GeneralPurpose),
                ByteToBinaryUnpacked(AStructure._2_GeneralPurpose), ByteToBinaryUnpacked(AStructure._3_Switches), ByteToBinaryUnpacked(AStructure._4_FiscalMemory), ByteToBinaryUnpacked(AStructure._5_FiscalMemory)));

            lst.Add("");
            for (int i = 0; i <= 7; i++)
            {
                if (ByteToBinaryUnpacked(AStructure._0_GeneralPurpose)[i] == '1')
                {
                    lst.Add(String.Format("{0} {1} [x] {2}", 0, 7 - i, byte0[7 - i]));
                }
                else
                    lst.Add(String.Format("{0} {1} [ ] {2}", 0, 7 - i, byte0[7 - i]));
            }

            lst.Add("");
            for (int i = 0; i <= 7; i++)
            {
                if (ByteToBinaryUnpacked(AStructure._1_GeneralPurpose)[i] == '1')
                {
                    lst.Add(String.Format("{0} {1} [x] {2}", 1, 7 - i, byte1[7 - i]));
                }
                else
                    lst.Add(String.Format("{0} {1} [ ] {2}", 1, 7 - i, byte1[7 - i]));
            }

            lst.Add("");
            for (int i = 0; i <= 7; i++)
            {
                if (ByteToBinaryUnpacked(AStructure._2_GeneralPurpose)[i] == '1')
                {
                    lst.Add(String.Format("{0} {1} [x] {2}", 2, 7 - i, byte2[7 - i]));
                }
                else
                    lst.Add(String.Format("{0} {1} [ ] {2}", 2, 7 - i, byte2[7 - i]));
            }

            lst.Add("");
            for (int i = 0; i <= 7; i++)
            {
                if (ByteToBinaryUnpacked(AStructure._3_Switches)[i] == '1')
                {
                    lst.Add(String.Format("{0} {1} [x] {2}", 3, 7 - i, byte3[7 - i]));
                }
                else
                    lst.Add(String.Format("{0} {1} [ ] {2}", 3, 7 - i, byte3[7 - i]));
            }

            lst.Add("");
            for (int i = 0; i <= 7; i++)
            {
                if (ByteToBinaryUnpacked(AStructure._4_FiscalMemory)[i] == '1')
                {
                    lst.Add(String.Format("{0} {1} [x] {2}", 4, 7 - i, byte4[7 - i]));
                }
                else
                    lst.Add(String.Format("{0} {1} [ ] {2}", 4, 7 - i, byte4[7 - i]));
            }

            lst.Add("");
            for (int i = 0; i <= 7; i++)
            {
                if (ByteToBinaryUnpacked(AStructure._5_FiscalMemory)[i] == '1')
                {
                    lst.Add(String.Format("{0} {1} [x] {2}", 5, 7 - i, byte5[7 - i]));
                }
                else
                    lst.Add(String.Format("{0} {1} [ ] {2}", 5, 7 - i, byte5[7 - i]));
            }
            lst.Add("");
            return lst;
        }

        /// <summary>
        /// Eight-digit binary text, most significant bit first: 5 gives 00000101.
        /// </summary>
        public static String ByteToBinaryUnpacked(Byte AByte)
        {
            return Convert.ToString(AByte, 2).PadLeft(8, '0');
        }

        #endregion
    }
}
