/*
 * Wraps a decimal together with a precision that ToString uses as a power-of-ten divisor.
 */
using System;

namespace TypesLib {
    public class amount {
        private decimal value;      // .NET decimal type stores up to 29 significant digits//
        private int precision;

        public amount(decimal val) {
            // Precision defaults to 3.
            setValue(val, 3);
        }

        public amount(decimal val, int prec) {
            setValue(val, prec);
        }

        /// <summary>
        /// Keeps the current precision.
        /// </summary>
        public void setValue(decimal val) {
            this.value = val;
        }
        public void setValue(decimal val, int prec) {
            this.value = val;
            this.precision = prec;
        }

        public void setPrecision(int prec) {
            this.precision = prec;
        }

        public decimal Value {
            get { return value; }
            set { this.value = value; }
        }
        public override string ToString() {
            // For example, value 12345 with precision 3 is divided by 1000 and prints 12.345; the
            // format always shows three decimals, so 1234 with precision 2 prints 12.340.
            decimal expression = (decimal)Math.Pow(10, precision);
            return (value / expression).ToString("0.000");
        }

    }
}
