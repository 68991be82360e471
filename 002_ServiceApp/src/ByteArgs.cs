/*
 * Event data holding two integers, a downloaded count and a total, each kept in a private field
 * behind a get/set property.
 */
using System;
namespace ServiceApp
{
    public class ByteArgs : EventArgs
    {
        private int _downloaded;
        private int _total;

        public int downloaded
        {
            get { return _downloaded; }
            set { _downloaded = value; }
        }

        public int total
        {
            get { return _total; }
            set { _total = value; }
        }

    }
}
