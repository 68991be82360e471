using System.Threading;

namespace ServiceApp
{
    /// <summary>
    /// The link to the device (serial port, TCP/IP or hub) that the protocol threads read and write.
    /// </summary>
    public interface ICommunicationMedium
    {
        /// <summary>Set when bytes arrive; null when the medium gives no signal and must be polled.</summary>
        AutoResetEvent InputEvent { get; }

        int ReadByte();

        void Write(byte[] buffer, int offset, int count);

        /// <summary>Bytes waiting to be read.</summary>
        int BytesToRead { get; }

        bool IsOpen { get; }

        /// <summary>True for a network link, which stays open between sessions.</summary>
        bool isEthernet { get; }

        void Open();

        void Close();
    }
}
