/*
 * Holds display texts for six groups of eight status positions, plus four labels that the code
 * shapes as line prefixes. SetareValori fills all of them from a language code and a device model.
 * The fields are null until SetareValori is called with "ROM" or "ENG", so it must run before any
 * field is read. When the device is the "FP-550" value, most positions get a specific description.
 * For any other device, many positions get the reserved text and a few get a different meaning
 * than the field name suggests.
 */
namespace DatRec
{
    /// <summary>
    /// No constructor assigns anything, so every field of a new instance is null. Each recognized
    /// call to SetareValori assigns every field, so a later call fully replaces the texts of an
    /// earlier one.
    /// </summary>
    class OctetiStare
    {
        /// <summary>
        /// Field names give the group number, then the position from 0 to 7, then an optional
        /// label. Names that end after the position carry no label, and their meaning comes only
        /// from the text assigned in SetareValori; for example, _1_6_ is reserved on "FP-550" but
        /// describes a tax condition on other devices.
        /// </summary>
        public string
          _0_0_SyntaxError;
        public string
          _0_1_InvalidCommand;
        public string
          _0_2_WrongDateTimeAfterRAMReset;
        public string
          _0_3_MissingDisplay;
        public string
          _0_4_PrinterFailure;
        public string
          _0_5_GeneralError;
        public string
          _0_6_;
        public string
         _0_7_;

        public string 
          _1_0_Overflow;
        public string
          _1_1_WrongCommand;
        public string
          _1_2_RAMReset;
        public string
          _1_3_;
        public string
          _1_4_RAMDestroyed;
        public string
          _1_5_PrinterOpen;
        public string
          _1_6_;
        public string
         _1_7_;

        public string 
         _2_0_OutOfPaper;
        public string
         _2_1_AlmostOutOfPaper;
        public string
         _2_2_LogOutOfPaper;
        public string
         _2_3_FiscalReceiptOpen;
        public string
          _2_4_LogAlmostOutOfPaper;
        public string
          _2_5_NonFiscalReceiptOpen;
        public string
          _2_6_;
        public string
         _2_7_;

        public string
          _3_0_AutomaticCut;
        public string
          _3_1_Switch2;
        public string
          _3_2_Display;
        public string
          _3_3_Speed;
        public string
          _3_4_;
        public string
          _3_5_;
        public string
          _3_6_;
        public string
         _3_7_;

        public string 
          _4_0_FiscalMemoryError;
        public string
          _4_1_;
        public string
          _4_2_;
        public string 
          _4_3_MemoryAlmostFull;
        public string 
         _4_4_MemoryFull;
        public string 
          _4_5_GeneralError;
        public string
          _4_6_;
        public string
         _4_7_;

        public string
          _5_0_MemoryReadOnly;
        public string
         _5_1_MemoryFormatted;
        public string
          _5_2_;
        public string
          _5_3_Fiscalized;
        public string
          _5_4_VATPercentsSet;
        public string
          _5_5_SerialsSet;
        public string
          _5_6_;
        public string
         _5_7_;

        /// <summary>
        /// These four are labels, not position texts. In every branch except StopS in "ENG", each
        /// one ends in a colon and space or in a space, ready to have a value appended, as in
        /// "Command: " for ComandaText.
        /// </summary>
        public string
          PrinterStatus;
        public string
          StartS;
        public string
          StopS;
        public string
          ComandaText;

        /// <summary>
        /// limba must be exactly "ROM" or "ENG", and the match is case-sensitive. Any other value
        /// matches no case, so a new instance keeps null fields and a reused one keeps its earlier
        /// language. Any device other than "FP-550", including null or empty, takes the other-model
        /// texts.
        /// </summary>
        public void SetareValori(string limba, string device)
        {
            switch (limba)
            {
                case "ROM":

                    // In group 0 only positions 2 and 4 depend on the device. Both become reserved
                    // on other models.
                    _0_0_SyntaxError = "Eroare sintactica";
                    _0_1_InvalidCommand = "Comanda incorecta";
                    if (device == "FP-550")
                        _0_2_WrongDateTimeAfterRAMReset = "Data si ora nu au fost setate dupa ultima stergere de RAM";
                    else
                        _0_2_WrongDateTimeAfterRAMReset = "Rezervat";
                    _0_3_MissingDisplay = "Lipsa display client";
                    if (device == "FP-550")
                        _0_4_PrinterFailure = "Mecanismul imprimantei are o defectiune";
                    else
                        _0_4_PrinterFailure = "Rezervat";
                    _0_5_GeneralError = "Eroare generala";
                    _0_6_ = "Rezervat";
                    _0_7_ = "Rezervat";

                    // Positions 2 to 6 of group 1 depend on the device. With device "X",
                    // _1_5_PrinterOpen becomes the reserved text despite its name, and _1_6_ is
                    // the only one of the five given a real description.
                    if (device == "FP-550")
                    {
                        _1_2_RAMReset = "Memoria RAM resetata";
                        _1_3_ = "Mai mult de 24 ore dupa primul bon fiscal emis";
                        _1_4_RAMDestroyed = "Memoria RAM";
                        _1_5_PrinterOpen = "Capacul imprimantei este deschis";
                        _1_6_ = "Rezervat";
                    }
                    else
                    {
                        _1_2_RAMReset = "Rezervat";
                        _1_3_ = "Rezervat";
                        _1_4_RAMDestroyed = "Rezervat";
                        _1_5_PrinterOpen = "Rezervat";
                        _1_6_ = "Nu se pot inregistra taxe";
                    }
                    _1_0_Overflow = "Depasire de sume in cimpurile de total";
                    _1_1_WrongCommand = "Executarea comenzii este nepermisa in regimul fiscal curent";
                    _1_7_ = "Rezervat";

                    // Positions 1, 2 and 4 of group 2 depend on the device. On other models,
                    // _2_2_LogOutOfPaper and _2_4_LogAlmostOutOfPaper describe electronic journal
                    // capacity (under 1 MB and 10 MB free) rather than paper.
                    _2_0_OutOfPaper = "S-a terminat hirtia";
                    if (device == "FP-550")
                    {
                        _2_1_AlmostOutOfPaper = "Rolele de hirtie sint pe terminate";
                        _2_2_LogOutOfPaper = "Lipseste hirtia pe rola jurnal";
                        _2_4_LogAlmostOutOfPaper = "Hirtia de pe rola jurnal este pe terminate";
                    }
                    else
                    {
                        _2_1_AlmostOutOfPaper = "Rezervat";
                        _2_2_LogOutOfPaper = "Jurnal electronic plin (mai putin de 1 MB liber)";
                        _2_4_LogAlmostOutOfPaper = "Jurnalul electronic este aproape plin (10MB liberi)";
                    }
                    _2_3_FiscalReceiptOpen = "Bon fiscal deschis";
                    _2_5_NonFiscalReceiptOpen = "Bon nefiscal deschis";
                    _2_6_ = "Nu se foloseste";
                    _2_7_ = "Rezervat";

                    // All eight positions of group 3 depend on the device. On other models every
                    // one is reserved, so none of the switch descriptions apply there.
                    if (device == "FP-550")
                    {
                        _3_0_AutomaticCut = "Bonul se taie automat (switch 1)";
                        _3_1_Switch2 = "Switch 2";
                        _3_2_Display = "Lipsa obligativitate display client (switch 3)";
                        _3_3_Speed = "Viteza de transmitere pe portul serial (9600/19200) (switch 4)";
                        _3_4_ = "Nu se foloseste";
                        _3_5_ = "Nu se foloseste";
                        _3_6_ = "Nu se foloseste";
                        _3_7_ = "Rezervat";
                    }
                    else
                    {
                        _3_0_AutomaticCut = "Rezervat";
                        _3_1_Switch2 = "Rezervat";
                        _3_2_Display = "Rezervat";
                        _3_3_Speed = "Rezervat";
                        _3_4_ = "Rezervat";
                        _3_5_ = "Rezervat";
                        _3_6_ = "Rezervat";
                        _3_7_ = "Rezervat";
                    }

                    // Only positions 0 and 1 of group 4 depend on the device. On other models
                    // _4_1_ describes the identification code being set, while on "FP-550" it is
                    // unused.
                    if (device == "FP-550")
                    {
                        _4_0_FiscalMemoryError = "Eroare la inregistrare in memoria fiscala";
                        _4_1_ = "Nu se foloseste";
                    }
                    else
                    {
                        _4_0_FiscalMemoryError = "Rezervat";
                        _4_1_ = "EIK (Cod unic identificare) este setat";
                    }
                    _4_2_ = "Lipseste modulul de memorie fiscala";
                    _4_3_MemoryAlmostFull = "Mai exista loc pentru mai putin de saizeci de inchideri fiscale";
                    _4_4_MemoryFull = "Memoria fiscala este plina";
                    _4_5_GeneralError = "Eroare generala fiscala";
                    _4_6_ = "Rezervat";
                    _4_7_ = "Rezervat";

                    // Positions 0 and 5 of group 5 depend on the device, and both become reserved
                    // on other models. The other six positions are the same for every device.
                    if (device == "FP-550")
                    {
                        _5_0_MemoryReadOnly = "Memoria fiscala este in regim READ ONLY";
                        _5_5_SerialsSet = "Numarul de serie si cel de memorie fiscala au fost programate";
                    }
                    else
                    {
                        _5_0_MemoryReadOnly = "Rezervat";
                        _5_5_SerialsSet = "Rezervat";
                    }
                    _5_1_MemoryFormatted = "Memoria fiscala este formatata";
                    _5_2_ = "Nu se foloseste";
                    _5_3_Fiscalized = "Dispozitivul este fiscalizat";
                    _5_4_VATPercentsSet = "Au fost introduse cel putin odata cotele de T.V.A.";
                    _5_6_ = "Rezervat";
                    _5_7_ = "Rezervat";


                    // These labels end the "ROM" branch. The break leaves the switch with every
                    // field assigned.
                    PrinterStatus = "Octetii de stare: ";
                    StartS = "Start sesiune ";
                    StopS = "Stop sesiune ";
                    ComandaText = "Comanda: ";

                    break;
                
                // This branch mirrors the "ROM" branch position for position, with the same device
                // tests in the same places. A change to one branch's device split has to be
                // repeated in the other, or the two languages will describe different positions.
                case "ENG":

                    _0_0_SyntaxError = "Syntactic Error";
                    _0_1_InvalidCommand = "Bad command";
                    if (device == "FP-550")
                        _0_2_WrongDateTimeAfterRAMReset = "Date and time has not been set after the last RAM reset";
                    else
                        _0_2_WrongDateTimeAfterRAMReset = "Rezerved";
                    _0_3_MissingDisplay = "No display";
                    if (device == "FP-550")
                        _0_4_PrinterFailure = "The printer mechanism has a fault";
                    else
                        _0_4_PrinterFailure = "Rezerved";
                    _0_5_GeneralError = "General error";
                    _0_6_ = "Rezerved";
                    _0_7_ = "Rezerved";

                    if (device == "FP-550")
                    {
                        _1_2_RAMReset = "RAM memory reseted";
                        _1_3_ = "More than 24 hours after the first fiscal receipt issued";
                        _1_4_RAMDestroyed = "RAM memory";
                        _1_5_PrinterOpen = "Printer cover is open";
                        _1_6_ = "Rezerved";
                    }
                    else
                    {
                        _1_2_RAMReset = "Rezerved";
                        _1_3_ = "Rezerved";
                        _1_4_RAMDestroyed = "Rezerved";
                        _1_5_PrinterOpen = "Rezerved";
                        // On other models this is the only group 1 position with a real text. On
                        // "FP-550" it is reserved.
                        _1_6_ = "Internal tax terminal does not respond";
                    }
                    _1_0_Overflow = "Amounts exceeding in total fields";
                    _1_1_WrongCommand = "Command is not allowed in the current fiscal mode";
                    _1_7_ = "Rezerved";

                    _2_0_OutOfPaper = "No more paper";
                    if (device == "FP-550")
                    {
                        _2_1_AlmostOutOfPaper = "Paper rolls are about over";
                        _2_2_LogOutOfPaper = "No more journal paper";
                        _2_4_LogAlmostOutOfPaper = "Journal paper is about over";
                    } 
                    else
                        {
                        _2_1_AlmostOutOfPaper = "Rezerved";
                        // These journal texts replace the paper texts for other models, matching
                        // the split in the "ROM" branch above.
                        _2_2_LogOutOfPaper = "End of electronic journal (less than 1 MB of KLEN free)";
                        _2_4_LogAlmostOutOfPaper = "Electronic Journal is about over (10MB of KLEN free)";
                    }
                    _2_3_FiscalReceiptOpen = "Fiscal receipt is open";
                    _2_5_NonFiscalReceiptOpen = "Non-fiscal receipt is open";
                    _2_6_ = "Not used";
                    _2_7_ = "Rezerved";

                    if (device == "FP-550")
                    {
                        _3_0_AutomaticCut = "Automatically cut receipt (switch 1)";
                        _3_1_Switch2 = "Switch 2";
                        _3_2_Display = "Customer display is not mandatory (switch 3)";
                        _3_3_Speed = "Serial port bauds rate (9600/19200) (switch 4)";
                        _3_4_ = "Not used";
                        _3_5_ = "Not used";
                        _3_6_ = "Not used";
                        _3_7_ = "Rezerved";
                    }
                    else
                    {
                        _3_0_AutomaticCut = "Rezerved";
                        _3_1_Switch2 = "Rezerved";
                        _3_2_Display = "Rezerved";
                        _3_3_Speed = "Rezerved";
                        _3_4_ = "Rezerved";
                        _3_5_ = "Rezerved";
                        _3_6_ = "Rezerved";
                        _3_7_ = "Rezerved";
                    }

                    if (device == "FP-550")
                    {
                        _4_0_FiscalMemoryError = "Registration error in the fiscal memory";
                        _4_1_ = "Not used";
                    }
                    else
                    {
                        _4_0_FiscalMemoryError = "Rezerved";
                        _4_1_ = "EIK (Unified Identification Code) is set";
                    }
                    _4_2_ = "Fiscal memory module missing";
                    _4_3_MemoryAlmostFull = "There is room for not more than sixty fiscal closings";
                    _4_4_MemoryFull = "The fiscal memory is full";
                    _4_5_GeneralError = "General fiscal error";
                    _4_6_ = "Rezerved";
                    _4_7_ = "Rezerved";

                    if (device == "FP-550")
                    {
                        _5_0_MemoryReadOnly = "The Fiscal memory is READ ONLY";
                        _5_5_SerialsSet = "Serial number and the fiscal memory were programmed";
                    }
                    else
                    {
                        _5_0_MemoryReadOnly = "Rezerved";
                        _5_5_SerialsSet = "Rezerved";
                    }
                    _5_1_MemoryFormatted = "The fiscal memory is formatted";
                    _5_2_ = "Not used";
                    _5_3_Fiscalized = "Device is fiscalized";
                    _5_4_VATPercentsSet = "VAT rates were introduced at least once";
                    _5_6_ = "Rezerved";
                    _5_7_ = "Rezerved";

                    // Unlike their "ROM" counterparts, these labels are phrased for English log
                    // lines. StopS has no trailing space, which differs from every other label.
                    PrinterStatus = "Status: ";
                    StartS = "Session started ";
                    StopS = "Session stoped ";
                    ComandaText = "Command: ";

                    // There is no default case, so an unrecognized limba reaches here without
                    // assigning anything.
                    break;
            }
        }
    }
}
