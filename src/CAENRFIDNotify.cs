using System;
using System.Collections.Generic;

namespace com.renvolor.RFIDLibrary {
    /// <summary>
    /// This class is used to provide Tag information.
    /// </summary>
    public class CAENRFIDNotify {
        /// <value>Get current tag event type</value>
        private int _status;
        /// <value>Get tag protocol ID</value>
        private short _air_protocol_id;
        /// <value>Get reader name</value>
        private string _source_name;
        /// <value>Get seen tag timestamp</value>
        private DateTime _timestamp;
        /// <value>Get EPC field of last tag readed.</value>
        private byte[] _EPC;
        /// <value>Get tag length protocol information</value>
        private short _EPC_length;
        /// <value>Get TID field of last tag readed.</value>
        private byte[] _TID;
        /// <value>Get XPC field</value>
        private byte[] _XPC;
        /// <value>Get PC field</value>
        private byte[] _PC;
        /// <value>Get RSSI field</value>
        private short _rssi;

        /// <value>Contains the subcommand code extracted from the NOTIFY</value>
        private InventorySubCommand.SubCommandType subcmdCode;
        /// <value>Contains the subcommand result code extracted from the NOTIFY</value>
        private short subcmdResultCode;
        /// <value>Contains the subcommand result data extracted from the NOTIFY; will be null if not present</value>
        private byte[] subcmdResultData = null;
        private float _phaseBegin;
        private float _phaseEnd;
        private long _frequency;
        private string _readpoint = "";

        /// <summary>
        /// Each longer constructor chains to the one above it, so fields it does not set keep their
        /// defaults: zero, a default DateTime, null arrays and an empty read point.
        /// </summary>
        protected internal CAENRFIDNotify(byte[] id, string LS, short len, int St) {
            // A null id gives a single zero byte rather than a null EPC, so getTagID never fails
            // on the clone.
            if (id == null) {
                _EPC = new byte[1];
            } else {
                _EPC = new byte[id.Length];
                // The EPC is copied here and cloned again when read, so neither the caller's array
                // nor the returned one can change the stored value.
                id.CopyTo(_EPC, 0);
            }
            _source_name = LS;
            _EPC_length = len;
            _status = St;
        }

        protected internal CAENRFIDNotify(byte[] id, string LS, short len, short type, int St) : this(id, LS, len, St) {
            _air_protocol_id = type;
        }

        protected internal CAENRFIDNotify(byte[] id, string LS, short len, short type, int St, DateTime ts) : this(id, LS, len, type, St) {
            _timestamp = ts;
        }

        protected internal CAENRFIDNotify(byte[] id, string LS, short len, short type, int St, DateTime ts, short rssi, byte[] tTID, string ReadPoint) : this(id, LS, len, type, St, ts) {
            _rssi = rssi;
            // Unlike the EPC, the TID, XPC, PC and sub-command data arrays are kept by reference
            // and returned as is, so they may be null and changes to them are shared.
            _TID = tTID;
            // Passing null here replaces the empty default, so the read point may come back null.
            _readpoint = ReadPoint;
        }

        protected internal CAENRFIDNotify(byte[] id, string LS, short len, short type, int St, DateTime ts, short rssi, byte[] tTID, string ReadPoint, byte[] tXPC) : this(id, LS, len, type, St, ts, rssi, tTID, ReadPoint) {
            _XPC = tXPC;
        }

        protected internal CAENRFIDNotify(byte[] id, string LS, short len, short type, int St, DateTime ts, short rssi, byte[] tTID, string ReadPoint, byte[] tXPC, byte[] tPC) : this(id, LS, len, type, St, ts, rssi, tTID, ReadPoint, tXPC) {
            _PC = tPC;
        }

        protected internal CAENRFIDNotify(byte[] id, string LS, short len, short type, int St, DateTime ts, short rssi, byte[] tTID, string ReadPoint, byte[] tXPC, byte[] tPC, byte[] phase, uint freq) : this(id, LS, len, type, St, ts, rssi, tTID, ReadPoint, tXPC, tPC) {
            // Both values come from the same four-byte array, read once for each half.
            _phaseBegin = getPhase(phase, true);
            _phaseEnd = getPhase(phase, false);
            _frequency = freq;
        }

        /// <summary>
        /// This overload takes phases and frequency already converted, and is the only one that
        /// fills the sub-command fields; with any other constructor they stay at their defaults and
        /// the data stays null.
        /// </summary>
        protected internal CAENRFIDNotify(byte[] id, string LS, short len, short type, int St, DateTime ts, short rssi, byte[] tTID, string ReadPoint, byte[] tXPC, byte[] tPC, float phStart, float phEnd, long freq, InventorySubCommand.SubCommandType subCommandType, short subCommandResult, byte[] subCommandData) : this(id, LS, len, type, St, ts, rssi, tTID, ReadPoint, tXPC, tPC) {
            _phaseBegin = phStart;
            _phaseEnd = phEnd;
            _frequency = freq;

            subcmdCode = subCommandType;
            subcmdResultCode = subCommandResult;
            subcmdResultData = subCommandData;
        }

        private float getPhase(byte[] phase, bool startPhase) {
            // Bytes 2 and 3 hold the begin phase and bytes 0 and 1 the end phase, each big-endian,
            // so the array needs at least four bytes or indexing throws.
            Int16 rawPhase = (Int16)(phase[startPhase ? 2 : 0] << 8 | phase[startPhase ? 3 : 1]);

            // Only the low 12 bits are kept, so the sign of the cast does not matter; a raw value
            // of 0x0100 gives 256 * 0.087 = 22.272, and the largest, 0xFFF, gives about 356.2.
            return 0.087f * (rawPhase & 0xFFF);
        }

        /// <returns>Returns the EPC field of the tag.</returns>
        public byte[] getTagID() {
            // A new copy is returned on each call, so repeated reads allocate and callers can
            // change the result freely.
            return (byte[]) _EPC.Clone();
        }

        /// <returns>Returns the EPC field of the tag.</returns>
        public byte[] TagID {
            get {
                return this.getTagID();
            }
        }

        /// <returns>Returns the name of the source that spotted this tag.</returns>
        public string getTagSource() {
            return _source_name;
        }

        /// <returns>Returns the name of the source that spotted this tag.</returns>
        public string TagSource {
            get {
                return this.getTagSource();
            }
        }

        /// <returns>Returns the length field of the tag.</returns>
        public short getTagLength() {
            return _EPC_length;
        }

        /// <returns>Returns the length field of the tag.</returns>
        public short TagLength {
            get {
                return this.getTagLength();
            }
        }

        /// <returns>Returns the protocol type of the tag.</returns>
        public short getTagType() {
            return _air_protocol_id;
        }

        /// <returns>Returns the protocol type of the tag.</returns>
        public short TagType {
            get {
                return this.getTagType();
            }
        }

        /// <returns>Returns the tag notification type</returns>
        public CAENRFIDTagEventType getStatus() {
            // Only the codes 1, 3 and 4 map to named events; 2, 0, negative and any other value
            // all report TAG_UNKNOWN.
            switch (_status) {
                case 1: return CAENRFIDTagEventType.TAG_GLIMPSED;
                case 3: return CAENRFIDTagEventType.TAG_OBSERVED;
                case 4: return CAENRFIDTagEventType.TAG_LOST;
                default: return CAENRFIDTagEventType.TAG_UNKNOWN;
            }
        }

        /// <returns>Returns the tag notification type</returns>
        public CAENRFIDTagEventType Status {
            get {
                return this.getStatus();
            }
        }

        /// <returns>Returns the date of tag notification.</returns>
        public DateTime getDate() {
            // Constructors without a timestamp leave this at default(DateTime), not the time of
            // the read.
            return _timestamp;
        }

        /// <returns>Returns the date of tag notification.</returns>
        public DateTime Date {
            get {
                return this.getDate();
            }
        }

        /// <returns>Returns the RSSI field of the tag.</returns>
        public short getRSSI() {
            return _rssi;
        }

        /// <returns>Returns the RSSI field of the tag.</returns>
        public short RSSI {
            get {
                return this.getRSSI();
            }
        }

        /// <returns>Returns the TID field of the tag.</returns>
        public byte[] getTID() {
            return _TID;
        }

        /// <returns>Returns the TID field of the tag.</returns>
        public byte[] TID {
            get {
                return this.getTID();
            }
        }

        /// <returns>Returns the ReadPoint of the reader that reads spotted this tag.</returns>
        public string getReadPoint() {
            return _readpoint;
        }

        /// <returns>Returns the ReadPoint of the reader that reads spotted this tag.</returns>
        public string ReadPoint {
            get {
                return this.getReadPoint();
            }
        }

        /// <returns>Returns the XPC field of the tag.</returns>
        public byte[] XPC {
            get {
                return this.getXPC();
            }
        }

        /// <returns>Returns the XPC field of the tag.</returns>
        public byte[] getXPC() {
            return _XPC;
        }

        /// <returns>Returns the PC field of the tag.</returns>
        public byte[] PC {
            get {
                return this.getPC();
            }
        }

        /// <returns>Returns the PC field of the tag.</returns>
        public byte[] getPC() {
            return _PC;
        }

        /// <returns>Returns the tag phase begin</returns>
        public float getPhaseBegin() {
            return _phaseBegin;
        }

        /// <returns>Returns the tag phase end </returns>
        public float getPhaseEnd() {
            return _phaseEnd;
        }

        /// <returns>Returns the frequency in use</returns>
        public long getFrequency() {
            // This is zero unless one of the two phase-and-frequency constructors was used; the
            // uint form always fits in the long.
            return _frequency;
        }

        public InventorySubCommand.SubCommandType GetSubCommand() {
            return subcmdCode;
        }

        public short GetSubCommandResultCode() {
            return subcmdResultCode;
        }

        public byte[] GetSubCommandData() {
            return subcmdResultData;
        }
    }
}
