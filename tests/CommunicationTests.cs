using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DeviceStandIn;
using ServiceApp;
using TypesLib;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PacketServiceEvent and PacketService driven as CommunicationProgressWindow drives them, over a
    /// TCP medium to the cash register stand-in (or the taximeter stand-in).
    /// </summary>
    public class CommunicationTests : IDisposable
    {
        CashRegisterStandIn device;
        TestMedium medium;
        Dictionary<string, Packet> packets = new Dictionary<string, Packet>();
        PacketService.DeviceType deviceType = PacketService.DeviceType.CashRegister;

        public CommunicationTests()
        {
            // Show turns decimals into text with the current culture, so the expected values such
            // as "1.25" only match with '.' as the decimal separator.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Connect(new CashRegisterStandIn(0));
            Define("X_", "S", Field("DataPacketName", "str", "4"), Field("Type", "char", "1", value: "0"));
            // As the expected frames show, record 1 "Mleko" 1.25 becomes "001", "Mleko" padded to
            // 8 and "   125": 1.25 in hundredths, padded with spaces to 6.
            Define("A#17", "B", Field("Index", "int", "3"), Field("Name", "str", "8"), Field("Price", "curr", "6", "2"));
            Define("E_", "E", Field("ErrorCode", "str", "2"));
        }

        public void Dispose()
        {
            // The medium is closed first; Stop then makes AcceptTcpClient throw, so Run returns
            // and its background thread ends.
            medium.Close();
            device.Stop();
        }

        void Connect(CashRegisterStandIn standIn)
        {
            device = standIn;
            // The listener already listens from the constructor, so the medium can connect before
            // this thread reaches AcceptTcpClient; IsBackground keeps the accept loop from holding
            // the test process open.
            new Thread(device.Run) { IsBackground = true }.Start();
            medium = new TestMedium(ServiceApp.Properties.Settings.Default.IP, device.Port);
        }

        [Fact]
        public void WrittenRecordsAreFramedAndComeBackOnRead()
        {
            // The callback hands out one record per ACK, so both records go out before the EOT
            // that ends the write.
            Session write = Exchange(Start("A#17", '1'), CommunicationDir.OUT, Record(1, "Mleko", 1.25m), Record(2, "Chleb", 3.49m));
            Assert.Equal(CommunicationEvenType.EOT, write.End);
            string sent = Encoding.ASCII.GetString(medium.Written.ToArray());
            // Written holds only the program's bytes: ENQ, the start frame, the two data frames,
            // each with its four checksum digits, then EOT; the device's ACKs are not in it.
            Assert.Equal("\u0005\u0002SA#171\u00030445\u0002DA#17001Mleko      125\u00036052\u0002DA#17002Chleb      349\u00036FE8\u0004", sent);

            Session read = Exchange(Start("A#17", '0'), CommunicationDir.IN);
            Assert.Equal(CommunicationEvenType.EOT, read.End);
            Assert.Equal(new[] { "1 Mleko 1.25", "2 Chleb 3.49" }, read.Received.Select(Show));
        }

        [Fact]
        public void DeviceFrameWithBadChecksumIsAnsweredWithNak()
        {
            Exchange(Start("A#17", '1'), CommunicationDir.OUT, Record(7, "Woda", 0.99m));
            // Cleared so that only bytes written during the read are counted.
            medium.Written.Clear();
            // The first byte after the next ETX the program reads has its low bit flipped, so the
            // first checksum digit of the device's first frame is wrong.
            medium.CorruptNextChecksum = true;

            Session read = Exchange(Start("A#17", '0'), CommunicationDir.IN);
            Assert.Equal(1, medium.Written.Count(b => b == 0x15));
            Assert.Equal(new[] { "7 Woda 0.99" }, read.Received.Select(Show));
        }

        [Fact]
        public void DeviceErrorEndsInErrorPacketWithTheCode()
        {
            Session read = Exchange(Start("A#17", '0'), CommunicationDir.IN);
            Assert.Equal(CommunicationEvenType.ERROR_PACKET, read.End);
            Assert.Equal("ERROR", read.EndData.DataCollectionName);
            Assert.Equal(CashRegisterStandIn.NoRecordsError, read.EndData.Get("ErrorCode").Value);
            Assert.Empty(read.Received);
        }

        /// <summary>
        /// The taximeter's tax rates (packet 202) written and read back with TaxiProtocol on, as
        /// choosing "TXe / Interfejs Taxi" and the send and receive buttons set it up; the start
        /// packets are those ControlsDataExchange.BuildStartPacketTaxi builds.
        /// </summary>
        [Fact]
        public void TaximeterRatesAreWrittenAndReadBackInTheTaxiProtocol()
        {
            // These settings are static and seen by every test in the process, so they are saved
            // here and put back in the finally block.
            bool taxiProtocol = ServiceApp.Properties.Settings.Default.TaxiProtocol;
            string deviceName = GlobalSettings.selectedDeviceName;
            bool readFromTaxi = GlobalSettings.ReadFromTaxi;
            int startReadCount = GlobalSettings.startReadCount;
            try
            {
                ServiceApp.Properties.Settings.Default.TaxiProtocol = true;
                GlobalSettings.selectedDeviceName = "TXe / Interfejs Taxi";
                medium.Close();
                device.Stop();
                Connect(new TaximeterStandIn(0));
                // Replaces the three test definitions with the dictionary PacketsXMLReader
                // returns, which the 100 and 202 packets here come from.
                packets = new PacketsXMLReader().getPacketsDictionary();
                deviceType = PacketService.DeviceType.Taxi;
                string[] rates = { "2300", "0800", "0500", "9999", "9999", "9999", "9899" }; // as TaxRatesUC.GetValues gives them
                DataCollection record = new DataCollection("202");
                for (int i = 0; i < rates.Length; i++)
                    record.Add(((char)('A' + i)).ToString(), rates[i]);
                // Task and Action are set on the record, but the expected frame below carries only
                // the seven rates.
                record.Add("Task", 1);
                record.Add("Action", 1);

                GlobalSettings.ReadFromTaxi = false;
                // No ENQ and no start frame go out on a taxi write: Written holds only the record
                // frame.
                Session write = Exchange(TaxiStart("0"), CommunicationDir.OUT, record);
                Assert.Equal(CommunicationEvenType.EOT, write.End);
                // STX, the ID, each field ended by CR, the two-digit XOR checksum, ETX.
                Assert.Equal("\u0002202\r2300\r0800\r0500\r9999\r9999\r9999\r9899\r3F\u0003", Encoding.ASCII.GetString(medium.Written.ToArray()));

                medium.Written.Clear();
                GlobalSettings.ReadFromTaxi = true;
                GlobalSettings.startReadCount = 0;
                Session read = Exchange(TaxiStart(GlobalSettings.startReadCount++), CommunicationDir.IN);
                Assert.Equal(CommunicationEvenType.EOT, read.End);
                Assert.Equal("\u0002100\r202\r0\r0000\r0\r0\r\u0003\u0002100\r202\r0\r0001\r0\r0\r\u0003", Encoding.ASCII.GetString(medium.Written.ToArray()));
                // The rates come back as numbers, so the leading zeros of "0800" and "0500" are
                // dropped.
                Assert.Equal(new[] { "2300 800 500 9999 9999 9999 9899" }, read.Received.Select(r => string.Join(" ", "ABCDEFG".Select(f => ((tax)r.Get(f.ToString()).Value).Value))));
            }
            finally
            {
                ServiceApp.Properties.Settings.Default.TaxiProtocol = taxiProtocol;
                GlobalSettings.selectedDeviceName = deviceName;
                GlobalSettings.ReadFromTaxi = readFromTaxi;
                GlobalSettings.startReadCount = startReadCount;
            }
        }

        [Fact]
        public void FieldEncodings()
        {
            // padding: numbers with '0' before, text with spaces after; right-justified text with spaces before
            Assert.Equal("00042", Encode(Field("f", "int", "5"), 42));
            Assert.Equal("AB   ", Encode(Field("f", "str", "5"), "AB"));
            Assert.Equal("   AB", Encode(Field("f", "str", "5", "64"), "AB"));
            // Text longer than the field is cut to its length.
            Assert.Equal("ABCD", Encode(Field("f", "str", "4"), "ABCDEF"));
            // an empty value, interned or not, takes the field's default
            Assert.Equal("007", Encode(Field("f", "int", "3", value: "7"), string.Copy("")));
            // scaling: hundredths, thousands, and the Value as multiplier; zero padding; the sign
            Assert.Equal("  1234", Encode(Field("f", "curr", "6", "2"), 12.34m));
            // Flags 18 give the hundredths of flag 2 with '0' padding: 12.34 becomes "001234".
            Assert.Equal("001234", Encode(Field("f", "curr", "6", "18"), 12.34m));
            // Flag 4 scales by a thousand: 1.5 becomes 1500.
            Assert.Equal("  1500", Encode(Field("f", "curr", "6", "4"), 1.5m));
            // No flags, so the Value 10 is the multiplier: 12 becomes 120.
            Assert.Equal("   120", Encode(Field("f", "curr", "6", value: "10"), 12m));
            Assert.Equal(" -1234", Encode(Field("f", "curr", "6", "2"), -12.34m));
            Assert.Equal(-12.34m, Decode(Field("f", "curr", "6", "2"), " -1234"));
            // hex and bit flags, both ways
            Assert.Equal("00FF", Encode(Field("f", "int", "4", "128"), 255));
            Assert.Equal(255L, Decode(Field("f", "int", "4", "128"), "00FF"));
            // Flag 8192 writes bits: 5 becomes "101", padded to 8.
            Assert.Equal("00000101", Encode(Field("f", "int", "8", "8192"), 5));
            Assert.Equal(5L, Decode(Field("f", "int", "8", "8192"), "00000101"));
            // separators: <x>, <#decimal>, <#$hex>; a terminated field of variable size ends at it
            Assert.Equal("AB; ", Encode(Field("f", "str", "4", "256", separator: "<;>"), "AB"));
            // Flags 2304 give a field of variable size: "AB" ends at the separator with no
            // padding.
            Assert.Equal("AB;", Encode(Field("f", "str", "4", "2304", separator: "<#59>"), "AB"));
            Assert.Equal("42;", Encode(Field("f", "int", "4", "2304", separator: "<#$3B>"), 42));
            // Flag 2048 without a separator cannot be encoded, so the call reports failure and
            // Encode gives null.
            Assert.Null(Encode(Field("f", "int", "4", "2048"), 42));
        }

        [Fact]
        public void TextIsConvertedToTheDeviceCodePage()
        {
            PacketField name = Field("f", "str", "4");
            List<byte> raw = new List<byte>();
            string error = "";
            // With no code page given, the text goes out in IBM 852, as the expected bytes show,
            // and decodes back the same.
            Assert.True(PacketService.GetRawDataFromField(null, name, "Łódź", raw, ref error));
            Assert.Equal(Encoding.GetEncoding("ibm852").GetBytes("Łódź"), raw);
            Assert.Equal("Łódź", PacketService.parseObjectFromField(null, name, raw, null));

            raw.Clear();
            Assert.True(PacketService.GetRawDataFromField("windows-1250", name, "Łódź", raw, ref error));
            Assert.Equal(Encoding.GetEncoding(1250).GetBytes("Łódź"), raw);
        }

        static string Encode(PacketField field, object value)
        {
            List<byte> raw = new List<byte>();
            string error = "";
            // A failed encoding returns null, so a test can tell failure apart from empty output.
            if (!PacketService.GetRawDataFromField(null, field, value, raw, ref error))
                return null;
            return Encoding.ASCII.GetString(raw.ToArray());
        }

        static object Decode(PacketField field, string raw)
        {
            // The raw text is taken as ASCII bytes, so only ASCII encodings can be decoded through
            // this helper.
            return PacketService.parseObjectFromField(null, field, Encoding.ASCII.GetBytes(raw).ToList(), null);
        }

        static PacketField Field(string name, string type, string length, string flags = "", string value = "", string separator = "")
        {
            return new PacketField { Name = name, Type = type, Length = length, Flags = flags, Value = value, Separator = separator };
        }

        void Define(string id, string type, params PacketField[] fields)
        {
            Packet packet = new Packet(id) { PacketID = id, PacketType = type, FrameIDType = "FrameB" };
            foreach (PacketField field in fields)
                packet.addField(field);
            packets.Add(id, packet);
        }

        static DataCollection Start(string packetID, char type)
        {
            DataCollection start = new DataCollection("X_");
            start.Add("DataPacketName", packetID);
            start.Add("Type", type);
            return start;
        }

        /// <summary>The start packet "100" BuildStartPacketTaxi gives for 202 (Start is "0" on a write).</summary>
        static DataCollection TaxiStart(object start)
        {
            DataCollection packet = new DataCollection("100");
            packet.Add("DataID", "202");
            packet.Add("DataPacketName", "202");
            packet.Add("Type", '0');
            packet.Add("Start", start);
            packet.Add("Stop", '0');
            packet.Add("Mode", "0");
            return packet;
        }

        static DataCollection Record(int index, string name, decimal price)
        {
            DataCollection record = new DataCollection("A#17");
            record.Add("Index", index);
            record.Add("Name", name);
            record.Add("Price", price);
            return record;
        }

        static string Show(DataCollection record)
        {
            return record.Get("Index").Value + " " + record.Get("Name").Value.ToString().Trim() + " " + record.Get("Price").Value;
        }

        class Session
        {
            public List<DataCollection> Received = new List<DataCollection>();
            /// <summary>
            /// Set from the first event that is neither ACK nor DATA, such as EOT or ERROR_PACKET.
            /// </summary>
            public CommunicationEvenType End;
            public DataCollection EndData;
        }

        /// <summary>
        /// One transfer as CommunicationProgressWindow runs it: the start packet, then on each ACK
        /// the next record to send (null ends the sending), each DATA kept, until an event ends it.
        /// </summary>
        Session Exchange(DataCollection start, CommunicationDir dir, params DataCollection[] records)
        {
            Session session = new Session();
            // Records go out in the order given, one per ACK.
            Queue<DataCollection> feed = new Queue<DataCollection>(records);
            // The test thread waits on this collection for the event that ends the transfer.
            BlockingCollection<CommunicationEvenType> ended = new BlockingCollection<CommunicationEvenType>();
            using (PacketServiceEvent service = new PacketServiceEvent(packets, medium, deviceType, "A#17"))
            {
                service.CommunicationEvent = (sender, type, data, param) =>
                {
                    if (type == CommunicationEvenType.ACK)
                        return feed.Count > 0 ? feed.Dequeue() : null;
                    if (type == CommunicationEvenType.DATA)
                        session.Received.Add(data);
                    else
                    {
                        session.EndData = data;
                        ended.Add(type);
                    }
                    return null;
                };
                Assert.True(service.StartCommunication(start, dir));
                // Waits at most 30 seconds; if no ending event arrives, TryTake returns false and
                // the test fails.
                Assert.True(ended.TryTake(out session.End, 30000));
            }
            return session;
        }

        /// <summary>A TCP medium to the stand-in that records what the program writes and can spoil one checksum it reads.</summary>
        class TestMedium : ICommunicationMedium
        {
            readonly TcpClient client;
            readonly NetworkStream stream;
            public List<byte> Written = new List<byte>();
            public bool CorruptNextChecksum;
            bool corruptThis;

            public TestMedium(string host, int port)
            {
                client = new TcpClient(host, port);
                stream = client.GetStream();
            }

            public AutoResetEvent InputEvent { get { return null; } }

            public int ReadByte()
            {
                // A closed stream gives -1, which is passed on unchanged unless a flip is pending.
                int b = stream.ReadByte();
                if (corruptThis)
                {
                    corruptThis = false;
                    // Flips the low bit, so '6' becomes '7' and the checksum no longer matches.
                    return b ^ 1;
                }
                // Only the first ETX after CorruptNextChecksum is set arms the flip, which falls
                // on the byte after it.
                if (CorruptNextChecksum && b == 0x03)
                {
                    CorruptNextChecksum = false;
                    corruptThis = true;
                }
                return b;
            }

            public void Write(byte[] buffer, int offset, int count)
            {
                // Bytes are recorded before they are sent, so Written holds them even if the send
                // fails.
                lock (Written)
                    Written.AddRange(buffer.Skip(offset).Take(count));
                stream.Write(buffer, offset, count);
            }

            public int BytesToRead { get { return client.Available; } }
            public bool IsOpen { get { return client.Connected; } }
            public bool isEthernet { get { return true; } }
            public void Open() { }
            public void Close() { client.Close(); }
        }
    }
}
