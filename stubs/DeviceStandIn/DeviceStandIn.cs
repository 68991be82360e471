// A plain stand-in for the fiscal cash register, not the device: it lets ServiceApp's TCP/IP medium
// and PacketService run against something on this machine. It listens on the loopback port given
// on its command line (DeviceStandIn.exe 5001) and answers the cash-register protocol as
// PacketService speaks it:
// - PC ENQ, device ACK; each PC frame (STX, type, fields, ETX, four hex digits of the checksum) is
//   answered ACK, or NAK when its checksum is wrong; PC EOT ends the PC's part.
// - A start frame ('S') opens a packet: its first 4 bytes are the packet ID (DataPacketName, a
//   one-character ID padded with spaces), the next byte is the Type, '1' or '2' for a write (as
//   ControlsDataExchange sends them), anything else for a read.
// - The data frames of a write ('D', packet ID, fields) are kept per packet ID, replacing what an
//   earlier write of that ID left. After a read's EOT the device sends ENQ, then on ACK each kept
//   frame (resent on NAK), then EOT, and waits for the PC's EOT.
// - A read of a packet it keeps nothing of is answered RVI; after the PC's EOT the device sends an
//   "E" frame carrying ErrorCode NoRecordsError in the same way.
// With a second argument "taxi" (DeviceStandIn.exe 5001 taxi) it stands in for the taximeter
// instead (TaximeterStandIn) and answers the taxi protocol as PacketService's TaxiProtocolThread
// speaks it:
// - The PC sends frames with no ENQ: STX, a three-character packet ID, CR, each field followed by
//   CR, two upper-case hex digits of the XOR of every byte from STX to the last CR, ETX. The start
//   frame "100" has no checksum.
// - A frame other than "100" is a record: answered ACK (NAK when its checksum is wrong) and kept as
//   it came, per packet ID. A taxi write has no start frame or EOT, so a record whose ID is not that
//   of the frame before starts the records of its ID afresh.
// - The PC reads with "100" frames: DataID, its first field, names the packet, and Start, its third,
//   the record, counted from 0 (the program raises it in the frame for each next request). The
//   device answers with that record as it was written, or with EOT when it keeps no such record.
// The connection stays open between sessions; the records stay while the program runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DeviceStandIn
{
    public class CashRegisterStandIn
    {
        protected const byte STX = 2, ETX = 3, EOT = 4, ENQ = 5, ACK = 6, NAK = 0x15, ETB = 0x17, RVI = 0x40;

        /// <summary>The error code the "E" frame carries when a read asks for a packet with no records.</summary>
        public const string NoRecordsError = "01";

        readonly TcpListener listener;
        protected readonly Dictionary<string, List<byte[]>> records = new Dictionary<string, List<byte[]>>();

        public CashRegisterStandIn(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public static void Main(string[] args)
        {
            bool taxi = args.Length > 1 && args[1] == "taxi";
            CashRegisterStandIn device = taxi ? new TaximeterStandIn(int.Parse(args[0])) : new CashRegisterStandIn(int.Parse(args[0]));
            Console.WriteLine((taxi ? "Taximeter" : "Cash register") + " stand-in listening on 127.0.0.1:" + device.Port);
            device.Run();
        }

        /// <summary>Serves one connection after another until the listener is stopped.</summary>
        public void Run()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                using (client)
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception)
                    {
                        // the connection was closed
                    }
                }
            }
        }

        public void Stop()
        {
            listener.Stop();
        }

        protected virtual void Serve(Stream link)
        {
            bool session = false;
            string packetID = null;
            bool reading = false;
            List<byte[]> reply = null;
            HashSet<string> written = new HashSet<string>();

            int b;
            while ((b = link.ReadByte()) >= 0)
            {
                if (b == ENQ)
                {
                    session = true;
                    packetID = null;
                    reply = null;
                    written.Clear();
                    link.WriteByte(ACK);
                }
                else if (b == STX && session)
                {
                    List<byte> frame = ReadFrame(link);
                    if (frame == null)
                    {
                        link.WriteByte(NAK);
                    }
                    else if (frame[0] == 'S')
                    {
                        packetID = ReadID(frame, 1);
                        reading = frame.Count > 6 && frame[5] != '1' && frame[5] != '2';
                        if (reading && !records.ContainsKey(packetID))
                        {
                            reply = new List<byte[]> { Frame(Encoding.ASCII.GetBytes("E" + NoRecordsError)) };
                            link.WriteByte(RVI);
                        }
                        else
                        {
                            link.WriteByte(ACK);
                        }
                    }
                    else
                    {
                        if (frame[0] == 'D')
                        {
                            string id = ReadID(frame, 1);
                            if (written.Add(id))
                                records[id] = new List<byte[]>();
                            // The device sends the record back as the PC wrote it: 'D', the ID, the fields.
                            records[id].Add(Frame(frame.GetRange(0, frame.Count - 1).ToArray()));
                        }
                        link.WriteByte(ACK);
                    }
                }
                else if (b == EOT && session)
                {
                    session = false;
                    if (reply == null && reading && packetID != null)
                        reply = records[packetID];
                    if (reply == null)
                        link.WriteByte(EOT);
                    else
                        SendFrames(link, reply);
                    reply = null;
                    reading = false;
                }
            }
        }

        /// <summary>
        /// Reads the rest of a frame after STX and checks its checksum. Returns the bytes from the
        /// type up to and including ETX (or ETB), or null when the checksum is wrong.
        /// </summary>
        static List<byte> ReadFrame(Stream link)
        {
            List<byte> frame = new List<byte>();
            int b;
            do
            {
                b = link.ReadByte();
                if (b < 0)
                    throw new IOException("connection closed");
                frame.Add((byte)b);
            } while (b != ETX && b != ETB);
            byte[] sum = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                b = link.ReadByte();
                if (b < 0)
                    throw new IOException("connection closed");
                sum[i] = (byte)b;
            }
            if (Encoding.ASCII.GetString(sum).ToUpper() != Checksum(frame))
                return null;
            return frame;
        }

        /// <summary>An ID of 1 character, or of 4 when the second is '#'.</summary>
        static string ReadID(List<byte> frame, int start)
        {
            int length = (frame.Count > start + 4 && frame[start + 1] == '#') ? 4 : 1;
            return Encoding.ASCII.GetString(frame.GetRange(start, length).ToArray());
        }

        /// <summary>STX, the body, ETX, then the checksum over the body and ETX.</summary>
        static byte[] Frame(byte[] body)
        {
            List<byte> frame = new List<byte>(body);
            frame.Add(ETX);
            string sum = Checksum(frame);
            frame.Insert(0, STX);
            frame.AddRange(Encoding.ASCII.GetBytes(sum));
            return frame.ToArray();
        }

        /// <summary>Byte k is shifted left by k mod 9 and XOR-ed in, kept to 16 bits, as 4 upper-case hex digits.</summary>
        static string Checksum(List<byte> bytes)
        {
            int crc = 0;
            for (int k = 0; k < bytes.Count; k++)
                crc = (crc ^ (bytes[k] << (k % 9))) & 0xFFFF;
            return crc.ToString("X4");
        }

        /// <summary>
        /// The device's turn: ENQ, then each frame until the PC acknowledges it (NAK resends, up to
        /// 7 times), then EOT, and the PC's closing EOT. Any other answer ends the turn.
        /// </summary>
        static void SendFrames(Stream link, List<byte[]> frames)
        {
            link.WriteByte(ENQ);
            if (!WaitFor(link, ACK))
                return;
            foreach (byte[] frame in frames)
            {
                int answer;
                int tries = 0;
                do
                {
                    link.Write(frame, 0, frame.Length);
                    answer = link.ReadByte();
                } while (answer == NAK && ++tries < 8);
                if (answer != ACK)
                    return;
            }
            link.WriteByte(EOT);
            WaitFor(link, EOT);
        }

        static bool WaitFor(Stream link, byte expected)
        {
            int b;
            while ((b = link.ReadByte()) >= 0)
            {
                if (b == expected)
                    return true;
            }
            return false;
        }
    }

    /// <summary>The taximeter in the taxi protocol (started with "taxi" after the port): see the top of the file.</summary>
    public class TaximeterStandIn : CashRegisterStandIn
    {
        public TaximeterStandIn(int port) : base(port)
        {
        }

        protected override void Serve(Stream link)
        {
            string writing = null; // the ID of the records being written, null after a read
            int b;
            while ((b = link.ReadByte()) >= 0)
            {
                if (b != STX)
                    continue;
                List<byte> frame = new List<byte> { STX };
                do
                {
                    b = link.ReadByte();
                    if (b < 0)
                        throw new IOException("connection closed");
                    frame.Add((byte)b);
                } while (b != ETX);
                // The ID, the fields, and last what follows the last CR: the checksum ("" in "100").
                string[] parts = Encoding.ASCII.GetString(frame.ToArray(), 1, frame.Count - 2).Split('\r');
                string id = parts[0];
                if (id == "100")
                {
                    writing = null;
                    List<byte[]> kept;
                    int start;
                    if (parts.Length > 3 && records.TryGetValue(parts[1], out kept) && int.TryParse(parts[3], out start) && start >= 0 && start < kept.Count)
                        link.Write(kept[start], 0, kept[start].Length);
                    else
                        link.WriteByte(EOT);
                }
                else if (parts[parts.Length - 1] != Checksum(frame, frame.Count - 3))
                {
                    link.WriteByte(NAK);
                }
                else
                {
                    if (writing != id)
                        records[id] = new List<byte[]>();
                    writing = id;
                    records[id].Add(frame.ToArray());
                    link.WriteByte(ACK);
                }
            }
        }

        /// <summary>The XOR of the first count bytes (STX to the last CR), as 2 upper-case hex digits.</summary>
        static string Checksum(List<byte> frame, int count)
        {
            int xor = 0;
            for (int k = 0; k < count; k++)
                xor ^= frame[k];
            return xor.ToString("X2");
        }
    }
}
