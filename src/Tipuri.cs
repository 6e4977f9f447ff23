using System;

namespace DatRec
{
    /// <summary>
    /// One command of the receipt queue kept in fiscal.dat.
    /// </summary>
    [Serializable]
    public class TComanda
    {
        public byte NR_COMANDA;
        public string PARAMETRU;
        public bool EXECUTAT;

        public void Adauga(byte nr, string parametru, bool executat)
        {
            NR_COMANDA = nr;
            PARAMETRU = parametru;
            EXECUTAT = executat;
        }
    }

    /// <summary>
    /// One line of the sales file.
    /// </summary>
    class TLiniiTranz
    {
        public string PRODNAME = "", VAT = "", PRICESIGN = "", UNITPRICE = "", QTY = "";
        public string ROADTAX = "", DISCSIGN = "", DISCOUNT = "", DISCABS = "";
    }

    /// <summary>
    /// One line of the payments file.
    /// </summary>
    class TPlatiTranz
    {
        public string DESCR1 = "", DESCR2 = "", PAYTYPE = "", AMOUNTSIGN = "", AMOUNT = "";
    }
}
