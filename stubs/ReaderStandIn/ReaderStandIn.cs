// Stand-in for the RFID reader device.
//
// This is not the device and not any reader software: it is a plain replacement, written from
// what the library in src/ sends and reads back, so that the library's code can run without the
// hardware. It listens on TCP (serial and USB reach it through socat), reads request packets,
// and answers each command from a small simulated state: the four logical sources with their
// read points and settings, the reader's settings and a field of EPC C1G2 tags.
//
// Wire format (big-endian), as the library writes and reads it:
//   request header: 80 01, pid, int 21336, total length
//   reply header:   00 01, pid, int 21336, total length
//   AVP:            00 00, size (6 + value bytes), type, value
// A reply echoes the command AVP (type 1), then the values in the order the library reads them,
// then the result AVP (type 2, short code). An error reply carries only the result AVP.

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ReaderStandIn
{
    /// <summary>
    /// Result codes the library maps to its error texts.
    /// </summary>
    public static class Status
    {
        public const short OK = 0;
        public const short InvalidSourceName = 104;
        public const short InvalidTime = 119;
        public const short BadReadPoint = 123;
        public const short InvalidCommand = 127;
        public const short BadParameterValue = 128;
        public const short InvalidParameter = 200;
        public const short TagNotPresent = 202;
        public const short BadTagAddress = 205;
        public const short TagLocked = 209;
        public const short Unsupported = 210;
        public const short KillTagError = 213;
        public const short InsufficientPrivileges = 216;
    }

    /// <summary>
    /// AVP types the library uses.
    /// </summary>
    public static class Avp
    {
        public const short COMMAND = 1;
        public const short RESULT = 2;
        public const short EVENTTYPE = 14;
        public const short TAGIDLENGTH = 15;
        public const short TIMESTAMP = 16;
        public const short TAGID = 17;
        public const short TAGTYPE = 18;
        public const short READPOINT_NAME = 34;
        public const short TAG_VALUE = 77;
        public const short TAGADDRESS = 78;
        public const short LENGTH = 80;
        public const short MODULATION = 81;
        public const short VSWR = 83;
        public const short PROTOCOL_NAME = 84;
        public const short READPOINT_STATUS = 86;
        public const short BOOLEAN = 87;
        public const short IPADDRESS = 88;
        public const short IPNETMASK = 89;
        public const short IPGATEWAY = 90;
        public const short RFONOFF = 95;
        public const short BAUDRATE = 96;
        public const short DATABIT = 97;
        public const short STOPBITS = 98;
        public const short PARITY = 99;
        public const short FLOWCONTROL = 100;
        public const short DATETIME = 101;
        public const short SELUNSEL_OP = 102;
        public const short BYTEMASK = 103;
        public const short IOREGISTER = 105;
        public const short CONFIGPARAMETER = 106;
        public const short CONFIGVALUE = 107;
        public const short EVENTMODE = 110;
        public const short MEMBANK = 113;
        public const short PAYLOAD = 114;
        public const short G2PWD = 115;
        public const short G2NSI = 116;
        public const short G2Q = 117;
        public const short RF_REGULATION = 119;
        public const short RFCHANNEL = 120;
        public const short SUBCMD = 121;
        public const short RSSI = 122;
        public const short OPTION = 123;
        public const short XPC = 124;
        public const short PC = 125;
        public const short PHASE = 126;
        public const short LONG_LENGTH = 129;
        public const short LONG_ADDRESS = 130;
        public const short UINT16 = 131;
        public const short FREQUENCY = 132;
        public const short SOURCE_NAME = 251;
    }

    /// <summary>
    /// A request packet: its pid, its command and its AVPs in the order they came. The library
    /// tells AVPs of one type apart by their position, so they are read in order: each read takes
    /// the next AVP of its type after the one read before.
    /// </summary>
    public class Request
    {
        public short Pid;
        public short Command;
        private readonly List<KeyValuePair<short, byte[]>> avps = new List<KeyValuePair<short, byte[]>>();
        private int next;

        /// <summary>
        /// Thrown when a request lacks an AVP the command needs.
        /// </summary>
        public class MissingAvp : Exception
        {
            public MissingAvp(short type) : base("missing AVP " + type) { }
        }

        public static Request Parse(byte[] packet)
        {
            Request request = new Request();
            request.Pid = ReadShort(packet, 2);
            int position = 10;
            while (position + 6 <= packet.Length)
            {
                int size = (ushort)ReadShort(packet, position + 2);
                short type = ReadShort(packet, position + 4);
                if (size < 6 || position + size > packet.Length)
                    break;
                byte[] value = new byte[size - 6];
                Array.Copy(packet, position + 6, value, 0, value.Length);
                if (type == Avp.COMMAND && request.avps.Count == 0)
                    request.Command = ReadShort(value, 0);
                else
                    request.avps.Add(new KeyValuePair<short, byte[]>(type, value));
                position += size;
            }
            return request;
        }

        /// <summary>
        /// True when an AVP of this type is still ahead.
        /// </summary>
        public bool Has(short type)
        {
            return Find(type) >= 0;
        }

        /// <summary>
        /// True when the very next AVP is of this type: an optional AVP that sits in its place.
        /// </summary>
        public bool NextIs(short type)
        {
            return next < avps.Count && avps[next].Key == type;
        }

        /// <summary>
        /// Takes the next AVP of this type.
        /// </summary>
        public byte[] Data(short type)
        {
            int index = Find(type);
            if (index < 0)
                throw new MissingAvp(type);
            next = index + 1;
            return avps[index].Value;
        }

        public short Short(short type)
        {
            return ReadShort(Data(type), 0);
        }

        public int Int(short type)
        {
            return ReadInt(Data(type), 0);
        }

        /// <summary>
        /// A string AVP carries a trailing zero byte.
        /// </summary>
        public string String(short type)
        {
            byte[] value = Data(type);
            int length = Array.IndexOf(value, (byte)0);
            return Encoding.UTF8.GetString(value, 0, length < 0 ? value.Length : length);
        }

        private int Find(short type)
        {
            for (int i = next; i < avps.Count; i++)
                if (avps[i].Key == type)
                    return i;
            return -1;
        }

        public static short ReadShort(byte[] data, int offset)
        {
            return (short)(data[offset] << 8 | data[offset + 1]);
        }

        public static int ReadInt(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }

    /// <summary>
    /// Builds the AVPs of a reply and the reply packet around them. A streamed reply (Stream set)
    /// is a packet with the command alone, then each chunk on its own, then the result AVP.
    /// </summary>
    public class Reply
    {
        private readonly MemoryStream values = new MemoryStream();
        public List<byte[]> Stream;
        // A continuous stream: the packet carries the command alone, then this gives the records
        // of each cycle until the abort code.
        public Func<List<byte[]>> Cycle;

        public Reply Add(byte[] chunk)
        {
            values.Write(chunk, 0, chunk.Length);
            return this;
        }

        public Reply Data(short type, byte[] value)
        {
            return Add(Chunk(type, value));
        }

        public Reply Short(short type, short value)
        {
            return Add(Chunk(type, value));
        }

        public Reply Int(short type, int value)
        {
            return Add(Chunk(type, value));
        }

        public Reply String(short type, string value)
        {
            return Add(Chunk(type, value));
        }

        /// <summary>
        /// One AVP on its own: 00 00, size, type, value.
        /// </summary>
        public static byte[] Chunk(short type, byte[] value)
        {
            byte[] avp = new byte[6 + value.Length];
            Array.Copy(Bytes((short)avp.Length), 0, avp, 2, 2);
            Array.Copy(Bytes(type), 0, avp, 4, 2);
            Array.Copy(value, 0, avp, 6, value.Length);
            return avp;
        }

        public static byte[] Chunk(short type, short value)
        {
            return Chunk(type, Bytes(value));
        }

        public static byte[] Chunk(short type, int value)
        {
            return Chunk(type, Bytes(value));
        }

        /// <summary>
        /// A string AVP carries a trailing zero byte.
        /// </summary>
        public static byte[] Chunk(short type, string value)
        {
            byte[] text = Encoding.ASCII.GetBytes(value);
            byte[] withZero = new byte[text.Length + 1];
            Array.Copy(text, withZero, text.Length);
            return Chunk(type, withZero);
        }

        /// <summary>
        /// The reply: header, the command echoed, the values unless the status is an error, then
        /// the result AVP. A streamed reply is the header and command alone, followed by the
        /// chunks and the result AVP, or by the cycles of a continuous stream.
        /// </summary>
        public byte[] Packet(short pid, short command, short status)
        {
            bool streamed = Stream != null || Cycle != null && status == Status.OK;
            MemoryStream packet = new MemoryStream();
            packet.Write(Bytes((short)1), 0, 2);
            packet.Write(Bytes(pid), 0, 2);
            packet.Write(Bytes(21336), 0, 4);
            packet.Write(Bytes((short)0), 0, 2);
            byte[] avp = Chunk(Avp.COMMAND, command);
            packet.Write(avp, 0, avp.Length);
            if (!streamed)
            {
                if (status == Status.OK)
                    values.WriteTo(packet);
                packet.Write(Result(status), 0, 8);
            }
            byte[] bytes = packet.ToArray();
            Array.Copy(Bytes((short)bytes.Length), 0, bytes, 8, 2);
            if (Stream == null)
                return bytes;
            MemoryStream all = new MemoryStream();
            all.Write(bytes, 0, bytes.Length);
            foreach (byte[] chunk in Stream)
                all.Write(chunk, 0, chunk.Length);
            all.Write(Result(status), 0, 8);
            return all.ToArray();
        }

        public static byte[] Result(short status)
        {
            return Chunk(Avp.RESULT, status);
        }

        public static byte[] Bytes(short value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        public static byte[] Bytes(int value)
        {
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }

    /// <summary>
    /// One client of the stand-in. Writes are serialised so that streamed chunks and event
    /// records never cut into a reply.
    /// </summary>
    public class Connection
    {
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly object writeLock = new object();

        public Connection(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        public NetworkStream Stream { get { return stream; } }

        private Thread streamThread;
        private volatile bool streaming;

        /// <summary>
        /// Sends the records of one inventory cycle after another until StopStream.
        /// </summary>
        public void StartStream(Func<List<byte[]>> cycle)
        {
            streaming = true;
            streamThread = new Thread(() =>
            {
                while (streaming)
                {
                    foreach (byte[] record in cycle())
                        if (streaming)
                            Send(record);
                    Thread.Sleep(20);
                }
            });
            streamThread.IsBackground = true;
            streamThread.Start();
        }

        /// <summary>
        /// Stops a running stream after the record it is sending; false when none was running.
        /// </summary>
        public bool StopStream()
        {
            if (streamThread == null)
                return false;
            streaming = false;
            streamThread.Join();
            streamThread = null;
            return true;
        }

        public void Send(byte[] bytes)
        {
            lock (writeLock)
            {
                try
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception)
                {
                    // The client has gone; its read loop ends on its own.
                }
            }
        }

        public void Close()
        {
            streaming = false;
            client.Close();
        }
    }

    public partial class StandInReader : IDisposable
    {
        private delegate short Handler(Request request, Reply reply, Connection connection);

        private readonly TcpListener listener;
        private readonly List<Connection> connections = new List<Connection>();
        private readonly Dictionary<short, Handler> handlers = new Dictionary<short, Handler>();
        // Guards the simulated state: one command at a time changes or reads it.
        private readonly object state = new object();

        /// <summary>
        /// Starts listening at the address and port; port 0 takes a free port (see Port).
        /// </summary>
        public static StandInReader Start(string address, int port)
        {
            return new StandInReader(address, port);
        }

        private StandInReader(string address, int port)
        {
            InitSources();
            InitTags();
            handlers[0x13] = Inventory;
            handlers[0xB0] = GetBufferedData;
            handlers[0xB7] = GetBufferSize;
            handlers[0xB8] = ClearBuffer;
            handlers[0x96] = ReadTag;
            handlers[0x97] = WriteTag;
            handlers[0xBF] = BlockWriteTag;
            handlers[0xB1] = LockBlockPermalock;
            handlers[0xB2] = ReadBlockPermalock;
            handlers[0x98] = LockTag;
            handlers[0x99] = KillTag;
            handlers[0x95] = ProgramId;
            handlers[0xC0] = ProgramId;
            handlers[0x9A] = Query;
            handlers[0x9D] = QueryAck;
            handlers[0xB9] = Untraceable;
            handlers[0xBA] = Authenticate;
            handlers[0xA8] = Custom;
            handlers[0x91] = SetEventMode;
            handlers[0x72] = SetLinkProfile;
            handlers[0x74] = SetProtocol;
            handlers[0xA2] = GetRegulation;
            handlers[0xA1] = SetRegulation;
            handlers[0xA4] = GetChannel;
            handlers[0xA3] = SetChannel;
            handlers[0xA0] = GetLbtMode;
            handlers[0x9F] = SetLbtMode;
            handlers[0x80] = RfOnOff;
            handlers[0x9C] = GetQ;
            handlers[0x9B] = SetQ;
            handlers[0x76] = ReadPointStatus;
            handlers[0xB4] = MatchImpedance;
            handlers[0x7A] = SetNetwork;
            handlers[0xC1] = GetNetwork;
            handlers[0x83] = SetSerial;
            handlers[0x89] = GetIoDirection;
            handlers[0x88] = SetIoDirection;
            handlers[0x84] = SetDateTime;
            handlers[0xAA] = SetReaderOptions;
            handlers[0xAC] = SetAdminPassword;
            handlers[0xAD] = Login;
            handlers[0xAE] = Logout;
            handlers[0xC2] = ChargeDevice;
            handlers[0x5F] = (request, reply, connection) => ChangeReadPoint(request, true);
            handlers[0x60] = (request, reply, connection) => ChangeReadPoint(request, false);
            handlers[0x78] = CheckReadPointInSource;
            handlers[0x8A] = SetSourceConfig;
            handlers[0x8B] = GetSourceConfig;
            handlers[0xA5] = ResetSession;

            listener = new TcpListener(IPAddress.Parse(address), port);
            listener.Start();
            Thread accept = new Thread(AcceptLoop);
            accept.IsBackground = true;
            accept.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void Dispose()
        {
            listener.Stop();
            lock (connections)
            {
                foreach (Connection connection in connections)
                    connection.Close();
                connections.Clear();
            }
        }

        private void AcceptLoop()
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
                    return;
                }
                Connection connection = new Connection(client);
                lock (connections)
                    connections.Add(connection);
                Thread reader = new Thread(() => ReadLoop(connection));
                reader.IsBackground = true;
                reader.Start();
            }
        }

        /// <summary>
        /// Reads request packets until the client goes. A lone 0xAB byte is the abort code.
        /// </summary>
        private void ReadLoop(Connection connection)
        {
            byte[] header = new byte[10];
            try
            {
                while (true)
                {
                    int first = connection.Stream.ReadByte();
                    if (first < 0)
                        break;
                    if (first == 0xAB)
                    {
                        Abort(connection);
                        continue;
                    }
                    if (first != 0x80)
                        continue;
                    header[0] = (byte)first;
                    connection.Stream.ReadExactly(header, 1, 9);
                    int length = (ushort)Request.ReadShort(header, 8);
                    byte[] packet = new byte[Math.Max(length, 10)];
                    Array.Copy(header, packet, 10);
                    connection.Stream.ReadExactly(packet, 10, packet.Length - 10);
                    Handle(Request.Parse(packet), connection);
                }
            }
            catch (Exception)
            {
                // The client closed the connection.
            }
            lock (connections)
                connections.Remove(connection);
            lock (state)
                loggedIn.Remove(connection);
            connection.Close();
        }

        private void Handle(Request request, Connection connection)
        {
            Reply reply = new Reply();
            short status;
            Handler handler;
            if (!handlers.TryGetValue(request.Command, out handler))
                status = Status.InvalidCommand;
            else
            {
                try
                {
                    lock (state)
                        status = handler(request, reply, connection);
                }
                catch (Request.MissingAvp)
                {
                    status = Status.InvalidParameter;
                }
            }
            connection.Send(reply.Packet(request.Pid, request.Command, status));
            if (reply.Cycle != null && status == Status.OK)
                connection.StartStream(reply.Cycle);
        }

        /// <summary>
        /// The abort code stops a running inventory stream, which then ends with a bare result
        /// AVP. With nothing running there is nothing to answer.
        /// </summary>
        private void Abort(Connection connection)
        {
            if (connection.StopStream())
                connection.Send(Reply.Result(Status.OK));
        }

        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "127.0.0.1";
            int port = args.Length > 1 ? int.Parse(args[1]) : 1000;
            StandInReader standIn = Start(address, port);
            Console.WriteLine("Reader stand-in listening on " + address + ":" + standIn.Port);
            // Console lines press the reader's buttons: "trigger" or "power".
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "trigger")
                    standIn.PressTrigger();
                else if (line.Trim() == "power")
                    standIn.PressPower();
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
