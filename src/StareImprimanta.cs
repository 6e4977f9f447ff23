namespace DatRec
{
    /// <summary>
    /// The state of the last reply: the six status bytes, the reply's data and whether a
    /// complete frame arrived.
    /// </summary>
    public class StareImprimanta
    {
        public byte _0_GeneralPurpose;
        public byte _1_GeneralPurpose;
        public byte _2_GeneralPurpose;
        public byte _3_Switches;
        public byte _4_FiscalMemory;
        public byte _5_FiscalMemory;

        public string DateRaspuns = string.Empty;

        public bool Completat;
        public bool WrongStructure;
        public bool CommandSucceded;

        public void InitializareStare()
        {
            _0_GeneralPurpose = _1_GeneralPurpose = _2_GeneralPurpose = 0;
            _3_Switches = _4_FiscalMemory = _5_FiscalMemory = 0;
            DateRaspuns = string.Empty;
            Completat = WrongStructure = CommandSucceded = false;
        }

        public bool VerificaBit(byte Octet, int Bit)
        {
            return (Octet & (1 << Bit)) != 0;
        }

        /// <summary>
        /// General error (byte 0, bit 5) or general fiscal memory error (byte 4, bit 5).
        /// </summary>
        public bool IsError()
        {
            return VerificaBit(_0_GeneralPurpose, 5) || VerificaBit(_4_FiscalMemory, 5);
        }
    }
}
