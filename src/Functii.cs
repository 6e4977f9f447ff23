/*
 * Reads comma-separated transaction files into item and payment records, turns those records into
 * tab-delimited command strings, and saves a command list to disk. Files are read line by line,
 * and the first line is dropped as a header. settings.Model, held in the shared static settings
 * field, selects both how item lines are parsed and how they are formatted. Parsing and formatting
 * go in that order: FillLiniiTranz or FillPlatiTranz builds records, then LinieTranzPrelucrata,
 * LiniePlataPrelucrata or LiniePlataSubTotalPrelucrata turns each record into a string.
 * ScrieInFiscal and CitesteDinFiscal write and read fiscal.dat, and the read goes through
 * FiscalBinder, which limits which types can come back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using DatRec.Properties;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace DatRec
{
    class Functii
    {
        /// <summary>
        /// Shared by every instance. Model picks the parsing and formatting branch, and OutFile is
        /// the target of OutputLista.
        /// </summary>
        public static Properties.Settings settings = Properties.Settings.Default;
	
	/// <summary>
	/// Adds the code of each character, so "AB" gives 65 + 66 = 131 and an empty string gives 0.
	/// Convert.ToByte throws OverflowException for any character above 255.
	/// </summary>
	public Int32 SumaControl(String cuvint)
        {
            Int32 suma = 0;
            for (Int32 i = 0; i < cuvint.Length; i++)
            {
                Int32 c = cuvint[i];
                suma = suma + Convert.ToByte(c);
            }
            return suma;
        }

        /// <summary>
        /// Spaces are removed first, then each pair of hex digits becomes one byte, so "0A FF"
        /// gives {0x0A, 0xFF}. With an odd digit count, the last Substring(i, 2) runs past the end
        /// and throws ArgumentOutOfRangeException.
        /// </summary>
        public Byte[] HexStringToByteArray(String s)
        {
	  s = s.Replace(" ", "");
	  byte[] buffer = new byte[s.Length / 2];
	  for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        /// <summary>
        /// Each byte becomes lowercase hex padded to two digits, and the whole string is then
        /// uppercased, so {0x0A, 0xFF} gives "0AFF". HexStringToByteArray reads this form back.
        /// </summary>
        public string ByteArrayToHexString(Byte[] data)
        {
	  StringBuilder sb = new StringBuilder(data.Length * 2);
	  foreach (byte b in data)
	    sb.Append(Convert.ToString(b, 16).PadLeft(2, '0'));
	  return sb.ToString().ToUpper();
        }

        /// <summary>
        /// StreamWriter opens settings.OutFile for overwrite, so any earlier content is replaced by
        /// the list, one item per line.
        /// </summary>
        public void OutputLista(List<string> Lista)
        {
	  TextWriter streamFiscal = new StreamWriter(settings.OutFile);
	  foreach (string line in Lista)
                {
                    streamFiscal.WriteLine(line);
                }
                streamFiscal.Close();
        }

        /// <summary>
        /// Unlike the Fill methods, this keeps the first line. An empty file gives an empty list.
        /// </summary>
        public List<string> CitesteFisierInLista(string fisier)
        {
            List<string> listaComenzi = new List<string>();
            TextReader streamComenzi = new StreamReader(fisier);
            while (streamComenzi.Peek() >= 0)
            {
                listaComenzi.Add(streamComenzi.ReadLine());
            }
            streamComenzi.Close();
            return listaComenzi;
        }

        public List<TLiniiTranz> FillLiniiTranz(string fisier)
        {
            List<TLiniiTranz> liniiTranz = new List<TLiniiTranz>();
            TextReader streamComenzi = new StreamReader(fisier);
            string citire;
            string Discount = "";
            int linie = 0;

            // On this model a line has eight fields, including ROADTAX and DISCSIGN, which the
            // other branch never sets.
            if (settings.Model == "FP-550")
            {
                while (streamComenzi.Peek() >= 0)
                {
                    citire = streamComenzi.ReadLine();

                    if (linie != 0)
                    {
                        liniiTranz.Add(new TLiniiTranz
                        {
                              PRODNAME = SplitString(citire, 0, ',').Replace("\"", "")
                            , VAT = SplitString(citire, 1, ',').Replace("\"", "")
                            , PRICESIGN = SplitString(citire, 2, ',').Replace("\"", "")
                            , UNITPRICE = SplitString(citire, 3, ',').Replace("\"", "")
                            , QTY = SplitString(citire, 4, ',').Replace("\"", "")
                            , ROADTAX = SplitString(citire, 5, ',').Replace("\"", "")
                            , DISCSIGN = SplitString(citire, 6, ',').Replace("\"", "")
                            , DISCOUNT = SplitString(citire, 7, ',').Replace("\"", "")
                        });
                    }
                    linie++;
                }
            }
            else
            {
                while (streamComenzi.Peek() >= 0)
                {

                    citire = streamComenzi.ReadLine();
                    if (linie != 0)
                    {
                        // SplitString throws IndexOutOfRangeException when the line has no ';'.
                        // The catch turns that into an empty Discount, which selects the plain
                        // six-field layout below.
                        try
                        {
                            Discount = SplitString(citire, 1, ';').Replace("\"", "");
                        }
                        catch
                        {
                            Discount = "";
                        }
                        if (Discount == "")
                        {
                            liniiTranz.Add(new TLiniiTranz
                            {
                                PRODNAME = SplitString(citire, 0, ',').Replace("\"", "")
                                , VAT = SplitString(citire, 1, ',').Replace("\"", "")
                                , PRICESIGN = SplitString(citire, 2, ',').Replace("\"", "")
                                , UNITPRICE = SplitString(citire, 3, ',').Replace("\"", "")
                                , QTY = SplitString(citire, 4, ',').Replace("\"", "")
                                , DISCOUNT = SplitString(citire, 5, ',').Replace("\"", "")
                            });
                        }
                        else
                        {
                            // The text after ';' becomes DISCABS and DISCOUNT is left unset. QTY
                            // is the part of the fifth comma field before the ';'.
                            liniiTranz.Add(new TLiniiTranz
                            {
                                PRODNAME = SplitString(citire, 0, ',').Replace("\"", "")
                                , VAT = SplitString(citire, 1, ',').Replace("\"", "")
                                , PRICESIGN = SplitString(citire, 2, ',').Replace("\"", "")
                                , UNITPRICE = SplitString(citire, 3, ',').Replace("\"", "")
                                , QTY = SplitString(SplitString(citire, 4, ','), 0, ';').Replace("\"", "")
                                , DISCABS = SplitString(citire, 1, ';').Replace("\"", "")
                            });
                        }
                    }
                    linie++;
                }
            }
            streamComenzi.Close();

            return liniiTranz;
        }

        /// <summary>
        /// Only the first two-character sequence backslash-n in PRODNAME is turned into a line
        /// feed. The result starts with name, tab, VAT, sign and price run together, so name "Pr",
        /// VAT "1", no sign, price "5.00" and QTY "2" give "Pr\t15.00*2".
        /// </summary>
        public string LinieTranzPrelucrata(TLiniiTranz linieTranz)
        {
            string rez;
            char delimitator = '\t';
            char RC = (char)10;

            Int32 positionRC = linieTranz.PRODNAME.IndexOf("\\n");
            if (positionRC != -1)
            {
                linieTranz.PRODNAME = linieTranz.PRODNAME.Substring(0, positionRC) + RC + linieTranz.PRODNAME.Substring(positionRC + 2);
            }

            rez = linieTranz.PRODNAME
                + delimitator
                + linieTranz.VAT
                + linieTranz.PRICESIGN
                + linieTranz.UNITPRICE;
            if (linieTranz.QTY.Length > 0) rez = rez + "*" + linieTranz.QTY;
            if (settings.Model=="FP-550")
            {
                // On this model ROADTAX follows '#' and the signed discount follows ','. For
                // example, DISCSIGN "-" and DISCOUNT "10" append ",-10".
                if (linieTranz.ROADTAX.Length > 0) rez = rez + "#" + linieTranz.ROADTAX;
                if (linieTranz.DISCOUNT.Length > 0) rez = rez + "," + linieTranz.DISCSIGN + linieTranz.DISCOUNT;
            }
            else
            {
                if (linieTranz.DISCOUNT.Length > 0)
                {
                    // On other models a discount of zero is left out. Both discounts may have
                    // decimals, written with '.'. DISCOUNT takes priority over DISCABS, and
                    // DISCABS is written after ';'.
                    if (Convert.ToDecimal(linieTranz.DISCOUNT, System.Globalization.CultureInfo.InvariantCulture) != 0) rez = rez + "," + linieTranz.DISCOUNT;
                }
                else if (linieTranz.DISCABS.Length > 0)
                    if (Convert.ToDecimal(linieTranz.DISCABS, System.Globalization.CultureInfo.InvariantCulture) != 0) rez = rez + ";" + linieTranz.DISCABS;
            }
            return rez;
        }

        /// <summary>
        /// The two leading digits are the Print and Display flags, so Print true and Display false
        /// give "10". With AMOUNTSIGN "-", AMOUNT "5" and DiscOnTotal false, the result is "10,-5".
        /// DiscOnTotal true uses ';' instead, and an empty AMOUNT leaves just the two flags.
        /// </summary>
        public string LiniePlataSubTotalPrelucrata(TPlatiTranz liniePlata, bool Print, bool Display, bool DiscOnTotal)
        {
            string rez;
            if (Print) rez = "1"; else rez = "0";
            if (Display) rez = rez + "1"; else rez = rez + "0";
            if (liniePlata.AMOUNT.Length > 0)
            {
                if (DiscOnTotal) rez = rez + ";"; else rez = rez + ",";
                if (liniePlata.AMOUNTSIGN.Length > 0) rez = rez + liniePlata.AMOUNTSIGN;
                rez = rez + liniePlata.AMOUNT;
            }
            return rez;
        }

        /// <summary>
        /// DESCR2, when present, goes on its own line after DESCR1, and the payment part follows a
        /// tab. For example, DESCR1 "Cash", no DESCR2, PAYTYPE "P", no sign and AMOUNT "10.00" give
        /// "Cash\tP10.00".
        /// </summary>
        public string LiniePlataPrelucrata(TPlatiTranz liniePlata)
        {
            string rez; 
            char delimitator = '\t';
            char RC = (char)10;

            rez = liniePlata.DESCR1;
            if (liniePlata.DESCR2.Length != 0) rez = rez + RC + liniePlata.DESCR2;
            rez = rez + delimitator;
            if (liniePlata.PAYTYPE.Length > 0) rez = rez + liniePlata.PAYTYPE;
            if (liniePlata.AMOUNTSIGN.Length > 0) rez = rez + liniePlata.AMOUNTSIGN; 
            rez = rez + liniePlata.AMOUNT;
            return rez;
        }

        /// <summary>
        /// Same header skip as FillLiniiTranz. Each later line must have at least five comma
        /// fields, or SplitString throws.
        /// </summary>
        public List<TPlatiTranz> FillPlatiTranz(string fisier)
        {
            List<TPlatiTranz> platiTranz = new List<TPlatiTranz>();
            TextReader streamComenzi = new StreamReader(fisier);
            string citire;

            int linie = 0;
            while (streamComenzi.Peek() >= 0)
            {
                citire = streamComenzi.ReadLine();

                if (linie != 0)
                {
                    platiTranz.Add(new TPlatiTranz
                    {
                         DESCR1 = SplitString(citire, 0, ',').Replace("\"", "")
                        ,DESCR2 = SplitString(citire, 1, ',').Replace("\"", "")
                        ,PAYTYPE = SplitString(citire, 2, ',').Replace("\"", "")
                        ,AMOUNTSIGN = SplitString(citire, 3, ',').Replace("\"", "")
                        ,AMOUNT = SplitString(citire, 4, ',').Replace("\"", "")
                    });
                }
                linie++;
            }
            streamComenzi.Close();

            return platiTranz;
        }

        /// <summary>
        /// APart is zero-based. An index past the last part throws IndexOutOfRangeException, which
        /// FillLiniiTranz catches to detect lines without ';'.
        /// </summary>
        public string SplitString(string AString, Int32 APart, Char ADelimitator)
        {
            string[] Parts = AString.Split(ADelimitator);
            return Parts[APart];
        }

        /// <summary>
        /// fp_log.txt is opened relative to the current directory. AppendMod false truncates the
        /// file before writing.
        /// </summary>
        public void ScrieLog(string Mesaj, Boolean AppendMod)
        {
            TextWriter streamLog = new StreamWriter("fp_log.txt", AppendMod);
            streamLog.WriteLine(Mesaj);
            streamLog.Close();
        }

        /// <summary>
        /// Writes to the same fp_log.txt as ScrieLog, one list item per line, so with AppendMod
        /// true the two methods' output interleaves in call order.
        /// </summary>
        public void ScrieLogStareImprimanta(List<string> Lista, Boolean AppendMod)
        {
            TextWriter streamLog = new StreamWriter("fp_log.txt", AppendMod);
            foreach (string line in Lista)
            {
                streamLog.WriteLine(line);
            }
            streamLog.Close();
        }

        /// <summary>
        /// FileMode.Create replaces any existing fiscal.dat. The Simple assembly style leaves
        /// assembly version details out of the stored type names.
        /// </summary>
        public void ScrieInFiscal(List<TComanda> Comanda)
        {
            FileStream s = new FileStream("fiscal.dat", FileMode.Create);
            BinaryFormatter b = new BinaryFormatter();
            b.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            b.Serialize(s, Comanda);
            s.Flush();
            s.Close();
        }

        /// <summary>
        /// FileMode.Open throws FileNotFoundException when fiscal.dat is absent. The binder must be
        /// set before Deserialize so that every type in the stream is checked.
        /// </summary>
        public List<TComanda> CitesteDinFiscal()
        {
            FileStream s = new FileStream("fiscal.dat", FileMode.Open);
            BinaryFormatter b = new BinaryFormatter();
            b.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
            b.Binder = new FiscalBinder();

            List<TComanda> Comanda = (List<TComanda>)b.Deserialize(s);

            s.Close();
            return Comanda;
        }

        /// <summary>
        /// Writes one line per command as number, parameter and executed flag, separated by ", ".
        /// Any exception is caught and dropped, so a failed write gives no error and can leave
        /// fiscal.txt partly written.
        /// </summary>
        public void ScrieFiscalText(List<TComanda> Lista)
        {
            try
            {
                TextWriter streamLog = new StreamWriter("fiscal.txt", false);
                foreach (TComanda Linie in Lista)
                {
                    streamLog.WriteLine(Linie.NR_COMANDA.ToString() + ", " + Linie.PARAMETRU + ", " + Linie.EXECUTAT.ToString());
                }
                streamLog.Close();
            }
            catch { }
        }

    }

    /// <summary>
    /// Deserialize calls BindToType for each type name in the stream. A name that resolves to no
    /// type, or to a type outside the list below, throws SerializationException, and the whole read
    /// fails.
    /// </summary>
    class FiscalBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type tip = Type.GetType(typeName + ", " + assemblyName, false);
            if (tip != null)
            {
                // Arrays are judged by their element type, so int[] passes as a primitive and
                // TComanda[] passes through the assembly check.
                Type baza = tip.IsArray ? tip.GetElementType() : tip;
                if (baza == typeof(List<TComanda>)
                    || baza.Assembly == typeof(TComanda).Assembly
                    || baza.IsPrimitive
                    || baza.IsEnum
                    || baza == typeof(string)
                    || baza == typeof(DateTime)
                    || baza == typeof(decimal))
                    return tip;
            }
            throw new SerializationException("Tip nepermis in fiscal.dat: " + typeName);
        }
    }

}
