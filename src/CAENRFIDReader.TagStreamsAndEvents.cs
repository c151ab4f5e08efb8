/*
 * Decodes reader answers made of AVP records held in the IOBuffer into notifications, tag reads
 * and status texts, and removes event AVPs from raw received bytes. Each IOBuffer reader is a
 * state machine whose state number names the next field it expects. When the first field of a
 * record fails to read, the reader rewinds to where that record began and calls getAVPStatus,
 * which turns the result code there into a text; only "Status_OK" means success.
 * getReportBufferAVP and getNotFramedTags walk one buffer up to its capacity and collect every
 * record, while getFramedTag calls GetPacket as it goes and stops after one tag or the status.
 * EventModeAnalyzer works on a byte array instead: it queues each event it finds, releases the
 * semaphore once per event, cuts the event bytes out of the array, and can keep the offset of an
 * incomplete event in a field until initAnalyzer clears it.
 */
using com.renvolor.RFIDLibrary.Data;
using DateTimeHelper;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace com.renvolor.RFIDLibrary
{
    public partial class CAENRFIDReader
    {
        private partial class IOBuffer
        {
            /// <summary>
            /// Reads the notifications contained in the buffer.
            /// </summary>
            /// <returns>list of CAENRFIDNotify</returns>
            /// <exception cref="CAENRFIDException">CAENRFIDException</exception>
            protected internal ArrayList getReportBufferAVP()
            {
                // Records where the current record began, so that a failed first read can rewind
                // there and getAVPStatus can parse the same bytes as the status.
                int startPosition = 0;
                int eventType = 0;
                DateTime timestamp;
                int state = 0;
                string sourceName = "";
                // Stays as this error text unless state 6 reads a status, so a buffer that runs
                // out in the middle of a record makes the method throw with this text.
                string status = "@ Communication Error [k743]";
                // State 0 always sets this before state 2 reads the id, so the starting value of
                // 12 is never used as it stands.
                short idLength = 12;
                Proto protocol = Proto.PROTO_ISO180006B;
                byte[] id = null;
                ArrayList notifies = new ArrayList();
                // Records are read in the fixed order tag id length, tag type, tag id, event type,
                // source name, timestamp, and state then returns to 0 for the next notification;
                // the loop ends when the position reaches capacity, which state 6 forces.
                while (IBuffer.position() < IBuffer.capacity())
                {
                    switch (state)
                    {
                        // Only this first field is allowed to fail quietly: its failure is read as
                        // the end of the records and the start of the status.
                        case 0:
                            try
                            {
                                startPosition = IBuffer.position();
                                idLength = getShortAVP((short)AVPCommands.AVP_TAGIDLENGTH);
                                state = 1;
                            }
                            catch
                            {
                                // Rewinds so getAVPStatus starts at the first byte of the failed
                                // record, whatever that failed read consumed.
                                IBuffer.position(startPosition);
                                state = 6;
                            }
                            break;
                        case 1:
                            try
                            {
                                // The raw tag type is kept as Proto and later given to
                                // CAENRFIDNotify as a short, without the mapping to
                                // CAENRFIDProtocol that the tag readers below perform.
                                protocol = (Proto)getShortAVP((short)AVPCommands.AVP_TAGTYPE);
                                state = 2;
                            }
                            catch
                            {
                                // Once a record has started, a missing field is treated as a
                                // broken answer rather than as the start of the status, so every
                                // later state throws with its own code instead of rewinding.
                                throw new CAENRFIDException("@ Communication Error [k744]");
                            }
                            break;
                        case 2:
                            try
                            {
                                startPosition = IBuffer.position();
                                // The tag id is read with the length taken from the id length AVP
                                // of the same record.
                                id = getDataAVP((short)AVPCommands.AVP_TAGID, idLength);
                                state = 3;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k745]");
                            }
                            break;
                        case 3:
                            try
                            {
                                eventType = getIntAVP((short)AVPCommands.AVP_EVENTTYPE);
                                state = 4;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k746]");
                            }
                            break;
                        case 4:
                            try
                            {
                                // The source name read is bounded by MAX_CHAR_DESCRIPTION
                                // characters.
                                sourceName = getstringAVP((short)AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION);
                                state = 5;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k747]");
                            }
                            break;
                        case 5:
                            try
                            {
                                // The first element is passed as Unix seconds; the second is
                                // divided by 1000 with integer division before being added as
                                // milliseconds. Example: date = {1000, 123456} gives the time 1000
                                // seconds after the Unix epoch plus 123 ms, and the remaining 456
                                // is dropped.
                                uint[] date = getDateAVP((short)AVPCommands.AVP_TIMESTAMP);
                                timestamp = DateTimeHelperClass.FromUnixSec2DateTime(date[0]);
                                timestamp = timestamp.AddMilliseconds(date[1] / 1000u);
                                if (id != null)
                                {
                                    // The notification's length is taken from the id array
                                    // actually read, not from idLength.
                                    CAENRFIDNotify notify = new CAENRFIDNotify(id, sourceName, (short)id.Length, (short)protocol, eventType, timestamp);
                                    notifies.Add(notify);
                                }
                                // Back to state 0 so the next notification record is read from the
                                // current position.
                                state = 0;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k748]");
                            }
                            break;
                        case 6:
                            // After the status is read, the position is moved to capacity only to
                            // end the loop.
                            status = getAVPStatus();
                            IBuffer.position(IBuffer.capacity());
                            break;
                    }
                }
                // The collected notifications are returned only on success; otherwise they are
                // dropped and the status text becomes the exception message, for example "@ Tag
                // not present" for code 202.
                if (status.Equals("Status_OK"))
                    return notifies;
                throw new CAENRFIDException(status);
            }

            /// <summary>
            /// Reads one tag from a framed answer.
            /// </summary>
            /// <returns>the tag read, or null</returns>
            /// <exception cref="CAENRFIDException">CAENRFIDException</exception>
            protected internal CAENRFIDTag getFramedTag(CAENRFIDLogicalSource LSource, bool rssi, bool TID, bool compact, bool XPC, bool PC, bool PHASE, bool FREQUENCY, out bool resultCodePresence, out string resultCode, InventorySubCommand subCommand)
            {
                int startPosition = 0;
                int state = 0;
                // Stays null unless state 6 runs, so a call that ends with a built tag reports
                // resultCodePresence false and a null resultCode.
                string status = null;
                string readPoint = "";
                // In compact mode no timestamp AVP is read, so compact tags carry the time this
                // method was called.
                DateTime timestamp = DateTime.Now;
                // Set once the start of the status is found; from then on no further packet is
                // requested, since the status is parsed from data already held.
                bool statusReached = false;
                short idLength = 12;
                short rssiValue = 0;
                short tidLength = 0;
                // Defaults handed to CAENRFIDTag when an optional field is not requested: a 2-byte
                // TID, 4-byte XPC, 2-byte PC and 4-byte phase, all zero-filled, and a frequency of
                // 0.
                byte[] tid = new byte[2];
                byte[] xpc = new byte[4];
                byte[] pc = new byte[2];
                bool done = false;
                CAENRFIDProtocol protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
                byte[] id = new byte[2];
                byte[] phase = new byte[4];
                uint frequency = 0u;
                short subCommandType = 0;
                short subCommandResult = 0;
                short readDataLength = 0;
                byte[] readData = null;
                CAENRFIDTag tag = null;
                // Read once and passed to every GetPacket call made by this method.
                short pid = getAVPPid();
                // Both out values are overwritten from status at the end, so these starting values
                // only stand while the method is running.
                resultCodePresence = false;
                resultCode = string.Empty;

                // next optional field to read, starting from the given state; 0 when the tag is complete
                int nextField(int from)
                {
                    // Optional fields always follow the tag id in the order phase, frequency,
                    // RSSI, TID, XPC, PC, sub-command, and a field is expected only when its flag
                    // is set. Example: with FREQUENCY and rssi set and nothing else, nextField(8)
                    // gives 9, after the frequency nextField(10) gives 10, and after the RSSI
                    // nextField(11) gives 0, so the tag is built right there. State 12 is never
                    // returned because TID data follows only a nonzero TID length read in state
                    // 11.
                    if (from <= 8 && PHASE)
                        return 8;
                    if (from <= 9 && FREQUENCY)
                        return 9;
                    if (from <= 10 && rssi)
                        return 10;
                    if (from <= 11 && TID)
                        return 11;
                    if (from <= 13 && XPC)
                        return 13;
                    if (from <= 14 && PC)
                        return 14;
                    // Any sub-command other than NONE means its type and result follow after the
                    // other fields.
                    if (from <= 15 && !subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
                        return 15;
                    return 0;
                }

                // Each pass reads one field; done is set when state returns to 0, meaning a tag
                // was built or the status was read.
                while (!done)
                {
                    // A packet is requested before every step until the status has been reached; a
                    // false return aborts the read with an exception.
                    if (!statusReached && !GetPacket(pid))
                        throw new CAENRFIDException("@ Communication Error [k749]");
                    // Compact answers carry no source name, read point, timestamp, type or id
                    // length, so every header state is redirected to state 7, which reads only the
                    // tag id; the status state and the optional field states are left as they are.
                    if (compact && state < 6)
                        state = 7;
                    switch (state)
                    {
                        case 0:
                            try
                            {
                                startPosition = IBuffer.position();
                                // A source name other than LSource.GetName() is handled like a
                                // missing one: the catch below takes it as the start of the
                                // status.
                                if (!getstringAVP((short)AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION).Equals(LSource.GetName()))
                                    throw new CAENRFIDException("@ Communication Error [k750]");
                                state = 1;
                            }
                            catch (CAENRFIDException)
                            {
                                // Only a CAENRFIDException reaches this rewind; any other
                                // exception from the read leaves the method unchanged.
                                IBuffer.position(startPosition);
                                statusReached = true;
                                state = 6;
                            }
                            break;
                        case 1:
                            try
                            {
                                // The read point name is read with a limit of 5 characters.
                                readPoint = getstringAVP((short)AVPCommands.AVP_READPOINT_NAME, 5);
                                state = 2;
                            }
                            catch (Exception)
                            {
                                throw new CAENRFIDException("@ Communication Error [k751]");
                            }
                            break;
                        case 2:
                            try
                            {
                                uint[] date = getDateAVP((short)AVPCommands.AVP_TIMESTAMP);
                                timestamp = DateTimeHelperClass.FromUnixSec2DateTime(date[0]);
                                timestamp = timestamp.AddMilliseconds(date[1] / 1000u);
                                state = 3;
                            }
                            catch (Exception)
                            {
                                throw new CAENRFIDException("@ Communication Error [k752]");
                            }
                            break;
                        case 3:
                            try
                            {
                                // Maps the wire tag type to CAENRFIDProtocol; a value not listed
                                // leaves protocol as it was, CAENRFID_MULTYPROTOCOL at the start.
                                switch ((Proto)getShortAVP((short)AVPCommands.AVP_TAGTYPE))
                                {
                                    case Proto.PROTO_ISO180006B:
                                        protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6b;
                                        break;
                                    case Proto.PROTO_EPCC1G1:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G1;
                                        break;
                                    case Proto.PROTO_ISO180006A:
                                        protocol = CAENRFIDProtocol.CAENRFID_KEEP_ALIVE;
                                        break;
                                    case Proto.PROTO_EPCC1G2:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
                                        break;
                                    case Proto.PROTO_MULTI:
                                        protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
                                        break;
                                    case Proto.PROTO_EPC119:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC119;
                                        break;
                                }
                                state = 4;
                            }
                            catch (Exception)
                            {
                                throw new CAENRFIDException("@ Communication Error [k754]");
                            }
                            break;
                        case 4:
                            try
                            {
                                idLength = getShortAVP((short)AVPCommands.AVP_TAGIDLENGTH);
                                state = 5;
                            }
                            catch (Exception)
                            {
                                throw new CAENRFIDException("@ Communication Error [k753]");
                            }
                            break;
                        case 5:
                            try
                            {
                                startPosition = IBuffer.position();
                                id = getDataAVP((short)AVPCommands.AVP_TAGID, idLength);
                                // Optional fields start at phase; when no optional field is
                                // enabled, nextField returns 0 and the tag is built at once with
                                // an RSSI of 0 and no TID.
                                state = nextField(8);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, (short)0, timestamp);
                            }
                            catch (Exception)
                            {
                                throw new CAENRFIDException("@ Communication Error [k755]");
                            }
                            break;
                        case 6:
                            status = getAVPStatus();
                            // Any status text, error or not, sets resultCodePresence true, so
                            // callers have to compare resultCode with "Status_OK"; state 0 then
                            // ends the loop, usually with tag still null.
                            resultCodePresence = status != null;
                            resultCode = status;
                            // Moving the position to capacity marks the rest of the buffer as
                            // consumed.
                            IBuffer.position(IBuffer.capacity());
                            state = 0;
                            break;
                        case 7:
                            try
                            {
                                // Compact tags are always reported as EPC C1G2 from read point
                                // "Ant0".
                                protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
                                readPoint = "Ant0";
                                startPosition = IBuffer.position();
                                // Unlike getDataAVP, the compact read takes no length argument,
                                // since no id length AVP precedes it.
                                id = getDataAVPCompact((short)AVPCommands.AVP_TAGID);
                                state = nextField(8);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, (short)0, timestamp);
                            }
                            catch
                            {
                                // A failed compact id read is taken as the start of the status,
                                // exactly as a failed source name is in state 0.
                                IBuffer.position(startPosition);
                                statusReached = true;
                                state = 6;
                            }
                            break;
                        case 8:
                            try
                            {
                                // The phase is read as a 4-byte value.
                                phase = getDataAVP((short)AVPCommands.AVP_PHASE, 4);
                                state = nextField(9);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, phase, frequency);
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k742_e]");
                            }
                            break;
                        case 9:
                            try
                            {
                                // The frequency is read as an int and reinterpreted as unsigned.
                                frequency = (uint)getIntAVP((short)AVPCommands.AVP_FREQUENCY);
                                state = nextField(10);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, phase, frequency);
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k742_f]");
                            }
                            break;
                        case 10:
                            try
                            {
                                rssiValue = getShortAVP((short)AVPCommands.AVP_RSSI);
                                state = nextField(11);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, phase, frequency);
                            }
                            catch (Exception)
                            {
                                throw new CAENRFIDException("@ Communication Error [k756]");
                            }
                            break;
                        case 11:
                            try
                            {
                                // A zero TID length means no TID data AVP follows, so state 12 is
                                // skipped and tid keeps its zero-filled 2-byte default.
                                tidLength = getShortAVP((short)AVPCommands.AVP_LENGTH);
                                if (tidLength == 0)
                                {
                                    state = nextField(13);
                                    if (state == 0)
                                        tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, phase, frequency);
                                }
                                else
                                    state = 12;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k757]");
                            }
                            break;
                        case 12:
                            try
                            {
                                // Reads exactly tidLength bytes of TID data.
                                tid = getDataAVP((short)AVPCommands.AVP_TAG_VALUE, tidLength);
                                state = nextField(13);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, phase, frequency);
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k758]");
                            }
                            break;
                        case 13:
                            try
                            {
                                // The XPC is read as 4 bytes.
                                xpc = getDataAVP((short)AVPCommands.AVP_XPC, 4);
                                state = nextField(14);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, phase, frequency);
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k759]");
                            }
                            break;
                        case 14:
                            try
                            {
                                // The PC is read as 2 bytes.
                                pc = getDataAVP((short)AVPCommands.AVP_PC, 2);
                                state = nextField(15);
                                if (state == 0)
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, phase, frequency);
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k760]");
                            }
                            break;
                        case 15:
                            try
                            {
                                // Only the first byte of the sub-command AVP is kept, widened to
                                // short.
                                subCommandType = getDataAVP((short)AVPCommands.AVP_SUBCMD, 1)[0];
                                state = 16;
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k760_a]");
                            }
                            break;
                        case 16:
                            try
                            {
                                subCommandResult = getShortAVP((short)AVPCommands.AVP_UINT16);
                                // Only a G2READ sub-command that returns 0 is followed by a
                                // read-data length and data; any other sub-command, or a nonzero
                                // result, builds the tag at once with readData null.
                                if (subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.G2READ) && subCommandResult == 0)
                                    state = 17;
                                else
                                {
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, subCommandType, subCommandResult, readData);
                                    // In compact mode state goes back to 7 and the loop goes on;
                                    // otherwise state 0 ends it.
                                    state = compact ? 7 : 0;
                                }
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k760_b]");
                            }
                            break;
                        case 17:
                            try
                            {
                                readDataLength = getShortAVP((short)AVPCommands.AVP_LENGTH);
                                // A zero read-data length builds the tag with readData still null.
                                if (readDataLength != 0)
                                    state = 18;
                                else
                                {
                                    tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, subCommandType, subCommandResult, readData);
                                    state = compact ? 7 : 0;
                                }
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k760_c]");
                            }
                            break;
                        case 18:
                            try
                            {
                                // Reads exactly readDataLength bytes of sub-command data before
                                // building the tag.
                                readData = getDataAVP((short)AVPCommands.AVP_TAG_VALUE, readDataLength);
                                tag = new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp, xpc, pc, subCommandType, subCommandResult, readData);
                                state = compact ? 7 : 0;
                            }
                            catch (CAENRFIDException)
                            {
                                throw new CAENRFIDException("@ Communication Error [k760_d]");
                            }
                            break;
                    }
                    if (state == 0)
                        done = true;
                }
                // status is null when a built tag ended the loop, and non-null when the status was
                // reached, in which case tag is null unless one was built earlier in the same
                // call.
                resultCodePresence = status != null;
                resultCode = status;
                return tag;
            }

            /// <summary>
            /// Reads all the tags contained in a not framed answer.
            /// </summary>
            /// <returns>list of CAENRFIDTag</returns>
            /// <exception cref="CAENRFIDException">CAENRFIDException</exception>
            protected internal ArrayList getNotFramedTags(CAENRFIDLogicalSource LSource, bool rssi, bool TID, out bool statusOk)
            {
                int startPosition = 0;
                int state = 0;
                // Stays as this error text unless state 6 is reached, so statusOk is false when the
                // buffer ends without a status.
                string status = "@ Communication Error [k761]";
                string readPoint = "";
                DateTime timestamp = DateTime.Now;
                // State 4 always sets this before state 5 reads the id, so 12 is never used as it
                // stands.
                short idLength = 12;
                short rssiValue = 0;
                // Assigned only in state 10, just before the tag that carries it is built.
                byte[] tid;
                short tidLength = 0;
                CAENRFIDProtocol protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
                byte[] id = new byte[2];
                ArrayList tags = new ArrayList();
                // Each tag record is source name, read point, timestamp, type, id length and id,
                // then the RSSI if rssi is set and a TID length plus TID data if TID is set; there
                // is no state 8.
                while (IBuffer.position() < IBuffer.capacity())
                {
                    switch (state)
                    {
                        case 0:
                            try
                            {
                                startPosition = IBuffer.position();
                                // A source name other than LSource.GetName() is treated like an
                                // unreadable one, so the catch below takes it as the start of the
                                // status.
                                if (!getstringAVP((short)AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION).Equals(LSource.GetName()))
                                    throw new CAENRFIDException("@ Communication Error [k762]");
                                state = 1;
                            }
                            catch
                            {
                                // Any failure at the first field rewinds to the record start so
                                // getAVPStatus parses from there.
                                IBuffer.position(startPosition);
                                state = 6;
                            }
                            break;
                        case 1:
                            try
                            {
                                readPoint = getstringAVP((short)AVPCommands.AVP_READPOINT_NAME, 5);
                                state = 2;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k763]");
                            }
                            break;
                        case 2:
                            try
                            {
                                uint[] date = getDateAVP((short)AVPCommands.AVP_TIMESTAMP);
                                timestamp = DateTimeHelperClass.FromUnixSec2DateTime(date[0]);
                                timestamp = timestamp.AddMilliseconds(date[1] / 1000u);
                                state = 3;
                            }
                            catch
                            {
                                // A timestamp that cannot be read after the record has started is
                                // an error, not the start of the status.
                                throw new CAENRFIDException("@ Communication Error [k764]");
                            }
                            break;
                        case 3:
                            try
                            {
                                switch ((Proto)getShortAVP((short)AVPCommands.AVP_TAGTYPE))
                                {
                                    case Proto.PROTO_ISO180006B:
                                        protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6b;
                                        break;
                                    case Proto.PROTO_EPCC1G1:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G1;
                                        break;
                                    case Proto.PROTO_ISO180006A:
                                        protocol = CAENRFIDProtocol.CAENRFID_KEEP_ALIVE;
                                        break;
                                    case Proto.PROTO_EPCC1G2:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
                                        break;
                                    case Proto.PROTO_MULTI:
                                        protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
                                        break;
                                    case Proto.PROTO_EPC119:
                                        protocol = CAENRFIDProtocol.CAENRFID_EPC119;
                                        break;
                                }
                                state = 4;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k766]");
                            }
                            break;
                        case 4:
                            try
                            {
                                idLength = getShortAVP((short)AVPCommands.AVP_TAGIDLENGTH);
                                state = 5;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k765]");
                            }
                            break;
                        case 5:
                            try
                            {
                                startPosition = IBuffer.position();
                                id = getDataAVP((short)AVPCommands.AVP_TAGID, idLength);
                                // Chooses the next field: RSSI if requested, otherwise TID,
                                // otherwise the tag is complete. Example: rssi false and TID true
                                // goes to state 9, and a TID length of 0 there adds a tag without
                                // TID with rssiValue 0.
                                if (rssi)
                                    state = 7;
                                else if (TID)
                                    state = 9;
                                else
                                {
                                    // Without rssi or TID, the tag is built with an RSSI of 0.
                                    tags.Add(new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, (short)0, timestamp));
                                    state = 0;
                                }
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k767]");
                            }
                            break;
                        case 6:
                            status = getAVPStatus();
                            // After the status is read, the position is moved to capacity only to
                            // end the loop.
                            IBuffer.position(IBuffer.capacity());
                            break;
                        case 7:
                            try
                            {
                                rssiValue = getShortAVP((short)AVPCommands.AVP_RSSI);
                                // With both flags set, the TID length follows the RSSI in the same
                                // record.
                                if (TID)
                                    state = 9;
                                else
                                {
                                    tags.Add(new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, timestamp));
                                    state = 0;
                                }
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k768]");
                            }
                            break;
                        case 9:
                            try
                            {
                                tidLength = getShortAVP((short)AVPCommands.AVP_LENGTH);
                                if (tidLength == 0)
                                {
                                    // A zero TID length adds a tag without TID data; no TID data
                                    // AVP is expected.
                                    tags.Add(new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, timestamp));
                                    state = 0;
                                }
                                else
                                    state = 10;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k769]");
                            }
                            break;
                        case 10:
                            try
                            {
                                tid = getDataAVP((short)AVPCommands.AVP_TAG_VALUE, tidLength);
                                // Tag with RSSI and TID; state 0 then starts the next record.
                                tags.Add(new CAENRFIDTag(id, protocol, (short)id.Length, LSource, readPoint, rssiValue, tid, timestamp));
                                state = 0;
                            }
                            catch
                            {
                                throw new CAENRFIDException("@ Communication Error [k770]");
                            }
                            break;
                    }
                }
                // The tags already collected are returned even when the status is not OK; callers
                // must check statusOk.
                statusOk = status.Equals("Status_OK");
                return tags;
            }

            /// <summary>
            /// Reads the status AVP at the current position of the buffer.
            /// </summary>
            /// <returns>the status description</returns>
            protected internal string getAVPStatus()
            {
                // All offsets below are taken from this position; it is not restored when a read
                // fails.
                int startPosition = IBuffer.position();
                short type;
                short code;
                try
                {
                    // Skips two bytes, reads and drops the short at offsets 2-3, and takes the
                    // type from offsets 4-5; the code is then at offsets 6-7.
                    IBuffer.position(startPosition + 2);
                    IBuffer.getShort();
                    type = IBuffer.getShort();
                }
                catch
                {
                    // Running off the buffer returns "@ AVP_ERROR" instead of throwing.
                    return "@ AVP_ERROR";
                }
                // If the AVP here is not a result AVP the text is "Internal Error!", which differs
                // from "Status_OK" and so counts as a failure for every caller here.
                if (type != (short)AVPCommands.AVP_RESULT)
                    return "Internal Error!";
                try
                {
                    code = IBuffer.getShort();
                }
                catch
                {
                    return "@ AVP_ERROR";
                }
                // Only code 0 gives "Status_OK"; every other listed code gives a text starting
                // with "@", and codes not listed, such as 108 or 208, give "@ Generic Error".
                switch (code)
                {
                    case 0:
                        return "Status_OK";
                    case 100:
                        return "@ Channel Name exist";
                    case 101:
                        return "@ Channel address already in use";
                    case 102:
                        return "@ Unknown Error";
                    case 103:
                        return "@ Bad Channel";
                    case 104:
                        return "@ Invalid Source Name";
                    case 105:
                        return "@ Invalid Channel Name";
                    case 106:
                        return "@ To many Channels";
                    case 107:
                        return "@ To many Sources";
                    case 109:
                        return "@ Source not in Channel";
                    case 110:
                        return "@ Bad timer value";
                    case 111:
                        return "@ Trigger name exist";
                    case 112:
                        return "@ To manu Triggers";
                    case 113:
                        return "@ Bad Trigger";
                    case 114:
                        return "@ Bad Address";
                    case 115:
                        return "@ Invalid Protocol";
                    case 116:
                        return "@ Bad Port Address";
                    case 117:
                        return "@ Can't connect to server";
                    case 118:
                        return "@ Invalid Trigger Name";
                    case 119:
                        return "@ Invalid Time";
                    case 120:
                        return "@ Source not found";
                    case 121:
                        return "@ Trigger not found";
                    case 122:
                        return "@ Channel not found";
                    case 123:
                        return "@ Bad ReadPoint";
                    case 124:
                        return "@ Channel busy";
                    case 125:
                        return "@ Trigger busy";
                    case 126:
                        return "@ Internal Filesystem error";
                    case 127:
                        return "@ Invalid Command";
                    case 128:
                        return "@ Bad Parameter's value";
                    case 129:
                        return "@ Notify Server not ready";
                    case 183:
                        return "@ Power value out of range";
                    case 200:
                        return "@ Invalid parameter";
                    case 201:
                        return "@ Logical Source disabled";
                    case 202:
                        return "@ Tag not present";
                    case 203:
                        return "@ Error writing in Tag";
                    case 204:
                        return "@ Error reading Tag";
                    case 205:
                        return "@ Bad Tag's address";
                    case 206:
                        return "@ Invalid function";
                    case 207:
                        return "@ Select/Unselect error";
                    case 209:
                        return "@ Tag Locked Error";
                    case 210:
                        return "@ Unsupported";
                    case 211:
                        return "@ Power Error";
                    case 212:
                        return "@ Non Specific Error";
                    case 213:
                        return "@ Kill Tag Error";
                    case 214:
                        return "@ Channels Fulls";
                    case 215:
                        return "@ Error Matching ReadPoint";
                    case 216:
                        return "@ Insufficient Privileges Error";
                    case 218:
                        return "@ RF Not Responding";
                    case 219:
                        return "@ OEM Corrupted";
                    default:
                        return "@ Generic Error";
                }
            }
        }

        /// <summary>
        /// Extracts the event AVPs from the data received while the event mode is active.
        /// </summary>
        private class EventModeAnalyzer
        {
            /// <summary>
            /// Every event AVP taken out is exactly this many bytes: two type bytes 0x01 0x00, two
            /// bytes not read here, a 2-byte event type and a 4-byte event value, both big-endian.
            /// </summary>
            private const int AVP_EVENT_LENGTH = 10;
            /// <summary>
            /// Offsets in rx_buffer of event AVPs found in the current pass; as a field it can
            /// carry the offset of an incomplete event over to the next call until initAnalyzer
            /// clears it.
            /// </summary>
            private List<int> eventIndexInGlobalBuffer = new List<int>(100);

            /// <summary>
            /// Analyzes the received buffer, queues the events found and removes them from the buffer.
            /// </summary>
            /// <returns>the end position of a complete message, -1 if none</returns>
            public int Analyze(int index, ref byte[] rx_buffer, ConcurrentQueue<CAENRFIDEventModeEventArgs> evtQueue, SemaphoreSlim evtQueueSemaphore)
            {
                bool messageComplete = false;
                int position = index;
                bool pendingEvent = false;
                // A buffer shorter than one event AVP is left untouched and no complete message is
                // reported.
                if (rx_buffer.Length < AVP_EVENT_LENGTH)
                    return -1;
                // Repeats while a full event-sized block fits at position, so a further pass can
                // run after the buffer has been compacted.
                while (position + AVP_EVENT_LENGTH <= rx_buffer.Length)
                {
                    // Bytes 0x00 0x01 at position open a message: its first 10 bytes are skipped
                    // as a header and the AVPs after it are walked.
                    if (rx_buffer[position] == 0 && rx_buffer[position + 1] == 1)
                    {
                        position += AVP_EVENT_LENGTH;
                        // At least 7 bytes must remain from position, covering the header reads at
                        // offsets 2 to 5.
                        while (position + 6 < rx_buffer.Length)
                        {
                            // Bytes 0x01 0x00 mark an event AVP, whose offset is recorded whether
                            // or not all of its bytes have arrived.
                            if (rx_buffer[position] == 1 && rx_buffer[position + 1] == 0)
                            {
                                eventIndexInGlobalBuffer.Add(position);
                                if (position + AVP_EVENT_LENGTH <= rx_buffer.Length)
                                {
                                    // Example: bytes 01 00 00 0A 00 03 00 00 01 F4 decode to
                                    // eventType 3 and eventValue 500.
                                    short eventType = (short)(rx_buffer[position + 4] << 8 | rx_buffer[position + 5]);
                                    int eventValue = rx_buffer[position + 6] << 24 | rx_buffer[position + 7] << 16 | rx_buffer[position + 8] << 8 | rx_buffer[position + 9];
                                    evtQueue.Enqueue(new CAENRFIDEventModeEventArgs(eventType, eventValue));
                                    // One Release per queued event, so a consumer that waits on
                                    // the semaphore once per event takes each one.
                                    evtQueueSemaphore.Release();
                                    position += AVP_EVENT_LENGTH;
                                    continue;
                                }
                                // An event whose bytes have not all arrived is marked pending; its
                                // offset, the last one recorded, is kept out of the removal below.
                                pendingEvent = true;
                                break;
                            }
                            // Other AVPs carry a big-endian length at offsets 2-3 and a value at
                            // offsets 4-5; a length that is zero, negative or runs past the data
                            // stops the walk until more bytes arrive.
                            short avpLength = (short)(rx_buffer[position + 2] << 8 | rx_buffer[position + 3]);
                            short avpValue = (short)(rx_buffer[position + 4] << 8 | rx_buffer[position + 5]);
                            if (avpLength <= 0 || position + avpLength > rx_buffer.Length)
                                break;
                            // The length covers the whole AVP, so adding it lands on the next AVP.
                            position += avpLength;
                            // An AVP whose value field is 2 is taken as the end of the message.
                            if (avpValue == 2)
                            {
                                // An AVP whose value field is 2 ends the message, and position,
                                // now just past it, is what gets returned.
                                messageComplete = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With no header at position, a pending event's offset restarts the walk
                        // there; otherwise the walk starts at position.
                        if (pendingEvent)
                            position = eventIndexInGlobalBuffer[0];
                        while (position + 6 < rx_buffer.Length)
                        {
                            short avpType = (short)(rx_buffer[position] << 8 | rx_buffer[position + 1]);
                            // A type 1 AVP is taken as the end of the message, and the position at
                            // its start is what gets returned.
                            if (avpType == 1)
                            {
                                messageComplete = true;
                                break;
                            }
                            short avpLength = (short)(rx_buffer[position + 2] << 8 | rx_buffer[position + 3]);
                            // A zero or negative length stops the walk, as in the header branch.
                            if (avpLength <= 0)
                                break;
                            if (position + avpLength <= rx_buffer.Length)
                            {
                                // AVPs whose type equals MAX_CHAR_DESCRIPTION are decoded with the
                                // same layout as above and queued as events.
                                if (avpType == MAX_CHAR_DESCRIPTION)
                                {
                                    eventIndexInGlobalBuffer.Add(position);
                                    if (position != eventIndexInGlobalBuffer[0])
                                        eventIndexInGlobalBuffer.Add(position);
                                    short eventType = (short)(rx_buffer[position + 4] << 8 | rx_buffer[position + 5]);
                                    int eventValue = rx_buffer[position + 6] << 24 | rx_buffer[position + 7] << 16 | rx_buffer[position + 8] << 8 | rx_buffer[position + 9];
                                    evtQueue.Enqueue(new CAENRFIDEventModeEventArgs(eventType, eventValue));
                                    evtQueueSemaphore.Release();
                                }
                                position += avpLength;
                            }
                            else if (position != eventIndexInGlobalBuffer[0])
                            {
                                eventIndexInGlobalBuffer.Add(position);
                                pendingEvent = true;
                                break;
                            }
                        }
                    }

                    // If the walk stopped on the first bytes of an event, that event is recorded
                    // as pending too.
                    if (position + 1 < rx_buffer.Length && rx_buffer[position] == 1 && rx_buffer[position + 1] == 0)
                    {
                        pendingEvent = true;
                        eventIndexInGlobalBuffer.Add(position);
                    }
                    int pendingIndex = -1;
                    if (pendingEvent)
                    {
                        // The pending offset is always the last one added; it is taken out so its
                        // partial bytes stay in the buffer.
                        pendingIndex = eventIndexInGlobalBuffer[eventIndexInGlobalBuffer.Count - 1];
                        eventIndexInGlobalBuffer.RemoveAt(eventIndexInGlobalBuffer.Count - 1);
                    }
                    // With no events and nothing pending the buffer is unchanged, and position is
                    // returned only if a message end was seen.
                    if (eventIndexInGlobalBuffer.Count == 0 && pendingIndex == -1)
                        return messageComplete ? position : -1;
                    if (eventIndexInGlobalBuffer.Count != 0)
                    {
                        // Through ref, rx_buffer is replaced by a shorter copy with the bytes of
                        // every recorded event removed.
                        rx_buffer = cleanFromEventAVP(rx_buffer, eventIndexInGlobalBuffer, AVP_EVENT_LENGTH);
                        eventIndexInGlobalBuffer.Clear();
                    }
                    // Without a pending event the pass ends here; with one, its offset is put back
                    // and the outer loop runs again.
                    if (!pendingEvent)
                        return messageComplete ? position : -1;
                    eventIndexInGlobalBuffer.Add(pendingIndex);
                }
                // Reached when no full event block fits at position any more; -1 means no complete
                // message was found.
                return messageComplete ? position : -1;
            }

            /// <summary>
            /// Resets the analyzer state.
            /// </summary>
            public void initAnalyzer()
            {
                // Drops every stored offset, including one kept for a pending event, so the next
                // Analyze starts from a clean list.
                eventIndexInGlobalBuffer.Clear();
            }

            /// <summary>
            /// Returns a new array, leaving data itself unchanged.
            /// </summary>
            private byte[] cleanFromEventAVP(byte[] data, List<int> eventAVPIndexes, int length)
            {
                // Marks each byte covered by a recorded event; duplicate or overlapping offsets
                // mark the same bytes once, so they remove nothing extra, and bytes past the end
                // are ignored.
                bool[] removed = new bool[data.Length];
                foreach (int eventIndex in eventAVPIndexes)
                {
                    for (int offset = 0; offset < length; offset++)
                    {
                        if (eventIndex + offset < data.Length)
                            removed[eventIndex + offset] = true;
                    }
                }
                // The first pass counts the bytes that survive, so the result can be allocated at
                // its exact size.
                int remaining = 0;
                foreach (bool isRemoved in removed)
                {
                    if (!isRemoved)
                        remaining++;
                }
                // Example: 30 bytes with offsets {12} and length 10 give 20 bytes, namely bytes
                // 0-11 followed by bytes 22-29.
                byte[] result = new byte[remaining];
                int next = 0;
                for (int i = 0; i < data.Length; i++)
                {
                    if (!removed[i])
                        result[next++] = data[i];
                }
                return result;
            }
        }
    }
}
