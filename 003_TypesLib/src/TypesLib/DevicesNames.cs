/*
 * Holds display-name constants for device models, plus three small decimal wrappers (rebate, tax
 * and totaltax). Each wrapper stores a raw number and renders it through ToString, using localized
 * resource texts for reserved values. DataCollection tags tax and totaltax values with their own
 * field types, and its ToDbString writes a tax's raw Value rather than this rendering.
 */
using System;

namespace TypesLib
{
    /// <summary>
    /// As const fields these strings are copied into calling assemblies at compile time, so a
    /// changed value only reaches code rebuilt against this library.
    /// </summary>
    public class DevicesNames
    {
        public const string SOLEO = "Soleo";
        public const string SOLEOPLUS = "Soleo Plus";
        public const string SOLEOEPLUS = "Soleo E Plus";
        public const string SOLEOLANE = "Soleo LAN E";
        public const string PS4000E = "PS4000E";
        public const string PS4000E2 = "PS4000E 2.0";
        public const string PS3000NET = "PS3000 NET";
        public const string SENTOE = "Sento E";
        public const string SENTOE2 = "Sento E 2.0";
        public const string SENTOLANE = "Sento LAN E";
        public const string SENTOLANE2 = "Sento LAN E 2.0";
        public const string SENTOHU = "Sento";
        public const string SENTOGR = "Sento Greece";
        public const string SENTOBY = "Sento By";
        public const string SENTORO = "Sento Ro";
        public const string LUPO = "Lupo";
        public const string LUPOE = "Lupo E";
        public const string LUPOE3 = "Lupo E 3.0";
        public const string SENTOONLINE = "Sento Onlin";
        public const string MINIPOS = "MiniPos";
        public const string NANOE = "Nano E";
        public const string NANO = "Nano";
        public const string NANO3 = "Nano 3.0";
        public const string NANO4 = "Nano 4.0";
        public const string NANOONLINE = "Nano Online 1.0";
        public const string MALA = "Mała";
        public const string MALAE = "Mała Plus E";
        public const string MALAE3 = "Mała Plus E 3.0";
        public const string MALAPLUS = "Mała Plus";
        public const string MALAONLINE = "Mała Online 1.0";
        public const string Frigo = "Frigo";
        public const string Bravo = "Bravo";
        public const string TAXIE = "Taxi e";
        public const string Vega = "Vega Taxi E";
        public const string Vega2 = "Vega Taxi E 2.0";
        public const string TXE = "TXe / Interfejs Taxi";
        public const string TXEVEGA = "TXe + Vega Taxi E 2.0";
        public const string VegaOnline = "Vega Taxi Online 3.0";
    }


    public class rebate
    {
        private decimal value;

        public rebate(decimal val)
        {
            setValue(val);
        }

        public void setValue(decimal val)
        {
            value = val;
        }

        public decimal Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// -1 shows the Unused resource text. Any other value is read as hundredths and shown with
        /// two decimals: 1250 gives 12.50, with the current culture's decimal separator.
        /// </summary>
        public override String ToString()
        {
            if (value == new decimal(-1))
                return Properties.Resources.Unused;
            else
                return (value / 100).ToString("0.00");
        }

    }


    public class tax
    {
        private decimal value;
        public tax(decimal val)
        {
            setValue(val);
        }

        public void setValue(decimal val)
        {
            value = val;
        }

        public decimal Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// 9999, 9899, 65535 (0xffff) and 9997 map to resource texts. Other values are divided by
        /// 10000 and shown with the P format: 2300 becomes 0.23, shown as 23.00% or similar
        /// depending on the current culture's percent style.
        /// </summary>
        public override String ToString()
        {
            if (value == 9999)
                return Properties.Resources.Unused;
            else if (value == 9899 || value == 0xffff)
                return Properties.Resources.Dismissed;
            else if (value == 9997)
                return Properties.Resources.Invoice;
            else
                return (value / 10000).ToString("P");
        }

    }

    public class totaltax
    {
        private decimal value;

        public totaltax(decimal val)
        {
            setValue(val);
        }

        public void setValue(decimal val)
        {
            value = val;
        }

        public decimal Value
        {
            get { return value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Same rendering as rebate: -1 is Unused, and other values are hundredths shown with two
        /// decimals, so 705 gives 7.05.
        /// </summary>
        public override String ToString()
        {
            if (value == new decimal(-1))
                return Properties.Resources.Unused;
            else
                return (value / 100).ToString("0.00");
        }

    }
}
