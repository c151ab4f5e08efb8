/*
 * Reads and parses reader replies held in IBuffer, which GetPacket fills by polling the data
 * provider for the packet with the wanted id and then rewinding. CheckHeader validates and skips
 * the packet header. Each typed get…AVP reader then consumes one attribute-value pair at IBuffer's
 * current position. Every AVP starts with a 6-byte header: two skipped bytes, a short total size
 * that includes those 6 bytes, and a short type, followed by the value. The three tag readers call
 * these AVP readers from a state machine that walks the whole buffer, builds CAENRFIDTag objects,
 * and finishes on a status AVP whose text decides whether the list is returned or thrown.
 */
using System;
using System.Text;

namespace com.renvolor.RFIDLibrary
{
	public partial class CAENRFIDReader : IDisposable
	{

		private partial class IOBuffer
		{

			/// <summary>
			/// Polls for the reply matching m_pid. The try count is Timeout / 10, so a
			/// timeout of 1000 gives 100 tries, and a timeout below 10 gives none. Any exception
			/// from the provider ends the wait at once. Both failure paths clear the provider's
			/// buffer.
			/// </summary>
			protected internal bool GetPacket(){
				int ntry = (int)(Timeout / 10);
				while(ntry > 0){
					try
					{
						// The provider returns null until a packet with this id is present. The
						// rewind makes every later read start at the first header byte.
						if((IBuffer = m_data_provider.GetPacket(m_pid)) != null){
							IBuffer.rewind();
							return true;
						}
						// Each empty poll sleeps HEADER_SIZE milliseconds, not the 10 ms the try
						// count is based on. So the real wait is the number of tries times
						// HEADER_SIZE, whatever Timeout says.
						System.Threading.Thread.Sleep(HEADER_SIZE);
						ntry--;
					}
					catch
					{
						m_data_provider.clearGBuffer();
						return false;
					}
				}

				m_data_provider.clearGBuffer();
				return false;
			}

			/// <summary>
			/// Works like the parameterless overload but waits for the given pid instead of m_pid.
			/// On timeout or exception it returns false without calling clearGBuffer.
			/// </summary>
			protected internal bool GetPacket(short pid){
				int ntry = (int)(Timeout / 10);
				while(ntry > 0)
				{
					try
					{
						if((IBuffer = m_data_provider.GetPacket(pid)) != null){
							IBuffer.rewind();
							return true;
						}
						System.Threading.Thread.Sleep(HEADER_SIZE);
						ntry--;
					}
					catch
					{
						return false;
					}
				}

				return false;
			}

			/// <summary>
			/// Checks the packet header at the current position: a module type of 1, a module id
			/// equal to Id, and the fixed cookie 21336. On success it leaves the position just
			/// after the header, so the first AVP can be read next.
			/// </summary>
			protected internal bool CheckHeader(short Id){
				short Module_Type = 0;
				short Module_ID = 0;
				int Current_Cookie = 0;
				int currentPos = IBuffer.position();

				// Four header fields are read below (2 + 2 + 4 + 2 bytes), so fewer than
				// HEADER_SIZE remaining bytes is rejected before any read.
				if((IBuffer.capacity() - currentPos) < HEADER_SIZE){
					return false;
				}

				try
				{
					Module_Type = IBuffer.getShort();
					Module_ID = IBuffer.getShort();
				}
				catch
				{
					return false;
				}

				Current_Cookie = IBuffer.getInt();

				// On a mismatch the position goes back to where the header began, so the caller
				// can inspect the same bytes again.
				if(Module_Type != 1 || Module_ID != Id || Current_Cookie != 21336){
					IBuffer.position(currentPos);
					return false;
				}

				try
				{
					// The last header short is read only to step past it; its value is not
					// checked.
					IBuffer.getShort();
				}
				catch
				{
					IBuffer.position(currentPos);
					return false;
				}

				return true;
			}

			/// <summary>
			/// Peeks at the type of the AVP at the current position, which sits 4 bytes in, after
			/// the skipped short and the size. The position is put back afterwards, so a following
			/// get…AVP call still starts at the AVP start. A failed read returns 0.
			/// </summary>
			protected internal short GetAVPType(){
				int currentPos = IBuffer.position();
				short AVPType;
				try
				{
					IBuffer.position(currentPos + 4);
					AVPType = IBuffer.getShort();
					IBuffer.position(currentPos);
					return AVPType;
				}
				catch
				{
					return 0;
				}
			}

			/// <summary>
			/// Returns true only for an AVP of type AVP_COMMAND with a 2-byte value equal to
			/// Command. For example, a size field of 8 gives 8 - 6 = 2 value bytes and passes. On
			/// success the position ends just past the AVP. The false paths do not restore it.
			/// </summary>
			protected internal bool CheckCommand(short Command){
				short Avp_Type = 0;
				int currentPos = 0;
				currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);

				}
				catch
				{
					return false;
				}

				short AVPSize;
				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					return false;
				}

				// The size field counts the 6 header bytes, so subtracting 6 gives the value
				// length.
				AVPSize -= 6;
				if(AVPSize != 2){
					return false;
				}

				short AVPType;
				try
				{
					AVPType = IBuffer.getShort();
				}
				catch
				{
					return false;
				}

				if(AVPType != (short)AVPCommands.AVP_COMMAND){
					return false;
				}

				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					return false;
				}

				if(Avp_Type == Command){
					return true;
				}

				return false;

			}

			/// <summary>
			/// Reads an AVP with a 2-byte value of the given type. Every failure throws the fixed
			/// "@ AVP_ERROR" message and leaves the position wherever reading stopped. This differs
			/// from the float, int and date readers, which rewind before throwing a status message.
			/// </summary>
			protected internal short getShortAVP(short AVPType){
				short shortValue = 0;

				int currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short AVPSize;
				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				AVPSize -= 6;
				// A short AVP must have a size field of exactly 8.
				if(AVPSize != 2){
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				try
				{
					shortValue = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}
				return shortValue;
			}

			/// <summary>
			/// Reads a 4-byte float AVP, which needs a size field of 10. A wrong size, a wrong type
			/// or a failed value read rewinds to the AVP start and throws with the text from
			/// getAVPStatus. Failures while reading the header fields themselves throw "@
			/// AVP_ERROR" instead.
			/// </summary>
			protected internal float getFloatAVP(short AVPType){

				float floatValue = 0;
				int currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short AVPSize;
				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				AVPSize -= 6;
				if(AVPSize != 4){
					IBuffer.position(currentPos);
					// The position is restored before getAVPStatus is called, so the status text
					// is taken starting from this same AVP.
					throw new CAENRFIDException(getAVPStatus());
				}

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				try
				{
					floatValue = IBuffer.getFloat();
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}
				return floatValue;
			}

			/// <summary>
			/// Same checks as getFloatAVP, but the 4 value bytes are returned as an int. The tag
			/// reader later casts that int to uint for the frequency.
			/// </summary>
			protected internal int getIntAVP(short AVPType){
				int intValue = 0;

				int currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short AVPSize;
				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				AVPSize -= 6;
				if(AVPSize != 4){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				try
				{
					intValue = IBuffer.getInt();
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}
				return intValue;
			}

			/// <summary>
			/// Reads a double AVP that declares 4 value bytes. The value is taken as a 4-byte float
			/// and widened to a double.
			/// </summary>
			protected internal double getDoubleAVP(short AVPType){

				double doubleValue = 0;

				int currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short AVPSize;
				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				// Same size rule as the float and int readers: the size field must be 10.
				AVPSize -= 6;
				if(AVPSize != 4){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				try
				{
					doubleValue = IBuffer.getFloat();
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}
				return doubleValue;
			}

			/// <summary>
			/// Reads an 8-byte timestamp AVP as two 32-bit words. The tag readers treat the first
			/// as Unix seconds and the second as a value divided by 1000 to get milliseconds.
			/// </summary>
			private uint[] getDateAVP(short AVPType) {

				int currentPos;
				short AVPSize, Avp_Type;
				uint[] uPair = new uint[2];

				currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				AVPSize -= 6;
				if(AVPSize != 8){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				try
				{
					// Both words are read as signed ints and cast to uint, so values with the top
					// bit set come out as large positive numbers instead of negatives.
					uPair[0] = (uint)IBuffer.getInt();
					uPair[1] = (uint)IBuffer.getInt();
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				return uPair;
			}

			/// <summary>
			/// Reads an AVP with an 8-byte value, size field 14, using the same
			/// rewind-and-throw-status rule as the other fixed-size readers.
			/// </summary>
			private long getLongAVP(short AVPType){

				long longValue;
				int currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short AVPSize;
				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				AVPSize -= 6;
				if(AVPSize != 8){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				try
				{
					longValue = IBuffer.getLong();
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				return longValue;
			}

			/// <summary>
			/// Reads an ASCII string AVP. The value bytes include one trailing byte that is read
			/// and dropped. For example, a size of 11 gives 5 value bytes, which are 4 characters
			/// plus the dropped byte. maxSize is the largest value length the caller accepts.
			/// </summary>
			protected internal string getstringAVP(short AVPType, int maxSize){

				string value = "";
				int currentPos;
				short AVPSize;
				currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}
				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				// No fixed size is required here; the length is only bounded by maxSize below.
				AVPSize -= 6;

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}


				// maxSize is compared with the value length, trailing byte included. So the
				// antenna name read with maxSize 5 can hold at most 4 characters.
				if(AVPSize > maxSize){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus()) ;
				}

				byte[] data_array;
				try
				{
					data_array = new byte[AVPSize-1];
					IBuffer.get(data_array, 0, (AVPSize-1));
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				// Each byte becomes one ASCII character, and bytes above 127 decode to '?'.
				value = Encoding.ASCII.GetString(data_array, 0, data_array.Length);
				try
				{
					// Consumes the trailing byte so the next AVP starts at the right offset. It
					// is read into an array of its own, since data_array is empty for an empty
					// string.
					IBuffer.get(new byte[1], 0, 1);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}
				return value;
			}

			/// <summary>
			/// Reads a raw AVP value of at most maxSize bytes. The tag id type is exempt from the limit, so
			/// tag ids longer than the announced length are still accepted.
			/// </summary>
			protected internal byte[] getDataAVP(short AVPType, int maxSize){

				byte[] dataAVP = null;
				int currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short AVPSize;

				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				AVPSize -= 6;

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				if(AVPType != (short)AVPCommands.AVP_TAGID && AVPSize > maxSize){

					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus()) ;

				}

				try
				{
					// Exactly the announced value length is read, so after a successful call the
					// position sits on the next AVP.
					dataAVP = new byte[AVPSize];
					IBuffer.get(dataAVP, 0, AVPSize);
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus()) ;
				}

				return dataAVP;
			}

			/// <summary>
			/// Same as getDataAVP but with no length limit at all. It is used for the compact reply
			/// blocks, where no tag id length AVP comes first.
			/// </summary>
			protected internal byte[] getDataAVPCompact(short AVPType){

				byte[] dataAVP = null;
				int currentPos = IBuffer.position();

				try
				{
					IBuffer.position(currentPos + 2);
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				short AVPSize;

				try
				{
					AVPSize = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				AVPSize -= 6;

				short Avp_Type;
				try
				{
					Avp_Type = IBuffer.getShort();
				}
				catch
				{
					throw new CAENRFIDException("@ AVP_ERROR");
				}

				if(Avp_Type != AVPType){
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus());
				}

				try
				{
					dataAVP = new byte[AVPSize];
					IBuffer.get(dataAVP, 0, AVPSize);
				}
				catch
				{
					IBuffer.position(currentPos);
					throw new CAENRFIDException(getAVPStatus()) ;
				}

				return dataAVP;
			}

			/// <summary>
			/// Walks the whole reply as a state machine. State 0 matches the logical source name, 1
			/// reads the antenna name, 2 the timestamp, 3 the tag id length, and 4 one tag id.
			/// State 4 repeats, so several ids can follow one source, antenna and length group. A
			/// failed id read sends the loop back to 0, and a failed source match sends it to 5,
			/// which reads the status.
			/// </summary>
			protected internal System.Collections.ArrayList getTagsAVP(CAENRFIDLogicalSource LSource, InventorySubCommand subCommand){
				string Status = "@ Communication Error [k719]";
				int i = 0;
				int currentPos = 0;
				string AntennaPort_Name = "";
				System.DateTime Timestamp;
				short Tag_ID_Length = 12;
				CAENRFIDTag Tag;

				System.Collections.ArrayList TagsVector = new System.Collections.ArrayList();

				// The loop ends only when the position reaches the end of the buffer. State 5
				// forces that by jumping to capacity once the status is read.
				while(IBuffer.position() < IBuffer.capacity()){

					switch(i){

							// LSOURCE AVP
						case 0: try{
								currentPos = IBuffer.position();
								// A different source name is treated like any other parse failure
								// here, so the AVP is then read as the status instead.
								if(!getstringAVP((short)AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION).Equals(LSource.GetName())){
									throw new CAENRFIDException("@ Communication Error [k720]");
								}
								i = 1;
							}
							catch{
								// The position is restored because the failed read may have moved
								// it partway. State 5 then reads the status from the start of this
								// AVP.
								IBuffer.position(currentPos);
								i = 5;
							}
							break;
							// ANTENNA NAME AVP
						case 1: try{
								AntennaPort_Name = getstringAVP((short)AVPCommands.AVP_READPOINT_NAME, 5);
								i = 2;
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k721]");
							}
							break;
							// TIMESTAMP AVP
						case 2: try{
								uint[] date = getDateAVP((short)AVPCommands.AVP_TIMESTAMP);
								Timestamp = DateTimeHelper.DateTimeHelperClass.FromUnixSec2DateTime(date[0]);

								// date[1] / 1000 is uint division, so 1 234 567 becomes 1234
								// milliseconds and the remainder is dropped.
								Timestamp = Timestamp.AddMilliseconds(date[1] / 1000);
								i = 3;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k722]");
							}
							break;
							// TAG LENGHT AVP

						case 3: try{
								Tag_ID_Length = getShortAVP((short)AVPCommands.AVP_TAGIDLENGTH);
								i = 4;
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k723]");
							}
							break;
							// TAG ID AVP
						case 4: try{
								currentPos=IBuffer.position();
								// For example, with one tag the states run 0, 1, 2, 3, 4, and the
								// id is added. The next AVP, the status, fails here and sends the
								// loop to 0. There the source check fails, so state 5 reads the
								// status.
								byte[] TagID = getDataAVP((short)AVPCommands.AVP_TAGID, Tag_ID_Length);

								Tag = new CAENRFIDTag(TagID, (short)(TagID.Length), LSource, AntennaPort_Name);
								TagsVector.Add(Tag);
							}
							catch{
								IBuffer.position(currentPos);
								i = 0;
							}
							break;
							// AVP ERROR
						case 5: Status = getAVPStatus();
							IBuffer.position(IBuffer.capacity());
							break;
					}
				}
				// If no status AVP was reached, Status still holds the initial communication
				// error, and that error is thrown.
				if(Status.Equals("Status_OK")){
					return TagsVector;
				}
				throw new CAENRFIDException(Status);
			}

			/// <summary>
			/// Like getTagsAVP, but each record also carries a protocol AVP (state 3) before the id
			/// length (state 4). After each tag, or after its subcommand data, the loop goes back
			/// to state 0, so every tag has its own full header. Any parse failure after state 0
			/// throws a coded communication error instead of falling through to the status.
			/// </summary>
			protected internal System.Collections.ArrayList getIDsAVP(CAENRFIDLogicalSource LSource, InventorySubCommand subCommand){

				int currentPos = 0;
				int i = 0;
				string Status = "@ Communication Error [k724]";
				string AntennaPort_Name = "";
				System.DateTime Timestamp = System.DateTime.Now;
				short Tag_ID_Length = 12;
				// Tag_Protocol lives outside the loop, so a protocol value that matches no case
				// below keeps the previous record's protocol, or the multiprotocol default for the
				// first record.
				CAENRFIDProtocol Tag_Protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
				byte[] TagID = null;
				// READ EPC G2 AVPs
				short Tag_SubCmd = 0;
				short Tag_SubCmd_Result = 0;
				short Tag_SubCmd_Data_Length = 0;
				byte[] TagSubCmdData = null;
				CAENRFIDTag Tag;

				System.Collections.ArrayList TagsVector = new System.Collections.ArrayList();

				while(IBuffer.position() < IBuffer.capacity()){

					switch(i){

							// LSOURCE AVP
						case 0: try{
								currentPos = IBuffer.position();
								if(!getstringAVP((short)AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION).Equals(LSource.GetName())){
									throw new CAENRFIDException("@ Communication Error [k725]");
								}
								i = 1;
							}
							catch {
								IBuffer.position(currentPos);
								i = 6;
							}
							break;
							// ANTENNA NAME AVP
						case 1: try{
								AntennaPort_Name = getstringAVP((short)AVPCommands.AVP_READPOINT_NAME, 5);
								i = 2;
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k726]");
							}
							break;
							// TIMESTAMP AVP
						case 2: try{
								uint[] date = getDateAVP((short)AVPCommands.AVP_TIMESTAMP);
								Timestamp = DateTimeHelper.DateTimeHelperClass.FromUnixSec2DateTime(date[0]);
								Timestamp = Timestamp.AddMilliseconds(date[1] / 1000);
								i = 3;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k727]");
							}
							break;
						case 4: // TAG LENGHT AVP
							try{
								Tag_ID_Length = getShortAVP((short)AVPCommands.AVP_TAGIDLENGTH);
								i = 5;
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k728]");
							}
							break;
						case 3: // TAG PROTOCOL AVP
							try{
								// The short value is cast straight to Proto. Values that no case
								// matches leave Tag_Protocol unchanged.
								Proto proto = (Proto)getShortAVP((short)AVPCommands.AVP_TAGTYPE);
								switch(proto){
									case Proto.PROTO_ISO180006B:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6b;
										break;
									case Proto.PROTO_EPCC1G1:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G1;
										break;
									case Proto.PROTO_ISO180006A:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_KEEP_ALIVE;
										break;
									case Proto.PROTO_EPCC1G2:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
										break;
									case Proto.PROTO_MULTI:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
										break;
									case Proto.PROTO_EPC119:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_EPC119;
										break;
								}

								i = 4;
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k729]");
							}
							break;
						   // TAG ID AVP
						case 5: try{
								currentPos=IBuffer.position();
								TagID = getDataAVP((short)AVPCommands.AVP_TAGID, Tag_ID_Length);

								// With no subcommand the tag is complete here. Otherwise states 7
								// to 10 read the subcommand results before the tag is built.
								if(subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)(TagID.Length), LSource, AntennaPort_Name, (short)0, Timestamp);
									TagsVector.Add(Tag);
									i = 0;

								}

								else
								{
									i = 7;
								}
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k730]");
							}
							break;
							// AVP ERROR
						case 6: Status = getAVPStatus();
							IBuffer.position(IBuffer.capacity());
							break;

						case 7: try{
								currentPos = IBuffer.position();
								// The subcommand AVP may carry at most 1 value byte. Its first
								// byte is widened to a short.
								Tag_SubCmd = getDataAVP((short)AVPCommands.AVP_SUBCMD, 1)[0];

								i = 8;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k730_a]") ;

							}
							break;
						case 8: try {
								currentPos = IBuffer.position();
								// The AVP_UINT16 value is kept as the subcommand result and passed
								// to the tag as it is.
								Tag_SubCmd_Result = getShortAVP((short)AVPCommands.AVP_UINT16);
								// Only a G2READ with a zero 131 length goes on to the 80/77 pair.
								// Otherwise the tag is built with no read data.
								if(subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.G2READ) && Tag_SubCmd_Result == 0)
								{
									i = 9;
								}

								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)(TagID.Length), LSource, AntennaPort_Name, (short)0, Timestamp, Tag_SubCmd, Tag_SubCmd_Result, null);
									TagsVector.Add(Tag);
									i = 0;
								}
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k730_b]");
							}
							break;
						case 9: try {
								currentPos = IBuffer.position();
								// This length bounds the AVP_TAG_VALUE read in state 10.
								Tag_SubCmd_Data_Length = getShortAVP((short)AVPCommands.AVP_LENGTH);
								i = 10;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k730_c]") ;

							} 
							break;
						case 10: try {
								currentPos = IBuffer.position();
								// getDataAVP reads exactly the announced length, so the data array
								// may be shorter than Tag_SubCmd_Data_Length but not longer.
								TagSubCmdData = getDataAVP((short)AVPCommands.AVP_TAG_VALUE, Tag_SubCmd_Data_Length);
								Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)(TagID.Length), LSource, AntennaPort_Name, (short)0, Timestamp, Tag_SubCmd, Tag_SubCmd_Result, TagSubCmdData);
								TagsVector.Add(Tag);
								i = 0;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k730_d]") ;

							}
							break;

					}
				}
				if(Status.Equals("Status_OK")){
					return TagsVector;
				}
				throw new CAENRFIDException(Status);
			}

			/// <summary>
			/// Extends getIDsAVP with optional fields read in a fixed order after the id: phase
			/// (8), frequency (9), RSSI (10), TID length and data (11, 12), XPC (13), PC (14), then
			/// subcommand (15 to 18). Each state jumps to the next field whose flag is set, and the
			/// last one builds the tag. The flags must match what the reply contains, or the next
			/// typed read fails and throws. In compact mode every record starts at state 7 instead
			/// of 0.
			/// </summary>
			protected internal System.Collections.ArrayList getIDsAVPNew(CAENRFIDLogicalSource LSource, bool compact, bool rssi, bool TID, bool XPC, bool PC, bool PHASE, bool FREQUENCY, InventorySubCommand subCommand) {

				int currentPos = 0;
				int i = 0;
				string Status = "@ Communication Error [k731]";
				string AntennaPort_Name = "";
				System.DateTime Timestamp = System.DateTime.Now;
				short Tag_ID_Length = 12;
				short Tag_TID_Length = 0;
				short Tag_RSSI = 0; //all 0s
				CAENRFIDProtocol Tag_Protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;

				// These defaults are passed to the tag when their field is not read. For example,
				// with XPC off every tag gets 4 zero XPC bytes, and with PC off 2 zero bytes.
				byte[] TagID = new byte[2];
				byte[] TagTID = new byte[2];
				byte[] TagXPC = new byte[4];
				byte[] TagPC = new byte[2];

				byte[] TagPhase = new byte[4];
				uint Tag_Frequency = 0;

				short Tag_SubCmd = 0;
				short Tag_SubCmd_Result = 0;
				short Tag_SubCmd_Data_Length = 0;

				byte[] TagSubCmdData = null;
				CAENRFIDTag Tag;

				System.Collections.ArrayList TagsVector = new System.Collections.ArrayList();
				// Compact replies have no source, antenna, timestamp, protocol or length AVPs, so
				// parsing starts at the compact id block.
				if(compact) i = 7;

				while(IBuffer.position() < IBuffer.capacity())
				{
					switch(i){

							// LSOURCE AVP
						case 0: try{
								currentPos = IBuffer.position();
								if(!getstringAVP((short)AVPCommands.AVP_SOURCE_NAME, MAX_CHAR_DESCRIPTION).Equals(LSource.GetName())){
									throw new CAENRFIDException("@ Communication Error [k732]");
								}
								i = 1;
							}
							catch {
								IBuffer.position(currentPos);
								i = 6;
							}
							break;
							// ANTENNA NAME AVP
						case 1: try{
								AntennaPort_Name = getstringAVP((short)AVPCommands.AVP_READPOINT_NAME, 5);
								i = 2;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k733]");
							}
							break;
							// TIMESTAMP AVP
						case 2: try {
								uint[] date = getDateAVP((short)AVPCommands.AVP_TIMESTAMP);
								Timestamp = DateTimeHelper.DateTimeHelperClass.FromUnixSec2DateTime(date[0]);
								Timestamp = Timestamp.AddMilliseconds(date[1] / 1000);
								i = 3;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k734]");
							}
							break;
						case 3: // TAG PROTOCOL AVP
							try {
								Proto proto = (Proto)getShortAVP((short)AVPCommands.AVP_TAGTYPE);
								switch(proto){
									case Proto.PROTO_ISO180006B:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_ISO18000_6b;
										break;
									case Proto.PROTO_EPCC1G1:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G1;
										break;
									case Proto.PROTO_ISO180006A:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_KEEP_ALIVE;
										break;
									case Proto.PROTO_EPCC1G2:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2;
										break;
									case Proto.PROTO_MULTI:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_MULTYPROTOCOL;
										break;
									case Proto.PROTO_EPC119:
										Tag_Protocol = CAENRFIDProtocol.CAENRFID_EPC119;
										break;
								}
								i = 4;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k736]");
							}
							break;
						case 4: // TAG LENGHT AVP
							try{
								Tag_ID_Length = getShortAVP((short)AVPCommands.AVP_TAGIDLENGTH);
								i = 5;
							}
							catch{
								throw new CAENRFIDException("@ Communication Error [k735]");
							}
							break;
							// TAG ID AVP
						case 5: try{
								currentPos = IBuffer.position();
								TagID = getDataAVP((short)AVPCommands.AVP_TAGID, Tag_ID_Length);
								// The same flag chain is repeated in states 7 to 14. Each copy
								// lists only the fields that come after that state, so a new field
								// must be added to every earlier state's chain.
								if(PHASE) i = 8;
								else if(FREQUENCY) i = 9;
								else if(rssi) i = 10;
								else if(TID) i = 11;
								else if(XPC) i = 13;
								else if(PC) i = 14;
								else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
								{
									i = 15;
								}
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, (short)0, Timestamp);
									TagsVector.Add(Tag);
									i = 0;
								}
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k737]");
							}
							break;
							// AVP ERROR
						case 6: Status = getAVPStatus();
							IBuffer.position(IBuffer.capacity());
							break;

						case 7: // COMPACT BLOCK
						try {
								// Compact records carry no protocol or antenna AVP, so these two
								// values are fixed for every tag built from them.
								Tag_Protocol = CAENRFIDProtocol.CAENRFID_EPC_C1G2; // ISO1800_6c
								AntennaPort_Name = "Ant0";

								currentPos = IBuffer.position();
								// An id of any length is accepted here because getDataAVPCompact
								// has no limit.
								TagID = getDataAVPCompact((short)AVPCommands.AVP_TAGID);
				
								if(PHASE) i = 8;
								else if(FREQUENCY) i = 9;
								else if(rssi) i = 10;
								else if(TID) i = 11;
								else if(XPC) i = 13;
								else if(PC) i = 14;
								else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
								{
									i = 15;
								}
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency, Tag_SubCmd, Tag_SubCmd_Result, TagSubCmdData);
									TagsVector.Add(Tag);
									i = 7;
								}
							}
							catch{
								// A failed id read in compact mode is the only way to reach the
								// status state, since state 0 is never entered.
								IBuffer.position(currentPos);
								i = 6;
							}
						
						break;
						case 8: // PHASE
						try {
								// The phase AVP may hold at most 4 bytes.
								TagPhase = getDataAVP((short)AVPCommands.AVP_PHASE, 4);
								// TAG PHASE AVP
								if(FREQUENCY)  i = 9;
								else if(rssi) i = 10;
								else if(TID) i = 11;
								else if(XPC) i = 13;
								else if(PC) i = 14;
								else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
								{
									i = 15;
								}
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency);
									TagsVector.Add(Tag);
									i = compact ? 7 : 0;
								}
							}
							catch (CAENRFIDException)
							{
								throw new CAENRFIDException("@ Communication Error [k742_e]");
							}
							break;

						case 9: // FREQUENCY
						try {
								// The frequency is read as a 4-byte int and cast to uint.
								Tag_Frequency = (uint)getIntAVP((short)AVPCommands.AVP_FREQUENCY);
								// TAG FREQUENCY AVP
								if(rssi) i = 10;
								else if(TID) i = 11;
								else if(XPC) i = 13;
								else if(PC) i = 14;
								else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
								{
									i = 15;
								}
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency);
									TagsVector.Add(Tag);
									i = compact ? 7 : 0;
								}
							}
							catch (CAENRFIDException)
							{
								throw new CAENRFIDException("@ Communication Error [k742_f]");
							}
							break;
						case 10:
						   try {
								// As after the phase and frequency, a finished record returns
								// to state 7 for compact replies and to 0 otherwise.
								Tag_RSSI = getShortAVP((short)AVPCommands.AVP_RSSI);
								// TAG RSSI AVP
								if(TID) i = 11;
								else if(XPC) i = 13;
								else if(PC) i = 14;
								else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
								{
									i = 15;
								}
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency);
									TagsVector.Add(Tag);

									if(compact)
									{
										i = 7;
									}
									else
									{
										i = 0;
									}
								}
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k738]");
							}
							break;
						case 11: try {
								// A TID length of 0 skips state 12. TagTID is then not reassigned,
								// so the tag gets whatever TagTID already held: the 2-byte default
								// for the first tag, or the previous tag's TID after that.
								Tag_TID_Length = getShortAVP((short)AVPCommands.AVP_LENGTH);
								if(Tag_TID_Length == 0)
								{   
									if(XPC) i = 13;
									else if(PC) i = 14;
									else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE))
									{
										i = 15;
									}
									else
									{
										Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency);
										TagsVector.Add(Tag);
										if(compact)
										{
											i = 7;
										}
										else
										{
											i = 0;
										}

									}
								}
								else
								{
									i = 12;
								}
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k739]");
							}
							break;
							// TAG TID AVP
						case 12: try {
								// The TID data is limited to the length read in state 11.
								TagTID = getDataAVP((short)AVPCommands.AVP_TAG_VALUE, Tag_TID_Length);
								if(XPC) i = 13;
								else if(PC) i = 14;
								else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE)) i = 15;
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency);
									TagsVector.Add(Tag);
									if(compact) i = 7;
									else i = 0;
								}
							}
							catch {
								throw new CAENRFIDException("@ Communication Error [k740]");
							}
							break;
						case 13: try {
								// XPC data may hold at most 4 bytes; PC data, in the next state,
								// at most 2.
								TagXPC = getDataAVP((short)AVPCommands.AVP_XPC, 4);
								if(PC) i = 14;
								else if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE)) i = 15;
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency);
									TagsVector.Add(Tag);
									if(compact) i = 7;
									else i = 0;
								}
							}
							catch (CAENRFIDException) {
								throw new CAENRFIDException("@ Communication Error [k741]");
							}
							break;
						case 14: try {
								TagPC = getDataAVP((short)AVPCommands.AVP_PC, 2);
								if(!subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.NONE)) i = 15;
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency);
									TagsVector.Add(Tag);
									if(compact) i = 7;
									else i = 0;
								}
							}
							catch (CAENRFIDException){
								throw new CAENRFIDException("@ Communication Error [k742]");
							}
							break;
						case 15: try {
								// As in getIDsAVP, the subcommand AVP holds at most 1 byte, and
								// its first byte becomes Tag_SubCmd.
								Tag_SubCmd = getDataAVP((short)AVPCommands.AVP_SUBCMD, 1)[0];
								i = 16;

							}
							catch (CAENRFIDException) {
								throw new CAENRFIDException("@ Communication Error [k742_a]");
							}
							break;
						case 16: try {
								Tag_SubCmd_Result = getShortAVP((short)AVPCommands.AVP_UINT16);
								// Any result other than a successful G2READ builds the tag right
								// away. TagSubCmdData is then whatever it last held, which is null
								// until a state 18 read.
								if(subCommand.CommandType.Equals(InventorySubCommand.SubCommandType.G2READ) && Tag_SubCmd_Result == 0)
								{
									i = 17;
								}
								else
								{
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency, Tag_SubCmd, Tag_SubCmd_Result, TagSubCmdData);
									TagsVector.Add(Tag);
									if(compact) i = 7;
									else i = 0;
								}
							}
							catch (CAENRFIDException) {
								throw new CAENRFIDException("@ Communication Error [k742_b]");
							}
							break;
						case 17: try {
								// A zero data length builds the tag without reading a data AVP. A
								// non-zero length goes to state 18, which reads that many bytes at
								// most.
								Tag_SubCmd_Data_Length = getShortAVP((short)AVPCommands.AVP_LENGTH);
								if(Tag_SubCmd_Data_Length != 0) i = 18;
								else
								{
									// This constructor overload takes no TagPhase or Tag_Frequency.
									Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, Tag_SubCmd, Tag_SubCmd_Result, TagSubCmdData);
									TagsVector.Add(Tag);
									if(compact) i = 7;
									else i = 0;

								}
							}
							catch (CAENRFIDException) {
								throw new CAENRFIDException("@ Communication Error [k742_c]");
							}
							break;
						case 18: try {
								// The data is bounded by the length from state 17, and the record
								// is finished whether or not more fields follow in the buffer.
								TagSubCmdData = getDataAVP((short)AVPCommands.AVP_TAG_VALUE, Tag_SubCmd_Data_Length);
								Tag = new CAENRFIDTag(TagID, Tag_Protocol, (short)TagID.Length, LSource, AntennaPort_Name, Tag_RSSI, TagTID, Timestamp, TagXPC, TagPC, TagPhase, Tag_Frequency, Tag_SubCmd, Tag_SubCmd_Result, TagSubCmdData);
								TagsVector.Add(Tag);
								if(compact) i = 7;
								else i = 0;

							}
							catch (CAENRFIDException) {
								throw new CAENRFIDException("@ Communication Error [k742_d]");
							}
							break;
					}
				}
				// As in the other readers, only the exact text "Status_OK" returns the list. Any
				// other status, or the initial error string when no status AVP was reached, is
				// thrown as a CAENRFIDException.
				if(Status.Equals("Status_OK")){
					return TagsVector;
				}
				throw new CAENRFIDException(Status);
			}
		}
	} // public class CAENRFIDReader : IDisposable
} // namespace com.renvolor.RFIDLibrary
