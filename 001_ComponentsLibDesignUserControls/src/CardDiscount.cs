namespace ComponentsLib.DesignUserControls
{
    /// <summary>
    /// One row of the discount card table: the grid builds its columns from these properties, in
    /// this order.
    /// </summary>
    class CardDiscount
    {
        private int position;
        private int code;
        private double discount;

        public CardDiscount(int position, int code, double discount)
        {
            this.position = position;
            this.code = code;
            this.discount = discount;
        }

        public int Position
        {
            get { return position; }
        }

        public int Code
        {
            get { return code; }
        }

        public double Discount
        {
            get { return discount; }
            set { discount = value; }
        }
    }
}
