/*
 * Drives an RFID reader over a connection held by a DataProvider. Most methods build one request
 * in a fresh IOBuffer, send it, read one reply, and check that the reply's packet ID and command
 * code match before reading the status and any values. A status other than "Status_OK" becomes a
 * CAENRFIDException carrying that status text, and each transport or matching failure throws with
 * its own bracketed code. Connect must run first: it creates the DataProvider, and it starts a
 * background thread that passes event-mode records, queued through a shared queue and semaphore,
 * to CAENRFIDEventModeNotification. Inventories come in a blocking form and an event form; the
 * event form hands later work to an InventoryListener thread and lets only one such inventory
 * start at a time.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO.Ports;
using System.Threading;


namespace com.renvolor.RFIDLibrary
{
    /// <summary>
    /// Enumerating error source
    /// 
    /// </summary>
    public enum CAENRFIDErrorSource
    {
        /// <summary>
        /// OUTBOUND is fixed at 0, and INBOUND and LIBRARY take 1 and 2 by implicit numbering. A
        /// member inserted before LIBRARY would shift the numeric value of every member after it.
        /// </summary>
        OUTBOUND = 0,
        INBOUND,
        LIBRARY
    };

   
    public partial class CAENRFIDReader : IDisposable
    {
        /// <summary>
        /// Size of the packet header; GetPacket also sleeps this many milliseconds between polls.
        /// </summary>
        private const short HEADER_SIZE = 10;

        /// <summary>
        /// Longest string value read from a reply. The same 0x0100 word opens an event record,
        /// which is how EventModeAnalyzer tells such records apart.
        /// </summary>
        private const int MAX_CHAR_DESCRIPTION = 256;

        /// <summary>
        /// A one-shot inventory never asks for framed (2), continuous (4) or event-trigger (32)
        /// mode.
        /// </summary>
        private const ulong MASK_CONTINUOUS_FLAGS = ~(ulong)(CAENRFIDLogicalSource.InventoryFlag.FRAMED | CAENRFIDLogicalSource.InventoryFlag.CONTINUOUS | CAENRFIDLogicalSource.InventoryFlag.EVENT_TRIGGER);

        /// <summary>
        /// Assigned only by Connect, and used as the transport by every IOBuffer this class builds.
        /// It is null until Connect runs, which is why Disconnect tests it before use. Disconnect
        /// does not clear it, so it keeps pointing at the last provider.
        /// </summary>
        private DataProvider m_data_provider;
        /// <summary>
        /// Guards _inventory_in_progress. EventInventoryTag reads and writes that flag only while
        /// holding this mutex, always releasing it before doing any I/O.
        /// </summary>
        private Mutex _inventory_mutex = new Mutex();
        /// <summary>
        /// Set by EventInventoryTag when it claims the reader. That method clears it again on every
        /// path that starts no listener thread. Once a listener is running, this file leaves the
        /// flag set.
        /// </summary>
        private bool _inventory_in_progress = false;
        /// <summary>
        /// Passed to each new DataProvider in Connect, so the event mode last accepted by the
        /// reader carries over to a new connection. It changes only after the reader answers
        /// SETEVENTMODE with Status_OK.
        /// </summary>
        private bool isEventModeEnabled = false;
        /// <summary>
        /// The thread running inventoryListenerFunction.runThread for a continuous event inventory.
        /// Disconnect cancels the listener only while this thread is alive.
        /// </summary>
        private Thread threadInventoryListener;
        /// <summary>
        /// The listener object run by that thread. It is given the IOBuffer that carried the
        /// inventory request, and Disconnect stops it through CancelSync.
        /// </summary>
        private InventoryListener inventoryListenerFunction;

        // Event mode: DataProvider queues the records it finds, this thread hands them on.
        private Thread threadEventMode;
        /// <summary>
        /// The same semaphore object that Connect gives to DataProvider. The event thread waits on
        /// it once per record it takes from the queue. Disconnect releases it one extra time to
        /// wake that thread for shutdown.
        /// </summary>
        private SemaphoreSlim eventModeSemaphore;
        /// <summary>
        /// Volatile, so the event thread sees the false written by Disconnect as soon as the
        /// semaphore wakes it, without taking a lock.
        /// </summary>
        private volatile bool eventModeRunning;

        /// <summary>
        /// Raised for every pass of an event inventory.
        /// </summary>
        public event CAENRFIDEventHandler CAENRFIDEvent;

        /// <summary>
        /// Raised when an event inventory ends.
        /// </summary>
        public event CAENRFIDEventInventoryTagEndEventHandler CAENRFIDEventInventoryTagEndEvent;

        /// <summary>
        /// Raised for every event record the reader sends while event mode is on.
        /// </summary>
        public event CAENRFIDEventModeNotificationHandler CAENRFIDEventModeNotification;

        /// <summary>
        /// Does no work: the DataProvider, the connection and the event thread are all created by
        /// Connect.
        /// </summary>
        public CAENRFIDReader()
        {
        }

        /// <summary>
        /// Connects to the reader. The address is "host[:port]" for TCP and
        /// "port[:baud[:parity[:databits[:stopbits]]]]" for RS232 and USB.
        /// </summary>
        public void Connect(CAENRFIDPort ConnectionType, string Address)
        {
            // The queue and semaphore are local objects shared by two parties: the DataProvider,
            // which fills the queue, and the event thread below, which empties it. Neither party
            // reaches them through a field.
            ConcurrentQueue<CAENRFIDEventModeEventArgs> queue = new ConcurrentQueue<CAENRFIDEventModeEventArgs>();
            SemaphoreSlim semaphore = new SemaphoreSlim(0);

            // The current isEventModeEnabled value is passed in, so the new provider starts in the
            // mode last accepted by the reader. If the provider's Connect throws, this method
            // exits before the event thread exists, but m_data_provider already refers to the new
            // provider.
            m_data_provider = new DataProvider(isEventModeEnabled, queue, semaphore);
            m_data_provider.Connect(ConnectionType, Address);

            // Kept in a field only so that Disconnect can release it to stop the thread; the
            // lambda captures the local variable directly.
            eventModeSemaphore = semaphore;
            eventModeRunning = true;
            // The loop takes at most one record per wake of the semaphore. A wake that finds no
            // queued record simply waits again.
            threadEventMode = new Thread(() =>
            {
                CAENRFIDEventModeEventArgs notification;
                while (true)
                {
                    // Blocks until a record is signalled or Disconnect releases the semaphore for
                    // shutdown.
                    semaphore.Wait();
                    // Checked after every wake, so the single Release from Disconnect ends the
                    // loop even if records are still queued. Those remaining records are never
                    // delivered.
                    if (!eventModeRunning)
                        return;
                    // TryDequeue runs first, so a record is removed even when no handler is
                    // attached, and is then discarded. Handlers run on this background thread, one
                    // record at a time, with this reader as sender.
                    if (queue.TryDequeue(out notification) && CAENRFIDEventModeNotification != null)
                        CAENRFIDEventModeNotification(this, notification);
                }
            });
            // As a background thread, it does not keep the process alive if Disconnect is never
            // called.
            threadEventMode.IsBackground = true;
            threadEventMode.Start();
        }

        /// <summary>
        /// Stops a running event inventory listener and the event mode thread, then closes the
        /// connection.
        /// </summary>
        public void Disconnect()
        {
            // The listener is cancelled first, while the connection it was started on is still
            // open. Only then are the event thread and the connection shut down.
            if (threadInventoryListener != null && threadInventoryListener.IsAlive)
                inventoryListenerFunction.CancelSync();

            // Skipped when Connect never ran or the thread has already been stopped, so a second
            // Disconnect leaves the event thread alone.
            if (threadEventMode != null)
            {
                // The flag must be cleared before the Release. The thread checks it right after
                // waking. In the other order it could wake, still see true, find no record, and
                // wait forever, and the Join below would never return.
                eventModeRunning = false;
                eventModeSemaphore.Release();
                // Join waits for any handler still running on the event thread to return before
                // the connection is closed.
                threadEventMode.Join();
                threadEventMode = null;
            }

            // m_data_provider is never reset to null, so every call to Disconnect reaches the
            // provider's Disconnect, including repeated calls.
            if (m_data_provider != null)
                m_data_provider.Disconnect();
        }

        /// <summary>
        /// Same as Disconnect, so a using block stops the listener and event threads and closes the
        /// connection when it ends.
        /// </summary>
        public void Dispose()
        {
            Disconnect();
        }

        /// <summary>
        /// Returns the logical source with the given name.
        /// </summary>
        public CAENRFIDLogicalSource GetSource(string SourceName)
        {
            // Array.IndexOf returns -1 when no element equals the name. String equality is exact
            // and case-sensitive, so a name differing only in case is rejected.
            if (Array.IndexOf(_source_names, SourceName) < 0)
                throw new CAENRFIDException("@ Invalid Source Name");
            // A new CAENRFIDLogicalSource is built on every call. Two calls with the same name
            // give two distinct objects, both bound to this reader.
            return new CAENRFIDLogicalSource(this, SourceName);
        }

        /// <summary>
        /// Raises CAENRFIDEvent synchronously on the calling thread, and only when at least one
        /// handler is attached.
        /// </summary>
        private void fireCAENRFIDEvent(object Sender, CAENRFIDEventArgs Event)
        {
            if (CAENRFIDEvent != null)
                CAENRFIDEvent(Sender, Event);
        }

        /// <summary>
        /// Raises the inventory-end event synchronously on the calling thread, and only when a
        /// handler is attached.
        /// </summary>
        private void fireCAENRFIDEventInventoryTagEnd(object Sender, CAENRFIDEventInventoryTagEndEventArgs Event)
        {
            if (CAENRFIDEventInventoryTagEndEvent != null)
                CAENRFIDEventInventoryTagEndEvent(Sender, Event);
        }

       /// <summary>
        /// Configure the RF bit rate of the reader
        /// 
        /// </summary>
        public void SetBitRate(CAENRFIDBitRate BitRate) 
        {

            // packetLength starts at HEADER_SIZE and grows by the size each Add call reports, so
            // SetPacketLength receives the full size of header, command and AVPs. Every command in
            // this class builds its length the same way.
            short packetLength = HEADER_SIZE;
            IOBuffer commbuf = new IOBuffer(m_data_provider);
            short packetID;
            // Stays 1 for any value that none of the tests below matches, so an unlisted enum
            // value is sent as 1.
            short _bitRate = 1; //TX10RX40--

            // The three older names share codes 1 to 3 with the DSB_ASK_FM0 names below. For
            // example, TX40RX160 and DSB_ASK_FM0_TX40RX160 both send 3.
            if (BitRate == CAENRFIDBitRate.TX10RX40) 
                _bitRate = 1;
            if (BitRate == CAENRFIDBitRate.TX40RX40) 
                _bitRate = 2;
            if (BitRate == CAENRFIDBitRate.TX40RX160) 
                _bitRate = 3;

            if (BitRate == CAENRFIDBitRate.DSB_ASK_FM0_TX10RX40)
                _bitRate = 1;
            if (BitRate == CAENRFIDBitRate.DSB_ASK_FM0_TX40RX40)
                _bitRate = 2;
            if (BitRate == CAENRFIDBitRate.DSB_ASK_FM0_TX40RX160)
                _bitRate = 3;
            if (BitRate == CAENRFIDBitRate.DSB_ASK_FM0_TX160RX400)
                _bitRate = 4;
            if (BitRate == CAENRFIDBitRate.DSB_ASK_M2_TX40RX160)
                _bitRate = 5;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX40RX250)
                _bitRate = 6;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX40RX300)
                _bitRate = 7;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M2_TX40RX250)
                _bitRate = 8;
            // The codes do not follow the enum names. DSB_ASK_M4_TX40RX256 sends 10, while
            // PR_ASK_M4_TX40RX256 sends 14.
            if (BitRate == CAENRFIDBitRate.DSB_ASK_M4_TX40RX256)
                _bitRate = 10;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX40RX320)
                _bitRate = 11;
            if (BitRate == CAENRFIDBitRate.PR_ASK_FM0_TX40RX640)
                _bitRate = 12;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX80RX320)
                _bitRate = 13;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX40RX256)
                _bitRate = 14;
            if (BitRate == CAENRFIDBitRate.DSB_ASK_M8_TX40RX256)
                _bitRate = 15;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M2_TX133RX640)
                _bitRate = 16;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M2_TX50RX320)
                _bitRate = 17;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX50RX320)
                _bitRate = 18;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX50RX250)
                _bitRate = 19;
            if (BitRate == CAENRFIDBitRate.PR_ASK_FM0_TX133RX640)
                _bitRate = 20;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M2_TX66RX320)
                _bitRate = 21;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M8_TX50RX160)
                _bitRate = 22;
            if (BitRate == CAENRFIDBitRate.PR_ASK_M4_TX133RX640)
                _bitRate = 23;
            if (BitRate == CAENRFIDBitRate.DSB_ASK_FM0_TX160RX640)
                _bitRate = 24;
            if (BitRate == CAENRFIDBitRate.DSB_ASK_M2_TX160RX640)
                _bitRate = 25;
            if (BitRate == CAENRFIDBitRate.PR_ASK_FM0_TX66RX426)
                _bitRate = 26;
            if (BitRate == CAENRFIDBitRate.IPX_PPM_RX256)
                _bitRate = 27;
           
            //@ Write SETRFPROFILE Command
            packetID = commbuf.AddHeader();
            // The request is SETMODULATION with one short AVP_MODULATION holding the chosen code;
            // for example, PR_ASK_M4_TX40RX250 goes out as 6.
            packetLength += commbuf.AddCommand((short)Commands.SETMODULATION_COMMAND);
            packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_MODULATION, _bitRate);
            commbuf.SetPacketLength(packetLength);

            // Each stage of the exchange has its own bracketed code: send, receive, packet ID,
            // command code. The code in the message tells which stage failed, and the pattern
            // repeats in every command below.
            if (!commbuf.SendPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k358]");
            }

            if (!commbuf.GetPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k359]");
            }

            // CheckHeader compares the reply against the ID that AddHeader returned, which ties
            // this reply to this request.
            if (!commbuf.CheckHeader(packetID))
            {
                throw new CAENRFIDException("@ Communication Error [k360]");
            }

            // A reply carrying a different command code is rejected even when its packet ID
            // matched.
            if (!commbuf.CheckCommand((short)Commands.SETMODULATION_COMMAND))
            {
                throw new CAENRFIDException("@ Communication Error [k361]");
            }

            // Only the exact text Status_OK counts as success. Any other status text becomes the
            // exception message unchanged.
            string currentState = commbuf.getAVPStatus();
            if (currentState.Equals("Status_OK"))
            {
                return;
            }
            else
            {
                throw new CAENRFIDException(currentState);
            }
        }

        /// <summary>
        /// Configure the RF protocol of the ready
        /// 
        /// </summary>
        public void SetProtocol(CAENRFIDProtocol Protocol) 
        {

            // Stays 0 for any value none of the tests below matches. 0 is also the code sent for
            // both ISO18000_6b and EPC119.
            int _Protocol = 0x0000;
            short packetLength = HEADER_SIZE;
            IOBuffer commbuf = new IOBuffer(m_data_provider); 
            short packetID;

            if (Protocol == CAENRFIDProtocol.CAENRFID_ISO18000_6b)
                _Protocol = 0x0000;
            if (Protocol == CAENRFIDProtocol.CAENRFID_EPC119)
                _Protocol = 0x0000;
            // For example, EPC_C1G2 goes out as 3, KEEP_ALIVE as 2 and BARCODE as 6.
            if (Protocol == CAENRFIDProtocol.CAENRFID_EPC_C1G1)
                _Protocol = 0x0001;
            if (Protocol == CAENRFIDProtocol.CAENRFID_KEEP_ALIVE)
                _Protocol = 0x0002;
            if (Protocol == CAENRFIDProtocol.CAENRFID_EPC_C1G2)
                _Protocol = 0x0003;
            if (Protocol == CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL)
                _Protocol = 0x0004;
            if (Protocol == CAENRFIDProtocol.CAENRFID_BARCODE)
                _Protocol = 0x0006;


            //@ Write SETPROTOCOL Command
            packetID = commbuf.AddHeader();
            packetLength += commbuf.AddCommand((short)Commands.SETPROTOCOL_COMMAND);
            // Unlike the bit rate, the protocol code travels in an int AVP rather than a short
            // one.
            packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_PROTOCOL_NAME, _Protocol);
            commbuf.SetPacketLength(packetLength);

            if (!commbuf.SendPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k362]");
            }

            if (!commbuf.GetPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k363]");
            }

            if (!commbuf.CheckHeader(packetID))
            {
                throw new CAENRFIDException("@ Communication Error [k364]");
            }

            if (!commbuf.CheckCommand((short)Commands.SETPROTOCOL_COMMAND))
            {
                throw new CAENRFIDException("@ Communication Error [k365]");
            }

            string currentState = commbuf.getAVPStatus();
            if (currentState.Equals("Status_OK"))
            {
                return;
            }
            else
            {
                throw new CAENRFIDException(currentState);
            }

        }

        /// <summary>
        /// Configure the events that reader will generate (class "Operational",section ""events" of the C108 Mid Range"
        /// it is an error to enable an event without enabling automatic inventory mode first. 
        /// an empty set to do disable the event mode    
        /// </summary>   
        public void SetEventMode(HashSet<CAENRFIDReaderEventMode> Modes)
        {
            // Int16, so the combined mask fits the short AVP_EVENTMODE sent below.
            Int16 mode = 0;
            short packetLength = HEADER_SIZE;
            IOBuffer commbuf;
            short packetID;
            string currentState;

            // The chosen modes are ORed into one 16-bit mask; an empty set gives 0, which turns
            // event mode off.
            foreach (CAENRFIDReaderEventMode val in Modes)
            {
                // For example, modes with values 0x01 and 0x04 would combine into a mask of 0x05.
                // A null set throws NullReferenceException in the foreach, before anything is
                // sent.
                mode = (Int16)(mode|(Int16)val);
            }

          
            
            //@ Write SETEVENTMODE Command
            commbuf = new IOBuffer(m_data_provider);
            // The mask goes out whole in one request, so each call replaces the reader's whole
            // event setting rather than adding to it.
            packetID = commbuf.AddHeader();
            packetLength += commbuf.AddCommand((short)Commands.SETEVENTMODE_COMMAND);
            packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_EVENTMODE, mode);
            commbuf.SetPacketLength(packetLength);

            if (!commbuf.SendPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k366]");
            }

            if (!commbuf.GetPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k367]");
            }

            if (!commbuf.CheckHeader(packetID))
            {
                throw new CAENRFIDException("@ Communication Error [k368]");
            }

            if (!commbuf.CheckCommand((short)Commands.SETEVENTMODE_COMMAND))
            {
                throw new CAENRFIDException("@ Communication Error [k369]");
            }

            currentState = commbuf.getAVPStatus();


            // Local state changes only on success. A rejected request leaves isEventModeEnabled
            // and the provider's event setting as they were.
            if (currentState.Equals("Status_OK"))
            {
                //memorize whether or not the event mode is enabled to keep unchanged the value after SetReset and the other restoring. 
                isEventModeEnabled = mode > 0;

                //enable/disable SetEndOfRound when setting the event mode on the device
                m_data_provider.EnableEventMode(isEventModeEnabled);

                //finish
                return;
            }
            else
            {
                // On failure the reader's status text is thrown, and the local flag still holds
                // the previous mode.
                throw new CAENRFIDException(currentState);
            }
       }

        /// <summary>
        /// Get the quality of the antenna (class "Maintenance", section "Antenna Quality" of the C108 Mid Range"
        /// ReadPoint valid value is "RP1" or "RP2"
        /// </summary>
       public CAENRFIDReadPointStatus GetReadPointStatus(string ReadPoint)
       {
           int Status;
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider); 
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.CHECKREADPOINTSTATE);
           // The read point name is sent unchanged as a string AVP. Nothing in this method
           // compares it with RP1 or RP2.
           packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_READPOINT_NAME, ReadPoint);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k370]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k371]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k372]");
           }

           if (!commbuf.CheckCommand((short)Commands.CHECKREADPOINTSTATE))
           {
               throw new CAENRFIDException("@ Communication Error [k373]");
           }

           string currentState;
           try 
           {
               // The status value is read before the reply status. If either getter throws a
               // CAENRFIDException, it is rethrown with the original's ToString text as its
               // message, which includes the original type and stack trace.
               Status = commbuf.getIntAVP((short)AVPCommands.AVP_READPOINT_STATUS);
               currentState = commbuf.getAVPStatus();
           }
           catch (CAENRFIDException Exception)
           {
               throw new CAENRFIDException(Exception.ToString());
           }

           if (currentState.Equals("Status_OK"))
           {
               // 0, 1 and 2 map to GOOD, POOR and BAD.
               switch(Status)
               {
                   case 0: // good
                       return CAENRFIDReadPointStatus.STATUS_GOOD;                            
                   case 1: //poor
                        return CAENRFIDReadPointStatus.STATUS_POOR;                            
                   case 2: // bad
                        return CAENRFIDReadPointStatus.STATUS_BAD;                                                        
               }

              
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }

           // Reached only when the reply status was OK and the value lay outside 0 to 2; such a
           // value is reported as STATUS_GOOD.
           return CAENRFIDReadPointStatus.STATUS_GOOD;
       }

        /// <summary>
        /// class "Maintenance", section "Antenna Matching" of the C108 Mid Range
        /// Return: indipendent quality from 0 to 35
        /// </summary>
       public float MatchReadPointImpedance(string ReadPoint)
       {
           float Impedance;
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider); 
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.MATCHRFIMPEDANCE_COMMAND);
           packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_READPOINT_NAME, ReadPoint);
           // Asks for the RPCMATCHRFALG parameter with value 0, which the trailing comment calls
           // auto mode. The overload below lets the caller choose both the parameter and the
           // value.
           packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_CONFIGPARAMETER, (int)CAENRFIDMatchingParams.RPCMATCHRFALG);
           packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_CONFIGVALUE, 0x0000); // Auto Mode
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k374]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k375]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k376]");
           }

           if (!commbuf.CheckCommand((short)Commands.MATCHRFIMPEDANCE_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k377]");
           }

           string currentState;
           try
           {
               // The result is the float in AVP_VSWR, read before the status. Getter failures are
               // rewrapped as in GetReadPointStatus.
               Impedance = commbuf.getFloatAVP((short)AVPCommands.AVP_VSWR);
               currentState = commbuf.getAVPStatus();
           }
           catch (CAENRFIDException Exception)
           {
               throw new CAENRFIDException(Exception.ToString());
           }

           if (currentState.Equals("Status_OK"))
           {
               // The float is returned as read, with no scaling or range check in this method.
               return Impedance;                   
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }

       }
        /// <summary>
        /// Return: indipendent quality from 0 to 35
        /// </summary>
       public float MatchReadPointImpedance(string ReadPoint,
                                            CAENRFIDMatchingParams MatchParam,
                                            Int16 MatchParamValue)
       {
           float Impedance;
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider); 
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.MATCHRFIMPEDANCE_COMMAND);
           packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_READPOINT_NAME, ReadPoint);
           // The enum value is cast to int and sent as the parameter code.
           packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_CONFIGPARAMETER, (int)MatchParam);
           // The Int16 value widens to int with sign extension, so -1 reaches AddIntAVP as the int
           // -1.
           packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_CONFIGVALUE, MatchParamValue); 
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k378]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k379]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k380]");
           }

           if (!commbuf.CheckCommand((short)Commands.MATCHRFIMPEDANCE_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k381]");
           }

           string currentState;
           try
           {
               Impedance = commbuf.getFloatAVP((short)AVPCommands.AVP_VSWR);
               currentState = commbuf.getAVPStatus();
           }
           catch (CAENRFIDException Exception)
           {
               throw new CAENRFIDException(Exception.ToString());
           }

           if (currentState.Equals("Status_OK"))
           {
               return Impedance;                   
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }
       }

       public void SetNetwork(string IPAddress,string NetMask,string Gateway)
       {
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider); 
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.SETNETWORK_COMMAND);
           // The three strings are sent in the order address, mask, gateway, each as given. This
           // method does not check their format.
           packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_IPADDRESS, IPAddress);
           packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_IPNETMASK, NetMask);
           packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_IPGATEWAY, Gateway);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               // GetNetwork uses the same codes k390 to k393, so a code alone does not show which
               // of the two methods failed.
               throw new CAENRFIDException("@ Communication Error [k390]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k391]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k392]");
           }

           if (!commbuf.CheckCommand((short)Commands.SETNETWORK_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k393]");
           }

           string currentState = commbuf.getAVPStatus();
           if (currentState.Equals("Status_OK"))
           {
               return;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }

       }
       
       public CAENRFIDNetworkInfo GetNetwork()
       {
            short packetLength = HEADER_SIZE;
            IOBuffer commbuf = new IOBuffer(m_data_provider);
            short packetID;

            packetID = commbuf.AddHeader();
            // The request carries only the command, with no AVPs.
            packetLength += commbuf.AddCommand((short)Commands.GETNETWORK_COMMAND);
            commbuf.SetPacketLength(packetLength);

            if (!commbuf.SendPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k390]");
            }

            if (!commbuf.GetPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k391]");
            }

            if (!commbuf.CheckHeader(packetID))
            {
                throw new CAENRFIDException("@ Communication Error [k392]");
            }

            if (!commbuf.CheckCommand((short)Commands.GETNETWORK_COMMAND))
            {
                throw new CAENRFIDException("@ Communication Error [k393]");
            }

            CAENRFIDNetworkInfo RFIDNetworkInfo;
            string currentState;
            try
            {
                // Each string is read with MAX_CHAR_DESCRIPTION as its length limit. The three are
                // read in the same order SetNetwork sends them.
                string IPAddress = commbuf.getstringAVP((short)AVPCommands.AVP_IPADDRESS, MAX_CHAR_DESCRIPTION);
                string NetMask = commbuf.getstringAVP((short)AVPCommands.AVP_IPNETMASK, MAX_CHAR_DESCRIPTION);
                string Gateway = commbuf.getstringAVP((short)AVPCommands.AVP_IPGATEWAY, MAX_CHAR_DESCRIPTION);
                // The info object is built before the status is read, but it is returned only when
                // the status is OK.
                RFIDNetworkInfo = new CAENRFIDNetworkInfo(IPAddress, NetMask, Gateway);

                currentState = commbuf.getAVPStatus();
            }
            catch (CAENRFIDException Exception)
            {
                throw new CAENRFIDException(Exception.ToString());
            }

            if (currentState.Equals("Status_OK"))
            {
                return RFIDNetworkInfo;
            }
            else
            {
                throw new CAENRFIDException(currentState);
            }

       }

        ///<summary>
        /// THIS METHOD IS OBSOLETE. NO LONGER SUPPORT.
        ///</summary>
       [Obsolete("This method is obsolete.No longer support")]
       public void SetReaderOptions(Int16 option)
       {
           // Still sends SETREADEROPTIONS with the value in a short AVP_OPTION. The Obsolete
           // attribute only makes callers' compilers warn.
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider); 
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.SETREADEROPTIONS_COMMAND);
           packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_OPTION, option);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k394]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k395]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k396]");
           }

           if (!commbuf.CheckCommand((short)Commands.SETREADEROPTIONS_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k397]");
           }

           string currentState = commbuf.getAVPStatus();
           if (currentState.Equals("Status_OK"))
           {
               return;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }

       }

       /// <summary>
       /// Sends the new password as an int in AVP_G2PWD, the same AVP that DoLogin uses for its
       /// password.
       /// </summary>
       public void SetAdminPassword(int Password) 
       {
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider);
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.SETADMINPWD_COMMAND);
           packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_G2PWD, Password);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k398]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k399]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k400]");
           }

           if (!commbuf.CheckCommand((short)Commands.SETADMINPWD_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k401]");
           }

           string currentState = commbuf.getAVPStatus();
           if (currentState.Equals("Status_OK"))
           {
               return;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }
       }

       public void DoLogin(int Password)
       {
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider);
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.LOGIN_COMMAND);
           // The password is sent as a plain int AVP. Success is judged only by the Status_OK text
           // in the reply.
           packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_G2PWD, Password);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k402]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k403]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k404]");
           }

           if (!commbuf.CheckCommand((short)Commands.LOGIN_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k405]");
           }

           string currentState = commbuf.getAVPStatus();
           if (currentState.Equals("Status_OK"))
           {
               return;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }
       }

       public void DoLogout()
       {
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider);
           short packetID;

           // Logout carries no AVP; only the command code is sent.
           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.LOGOUT_COMMAND);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k406]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k407]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k408]");
           }

           if (!commbuf.CheckCommand((short)Commands.LOGOUT_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k409]");
           }

           string currentState = commbuf.getAVPStatus();
           if (currentState.Equals("Status_OK"))
           {
               return;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }
       }

       /// <summary>
       /// The parameter name hides the System.DateTime type inside this method. The text is passed
       /// unchanged in AVP_DATETIME, and its format is not checked here.
       /// </summary>
       public void SetDateTime(string DateTime)
       {
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider);
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.SETDATETIME_COMMAND);
           packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_DATETIME, DateTime);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k410]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k411]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k412]");
           }

           if (!commbuf.CheckCommand((short)Commands.SETDATETIME_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k413]");
           }

           string currentState = commbuf.getAVPStatus();
           if (currentState.Equals("Status_OK"))
           {
               return;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }
       }

       public short GetQ_EPC_C1G2()
       {
           short Q;
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider);
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.G2GETQ_COMMAND);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k414]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k415]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k416]");
           }

           if (!commbuf.CheckCommand((short)Commands.G2GETQ_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k417]");
           }

           string currentState;
           try
           {
               // Q is read from AVP_G2Q before the status, and getter failures are rewrapped with
               // the original's ToString text.
               Q = commbuf.getShortAVP((short)AVPCommands.AVP_G2Q);
               currentState = commbuf.getAVPStatus();
           }
           catch (CAENRFIDException Exception)
           {
               throw new CAENRFIDException(Exception.ToString());
           }

           if (currentState.Equals("Status_OK"))
           {
               return Q;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }
       }

       public void SetQ_EPC_C1G2(Int16 Q)
       {
           short packetLength = HEADER_SIZE;
           IOBuffer commbuf = new IOBuffer(m_data_provider);
           short packetID;

           packetID = commbuf.AddHeader();
           packetLength += commbuf.AddCommand((short)Commands.G2SETQ_COMMAND);
           // Q is sent unchanged as a short AVP. No range is checked in this method.
           packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_G2Q, Q);
           commbuf.SetPacketLength(packetLength);

           if (!commbuf.SendPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k418]");
           }

           if (!commbuf.GetPacket())
           {
               throw new CAENRFIDException("@ Communication Error [k419]");
           }

           if (!commbuf.CheckHeader(packetID))
           {
               throw new CAENRFIDException("@ Communication Error [k420]");
           }

           if (!commbuf.CheckCommand((short)Commands.G2SETQ_COMMAND))
           {
               throw new CAENRFIDException("@ Communication Error [k421]");
           }

           string currentState = commbuf.getAVPStatus();
           if (currentState.Equals("Status_OK"))
           {
               return;
           }
           else
           {
               throw new CAENRFIDException(currentState);
           }
       }
        
       /// <summary>
       /// Runs inventory. 
       /// </summary>
       /// <param name="Source">select antenna (Session, MidRange)</param>
       /// <param name="bank">indicate to the reader the section of the memory of the tag you are interested into. @see CAENRFIDTag.Bank enum has three choices EPC, TIDANDUSER, ALL</param>
       /// <param name="Mask">a filter to apply to the tag recognition (Session, MidRange)</param>
       /// <param name="MaskLength">length of the Mask parameter (Session, MidRange)</param>
       /// <param name="position">the position inside a tag where to start the filter recognition (Session, MidRange)</param>
       /// <param name="flags">bits 1-15 are the same of C108 'flags' bits 16-31 describe the subcommand functionality</param>
       /// <param name="subCommand">additional specification of the type of inventory</param>
       /// <returns> if subcommand is NONE list of tags found, if subcommand is G2_READ list of tags with datas read
       /// if subcommand is G2_WRITE list of tags written.</returns>  
       protected internal CAENRFIDTag[] InventoryTag(string Source, 
                                            short bank,
                                            byte[] Mask,
                                            Int16 MaskLength, 
                                            Int16 position, 
                                            ulong  flags,
                                            InventorySubCommand subCommand)
       {
            int i, ii;
            Int16 packetID;
            short packetLength = HEADER_SIZE;
            ArrayList CAENRFIDTagsArrayList;
            bool rssi;
            bool compact;
            bool tidReading;
            bool xpc;
            bool pc;
            bool phase;
            bool frequency;

            // Added for support to C108 2.3.2-EPC2, 2.4.2
            short MasklengthNumByte = MaskLength;
            // Added for support to C108 2.3.2-EPC2, 2.4.2

            CAENRFIDTag[] CAENRFIDTagsArray = null;

            // One IOBuffer carries both the request and the reply parsed below.
            IOBuffer commbuf = new IOBuffer(m_data_provider);

            // Added for support to C108 2.3.2-EPC2, 2.4.2
            if(Mask == null)
            {
                // A null mask becomes an empty array, so AddDataAVP always receives an array.
                // MaskLength is still sent as passed and is not compared with the mask's actual
                // length.
                Mask = new byte[0];
            }
            // Added for support to C108 2.3.2-EPC2, 2.4.2

            short lowFlags = (short)(flags & 0xffff);
            // These reply-format options come from the low 16 bits before any masking. They tell
            // getIDsAVPNew which fields each returned tag carries.
            rssi = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.RSSI) != 0;
            compact = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.COMPACT) != 0;
            tidReading = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.TID_READING) != 0;
            xpc = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.XPC) != 0;
            pc = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.PC) != 0;
            phase = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.PHASE) != 0;
            frequency = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.FREQUENCY) != 0;

            // mask continuous flags always sending in COMMAND INVENTORY WR
            flags &= MASK_CONTINUOUS_FLAGS;

            //@ building the commbuf 
            packetID = commbuf.AddHeader();
            // The request is NEWRAWREADID with source, optional bank, mask length, mask and start
            // position, in that order.
            packetLength += commbuf.AddCommand((short)Commands.NEWRAWREADID_COMMAND);
            packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            // A bank of 1 is never sent: for that value the AVP_MEMBANK is left out.
            if (bank != 1) 
                packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_MEMBANK, bank);
            packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_LENGTH, MasklengthNumByte);
            packetLength += commbuf.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask);
            packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, position);
            // After the continuous bits are cleared, SUBCOMMAND is forced on when a subcommand is
            // given and forced off otherwise, whatever the caller passed.
            flags = subCommand.CommandType != InventorySubCommand.SubCommandType.NONE ? flags | (ulong)CAENRFIDLogicalSource.InventoryFlag.SUBCOMMAND : flags & ~(ulong)CAENRFIDLogicalSource.InventoryFlag.SUBCOMMAND;
            int sendAVP = int.MaxValue;
            // Finds the highest nonzero 16-bit word of flags, scanning from word 3 down; the break
            // stops at the first hit. Example: flags 0x0000_0001_0000_0009 stops at i = 2.
            for (i = 3; i >= 0; i--)
            {
                if ((short)((flags >> i * 16) & 0xffff) != 0)
                {
                    if (sendAVP == int.MaxValue)
                    {
                        sendAVP = i;
                        break;
                    }
                }
            }
            // Words 0 up to that index go out as separate AVP_BYTEMASK AVPs, lowest first,
            // including zero words in between; the example sends 0x0009, 0x0000, 0x0001. If every
            // word is zero, no AVP_BYTEMASK is sent.
            if (sendAVP != int.MaxValue)
            {
                for (i = 0; i <= sendAVP; i++)
                    packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_BYTEMASK, (short)((flags >> i * 16) & 0xffff));
            }
            if (subCommand.CommandType != InventorySubCommand.SubCommandType.NONE)
            {
                // The subcommand code is the enum value cast to one byte and sent as a one-byte
                // data AVP.
                byte subCommandInRenvolorFormat = (byte)subCommand.CommandType;
                // For G2READ the length is WordsToRead. For any other subcommand it is the length
                // of WordsToWrite, which throws NullReferenceException if that array is null.
                short lenWords = subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.G2READ) ? subCommand.WordsToRead : (short) subCommand.WordsToWrite.Length;
                packetLength += commbuf.AddDataAVP((short)AVPCommands.AVP_SUBCMD, new byte[] { subCommandInRenvolorFormat });
                // This second AVP_MEMBANK, AVP_TAGADDRESS and AVP_LENGTH group follows AVP_SUBCMD
                // and describes the subcommand's target. It is separate from the filter group sent
                // earlier.
                packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_MEMBANK, (short)subCommand.MemoryBank);
                packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, subCommand.MemoryBankStartAddress);
                packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_LENGTH, lenWords);
                // Only G2WRITE carries the data to be written.
                if (subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.G2WRITE))
                {
                    packetLength += commbuf.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, subCommand.WordsToWrite);
                }
                // An access password of 0 is treated as none, and no AVP_G2PWD is added.
                if (subCommand.AccessPassword != 0)
                {
                    packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_G2PWD, subCommand.AccessPassword);
                }
            }
            commbuf.SetPacketLength(packetLength);

            // in session mode the library must wait for a response to the command INVENTORY 
            // it is a blocking operation,the DLL will wait for a response from the rfid reader
            // the response will be "FramedTag"
            // at the end a response "EndOfInventory" will be send together with all the framed tags read.


            if (!commbuf.SendPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k434]");
            }

            if (!commbuf.GetPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k435]");
            }

            if (!commbuf.CheckHeader(packetID))
            {
                throw new CAENRFIDException("@ Communication Error [k436]");
            }

            if (!commbuf.CheckCommand((short)Commands.NEWRAWREADID_COMMAND))
            {
                throw new CAENRFIDException("@ Communication Error [k437]");
            }

            // GetSource is called inside this block, after the exchange. An unknown Source name
            // therefore fails only after the command has already been sent, and its exception is
            // rewrapped below.
            try
            {
                // parsing the response
                //we suppose that after a response to the command INVENTORY we have a list of framed tags, each of them with its relative RSSI 

                CAENRFIDTagsArrayList = commbuf.getIDsAVPNew(GetSource(Source),
                                                        compact, rssi,
                                                        tidReading, xpc,
                                                        pc, phase, frequency, subCommand);

                ii = CAENRFIDTagsArrayList.Count;
                // With no tags, the method returns null rather than an empty array, so callers
                // must test for null.
                if (ii > 0)
                {
                    //tags list creation
                    CAENRFIDTagsArray = new CAENRFIDTag[ii];
                    for (i = 0; i < ii; i++)
                    {

                        // Always takes element 0 and then removes it, so the array keeps the
                        // list's order and the list ends up empty.
                        CAENRFIDTagsArray[i] = (CAENRFIDTag)(CAENRFIDTagsArrayList[0]);
                        CAENRFIDTagsArrayList.RemoveAt(0);
                        
                    }
                    
                }

                return CAENRFIDTagsArray;
            }
            catch (CAENRFIDException Exception)
            {

                // Only CAENRFIDException is rewrapped, with the original's ToString text as the
                // message. Other exception types pass out unchanged.
                throw new CAENRFIDException(Exception.ToString());
            }


       }

       /// <summary>
       /// Method to execute the inventory in event mode.
       /// </summary>
       /// <param name="Source">select antenna (Session, MidRange)</param>
       /// <param name="bank">indicate to the reader the section of the memory of the tag you are interested into. @see CAENRFIDTag.Bank enum has three choices EPC, TIDANDUSER, ALL</param>
       /// <param name="Mask">a filter to apply to the tag recognition.</param>
       /// <param name="MaskLength">length of the Mask parameter (can be zero if the Mask length is null)</param>
       /// <param name="position">the position inside a tag where to start the filter recognition.</param>
       /// <param name="flags">command flags as described in AN301</param>
       /// <param name="subCommand">subcommand if required</param>
       /// <returns>false if the background thread cannot be initialized</returns>
       protected internal bool EventInventoryTag(string Source,
                                        short bank,
                                        byte[] Mask,
                                        short MaskLength,
                                        short position,
                                        ulong flags,
                                        InventorySubCommand subCommand)
        {
            // a background inventory is already in execution
            _inventory_mutex.WaitOne();
            // The flag is checked and set in one hold of the mutex, so of two callers racing
            // through this point only one starts an inventory. The finally below clears it again
            // when no listener is started.
            if (_inventory_in_progress == true)
            {
                // Busy: the mutex is released before returning, so later callers are not blocked,
                // and false tells the caller that nothing was started.
                _inventory_mutex.ReleaseMutex();
                return false;
            }
            _inventory_in_progress = true;
            _inventory_mutex.ReleaseMutex();
            // Becomes true only after the listener thread starts. The finally uses it to decide
            // whether to give back the in-progress claim.
            bool listenerStarted = false;
            try
            {
                int i;
                Int16 packetID;
                short packetLength = HEADER_SIZE;
                bool rssi;
                bool framed;
                bool continuous;
                bool compact;
                bool tidReading;
                bool eventTrigger;
                bool xpc;
                bool pc;
                bool phase;
                bool frequency;

                // Added for support to C108 2.3.2-EPC2, 2.4.2
                short MasklengthNumByte = MaskLength;
                // Added for support to C108 2.3.2-EPC2, 2.4.2


                IOBuffer commbuf = new IOBuffer(m_data_provider);

                // Added for support to C108 2.3.2-EPC2, 2.4.2            
                if(Mask == null)
                {
                    Mask = new byte[0];
                }
                // Added for support to C108 2.3.2-EPC2, 2.4.2

                short lowFlags = (short)(flags & 0xffff);
                // Unlike InventoryTag, the framed, continuous and event-trigger bits are kept.
                // They select the event behaviour of the request and are checked right below.
                rssi = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.RSSI) != 0;
                framed = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.FRAMED) != 0;
                continuous = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.CONTINUOUS) != 0;
                compact = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.COMPACT) != 0;
                tidReading = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.TID_READING) != 0;
                eventTrigger = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.EVENT_TRIGGER) != 0;
                xpc = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.XPC) != 0;
                pc = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.PC) != 0;
                phase = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.PHASE) != 0;
                frequency = (lowFlags & (int)CAENRFIDLogicalSource.InventoryFlag.FREQUENCY) != 0;

                // Compact replies, continuous mode and event triggering all need framed mode; any
                // mix that breaks this returns false before anything is sent.
                if (compact && !framed)
                {
                    return false;
                }

                if (continuous && !framed)
                {
                    return false;
                }

                if (eventTrigger)
                {
                    // Event triggering needs both. For example, EVENT_TRIGGER with FRAMED but
                    // without CONTINUOUS returns false here.
                    if((!continuous || !framed))
                    {
                        return false;
                    }
                }

                //@ building the commbuf 
                packetID = commbuf.AddHeader();

                // support for events sincronization
                m_data_provider.SetInventoryPID(packetID);

                // The provider receives the packet ID before the request goes out. The request is
                // then built exactly as in InventoryTag.
                packetLength += commbuf.AddCommand((short)Commands.NEWRAWREADID_COMMAND);
                packetLength += commbuf.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
                if (bank != 1) 
                    packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_MEMBANK, bank);
                // Added for support to C108 2.3.2-EPC2, 2.4.2
                packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_LENGTH, MasklengthNumByte);
                // Added for support to C108 2.3.2-EPC2, 2.4.2
                packetLength += commbuf.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask);
                packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, position);

                // SUBCOMMAND and AVP_BYTEMASK are handled as in InventoryTag, except that here the
                // continuous, framed and event-trigger bits reach the reader.
                flags = subCommand.CommandType != InventorySubCommand.SubCommandType.NONE ? flags | (ulong)CAENRFIDLogicalSource.InventoryFlag.SUBCOMMAND : flags & ~(ulong)CAENRFIDLogicalSource.InventoryFlag.SUBCOMMAND;
                int sendAVP = int.MaxValue;
                for (i = 3; i >= 0; i--)
                {
                    if ((short)((flags >> i * 16) & 0xffff) != 0)
                    {
                        if (sendAVP == int.MaxValue)
                        {
                            sendAVP = i;
                            break;
                        }
                    }
                }
                if (sendAVP != int.MaxValue)
                {
                    for (i = 0; i <= sendAVP; i++)
                        packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_BYTEMASK, (short)((flags >> i * 16) & 0xffff));
                }
                if (subCommand.CommandType != InventorySubCommand.SubCommandType.NONE)
                {
                    byte subCommandInRenvolorFormat = (byte)subCommand.CommandType;
                    short lenWords = subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.G2READ) ? subCommand.WordsToRead : (short)subCommand.WordsToWrite.Length;
                    packetLength += commbuf.AddDataAVP((short)AVPCommands.AVP_SUBCMD, new byte[] { subCommandInRenvolorFormat });
                    packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_MEMBANK, (short)subCommand.MemoryBank);
                    packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, subCommand.MemoryBankStartAddress);
                    packetLength += commbuf.AddShortAVP((short)AVPCommands.AVP_LENGTH, lenWords);
                    if (subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.G2WRITE))
                    {
                        packetLength += commbuf.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, subCommand.WordsToWrite);
                    }
                    if (subCommand.AccessPassword != 0)
                    {
                        packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_G2PWD, subCommand.AccessPassword);
                    }
                }
                commbuf.SetPacketLength(packetLength);

                // Sending a command through the library, in session mode the library must wait for a response to the command INVENTORY 
                if (!commbuf.SendPacket())
                {
                    // A send failure throws, while the receive and match failures below return
                    // false. In both cases the finally clears the in-progress flag.
                    throw new CAENRFIDException("@ Communication Error [k438]");
                }

                //@ Get the packaet from the socket
                if (!commbuf.GetPacket())
                {
                    return false;
                }

                if (!commbuf.CheckHeader(packetID))
                {
                    return false;
                }

                if (!commbuf.CheckCommand((short)Commands.NEWRAWREADID_COMMAND))
                {
                    return false;
                }

                // inventory event mode
                //negative(inconsistent) commands prevented above
                if(!continuous || (!continuous && !framed))
                {
                    if (CAENRFIDEventInventoryTagEndEvent != null)
                    {
                        CAENRFIDEventInventoryTagEndEvent(this, new CAENRFIDEventInventoryTagEndEventArgs("Flags parameter doesn't contains continuous and framed flags."));
                    }
                    return false;
                }

                // instantiate the InventoryListener
                inventoryListenerFunction = new InventoryListener(this, commbuf, GetSource(Source),
                                                                    packetID,
                                                                    framed, rssi,
                                                                    tidReading, compact,
                                                                    xpc, pc, phase, frequency,
                                                                    subCommand);
                // run the background thread
                threadInventoryListener = new Thread(new ThreadStart(inventoryListenerFunction.runThread));
                // The listener is handed the same IOBuffer, packet ID, source, flags and
                // subcommand used for the request. The thread is not marked background, so while
                // it runs it keeps the process alive.
                threadInventoryListener.Start();
                // Set only after Start returns. If Start throws, this is still false and the
                // finally releases the claim.
                listenerStarted = true;

                return true;
            }
            finally
            {
                // The flag was set above; without a listener to clear it, it is cleared here.
                if (!listenerStarted)
                {
                    // Runs for every early return and every exception after the claim, including a
                    // failed send.
                    _inventory_mutex.WaitOne();
                    _inventory_in_progress = false;
                    _inventory_mutex.ReleaseMutex();
                }
            }
        }


       /// <summary>
       /// Return a list of the buffered data.
       /// </summary>
       /// <param name="Source">select antenna (Session, MidRange)</param>
       /// <returns>a list of the buffered data</returns>  
       protected internal CAENRFIDTag[] GetBufferedData(string Source)
       {
            int i, ii;
            Int16 packetID;
            short packetLength = HEADER_SIZE;
            ArrayList CAENRFIDTagsArrayList = new ArrayList();
            bool moreTags = true;
            bool endOfData = false;            
            CAENRFIDTag[] CAENRFIDTagsArray = null;

            IOBuffer commbuf = new IOBuffer(m_data_provider);

            //@ building the commbuf
            packetID = commbuf.AddHeader();
            // This form sends GETBUFFEREDDATA with no AVPs; the overload below adds a start
            // address and a length.
            packetLength += commbuf.AddCommand((short)Commands.GETBUFFEREDDATA_COMMAND);
            commbuf.SetPacketLength(packetLength);

            if (!commbuf.SendPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k439]");
            }

            if (!commbuf.GetPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k440]");
            }

            if (!commbuf.CheckHeader(packetID))
            {
                throw new CAENRFIDException("@ Communication Error [k441]");
            }

            if (!commbuf.CheckCommand((short)Commands.GETBUFFEREDDATA_COMMAND))
            {
                throw new CAENRFIDException("@ Communication Error [k442]");
            }
            
            string reason = string.Empty;
            try
            {                
                // Reads tag records from the single reply one by one, until getFramedTag reports
                // endOfData or throws.
                while (moreTags)
                {
                    try
                    {
                        // Every reply-format option is passed as false and the subcommand as none,
                        // so each record is parsed as a bare tag. GetSource runs on every pass,
                        // inside the inner try.
                        CAENRFIDTag tag = commbuf.getFramedTag(GetSource(Source),
                                                         false, false, false,
                                                         false, false, false,
                                                         false, out endOfData, out reason, InventorySubCommand.buildNoneSubCommand());
                        // A null result is skipped without ending the loop; only endOfData or an
                        // exception stops it.
                        if(tag != null)
                            CAENRFIDTagsArrayList.Add(tag);

                    }
                    catch (System.Exception)
                    {
                        // Any exception ends reading without being reported, including one from
                        // GetSource for an unknown name or a record that fails to parse. Tags
                        // gathered so far are still returned.
                        break;
                    }

                    if (endOfData == true)
                    {
                        moreTags = false;
                    }
                }

                // As in InventoryTag, no tags gives null rather than an empty array, and the array
                // keeps reply order.
                ii = CAENRFIDTagsArrayList.Count;
                if (ii > 0)
                {
                    //tags list creation
                    CAENRFIDTagsArray = new CAENRFIDTag[ii];
                    for (i = 0; i < ii; i++)
                    {
                        CAENRFIDTagsArray[i] = (CAENRFIDTag)(CAENRFIDTagsArrayList[0]);
                        CAENRFIDTagsArrayList.RemoveAt(0);
                    }
                    
                }

                return CAENRFIDTagsArray;
            }
            catch (CAENRFIDException Exception)
            {
                throw new CAENRFIDException(Exception.ToString());
            }
       }


        /// <summary>
        /// Return a list of the buffered data.
        /// </summary>
        /// <param name="Source">antenna source</param>
        /// <returns>a list of the buffered data</returns>  
        protected internal CAENRFIDTag[] GetBufferedData(string Source,int address, int length)
        {
            int i, ii;
            Int16 packetID;
            short packetLength = HEADER_SIZE;
            ArrayList CAENRFIDTagsArrayList = new ArrayList();
            bool moreTags = true;
            bool endOfData = false;
            CAENRFIDTag[] CAENRFIDTagsArray = null;

            IOBuffer commbuf = new IOBuffer(m_data_provider);

            //@ building the commbuf
            packetID = commbuf.AddHeader();
            packetLength += commbuf.AddCommand((short)Commands.GETBUFFEREDDATA_COMMAND);
            // Both values go out as int AVPs, address first, then length. They are sent exactly as
            // passed, with no range check here.
            packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_LONG_ADDRESS, address);
            packetLength += commbuf.AddIntAVP((short)AVPCommands.AVP_LONG_LENGTH, length);
            commbuf.SetPacketLength(packetLength);

            if (!commbuf.SendPacket())
            {

                throw new CAENRFIDException("@ Communication Error [k443]");

            }

            if (!commbuf.GetPacket())
            {
                throw new CAENRFIDException("@ Communication Error [k444]");
            }

            if (!commbuf.CheckHeader(packetID))
            {
                throw new CAENRFIDException("@ Communication Error [k445]");
            }

            if (!commbuf.CheckCommand((short)Commands.GETBUFFEREDDATA_COMMAND))
            {
                throw new CAENRFIDException("@ Communication Error [k446]");
            }

            string reason = string.Empty;
            try
            {
                while (moreTags)
                {
                    try
                    {
                        // Records are parsed exactly as in the first overload, with every option
                        // off.
                        CAENRFIDTag tag = commbuf.getFramedTag(GetSource(Source),
                                                        false, false, false,
                                                        false, false, false,
                                                        false, out endOfData, out reason, InventorySubCommand.buildNoneSubCommand());
                        if (tag != null)
                            CAENRFIDTagsArrayList.Add(tag);

                    }
                    catch (System.Exception)
                    {
                        break;
                    }

                    if (endOfData == true)
                    {
                        moreTags = false;
                    }
                }

                ii = CAENRFIDTagsArrayList.Count;
                if (ii > 0)
                {
                    //tags list creation
                    CAENRFIDTagsArray = new CAENRFIDTag[ii];
                    for (i = 0; i < ii; i++)
                    {
                        CAENRFIDTagsArray[i] = (CAENRFIDTag)(CAENRFIDTagsArrayList[0]);
                        CAENRFIDTagsArrayList.RemoveAt(0);
                    }

                }

                return CAENRFIDTagsArray;
            }
            catch (CAENRFIDException Exception)
            {
                // Only CAENRFIDException is rewrapped here; the inner catch has already absorbed
                // any exception raised while reading tags.
                throw new CAENRFIDException(Exception.ToString());
            }
        }
    }
}
