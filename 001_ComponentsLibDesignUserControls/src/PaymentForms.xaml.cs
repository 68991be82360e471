/*
 * Holds the values of one payment form: task, index, kind, name, flags and exchange rate, all set
 * through the constructor.
 */
using System;

namespace ComponentsLib.DesignUserControls
{
    internal class PaymentForm
    {
        private int task;
        private int index;
        private int kind;
        private String name; //name of payment form
        private int flags;
        /// <summary>
        /// Stored as text. No parsing happens here.
        /// </summary>
        private String exchangeRate;

        public int Task
        {
            get { return task; }
            set { task = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// Kind has only a getter, so it is fixed at construction, while the other properties can
        /// be changed later.
        /// </summary>
        public int Kind
        {
            get { return kind; }
        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        public String ExchangeRate
        {
            get { return exchangeRate; }
            set { exchangeRate = value; }
        }


        public PaymentForm(int task, int index, int kind, String name, int flags, String exchangeRate)
        {
            this.task = task;
            this.index = index;
            this.kind = kind;
            this.name = name;
            this.flags = flags;
            this.exchangeRate = exchangeRate;
        }
    }
}
