/*
 * Runs reader commands as request and reply exchanges over m_data_provider: buffer size and
 * clearing, read points, source settings, links between triggers, channels and sources, and EPC
 * C1G2 tag reads, block permalock reads and writes. Each command method builds a fresh IOBuffer
 * and appends a header, whose request ID it keeps, then a command code and its AVPs, adding each
 * returned size into a running length. It then sends the packet, blocks for one reply, checks that
 * the reply has the same request ID and command, and reads any result AVP and then the status AVP.
 * The method returns only when the status text is exactly "Status_OK"; any other status, and each
 * failed send, receive or match, becomes a CAENRFIDException. InventoryAbort instead sends a bare
 * abort code and polls the shared _inventory_in_progress flag under _inventory_mutex, while
 * ForceAbort stops a running inventory listener thread before handing off to the data provider.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
	public partial class CAENRFIDReader : IDisposable
	{
		//'
		//'         R E A D E R     C O M M A N D S 
		//'

		protected internal int GetBufferSize(string source)
		{
			// The length starts at HEADER_SIZE and grows by the byte count each Add call returns.
			// Convert.ToInt16 throws OverflowException once the running total passes 32767, so an
			// oversized packet fails while it is being built, before anything is sent. The source
			// argument is not put into this packet.
			short PacketLength = HEADER_SIZE;
			int BufferSize;
			string StatusString;
			short HeaderRequestID;

			//---Prepare Packet to Send---------------------

			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			// AddHeader must come first because it returns the request ID that CheckHeader later
			// compares with the reply. That comparison is how a reply to some other request is
			// rejected.
			HeaderRequestID = oBuffer.AddHeader();
			// No AVPs follow the command, so the total is HEADER_SIZE plus the command's size. For
			// example, if AddCommand returned 4, SetPacketLength would receive HEADER_SIZE + 4.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.GET_BUFFERSIZE_COMMAND));

			//---Add Specific Command Value-----------------

			//...no Specific Command Value

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			// SetPacketLength gets the total only after the last Add call, so the length written
			// into the packet counts every appended byte. A false return from SendPacket throws
			// before any reply is awaited.
			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k447]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				// Each of the four transport and match checks throws with its own tag in the
				// message, so the message shows which step failed.
				throw new CAENRFIDException("@ Communication Error [k448]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				// A reply with a different request ID is refused here, before any of its AVPs are
				// parsed.
				throw new CAENRFIDException("@ Communication Error [k449]");
			}

			if (oBuffer.CheckCommand((short)Commands.GET_BUFFERSIZE_COMMAND) == false)
			{
				// Even when the ID matches, the reply must echo GET_BUFFERSIZE_COMMAND before its
				// AVPs are read as a buffer size.
				throw new CAENRFIDException("@ Communication Error [k450]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// The size AVP is read before the status AVP. Both reads are inside the try, so a
				// CAENRFIDException from either one is rethrown below.
				BufferSize = oBuffer.getIntAVP((short)AVPCommands.AVP_LONG_LENGTH);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				// Rethrowing with err.ToString() puts the original exception's type name, message
				// and stack trace into the new message. The original exception is not attached as
				// InnerException.
				throw new CAENRFIDException(err.ToString());
			}

			// string.Equals(string) is ordinal and case-sensitive, so only the exact text
			// Status_OK counts as success. Otherwise the size read above is dropped.
			if (StatusString.Equals("Status_OK"))
			{
				return BufferSize;
			}
			else
			{
				// The reader's own status text becomes the exception message, with no prefix.
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Sends CLEARBUFFER_COMMAND with no AVPs and returns nothing. Success shows only as the
		/// absence of an exception. The Source argument is not put into the packet.
		/// </summary>
		protected internal void ClearBuffer(string Source)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			// The framing is the same as in GetBufferSize: header, then command, with a total of
			// HEADER_SIZE plus the command's size.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.CLEARBUFFER_COMMAND));

			//---Add Specific Command Value-----------------

			//...no Specific Command Value

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k451]");
			}

			// Wait for a ResponsePacket only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k452]");
			}

			//   Check Response Packet----------------------
			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k453]");
			}

			// The reply must echo CLEARBUFFER_COMMAND. A reply to any other command, even with the
			// right request ID, throws here.
			if (oBuffer.CheckCommand((short)Commands.CLEARBUFFER_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k454]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			// The status is read outside any try, so a CAENRFIDException from getAVPStatus reaches
			// the caller unchanged instead of being wrapped with ToString as in the methods that
			// return values.
			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Sends an abort, then blocks until the inventory flag clears. If that takes longer than
		/// Timeout, the abort is emulated locally and the call throws once the flag clears.
		/// </summary>
		public void InventoryAbort()
		{
			//   Create the Buffer and send Packet--------------------
			CAENRFIDReader.IOBuffer oBuffer = new CAENRFIDReader.IOBuffer(m_data_provider);
			// The abort packet holds only the abort code. No header, command or length is added,
			// so there is no request ID to match and no reply packet is read here. Completion is
			// seen through the inventory flag instead.
			oBuffer.AddAbortCode();
			if(!oBuffer.SendPacket()) {
				// A failed send throws at once, before the flag is read, so nothing is awaited.
				throw new CAENRFIDException("Abort has not been sent, due to connection error.");
			}
			// The flag is shared with the inventory side. Each read takes _inventory_mutex, copies
			// the value into a local and releases the mutex at once, so the mutex is never held
			// while the loop polls.
			_inventory_mutex.WaitOne();
			bool inventoryInProgress = _inventory_in_progress;
			_inventory_mutex.ReleaseMutex();
			// This becomes true once EmulateAbort has run. It guards that call and also decides
			// whether the method ends with an exception after the flag clears.
			bool timeout = false;

			// Environment.TickCount is a wrapping millisecond int. In the default unchecked
			// context, the subtraction below still gives the elapsed time across a wrap, for spans
			// under about 24.8 days.
			int t0 = Environment.TickCount;

			// The loop polls with no sleep and exits only when a read returns false. If the
			// inventory was not running, the body never runs and the method returns without
			// throwing.
			while(inventoryInProgress) {
				_inventory_mutex.WaitOne();
				inventoryInProgress = _inventory_in_progress;
				_inventory_mutex.ReleaseMutex();

				// The timeout flag makes EmulateAbort run at most once. After Timeout ms, for
				// example t0 = 1000 and Timeout = 500, it fires on the first check after tick
				// 1500.
				if (!timeout && Environment.TickCount - t0 > Timeout) {
                    // After the emulated abort, the loop keeps polling. The method therefore still
                    // returns only once the flag reads false, however long that takes.
                    m_data_provider.EmulateAbort();
					timeout = true;
				}
			}
			// At this point the flag has already cleared, yet the call throws, so callers see an
			// abort that passed the Timeout as an error even though the inventory stopped.
			if (timeout)
				throw new CAENRFIDException("Abort response Timeout");
		}

		/// <summary>
		/// Stops a running event inventory listener while the stream still feeds it, then hands
		/// the timeout to the data provider unchanged and returns its result.
		/// </summary>
		public bool ForceAbort (long timeout)
		{
			// The listener is cancelled only when the thread reference is set and the thread is
			// still alive. A null or finished thread skips straight to the provider call. The
			// provider's result is returned either way, and the timeout is not used for the cancel
			// step.
			if (threadInventoryListener != null && threadInventoryListener.IsAlive)
				inventoryListenerFunction.CancelSync();
			return m_data_provider.ForceAbort (timeout);
		}

		//   SOURCE  CONFIGURATION  C O M M A N D S

		protected internal void AddReadPoint(string Source, string Antenna)
		{
			// Sends ADDREADPOINT_COMMAND with the source name and then the antenna name as string
			// AVPs, in the same order as the parameters.
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.ADDREADPOINT_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			// A string AVP's size grows with its text, so long names push the total toward the
			// Int16 limit that Convert.ToInt16 enforces.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_READPOINT_NAME, Antenna));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k483]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k484]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k485]");
			}

			// The reply must echo ADDREADPOINT_COMMAND. This also keeps a reply meant for
			// RemoveReadPoint from being taken as success here.
			if (oBuffer.CheckCommand((short)Commands.ADDREADPOINT_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k486]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			// A rejected status is thrown as the bare status text. Only SetSourceConfiguration
			// adds a prefix.
			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}
		/// <summary>
		/// Mirrors AddReadPoint with REMOVEREADPOINT_COMMAND. It sends the same two AVPs in the
		/// same order, Source then Antenna, and requires the reply to echo the remove command.
		/// </summary>
		protected internal void RemoveReadPoint(string Source, string Antenna)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.REMOVEREADPOINT_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_READPOINT_NAME, Antenna));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k487]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k488]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k489]");
			}

			// The command echo is checked separately from the request ID, so a reply with the
			// right ID but another command still throws.
			if (oBuffer.CheckCommand((short)Commands.REMOVEREADPOINT_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k490]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Asks the reader whether an antenna belongs to a source. It returns the raw short from
		/// the AVP_BOOLEAN reply without turning it into a bool, so the caller decides which values
		/// mean yes.
		/// </summary>
		protected internal short GetReadPointInSource(string Source, string Antenna)
		{
			short PacketLength = HEADER_SIZE;
			short ent;
			string StatusString;
			short HeaderRequestID;

			//---Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.CHECKREADPOINTINSOURCE_COMMAND));

			//---Add Specific Command Value-----------------
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_READPOINT_NAME, Antenna));
			// Here the read point AVP goes before the source AVP, the reverse of the order in
			// AddReadPoint and RemoveReadPoint.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k491]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k492]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k493]");
			}

			if (oBuffer.CheckCommand((short)Commands.CHECKREADPOINTINSOURCE_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k494]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// ent is read before the status and is returned only if the status is Status_OK.
				// Otherwise it is dropped.
				ent = oBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return ent;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Sets one numeric source parameter. It sends the source name, then ParType as
		/// AVP_CONFIGPARAMETER, then ParValue as AVP_CONFIGVALUE, with no range check on either
		/// int.
		/// </summary>
		protected internal void SetSourceConfiguration(string Source, int ParType, int ParValue)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

		//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.SETSOURCECONFIG_COMMAND));

		//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)(AVPCommands.AVP_SOURCE_NAME), Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddIntAVP((short)(AVPCommands.AVP_CONFIGPARAMETER), ParType));
			// AVP_CONFIGVALUE carries the value to store here, and GetSourceConfiguration reads
			// the same code back from the reply.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddIntAVP((short)(AVPCommands.AVP_CONFIGVALUE), ParValue));

		//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k495]");
			}

		// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k496]");
			}

		//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k497]");
			}

			// The reply must echo SETSOURCECONFIG_COMMAND before its status is trusted.
			if (oBuffer.CheckCommand((short)Commands.SETSOURCECONFIG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k498]");
			}

		//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				// This is the only method here that puts "@ AVP Status Error: " in front of the
				// status text. Code that matches on exception messages must allow for that
				// difference.
				throw new CAENRFIDException("@ AVP Status Error: " + StatusString);
			}
		}
		/// <summary>
		/// Read counterpart of SetSourceConfiguration. It sends the source and ParType and expects
		/// the value back under AVP_CONFIGVALUE.
		/// </summary>
		protected internal int GetSourceConfiguration(string Source, int ParType)
		{
			short PacketLength = HEADER_SIZE;
			int parV;
			string StatusString;
			short HeaderRequestID;

			//---Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.GETSOURCECONFIG_COMMAND));

			//---Add Specific Command Value-----------------
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			// No value AVP is sent; the pair of source name and parameter code chooses which
			// setting the reply carries.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddIntAVP((short)AVPCommands.AVP_CONFIGPARAMETER, ParType));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k499]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k500]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k501]");
			}

			if (oBuffer.CheckCommand((short)Commands.GETSOURCECONFIG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k502]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// parV is returned as the int that getIntAVP gives, with no range check. The
				// status is read after it.
				parV = oBuffer.getIntAVP((short)AVPCommands.AVP_CONFIGVALUE);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			// Only the exact Status_OK text returns parV. Any other status throws with the bare
			// status text.
			if (StatusString.Equals("Status_OK"))
			{
				return parV;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		//   TRIGGERS  CONFIGURATION  C O M M A N D S

		protected internal void AddNotifyTrigger(string Channel, string Trigger)
		{
			// Links a trigger to a channel for notification. It sends the channel name and then
			// the trigger name as string AVPs, in parameter order.
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.ADDNOTIFYTRIGGER_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_TRIGGER_NAME, Trigger));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k503]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k504]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k505]");
			}

			// The echo must be ADDNOTIFYTRIGGER_COMMAND. The remove variant uses its own code, so
			// their replies cannot be confused.
			if (oBuffer.CheckCommand((short)Commands.ADDNOTIFYTRIGGER_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k506]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Same AVPs and order as AddNotifyTrigger, under REMOVENOTIFYTRIGGER_COMMAND. Each call
		/// builds its own IOBuffer, so no packet state carries over from an earlier add.
		/// </summary>
		protected internal void RemoveNotifyTrigger(string Channel, string Trigger)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.REMOVENOTIFYTRIGGER_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_TRIGGER_NAME, Trigger));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k507]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k508]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k509]");
			}

			if (oBuffer.CheckCommand((short)Commands.REMOVENOTIFYTRIGGER_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k510]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		//   CHANNELS  CONFIGURATION  C O M M A N D S

		protected internal void AddSourceToChannel(string Channel, string Source)
		{
			// Channel is the first parameter, but the Source AVP is appended first and the Channel
			// AVP second.
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.ADDSOURCETOCHANNEL_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k511]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k512]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k513]");
			}

			// The reply must echo ADDSOURCETOCHANNEL_COMMAND, and the status alone then decides
			// success.
			if (oBuffer.CheckCommand((short)Commands.ADDSOURCETOCHANNEL_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k514]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Uses the same AVP order as AddSourceToChannel, Source then Channel, whatever the
		/// parameter order.
		/// </summary>
		protected internal void RemoveSourceFromChannel(string Channel, string Source)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.REMOVESOURCEFROMCHANNEL_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k515]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k516]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k517]");
			}

			if (oBuffer.CheckCommand((short)Commands.REMOVESOURCEFROMCHANNEL_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k518]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		//   I/O  CONFIGURATION  C O M M A N D S

		protected internal void AddReadTrigger(string Source, string Trigger)
		{
			// Attaches a trigger to a source. It sends Source and then Trigger as string AVPs, in
			// parameter order.
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.ADDREADTRIGGER_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_TRIGGER_NAME, Trigger));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k519]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k520]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k521]");
			}

			if (oBuffer.CheckCommand((short)Commands.ADDREADTRIGGER_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k522]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Mirror of AddReadTrigger under REMOVEREADTRIGGER_COMMAND, with the same AVPs in the same
		/// order.
		/// </summary>
		protected internal void RemoveReadTrigger(string Source, string Trigger)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.REMOVEREADTRIGGER_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_TRIGGER_NAME, Trigger));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k523]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k524]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k525]");
			}

			// Matching the remove command here keeps an add reply with the same request ID from
			// passing.
			if (oBuffer.CheckCommand((short)Commands.REMOVEREADTRIGGER_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k526]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		//   GENERAL  C O N F I G U R A T I O N  C O M M A N D S

		protected internal short CheckSourceInChannel(string Channel, string Source)
		{
			// Membership query that returns the raw AVP_BOOLEAN short. The four Check methods
			// below share this form and differ only in the command code and in which two name AVPs
			// they send.
			short PacketLength = HEADER_SIZE;
			short b;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.CHECKSOURCEINCHANNEL_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			// Source is appended before Channel, the opposite of the parameter order.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k527]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k528]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k529]");
			}

			if (oBuffer.CheckCommand((short)Commands.CHECKSOURCEINCHANNEL_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k530]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// b is read before the status and returned only when the status is Status_OK.
				b = oBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return b;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Asks whether a trigger is linked to a channel, using CHECKTRIGGERINCHANNEL_COMMAND.
		/// </summary>
		protected internal short CheckTriggerInChannel(string Channel, string Trigger)
		{
			short PacketLength = HEADER_SIZE;
			short b;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.CHECKTRIGGERINCHANNEL_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_TRIGGER_NAME, Trigger));
			// The Trigger AVP goes first and the Channel AVP second, again the reverse of the
			// parameter order.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k531]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k532]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k533]");
			}

			if (oBuffer.CheckCommand((short)Commands.CHECKTRIGGERINCHANNEL_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k534]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				b = oBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return b;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Asks whether a source is linked to a trigger. The Source AVP goes before the Trigger AVP
		/// even though Trigger is the first parameter.
		/// </summary>
		protected internal short CheckSourceInTrigger(string Trigger, string Source)
		{
			short PacketLength = HEADER_SIZE;
			short b;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.CHECKSOURCEINTRIGGER_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_TRIGGER_NAME, Trigger));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k535]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k536]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k537]");
			}

			if (oBuffer.CheckCommand((short)Commands.CHECKSOURCEINTRIGGER_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k538]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// A CAENRFIDException from either read is rethrown with its ToString text as the
				// message.
				b = oBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return b;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Asks whether a channel is linked to a trigger. Channel is sent first and Trigger second,
		/// the reverse of the parameters.
		/// </summary>
		protected internal short CheckChannelInTrigger(string Trigger, string Channel)
		{
			short PacketLength = HEADER_SIZE;
			short b;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.CHECKCHANNELINTRIGGER_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_CHANNEL_NAME, Channel));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_TRIGGER_NAME, Trigger));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k539]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k540]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k541]");
			}

			if (oBuffer.CheckCommand((short)Commands.CHECKCHANNELINTRIGGER_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k542]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				b = oBuffer.getShortAVP((short)AVPCommands.AVP_BOOLEAN);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return b;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Reads nbyte bytes from membank at address on one tag, identified by its ID. The ID
		/// length and ID bytes are sent first, then bank, address and length, and the returned
		/// bytes come from AVP_TAG_VALUE.
		/// </summary>
		protected internal byte[] ReadTagData_EPC_C1G2(string Source, CAENRFIDTag the_tag_to_be_read, short membank, short address, short nbyte)
		{
			short PacketLength = HEADER_SIZE;
			byte[] tread;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2READTAG_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			// GetLength and GetId come from the same tag object and are sent as a short length AVP
			// followed by the data AVP it describes.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, the_tag_to_be_read.GetLength()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAGID, the_tag_to_be_read.GetId()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address));
			// AVP_LENGTH carries nbyte, which is also given to getDataAVP below as the length to
			// read from the reply.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k543]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k544]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k545]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2READTAG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k546]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// For example, nbyte = 8 sends 8 in AVP_LENGTH and asks getDataAVP for an 8-byte
				// AVP_TAG_VALUE. The bytes are returned only if the status then reads Status_OK.
				tread = oBuffer.getDataAVP((short)AVPCommands.AVP_TAG_VALUE, nbyte);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return tread;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Same request as the tag-based read, plus an AVP_G2PWD int after AVP_LENGTH.
		/// </summary>
		protected internal byte[] ReadTagData_EPC_C1G2(string Source, CAENRFIDTag tag, short membank, short address, short nbyte, int SecurePassword)
		{
			short PacketLength = HEADER_SIZE;
			byte[] tread;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2READTAG_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, tag.GetLength()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte));
			// The password is the last AVP and is added into the length like the others.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k547]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k548]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k549]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2READTAG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k550]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// The reply is parsed in the same way as the overload without a password: the data
				// with nbyte, then the status.
				tread = oBuffer.getDataAVP((short)AVPCommands.AVP_TAG_VALUE, nbyte);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return tread;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Picks the tag by a mask instead of a tag object. BankMask, PositionMask, LengthMask and
		/// Mask are sent under AVP_MEMBANK, AVP_TAGADDRESS, AVP_TAGIDLENGTH and AVP_TAGID, and then
		/// the bank, address and length to read follow.
		/// </summary>
		protected internal byte[] ReadTagData_EPC_C1G2(string Source, short BankMask, short PositionMask, short LengthMask, byte[] Mask, short membank, short address, short nbyte)
		{
			short PacketLength = HEADER_SIZE;
			byte[] tread;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2READTAG_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			// The mask group reuses the codes that the read target uses below, so the mask values
			// appear earlier in the packet under those codes.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, BankMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, PositionMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, LengthMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask));
			// From here on, AVP_MEMBANK and AVP_TAGADDRESS appear a second time, for the read
			// target. The two groups differ only in their place in the packet, so swapping these
			// blocks would change which values come first under each code.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k551]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k552]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k553]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2READTAG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k554]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// The mask does not change the reply parsing. nbyte still sets the data length
				// read from AVP_TAG_VALUE.
				tread = oBuffer.getDataAVP((short)AVPCommands.AVP_TAG_VALUE, nbyte);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return tread;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Mask-based read with AVP_G2PWD added after AVP_LENGTH. Otherwise it matches the previous
		/// overload, repeated codes included.
		/// </summary>
		protected internal byte[] ReadTagData_EPC_C1G2(string Source, short BankMask, short PositionMask, short LengthMask, byte[] Mask, short membank, short address, short nbyte, int SecurePassword)
		{
			short PacketLength = HEADER_SIZE;
			byte[] tread;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2READTAG_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, BankMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, PositionMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, LengthMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte));
			// Appending the password last leaves the mask group and the target group in the same
			// positions as in the overload without a password.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k555]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k556]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k557]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2READTAG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k558]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				tread = oBuffer.getDataAVP((short)AVPCommands.AVP_TAG_VALUE, nbyte);
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return tread;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Reads permalock data for a range of blocks on one tag. It sends the tag ID, membank,
		/// Blockptr under AVP_TAGADDRESS, BlockRange under AVP_LENGTH and the password, and takes
		/// the answer from AVP_TAG_VALUE.
		/// </summary>
		protected internal byte[] ReadBlockPermalock_EPC_C1G2(string Source, CAENRFIDTag tag, short membank, short Blockptr, short BlockRange, int SecurePassword)
		{
			short PacketLength = HEADER_SIZE;
			byte[] BlockPermaLock;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2READBLOCKPERMALOCK_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, tag.GetLength()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, Blockptr));
			// BlockRange goes under the code that the data reads use for a byte count, but the
			// reply below is read at twice that size.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, BlockRange));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k559]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k560]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k561]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2READBLOCKPERMALOCK_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k562]");
			}

			//---Get Specific Response AVPs-----------------
			try
			{
				// Two bytes are read per block, so BlockRange = 3 reads 6 bytes. The product is an
				// int cast to short, so a BlockRange above 16383 wraps to a negative length.
				BlockPermaLock = oBuffer.getDataAVP((short)AVPCommands.AVP_TAG_VALUE, (short)(BlockRange * 2));
				StatusString = oBuffer.getAVPStatus();
			}
			catch (CAENRFIDException err)
			{
				throw new CAENRFIDException(err.ToString());
			}

			if (StatusString.Equals("Status_OK"))
			{
				return BlockPermaLock;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Writes twrite into membank at address on the tag given by its ID. nbyte goes in
		/// AVP_LENGTH and twrite in AVP_TAG_VALUE as separate AVPs, so the caller keeps them
		/// consistent.
		/// </summary>
		protected internal void WriteTagData_EPC_C1G2(string Source, CAENRFIDTag tag, short membank, short address, short nbyte, byte[] twrite)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2WRITETAG_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, tag.GetLength()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId()));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte));
			// The size of the data AVP follows twrite's length, so large writes move the total
			// toward the Int16 limit.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, twrite));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k563]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k564]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k565]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2WRITETAG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k566]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			// A write reads no data AVP back; only the status decides success.
			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Mask-based write without a password. The mask group comes first, then target bank,
		/// address, length and data, reusing the mask's AVP codes as the mask-based reads do.
		/// </summary>
		protected internal void WriteTagData_EPC_C1G2(string Source, short BankMask, short PositionMask, short LengthMask, byte[] Mask, short membank, short address, short nbyte, byte[] twrite)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2WRITETAG_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, BankMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, PositionMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, LengthMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)(AVPCommands.AVP_TAGID), Mask));
			// This second AVP_MEMBANK and AVP_TAGADDRESS pair names the write target. Its place
			// after AVP_TAGID separates it from the mask pair.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, twrite));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k567]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k568]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k569]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2WRITETAG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k570]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			if (StatusString.Equals("Status_OK"))
			{
				return;
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}

		/// <summary>
		/// Mask-based write with AVP_G2PWD added after the data AVP. The order is otherwise the
		/// same as the overload without a password.
		/// </summary>
		protected internal void WriteTagData_EPC_C1G2(string Source, short BankMask, short PositionMask, short LengthMask, byte[] Mask, short membank, short address, short nbyte, byte[] twrite, int SecurePassword)
		{
			short PacketLength = HEADER_SIZE;
			string StatusString;
			short HeaderRequestID;

			//   Prepare Packet to Send---------------------
			IOBuffer oBuffer = new IOBuffer(m_data_provider);
			HeaderRequestID = oBuffer.AddHeader();
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddCommand((short)Commands.G2WRITETAG_COMMAND));

			//   Add AVP
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, BankMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, PositionMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, LengthMask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte));
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, twrite));
			// The password follows the data here, while the mask-based read adds it after
			// AVP_LENGTH. Each method keeps the password as its last AVP.
			PacketLength = System.Convert.ToInt16(PacketLength + oBuffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword));

			//---Send Packet--------------------------------

			oBuffer.SetPacketLength(PacketLength);

			if (oBuffer.SendPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k571]");
			}

			// Wait for a Packet only (blocking function)
			if (oBuffer.GetPacket() == false)
			{
				throw new CAENRFIDException("@ Communication Error [k572]");
			}

			//---Check Response Packet----------------------

			if (oBuffer.CheckHeader(HeaderRequestID) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k573]");
			}

			if (oBuffer.CheckCommand((short)Commands.G2WRITETAG_COMMAND) == false)
			{
				throw new CAENRFIDException("@ Communication Error [k574]");
			}

			//---Get Specific Response AVPs-----------------

			StatusString = oBuffer.getAVPStatus();

			// The success branch is empty, so control reaches the end of the method and returns
			// normally. Only a status other than Status_OK throws.
			if (StatusString.Equals("Status_OK"))
			{
			}
			else
			{
				throw new CAENRFIDException(StatusString);
			}
		}
	}
}
