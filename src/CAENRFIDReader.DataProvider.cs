/*
 * Implements the transport layer under the reader command set: it opens a TCP or serial
 * connection, writes command packets, and turns the received byte stream into packets filed by pid
 * for callers to collect. Received bytes arrive through the serial DataReceived handler or the
 * self-renewing TCP read callback. UpdateRawBuffer appends them to a shared raw buffer, optionally
 * runs the event-mode analyzer over it, and UpdateCache then cuts complete packets into
 * PacketCache, from which GetPacket takes them. Writes and pid allocation share m_tx_mutex; on the
 * receive side, wherever both locks are held, m_rx_mutex is taken before gb_rx_mutex. ForceAbort
 * switches both receive paths into a mode where bytes only feed a matcher for the abort reply,
 * then clears all receive state once it matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;

using com.renvolor.RFIDLibrary.Data;
using DateTimeHelper;

#pragma warning disable 0169
#pragma warning disable 0414

namespace com.renvolor.RFIDLibrary
{
    /// <summary>
    /// Provides additional Layer with RFID Command Set
    /// </summary>
    public partial class CAENRFIDReader : IDisposable
    {
        /// <summary>   (Immutable) the EPC command codes. </summary>
        protected internal enum Commands
        {
            /// <summary>
            /// Members are compared by value, not by declared position, so the order here, which is
            /// not strictly ascending, has no effect on the codes used.
            /// </summary>
            RAWREADID_COMMAND = 0x12,
            NEWRAWREADID_COMMAND = 0x13,
            ADDREADTRIGGER_COMMAND = 0x3F,
            ADDNOTIFYTRIGGER_COMMAND = 0x40,
            REMOVEREADTRIGGER_COMMAND = 0x41,
            REMOVENOTIFYTRIGGER_COMMAND = 0x42,
            ALLOCATETRIGGER_COMMAND = 0x49,
            DEALLOCATETRIGGER_COMMAND = 0x4A,
            ALLOCATECHANNEL_COMMAND = 0x53,
            DEALLOCATECHANNEL_COMMAND = 0x54,
            ADDSOURCETOCHANNEL_COMMAND = 0x5D,
            REMOVESOURCEFROMCHANNEL_COMMAND = 0x5E,
            ADDREADPOINT_COMMAND = 0x5F,
            REMOVEREADPOINT_COMMAND = 0x60,
            SETPOWER_COMMAND = 0x64,
            READTAG_COMMAND = 0x6E,
            WRITETAG_COMMAND = 0x6F,
            LOCKTAG_COMMAND = 0x70,
            SETMODULATION_COMMAND = 0x72,
            GETPOWER_COMMAND = 0x73,
            SETPROTOCOL_COMMAND = 0x74,
            CHECKREADPOINTSTATE = 0x76,
            CHECKSOURCEINCHANNEL_COMMAND = 0x77,
            CHECKREADPOINTINSOURCE_COMMAND = 0x78,
            GETPROTOCOL_COMMAND = 0x79,
            SETNETWORK_COMMAND = 0x7A,
            DE_SBCTRL_COMMAND = 0x7B,
            GETEXBIT_COMMAND = 0x7D,
            GETFWRELEASE_COMMAND = 0x7C,
            PROGRAMID_COMMAND = 0x7E,
            KILLTAG_COMMAND = 0x7F,
            RFONOFF_COMMAND = 0x80,
            GETMODULATION_COMMAND = 0x81,
            BLOCKWRITETAG_COMMAND = 0x82,
            SETRS232_COMMAND = 0x83,
             SETDATETIME_COMMAND = 0x84,
            GROUPSELUNSEL_COMMAND = 0x85,
            GETIO_COMMAND = 0x86,
            SETIO_COMMAND = 0x87,
            SETIODIRECTION_COMMAND = 0x88,
            GETIODIRECTION_COMMAND = 0x89,
            SETSOURCECONFIG_COMMAND = 0x8A,
            GETSOURCECONFIG_COMMAND = 0x8B,
            GETTRIGGERS_COMMAND = 0x8C,
            GETCHANNELS_COMMAND = 0x8D,
            CHECKSOURCEINTRIGGER_COMMAND = 0x8E,
            CHECKCHANNELINTRIGGER_COMMAND = 0x90,
            CHECKTRIGGERINCHANNEL_COMMAND = 0x8F,
            SETEVENTMODE_COMMAND = 0x91,
            GETEVENTMODE_COMMAND = 0x92,
            FIRMWAREUPGRADE_COMMAND = 0x93,
            EPC119PROGRAMID_COMMAND = 0x94,
            G2PROGRAMID_COMMAND = 0x95,
            G2READTAG_COMMAND = 0x96,
            G2WRITETAG_COMMAND = 0x97,
            G2LOCKTAG_COMMAND = 0x98,
            G2KILLTAG_COMMAND = 0x99,
            G2QUERYTAG_COMMAND = 0x9A,
            G2SETQ_COMMAND = 0x9B,
            G2GETQ_COMMAND = 0x9C,
            G2QUERYACK_COMMAND = 0x9D,
            GETREADERINFO_COMMAND = 0x9E,
            SETLBTMODE_COMMAND = 0x9F,
            GETLBTMODE_COMMAND = 0xA0,
            SETRFREGULATION_COMMAND = 0xA1,
            GETRFREGULATION_COMMAND = 0xA2,
            SETCHANNEL_COMMAND = 0xA3,
            GETCHANNEL_COMMAND = 0xA4,
            RESETSESSION_COMMAND = 0xA5,
            GETCHANNELDATA_COMMAND = 0xA7,
            G2CUSTOMCMD_COMMAND = 0xA8,
            GETCHANNELSTATUS_COMMAND = 0xA9,
            SETREADEROPTIONS_COMMAND = 0xAA,
            SETADMINPWD_COMMAND = 0xAC,
            LOGIN_COMMAND = 0xAD,
            LOGOUT_COMMAND = 0xAE,
            GETBUFFEREDDATA_COMMAND = 0xB0,
            G2LOCKBLOCKPERMABLOCK_COMMAND = 0xB1,
            G2READBLOCKPERMALOCK_COMMAND = 0xB2,
            CMD_SAVE_SETTINGS_COMMAND = 0xB3,
            MATCHRFIMPEDANCE_COMMAND = 0xB4,
            PRINTSCREEEN_COMMAND = 0xB5,
            GET_BATTERY_LEVEL_COMMAND = 0xB6,
            GET_BUFFERSIZE_COMMAND = 0xB7,
            CLEARBUFFER_COMMAND = 0xB8,
            UNTRACEABLE_COMMAND  = 0xB9,
            AUTHENTICATE_COMMAND = 0xBA,
            G2READBUFFER_COMMAND  = 0xBB,
            SETDAC_COMMAND = 0xBB,
            GETSENSOR_COMMAND = 0xBC,
            SETREADPOINTPOWER_COMMAND = 0xBD,
            GETREADPOINTPOWER_COMMAND = 0xBE,
            G2BLOCKWRITETAG_COMMAND = 0xBF,
            G2BLOCKPROGRAMID_COMMAND = 0xC0,
            GETNETWORK_COMMAND = 0xC1,
            CHARGEDEVICE_COMMAND = 0xC2,
        };

        /// <summary>   (Immutable) the AVP codes. </summary>
        protected internal enum AVPCommands
        {
            /// <summary>
            /// As with Commands, the declared order is not numeric order; each member's value is
            /// the code itself.
            /// </summary>
            AVP_TYPE_UNDEF = 0,
            AVP_COMMAND = 1,
            AVP_RESULT = 2,
            AVP_TIMESTAMP = 16,
            AVP_TAGIDLENGTH = 15,
            AVP_EVENTTYPE = 14,
            AVP_TAGID = 17,
            AVP_TAGTYPE = 18,
            AVP_TAG_VALUE = 77,
            AVP_TAGADDRESS = 78,
            AVP_LENGTH = 80,
            AVP_MODULATION = 81,
            AVP_GETPOWER = 82,
            AVP_VSWR = 83,
            AVP_PROTOCOL_NAME = 84,
            AVP_READPOINT_STATUS = 86,
            AVP_BOOLEAN = 87,
            AVP_IPADDRESS = 88,
            AVP_IPNETMASK = 89,
            AVP_IPGATEWAY = 90,
            AVP_DE_SBENA = 91,
            AVP_GETFWRELEASE = 92,
            AVP_EXBIT_STATUS = 93,
            AVP_EPCPWD = 94,
            AVP_RFONOFF = 95,
            AVP_BAUDRATE = 96,
            AVP_DATABIT = 97,
            AVP_STOPBITS = 98,
            AVP_PARITY = 99,
            AVP_FLOWCONTROL = 100,
            AVP_DATETIME = 101,
            AVP_SELUNSEL_OP = 102,
            AVP_BYTEMASK = 103,
            AVP_CONFIGPARAMETER = 106,
            AVP_IOREGISTER = 105,
            AVP_CONFIGVALUE = 107,
            AVP_READPOINT_NAME = 34,
            AVP_CHANNEL_NAME = 30,
            AVP_CHANNEL_ADDRESS = 31,
            AVP_TRIGGER_NAME = 32,
            AVP_TRIGGER_TYPE = 33,
            AVP_NUMBEROFTRIGGERS = 108,
            AVP_NUMBEROFCHANNELS = 109,
            AVP_EVENTMODE = 110,
            AVP_UPGRADETYPE = 111,
            AVP_UPGRADEARG = 112,
            AVP_MEMBANK = 113,
            AVP_PAYLOAD = 114,
            AVP_G2PWD = 115,
            AVP_G2NSI = 116,
            AVP_G2Q = 117,
            AVP_READERINFO = 118,
            AVP_RF_REGULATION = 119,
            AVP_RFCHANNEL = 120,
            AVP_SUBCMD = 121,
            AVP_RSSI = 122,
            AVP_OPTION = 123,
            AVP_XPC = 124,
            AVP_PC = 125,
            AVP_PHASE = 126,
            AVP_TERMINAL_TYPE = 127,
            AVP_BATTERY_LEVEL = 128,
            AVP_LONG_LENGTH = 129,
            AVP_LONG_ADDRESS = 130,
            AVP_UINT16 = 131,
            AVP_SETPOWER = 150,
            AVP_FREQUENCY = 132,
            AVP_SOURCE_NAME = 251,       
        };

        /// <summary>
        /// Handle low level communication
        /// </summary>
        private class DataProvider
        {
            /// <summary>
            /// Set true only after a TCP or serial connection has been fully opened, and back to
            /// false by Disconnect; ForceAbort throws while it is false.
            /// </summary>
            private bool m_is_connected = false;
            /// <summary>
            /// Chosen in Connect; SendPacket, sendAbortCode and Disconnect branch on it, and the
            /// USB case is stored as RS232.
            /// </summary>
            private CAENRFIDPort m_connection_type;
            private SerialPort m_serial_port = null;
            private TcpClient m_tcp_client = null;
            /// <summary>
            /// Next pid handed out by NextPid; reset to 0 by ResetDataProvider after a successful
            /// forced abort.
            /// </summary>
            private short m_pid = 0;

            // Serial Protocol
            byte[] global_rx_raw_buffer = null;
            /// <summary>
            /// Maps a pid to a FIFO of complete packets that UpdateCache has cut from the stream
            /// and GetPacket has not yet taken. A pid with no waiting packets has no entry at all.
            /// </summary>
            Dictionary<int, Queue> PacketCache = new Dictionary<int, Queue>();

            /// <summary>
            /// Serializes every write to the port or stream and the pid counter.
            /// System.Threading.Mutex is owned by a thread and re-entrant, so NextPid can be called
            /// by a thread that already holds it.
            /// </summary>
            Mutex m_tx_mutex = new Mutex();
            /// <summary>
            /// Guards PacketCache and the whole receive pipeline, so a reader in GetPacket never
            /// sees UpdateCache halfway through changing a queue.
            /// </summary>
            Mutex m_rx_mutex = new Mutex();

            // Mutex used to guard the global receive buffer
            Mutex gb_rx_mutex = new Mutex();
            /// <summary>
            /// Key under which UpdateCache files packets whose leading pid field is zero;
            /// SetInventoryPID sets it together with InventoryRPID.
            /// </summary>
            short InventoryWPID = 0;
            short InventoryRPID = 0;

            // These attributes are used to handle the AVP packets.
            Hashtable m_rx_packet_cache = new Hashtable();
            byte[] m_in_array = new byte[10];
            ByteBuffer m_in_tmp_buffer = new ByteBuffer();
            /// <summary>
            /// Scratch wrapper reused by UpdateCache to read shorts out of the raw buffer and to
            /// hold each packet it cuts out.
            /// </summary>
            ByteBuffer tmp_ByteBuffer = null;
            // TCP NetworkStream to read / write data
            private NetworkStream m_tcp_stream = null;
            // store bytes to be read over TCP
            private byte[] m_tcp_read_buffer = new byte[1024];

            /// <summary> True to enable, false to disable the EVENT mode. </summary>
            private bool m_isEventModeEnabled = false;

            // Mutexes used to regulate cross inter the ForceAbort function and the Serial Port Data listener.
            private Mutex m_enableForcedAbortMutex = new Mutex();
            /// <summary>
            /// Guards m_abortMatched and m_continuousDataStreaming, which the receive threads set
            /// and ForceAbort polls.
            /// </summary>
            private Mutex m_abortMatchedMutex = new Mutex();

            // Variable used to store AVP packet matching the abort pattern 
            private byte[] m_abort_avp_result = { 0x00, 0x00, 0x00, 0x08,
                                                  0x00, 0x02, 0x00, 0x00 };
            /// <summary>
            /// Number of leading bytes of m_abort_avp_result already matched across reads;
            /// ForceAbort sets it back to 0 when it finishes.
            /// </summary>
            private int m_abort_avp_result_index = 0;

            // True if the forced abort must be forced, false otherwise.
            private bool m_enableForceAbort = false;

            // True if the inventory continuous stream is interrupted by an abort command.
            private bool m_abortMatched = false;

            // True if there is a continuous inventory set and the reader is transmitting data
            private bool m_continuousDataStreaming = false;

            //EventMode Related
            private ConcurrentQueue<CAENRFIDEventModeEventArgs> m_evtModeQueue;
            /// <summary>
            /// Both the queue and this semaphore come from the constructor's caller and are only
            /// passed on to EventAnalyzer here.
            /// </summary>
            private SemaphoreSlim m_evtModeQueueSemaphore;
            private EventModeAnalyzer EventAnalyzer = new EventModeAnalyzer();

            /// <summary>
            /// Event mode can be changed later through EnableEventMode; the flag given here only
            /// sets its starting state.
            /// </summary>
            public DataProvider(bool evtModeEnabledOnConnect, ConcurrentQueue<CAENRFIDEventModeEventArgs> evtQueue, SemaphoreSlim evtQueueSem)
            {
                m_isEventModeEnabled = evtModeEnabledOnConnect;
                m_evtModeQueue = evtQueue;
                m_evtModeQueueSemaphore = evtQueueSem;
            }

            /// <summary>
            /// Throws away everything received and queued, and restarts pid numbering at 0, so that
            /// no leftover of the aborted stream is framed into a packet or returned by GetPacket.
            /// The event-mode flag and the connection are left as they are.
            /// </summary>
            private void ResetDataProvider()
            {
                PacketCache = new Dictionary<int, Queue>();
                m_rx_packet_cache = new Hashtable();
                m_pid = 0;
                global_rx_raw_buffer = null;
                // Recreated with HEADER_SIZE bytes rather than the 10 bytes the field starts with.
                m_in_array = new byte[HEADER_SIZE];
                m_in_tmp_buffer = new ByteBuffer();
                InventoryWPID = 0;
                InventoryRPID = 0;
                tmp_ByteBuffer = null;
            }

            /// <summary>   Enables object's internal management of the event mode. </summary>
            /// <param name="enable">   True to enable the event mode, false otherwise. </param>

            public void EnableEventMode(bool enable)
            {
                // Read by UpdateRawBuffer on each chunk of received bytes, so a change takes
                // effect from the next chunk.
                m_isEventModeEnabled = enable;
            }

            /// <summary>   The forced abort has matched the expected response. </summary>
            /// <returns>   True if abort match, false if not. </returns>

            private bool isAbortMatch()
            {
                // Reads the flag under its mutex so the value is consistent with what a receive
                // thread has just written.
                bool toReturn;

                m_abortMatchedMutex.WaitOne();
                toReturn = m_abortMatched;
                m_abortMatchedMutex.ReleaseMutex();
                return toReturn;
            }

            /// <summary>   Checks if the continuous inventory is currently active. </summary>
            /// <returns>   True if the continuous inventory is active, false if not. </returns>

            private bool isContinuousDataStreaming()
            {
                // Read-and-clear: it returns true at most once for each time a receive handler
                // sets the flag, so ForceAbort extends its deadline once per chunk of data that
                // arrives.
                bool toReturn;
                m_abortMatchedMutex.WaitOne();
                toReturn = m_continuousDataStreaming;
                m_continuousDataStreaming = false;
                m_abortMatchedMutex.ReleaseMutex();
                return toReturn;
            }

            /// <summary>
            /// Writes the single byte 0xAB straight to the stream or port, holding m_tx_mutex so it
            /// cannot land in the middle of a packet another thread is writing.
            /// </summary>
            private void sendAbortCode()
            {
                m_tx_mutex.WaitOne();
                try
                {
                    if (m_connection_type == CAENRFIDPort.CAENRFID_TCP)
                    {
                        m_tcp_stream.WriteByte(0xAB);
                    }
                    else
                    {
                        m_serial_port.Write(new byte[] { 0xAB }, 0, 1);
                    }
                }
                finally
                {
                    m_tx_mutex.ReleaseMutex();
                }
            }

            /// <summary>   Force a reader to exit from the continuous inventory mode. </summary>
            /// <param name="timeout">  Total wait time. </param>
            /// <returns>   True if it succeeds, false if it fails. </returns>

            public bool ForceAbort(long timeout)
            {
                // Calling this before a successful Connect throws a CAENRFIDException instead of
                // returning false.
                if (m_is_connected)
                {
                    // Once this flag is set, both receive handlers stop feeding the raw buffer and
                    // pass every byte to parseAbortStream instead.
                    m_enableForcedAbortMutex.WaitOne();
                    m_enableForceAbort = true;
                    m_enableForcedAbortMutex.ReleaseMutex();

                    // Clears any result left from an earlier abort before the abort byte is sent,
                    // so only a reply that arrives after this point can end the wait.
                    m_abortMatchedMutex.WaitOne();
                    m_continuousDataStreaming = false;
                    m_abortMatched = false;
                    m_abortMatchedMutex.ReleaseMutex();

                    sendAbortCode();

                    // The deadline is kept in whole Unix seconds and timeout is in milliseconds,
                    // truncated by integer division. For example, 2500 ms adds 2 seconds, and any
                    // timeout under 1000 ms adds 0, so the wait ends as soon as the clock moves to
                    // the next second.
                    long startTime = DateTimeHelperClass.FromDateTime2UnixSec(DateTime.Now) + (long)timeout / 1000;
                    while (true)
                    {
                        // The deadline has passed with no match; the streaming flag is cleared so
                        // a chunk that arrived at the last moment cannot be counted by a later
                        // call.
                        if (DateTimeHelperClass.FromDateTime2UnixSec(DateTime.Now) > startTime)
                        {
                            m_abortMatchedMutex.WaitOne();
                            m_continuousDataStreaming = false;
                            m_abortMatchedMutex.ReleaseMutex();
                            break;
                        }

                        // Success path: abort mode is switched off first, so that new bytes go
                        // back to the normal framing path, and then all receive state is cleared.
                        if (isAbortMatch())
                        {
                            m_enableForcedAbortMutex.WaitOne();
                            m_enableForceAbort = false;
                            m_enableForcedAbortMutex.ReleaseMutex();

                            m_abort_avp_result_index = 0;
                            // Drops the partial data and queued packets that were received before
                            // the abort took effect, and restarts pids at 0.
                            ResetDataProvider();
                            return true;
                        }

                        // While the reader is still streaming, each new chunk pushes the deadline
                        // back by the full timeout, so the timeout counts from the last data
                        // received and not from the start.
                        if (isContinuousDataStreaming())
                        {
                            startTime = DateTimeHelperClass.FromDateTime2UnixSec(DateTime.Now) + (long)timeout / 1000;
                        }

                        // Gives up the rest of the time slice so the receive threads can run; this
                        // is a busy wait, not a blocking wait.
                        Thread.Sleep(0);
                    }

                    // Timeout path: abort mode is switched off and the match position is reset,
                    // but the receive buffers are kept.
                    m_enableForcedAbortMutex.WaitOne();
                    m_enableForceAbort = false;
                    m_enableForcedAbortMutex.ReleaseMutex();

                    m_abort_avp_result_index = 0;
                    return false;
                }
                else
                {
                    throw new CAENRFIDException();
                }
            }

            /// <summary>
            /// TCP addresses take the form host or host:port; serial and USB addresses take the
            /// form port[:baud[:parity[:databits[:stopbits]]]]. Any failure to open the connection
            /// is reported as a CAENRFIDException.
            /// </summary>
            public void Connect(CAENRFIDPort connection_type, string address)
            {
                m_connection_type = connection_type;

                switch (m_connection_type)
                {
                    case CAENRFIDPort.CAENRFID_TCP:
                            try
                            {
                                // Used when the address has no ':' part, and also kept when the
                                // port text cannot be parsed, because a FormatException is only
                                // logged to the console.
                                int port = 1000;
                                try
                                { port = (address.Split(":".ToCharArray()).Length < 2) ? 1000 : int.Parse(address.Split(":".ToCharArray())[1]);
                                    if ((port < 1) && (port >= 65535))
                                    { throw new CAENRFIDException("Invalid TCP Port"); }
                                }
                                catch (FormatException)
                                { Console.WriteLine("Tcp port number format is invalid"); }

                                // Only the text before the first ':' is used as the host name.
                                m_tcp_client = new TcpClient(address.Split(":".ToCharArray())[0], port);
                                // Turns off Nagle's algorithm so that short command packets are
                                // sent at once instead of being held back to be combined with
                                // later writes.
                                m_tcp_client.NoDelay = true;
                                m_tcp_stream = m_tcp_client.GetStream();
                                // A write that blocks for 3000 ms throws an IOException, which
                                // SendPacket passes on to its caller.
                                m_tcp_stream.WriteTimeout = 3000;
                                // The flag is set before the first BeginRead, so bytes that arrive
                                // at once are handled by a provider that already counts as
                                // connected.
                                m_is_connected = true;

                                // start async TCP data Listener
                                m_tcp_stream.BeginRead(m_tcp_read_buffer, 0, m_tcp_read_buffer.Length, new AsyncCallback(TcpStreamReadCallBack), this);
                            }
                            catch
                            {
                                // The client and stream may still be null if the failure happened
                                // before they were created; the null-conditional calls skip them
                                // in that case.
                                try
                                {
                                    m_tcp_client?.Close();
                                    m_tcp_stream?.Close();
                                }
                                catch (Exception)
                                { throw new CAENRFIDException("com.renvolor.RFIDLibrary: IOException closing socket!"); }
                                throw new CAENRFIDException("@ Tcp Connect Failed");
                            }
                        break;
                    case CAENRFIDPort.CAENRFID_RS232:
                        int baudRate = 115200;
                        StopBits stopBits = StopBits.One;
                        int dataBits = 8;
                        Parity parity = Parity.None;
                        // The case labels fall through from the highest token count down to 1, so
                        // each field that is present overrides its default. For example,
                        // "COM3:9600:E:8:1" gives port COM3, 9600 baud, even parity, 8 data bits
                        // and one stop bit.
                        string[] tokens = address.Split(":".ToCharArray());

                        switch (tokens.Length)
                        {
                            case 5:
                                // A stop-bit value other than 1, 1.5 or 2 leaves the default of
                                // one stop bit. A value that is not a number makes Double.Parse
                                // throw outside the try block below, so that error is not wrapped
                                // in a CAENRFIDException.
                                if (Double.Parse(tokens[4]) == 1.0)
                                    stopBits = StopBits.One;
                                if (Double.Parse(tokens[4]) == 1.5)
                                    stopBits = StopBits.OnePointFive;
                                if (Double.Parse(tokens[4]) == 2.0)
                                    stopBits = StopBits.Two;
                                goto case 4;
                            case 4:
                                dataBits = Convert.ToInt32(tokens[3]);
                                goto case 3;
                            case 3:
                                // The parity letter is matched without regard to case; a letter
                                // not listed here leaves the default, None.
                                if (tokens[2].ToUpper().Equals("N"))
                                {
                                    parity = Parity.None;
                                }
                                if (tokens[2].ToUpper().Equals("E"))
                                {
                                    parity = Parity.Even;
                                }
                                if (tokens[2].ToUpper().Equals("M"))
                                {
                                    parity = Parity.Mark;
                                }
                                if (tokens[2].ToUpper().Equals("O"))
                                {
                                    parity = Parity.Odd;
                                }
                                if (tokens[2].ToUpper().Equals("S"))
                                {
                                    parity = Parity.Space;
                                }
                                goto case 2;
                            case 2:
                                baudRate = Convert.ToInt32(tokens[1]);
                                goto case 1;
                            case 1:
                                address = tokens[0];
                                break;
                            // With more than five fields, every field after the port name is
                            // ignored and all the defaults apply.
                            default:
                                address = tokens[0];
                                break;
                        }

                        try
                        {
                            // A name that contains "dev", as a device path such as /dev/ttyUSB0
                            // does, is kept as written because such paths can be case sensitive;
                            // any other name is upper-cased, so "com3" becomes "COM3".
                            string portName = (address.Trim().Contains("dev")) ? address.Trim() : address.Trim().ToUpper();
                            m_serial_port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
                            // The handler is attached before Open so that no bytes arriving right
                            // after the port opens are missed.
                            m_serial_port.DataReceived += new SerialDataReceivedEventHandler(OnSerialDataReceived);
                            m_serial_port.WriteTimeout = 3000;
                            m_serial_port.Open();
                            // With a threshold of 1, DataReceived fires as soon as any byte is
                            // waiting, so replies are framed without waiting for a larger batch.
                            m_serial_port.ReceivedBytesThreshold = 1;
                            // Stale bytes left in the driver's buffer and in the shared raw buffer
                            // are both discarded, so framing starts from the first byte of the new
                            // session.
                            m_serial_port.DiscardInBuffer();

                            gb_rx_mutex.WaitOne();
                            global_rx_raw_buffer = null;
                            gb_rx_mutex.ReleaseMutex();
                        }
                        catch (Exception)
                        {
                            throw new CAENRFIDException("@ Error while opening RS232 Port");
                        }

                        m_is_connected = true;
                        break;

                    case CAENRFIDPort.CAENRFID_USB:
                        // USB readers are CDC-ACM serial ports: the RS232 path serves them.
                        m_connection_type = CAENRFIDPort.CAENRFID_RS232;
                        goto case CAENRFIDPort.CAENRFID_RS232;
                }
            }

            public void Disconnect()
            {
                // Calling this when not connected does nothing.
                if (m_is_connected)
                {
                    switch (m_connection_type)
                    {
                        case CAENRFIDPort.CAENRFID_RS232:
                            m_serial_port.Close();
                            m_serial_port.Dispose();
                            m_is_connected = false;
                            break;

                        case CAENRFIDPort.CAENRFID_TCP:
                            try
                            {
                                // Closing the stream ends the pending asynchronous read, and the
                                // listener does not renew itself after that. If Close throws, the
                                // provider still counts as connected.
                                m_tcp_client.Close();
                                m_tcp_stream.Close();
                                m_is_connected = false;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Reader Busy");
                            }
                            break;
                    }
                }
            }

            /// <summary>
            /// Both ids are set to the same value; unsolicited packets with pid 0 are then filed
            /// under this key by UpdateCache.
            /// </summary>
            public void SetInventoryPID(short p)
            {
                InventoryWPID = p;
                InventoryRPID = p;
            }

            internal short getAVPPid()
            {
                // Returns the key that GetPacket must be given to collect the pid-0 packets
                // UpdateCache has filed.
                return InventoryWPID; 
            }
            /// <summary>
            /// Uses m_tx_mutex so that two senders never get the same pid. Each DataProvider keeps
            /// its own counter, and it wraps from 32767 to -32768.
            /// </summary>
            public short NextPid
            {
                get
                {
                    m_tx_mutex.WaitOne();

                    // The value before the increment is returned, so the first call after a reset
                    // returns 0.
                    var temp = m_pid;
                    m_pid = (short)(m_pid + 1);

                    m_tx_mutex.ReleaseMutex();
                    return temp;
                }
            }

            /// <summary>
            /// Returns false when a write fails, except on TCP, where an IOException (a write
            /// timeout or broken connection, for example) is thrown on to the caller. A connection
            /// type that was never set up also returns false.
            /// </summary>
            public bool SendPacket(ByteBuffer buff)
            {
                switch (m_connection_type)
                {
                    case CAENRFIDPort.CAENRFID_TCP:
                        buff.rewind();
                        try
                        {
                            m_tx_mutex.WaitOne();
                            // Writes capacity() bytes of the backing array, starting from offset
                            // 0.
                            m_tcp_stream.Write(buff.array(), 0, buff.capacity());
                            return true;
                        }
                        catch (IOException)
                        { throw; }
                        catch (Exception)
                        { return false; }
                        finally
                        {
                            m_tx_mutex.ReleaseMutex();
                        }

                    case CAENRFIDPort.CAENRFID_RS232:
                        buff.rewind();
                        try
                        {
                            m_tx_mutex.WaitOne();
                            byte[] b = buff.array();
                            int bl = b.Length;
                            // Before a multi-byte packet is written, unread bytes in the serial
                            // driver's input buffer are dropped so they cannot be framed together
                            // with the reply. A single-byte write, such as the abort byte, leaves
                            // pending input alone.
                            if (bl != 1)
                            {
                                m_serial_port.DiscardInBuffer();
                            }
                            m_serial_port.Write(b, 0, bl);
                        }
                        catch
                        {
                            return false;
                        }
                        finally
                        {
                            m_tx_mutex.ReleaseMutex();
                        }
                        return true;
                }
                return false;
            }

            /// <summary>
            /// Does not wait: it returns null at once when nothing is queued for the pid, and also
            /// when any error occurs. Packets for the same pid come out in the order UpdateCache
            /// queued them.
            /// </summary>
            public ByteBuffer GetPacket(short pid)
            {
                ByteBuffer b = null;
                Queue q = null;

                try
                {
                    m_rx_mutex.WaitOne();

                    if (PacketCache.TryGetValue(pid, out q))
                    {
                        b = (ByteBuffer)q.Dequeue();
                        if (q.Count == 0)
                        {
                            // An emptied queue is removed so that TryGetValue fails for that pid
                            // until a new packet arrives.
                            PacketCache.Remove(pid);
                        }
                        else { PacketCache[pid] = q; }
                    }
                }
                catch { return null; }
                finally
                {
                    m_rx_mutex.ReleaseMutex();
                }

                return b;
            }

            /// <summary>
            /// Drops any partial frame still waiting in the raw buffer; it holds only gb_rx_mutex,
            /// so PacketCache is left untouched.
            /// </summary>
            internal void clearGBuffer()
            {
                gb_rx_mutex.WaitOne();
                global_rx_raw_buffer = null;
                gb_rx_mutex.ReleaseMutex();
            }

            /// <summary>
            /// Appends the chunk to the shared raw buffer, runs the event analyzer over it when
            /// event mode is on, then frames whatever complete packets it now holds. The bytes are
            /// copied, so the caller may reuse rx_data as soon as this returns, which the TCP
            /// callback relies on.
            /// </summary>
            private void UpdateRawBuffer(byte[] rx_data, int rx_data_len)
            {
                int l;
                int dataIndex = 0;

                gb_rx_mutex.WaitOne();
                try
                {
                    // A null buffer means nothing is pending; the new buffer is then just a copy
                    // of this chunk.
                    if (global_rx_raw_buffer == null) { l = 0; }
                    else { l = global_rx_raw_buffer.Length; }

                    l += rx_data_len;

                    byte[] newBuffer = new byte[l];
                    if (l != rx_data_len)
                    {
                        Array.Copy(global_rx_raw_buffer, newBuffer, global_rx_raw_buffer.Length);
                        dataIndex = global_rx_raw_buffer.Length;
                    }

                    Array.Copy(rx_data, 0, newBuffer, dataIndex, rx_data_len);

                    global_rx_raw_buffer = new byte[newBuffer.Length];
                    Array.Copy(newBuffer, global_rx_raw_buffer, newBuffer.Length);

                    if (m_isEventModeEnabled)
                    {
                        try
                        {
                            int res = 0;
                            int prevFrameLen = 0, curFrameLen = 0;

                            prevFrameLen = global_rx_raw_buffer.Length;

                            // Analyze receives the offset to resume from and may shorten the
                            // buffer. The offset it returns is then moved back by the number of
                            // bytes removed. For example, if the buffer is 100 bytes long and
                            // Analyze returns 40 and leaves 70 bytes, the next call resumes at 40
                            // - 30 = 10. A return value of -1 ends the loop.
                            while(res != -1)
                            {
                                curFrameLen = global_rx_raw_buffer.Length;
                                res = EventAnalyzer.Analyze(res, ref global_rx_raw_buffer, m_evtModeQueue, m_evtModeQueueSemaphore);
                                if (res == -1)
                                    break;

                                prevFrameLen = global_rx_raw_buffer.Length;
                                res = res - (curFrameLen - prevFrameLen);
                            }
                       
                        }
                        catch (Exception ex)
                        {
                            // The exception propagates to the receive handler; the finally below
                            // still releases gb_rx_mutex.
                            throw ex;
                        }
                    }

                    // Framing runs after the event analyzer, so any bytes the analyzer removed are
                    // never filed as packets.
                    UpdateCache();
                }
                finally
                {
                    gb_rx_mutex.ReleaseMutex();
                }
            }

            /// <summary>
            /// Scans the raw buffer from the start and queues every complete packet it finds in
            /// PacketCache. A trailing incomplete packet is kept at the front of the buffer for the
            /// next chunk, and bytes that match neither frame layout are skipped one at a time. The
            /// caller must hold gb_rx_mutex.
            /// </summary>
            private void UpdateCache()
            {
                int index = 0;

                // Fewer than 7 bytes from index onward are never examined; they stay in the buffer
                // until more data arrives.
                while ((index + 6) < global_rx_raw_buffer.Length)
                {
                    // First layout: the bytes 00 01 at the start and 00 00 at offsets 4 and 5,
                    // with the total packet length stored in the short just before HEADER_SIZE.
                    if (global_rx_raw_buffer[index] == 0x00 && global_rx_raw_buffer[index + 1] == 0x01
                        && global_rx_raw_buffer[index + 4] == 0x00 && global_rx_raw_buffer[index + 5] == 0x00)
                    {
                        if ((index + HEADER_SIZE) < global_rx_raw_buffer.Length)
                        {
                            tmp_ByteBuffer = ByteBuffer.wrap(global_rx_raw_buffer);
                            tmp_ByteBuffer.position(index + HEADER_SIZE - 2);

                            short packet_len = tmp_ByteBuffer.getShort();
                            // A stored length of 0 is treated as a packet of 18 bytes.
                            if (packet_len == 0) packet_len = 18;

                            // A length shorter than the header cannot be a real packet, so the
                            // scan moves one byte forward and tries again.
                            if (packet_len < HEADER_SIZE)
                            {
                                ++index;
                                continue;
                            }

                            // The packet is not complete yet: the bytes already consumed are cut
                            // off so that the partial packet begins the buffer, and the scan stops
                            // until the next chunk arrives.
                            if (packet_len > (global_rx_raw_buffer.Length - index))
                            {
                                if (index != 0)
                                {
                                    byte[] tmp_buffer = new byte[global_rx_raw_buffer.Length - index];

                                    Array.Copy(global_rx_raw_buffer, index, tmp_buffer, 0, global_rx_raw_buffer.Length - index);

                                    global_rx_raw_buffer = new byte[tmp_buffer.Length];
                                    Array.Copy(tmp_buffer, 0, global_rx_raw_buffer, 0, tmp_buffer.Length);
                                }
                                return;
                            }
                            else
                            {
                                byte[] tmp_buffer = new byte[packet_len];
                                Array.Copy(global_rx_raw_buffer, index, tmp_buffer, 0, packet_len);

                                tmp_ByteBuffer = ByteBuffer.wrap(tmp_buffer);
                                tmp_ByteBuffer.position(2);
                                // The short at offset 2 of the packet is its pid and becomes the
                                // PacketCache key that GetPacket will be asked for.
                                short key = tmp_ByteBuffer.getShort();

                                // A reply whose pid still has one waiting in PacketCache, not
                                // yet read by GetPacket, is queued behind it.
                                Queue cache;
                                if (!PacketCache.TryGetValue(key, out cache))
                                    PacketCache.Add(key, cache = new Queue());
                                cache.Enqueue(tmp_ByteBuffer);

                                index += packet_len;
                            }
                        }
                        else
                        {
                            // Too few bytes to read the length field: the same trim as above is
                            // done, and the scan waits for more data.
                            if (index != 0)
                            {
                                byte[] tmp_buffer = new byte[global_rx_raw_buffer.Length - index];

                                Array.Copy(global_rx_raw_buffer, index, tmp_buffer, 0, global_rx_raw_buffer.Length - index);

                                global_rx_raw_buffer = new byte[tmp_buffer.Length];
                                Array.Copy(tmp_buffer, 0, global_rx_raw_buffer, 0, tmp_buffer.Length);
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Second layout: a zero pid short followed by a length short of at least
                        // 4. This is how the abort reply 00 00 00 08 00 02 00 00 is framed, as an
                        // 8-byte packet.
                        tmp_ByteBuffer = ByteBuffer.wrap(global_rx_raw_buffer);
                        tmp_ByteBuffer.position(index);

                        short pid = tmp_ByteBuffer.getShort();
                        short packet_length = tmp_ByteBuffer.getShort();

                        if (pid == 0x00 && packet_length >= 4)
                        {
                            if (packet_length > (global_rx_raw_buffer.Length - index))
                            {
                                if (index != 0)
                                {
                                    byte[] tmp_buffer = new byte[global_rx_raw_buffer.Length - index];

                                    Array.Copy(global_rx_raw_buffer, index, tmp_buffer, 0, global_rx_raw_buffer.Length - index);

                                    global_rx_raw_buffer = new byte[tmp_buffer.Length];
                                    Array.Copy(tmp_buffer, 0, global_rx_raw_buffer, 0, tmp_buffer.Length);
                                }
                                return;
                            }
                            else
                            {
                                byte[] tmp_buffer = new byte[packet_length];
                                Array.Copy(global_rx_raw_buffer, index, tmp_buffer, 0, packet_length);

                                tmp_ByteBuffer = ByteBuffer.wrap(tmp_buffer);
                                // Packets with pid 0 carry no key of their own, so they are filed
                                // under InventoryWPID, the key getAVPPid returns.
                                int key = InventoryWPID;

                                Queue cache;
                                if (!PacketCache.TryGetValue(key, out cache))
                                {
                                    cache = new Queue();
                                    cache.Enqueue(tmp_ByteBuffer);
                                    PacketCache.Add(key, cache);
                                }
                                else
                                {
                                    cache.Enqueue(tmp_ByteBuffer);
                                    PacketCache[key] = cache;
                                }

                                index += packet_length;
                            }
                        }
                        else
                        {
                            // Neither layout matches at this offset, so the scan moves one byte
                            // forward and tries to find a frame start there.
                            ++index;
                            continue;
                        }
                    }
                }

                // Removes the bytes consumed by whole packets or skipped, leaving only the
                // unexamined tail. For example, a 30-byte buffer holding one 24-byte packet keeps
                // its last 6 bytes.
                if (index != 0)
                {
                    byte[] tmp_buffer = new byte[global_rx_raw_buffer.Length - index];
                    Array.Copy(global_rx_raw_buffer, index, tmp_buffer, 0, global_rx_raw_buffer.Length - index);

                    global_rx_raw_buffer = new byte[tmp_buffer.Length];
                    Array.Copy(tmp_buffer, 0, global_rx_raw_buffer, 0, tmp_buffer.Length);
                }
            }

            /// <summary>
            /// Feeds the same 8 bytes as the abort reply through the normal receive path, taking
            /// the locks in the same order as the receive handlers. With fewer than 7 bytes pending
            /// ahead of them, they are framed by UpdateCache as one packet queued under
            /// InventoryWPID.
            /// </summary>
            public void EmulateAbort()
            {
                m_rx_mutex.WaitOne();
                try
                {
                    UpdateRawBuffer(new byte[] { 0x00, 0x00, 0x00, 0x08, 0x00, 0x02, 0x00, 0x00 }, 8);
                }
                finally
                {
                    m_rx_mutex.ReleaseMutex();
                }
            }

            /// <summary>
            /// Runs on the serial port's event thread. The abort flag is copied first, under its
            /// own mutex, so this chunk is routed consistently even if ForceAbort changes the flag
            /// while the handler runs.
            /// </summary>
            public void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs args)
            {
                byte[] rx_data = null;
                int rx_data_len = 0;
                bool isInAbortMode = false;

                m_enableForcedAbortMutex.WaitOne();
                isInAbortMode = m_enableForceAbort;
                m_enableForcedAbortMutex.ReleaseMutex();

                try
                {
                    m_rx_mutex.WaitOne();
                    // All bytes that are waiting are read in one go; an event that finds none does
                    // nothing.
                    rx_data_len = m_serial_port.BytesToRead;
                    if (rx_data_len != 0)
                    {
                        rx_data = new byte[rx_data_len];
                        m_serial_port.Read(rx_data, 0, rx_data_len);

                        // In abort mode the bytes go only to the pattern matcher and never reach
                        // the raw buffer, so the data still streaming before the abort reply is
                        // discarded. Setting the streaming flag makes ForceAbort push its deadline
                        // back.
                        if (isInAbortMode)
                        {
                            m_abortMatchedMutex.WaitOne();
                            m_continuousDataStreaming = true;
                            m_abortMatchedMutex.ReleaseMutex();

                            parseAbortStream(rx_data, rx_data_len, this);
                        }
                        else
                            UpdateRawBuffer(rx_data, rx_data_len);
                    }
                }
                finally
                {
                    m_rx_mutex.ReleaseMutex();
                }
            }

            /// <summary>
            /// Each completed read schedules the next one, which keeps the listener running. If
            /// CanRead is false, the reader closes the connection, or BeginRead throws, listening
            /// stops for good.
            /// </summary>
            public static void TcpStreamReadCallBack(IAsyncResult ar)
            {
                // m_rx_mutex is taken only on the normal path, and lockTaken is set only once it
                // is, so that finally releases it also when UpdateRawBuffer throws, and never
                // releases a mutex this thread did not take.
                bool lockTaken = false;
                // The provider comes in as the async state, since the method is static and is
                // re-registered with the same state after each read.
                DataProvider dataProvider = (DataProvider)ar.AsyncState;
                int numberOfBytesRead;
                bool isAbortActive = false;

                // The abort flag is copied before EndRead, so the whole chunk goes either to the
                // matcher or to the framing path.
                dataProvider.m_enableForcedAbortMutex.WaitOne();
                isAbortActive = dataProvider.m_enableForceAbort;
                dataProvider.m_enableForcedAbortMutex.ReleaseMutex();

                if (!dataProvider.m_tcp_stream.CanRead) return;
                try
                {
                    numberOfBytesRead = dataProvider.m_tcp_stream.EndRead(ar);
                    // A read of zero bytes means the reader closed the connection.
                    if (numberOfBytesRead == 0) return;

                    if (isAbortActive)
                    {
                        dataProvider.m_abortMatchedMutex.WaitOne();
                        dataProvider.m_continuousDataStreaming = true;
                        dataProvider.m_abortMatchedMutex.ReleaseMutex();

                        // The abort path does not take m_rx_mutex; the shared match position is
                        // changed only here and in OnSerialDataReceived.
                        parseAbortStream(dataProvider.m_tcp_read_buffer, numberOfBytesRead, dataProvider);
                    }
                    else
                    {
                        dataProvider.m_rx_mutex.WaitOne();
                        lockTaken = true;
                        // UpdateRawBuffer copies the bytes out of m_tcp_read_buffer before the
                        // next BeginRead below can overwrite that buffer.
                        dataProvider.UpdateRawBuffer(dataProvider.m_tcp_read_buffer, numberOfBytesRead);
                    }
                }
                catch { }
                finally
                {
                    if (lockTaken)
                    {
                        dataProvider.m_rx_mutex.ReleaseMutex();
                    }
                }
                try
                {
                    dataProvider.m_tcp_stream.BeginRead(dataProvider.m_tcp_read_buffer, 0,
                        dataProvider.m_tcp_read_buffer.Length, new AsyncCallback(TcpStreamReadCallBack), dataProvider);
                }
                catch { }
            }
            
            /// <summary>
            /// Walks the incoming bytes against the 8-byte abort reply pattern, keeping the match
            /// position in m_abort_avp_result_index so a pattern split across two reads still
            /// matches. A mismatching byte moves the position back to the longest start of the
            /// pattern that still ends on that byte, so a pattern that begins inside a broken
            /// partial match is found. Once the last byte matches, m_abortMatched is set and the
            /// rest of the chunk is dropped.
            /// </summary>
            private static void parseAbortStream(byte[] data, int numberOfBytesRead, DataProvider dp)
            { 
                // A match can only finish inside this chunk if the bytes before it matched at the
                // end of earlier chunks, since the position is carried over in the provider.
                for (int i = 0; i < numberOfBytesRead; ++i)
                {
                    if( data[i] == dp.m_abort_avp_result[dp.m_abort_avp_result_index] )
                    {
                        if( dp.m_abort_avp_result_index == (dp.m_abort_avp_result.Length - 1) )
                        {
                           dp.m_abortMatchedMutex.WaitOne(); 
                           dp.m_abortMatched = true;
                           dp.m_abortMatchedMutex.ReleaseMutex();
                           break;
                        }
                        else
                        {
                           ++dp.m_abort_avp_result_index; 
                        }
                    }
                    else
                    {
                        // For example, after 00 00 00 08 00 has matched, a 00 arrives instead of
                        // 02. The loop tries shorter lengths and stops at 2, because the pattern's
                        // first two bytes, 00 00, equal the 00 that followed the 08 plus the new
                        // 00, so matching resumes from position 2.
                        byte[] pattern = dp.m_abort_avp_result;
                        int matched = dp.m_abort_avp_result_index;
                        // For each candidate length, the new byte must equal the pattern byte at
                        // that length minus one, and the pattern's opening bytes must equal the
                        // most recent bytes of the broken partial match.
                        while (matched > 0 && !(data[i] == pattern[matched - 1]
                            && pattern.Take(matched - 1).SequenceEqual(pattern.Skip(dp.m_abort_avp_result_index - matched + 1).Take(matched - 1))))
                            --matched;
                        // When no shorter start fits, matched ends at 0 and the next byte is
                        // compared against the first byte of the pattern.
                        dp.m_abort_avp_result_index = matched;
                    }
                }
            }
        }
    }
}
