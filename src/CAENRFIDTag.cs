/*
 * Represents one tag read. It copies the ID bytes it is given and records protocol, logical
 * source, read point, RSSI and timestamp, plus TID, XPC, PC, phase, frequency and inventory
 * sub-command results depending on the overload. Every overload repeats the 2048-byte ID limit and
 * clones the arrays it stores, except sub-command data. The sub-command overloads chain to a
 * shorter overload and then overwrite the sub-command fields. Fields an overload leaves unset keep
 * their defaults, so getters return null, zero or default(DateTime). Getters hand out stored
 * arrays directly, and protected setters let subclasses replace the ID and its length.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
    public class CAENRFIDTag
    {
        /**
         * Memory Banks constants
         */
        public enum MemBanks
        {
            /** reserved memory bank*/
            RESERVED = 0,
            /** epc memory bank */
            EPC = 1,
            /** tid memory bank */
            TID = 2,
            /** user memory bank */
            USER = 3
        };

        private CAENRFIDProtocol _air_protocol;
        private CAENRFIDLogicalSource _source;
        private DateTime _timestamp;
        /// <summary>
        /// Starts empty so GetReadPoint can detect an unset read point; only the first constructor
        /// leaves it this way.
        /// </summary>
        private String _readpoint = "";
        private byte[] _EPC;
        /// <summary>
        /// Set from the caller's length argument and never checked against _EPC.Length.
        /// </summary>
        private short _EPC_length;
        private byte[] _TID;
        private byte[] _XPC;
        private byte[] _PC;
        private short _rssi;

        private short _subcmdCode;
        private short _subcmdResultCode;
        private byte[] _subcmdResultData;

        private float _phaseBegin;
        private float _phaseEnd;
        private long _frequency;

        /// <summary>
        /// A null Id throws NullReferenceException at the size check, before any field is set.
        /// Cloning keeps the tag independent of later changes to the caller's array. Protocol
        /// defaults to CAENRFID_MULTYPROTOCOL, and RSSI, timestamp and read point keep their
        /// defaults.
        /// </summary>
        public CAENRFIDTag(byte[] Id, short Length, CAENRFIDLogicalSource Source)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = Length;
            _EPC = (byte[])Id.Clone();
            _TID = null;

            _air_protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }

        /// <summary>
        /// Like the previous overload but records ReadPoint. A null ReadPoint is stored as null,
        /// and GetReadPoint then returns null instead of throwing, because null is not equal to an
        /// empty string.
        /// </summary>
        public CAENRFIDTag(byte[] Id, short Length, CAENRFIDLogicalSource Source, String ReadPoint)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = Length;
            _readpoint = ReadPoint;
            _TID = null;
            
            _EPC = (byte[])Id.Clone();

            _air_protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }

        /// <summary>
        /// Lets internal callers set the air protocol instead of taking the multiprotocol default.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source, String ReadPoint)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = length;
            _readpoint = ReadPoint;
            _EPC = (byte[])Id.Clone();
            _TID = null;
            _air_protocol = type;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }

        /// <summary>
        /// First overload to record RSSI and timestamp; the sub-command overload taking rssi and ts
        /// chains here.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, DateTime ts)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = length;
            _readpoint = ReadPoint;
            _EPC = (byte[])Id.Clone();
            _TID = null;
            _air_protocol = type;
            _rssi = rssi;
            _timestamp = ts;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }

        /// <summary>
        /// TID is cloned as well, so tTID must not be null.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, byte[] tTID, DateTime ts)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = length;
            _readpoint = ReadPoint;
            _EPC = (byte[])Id.Clone();
            _TID = (byte[])tTID.Clone();
            _air_protocol = type;
            _rssi = rssi;
            _timestamp = ts;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }

        /// <summary>
        /// Adds a cloned XPC; tXPC must not be null.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, byte[] tTID, DateTime ts, byte[] tXPC)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = length;
            _readpoint = ReadPoint;
            _EPC = (byte[])Id.Clone();
            _TID = (byte[])tTID.Clone();
            _XPC = (byte[])tXPC.Clone();
            
            _air_protocol = type;
            _rssi = rssi;
            _timestamp = ts;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }
        /// <summary>
        /// Adds a cloned PC; the later sub-command overloads chain here.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, byte[] tTID, DateTime ts, byte[] tXPC, byte[] tPC)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = length;
            _readpoint = ReadPoint;
            _EPC = (byte[])Id.Clone();   
            _TID = (byte[])tTID.Clone();
            _XPC = (byte[])tXPC.Clone();
            _PC = (byte[])tPC.Clone();

            _air_protocol = type;
            _rssi = rssi;
            _timestamp = ts;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }
        /// <summary>
        /// phase needs at least four bytes: getPhase reads bytes 2 and 3 for the begin value and
        /// bytes 0 and 1 for the end value.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, byte[] tTID, DateTime ts, byte[] tXPC, byte[] tPC, byte[] phase)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = length;
            _readpoint = ReadPoint;
            _EPC = (byte[])Id.Clone();
            _TID = (byte[])tTID.Clone();
            _XPC = (byte[])tXPC.Clone();
            _PC = (byte[])tPC.Clone();
            _phaseBegin = getPhase(phase, true);
            _phaseEnd = getPhase(phase, false);

            _air_protocol = type;
            _rssi = rssi;
            _timestamp = ts;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }

        /// <summary>
        /// freq is a uint and widens into the long field without loss.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, byte[] tTID, DateTime ts, byte[] tXPC, byte[] tPC, byte[] phase, uint freq)
        {
            if (Id.Length > 2048){
                throw new CAENRFIDException("@ Invalid Tag");
            }

            _source = Source;
            _EPC_length = length;
            _readpoint = ReadPoint;
            _EPC = (byte[])Id.Clone();
            _TID = (byte[])tTID.Clone();
            _XPC = (byte[])tXPC.Clone();
            _PC = (byte[])tPC.Clone();
            _phaseBegin = getPhase(phase, true);
            _phaseEnd = getPhase(phase, false);
            _frequency = freq;

            _air_protocol = type;
            _rssi = rssi;
            _timestamp = ts;

            _subcmdCode = 0;
            _subcmdResultCode = 0;
            _subcmdResultData = null;
        }
        /// <summary>
        /// Joins two bytes big-endian, keeps the low 12 bits and scales by 0.087. Example: begin
        /// bytes 0x12, 0x34 give 0x1234, which masks to 0x234 = 564, and 564 × 0.087 is about
        /// 49.068. The top four bits never affect the result.
        /// </summary>
        private float getPhase(byte[] phase, bool startPhase)
        {
            ushort pc = (ushort)((phase[startPhase ? 2 : 0] << 8) | phase[startPhase ? 3 : 1]);

            return 0.087f * (float)(pc & 0x0FFF);
        }

        /// <summary>
        /// Runs the RSSI-and-timestamp overload, then overwrites the zeroed sub-command fields;
        /// subcmdResultData is kept by reference, not cloned.
        /// </summary>
        protected internal CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, DateTime ts, 
                short subcmd, short subcmdResultCode, byte[] subcmdResultData)
                : this(Id, type, length, Source, ReadPoint, rssi, ts)
        {
            _subcmdCode = subcmd;
            _subcmdResultCode = subcmdResultCode;
            _subcmdResultData = subcmdResultData;
        }

        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, byte[] tTID, DateTime ts,
                byte[] tXPC, byte[] tPC,
                short subcmd, short subcmdResult, byte[] subcmdData)
                : this(Id, type, length, Source, ReadPoint, rssi, tTID, ts, tXPC, tPC)
        {
            _subcmdCode = subcmd;
            _subcmdResultCode = subcmdResult;
            _subcmdResultData = subcmdData;
        }

        /// <summary>
        /// Chains to the PC overload, not to the phase overloads, and repeats their phase and
        /// frequency steps itself, so any change to phase handling must be made in both places.
        /// </summary>
        protected internal
        CAENRFIDTag(byte[] Id, CAENRFIDProtocol type, short length, CAENRFIDLogicalSource Source,
                String ReadPoint, short rssi, byte[] tTID, DateTime ts,
                byte[] tXPC, byte[] tPC, byte[] phase, uint freq,
                short subcmd, short subcmdResult, byte[] subcmdData)
                : this(Id, type, length, Source, ReadPoint, rssi, tTID, ts, tXPC, tPC)
        {
            _phaseBegin = getPhase(phase, true);
            _phaseEnd = getPhase(phase, false);
            _frequency = freq;

            _subcmdCode = subcmd;
            _subcmdResultCode = subcmdResult;
            _subcmdResultData = subcmdData;
        }
    
        /// <summary>
        /// Returns the stored array itself, so modifying it changes this tag's ID.
        /// </summary>
        public byte[] GetId()
        {
            return _EPC;
        }

        /// <summary>
        /// Stores the array without cloning; CAENRFIDTag_NXP_UCODE8 uses it to trim the brand
        /// bytes. The length must be updated separately with setLength.
        /// </summary>
        protected void setId(byte[] epc)
        {
            _EPC = epc;
        }

        public short GetLength()
        {
            return _EPC_length;
        }

        protected void setLength(short epc_length)
        {
            _EPC_length = epc_length;
        }

        public CAENRFIDLogicalSource GetSource()
        {
            return _source;
        }

        /// <summary>
        /// Has the same signature as Object.GetType and hides it. Through a CAENRFIDTag reference
        /// it returns the air protocol; through an object reference it returns the runtime
        /// System.Type.
        /// </summary>
        public CAENRFIDProtocol GetType()
        {
            return _air_protocol;
        }

        /// <summary>
        /// Throws only for the empty default; a null read point is returned as null.
        /// </summary>
        public String GetReadPoint()
        {
            if (_readpoint == "")
            {
                throw new CAENRFIDException("@ ReadPoint not available");
            }

            return _readpoint;
        }

        public short GetRSSI()
        {
            return _rssi;
        }

        /// <summary>
        /// Null for overloads without a TID argument; XPC and PC behave the same way.
        /// </summary>
        public byte[] GetTID()
        {
            return _TID;
        }

        public DateTime GetTimeStamp()
        {
            return _timestamp;
        }

        public byte[] GetXPC()
        {
            return _XPC;
        }

        public byte[] GetPC()
        {
            return _PC;
        }

        /// <summary>
        /// The default code 0 maps to NONE.
        /// </summary>
        public InventorySubCommand.SubCommandType GetSubCommand()
        {
            return (InventorySubCommand.SubCommandType)_subcmdCode;
        }

        /// <summary>
        /// Begin phase, end phase and frequency stay 0 unless a phase-taking overload built this
        /// tag.
        /// </summary>
        public float GetPhaseBegin()
        {
            return _phaseBegin;
        }

        public float GetPhaseEnd()
        {
            return _phaseEnd;
        }

        public long GetFrequency()
        {
            return _frequency;
        }

        public short GetSubCommandResultCode()
        {
            return _subcmdResultCode;
        }

        public byte[] GetSubCommandData()
        {
            return _subcmdResultData;
        }
    }
}
