using System;
using System.Threading;

namespace com.renvolor.RFIDLibrary
{
    /// <summary>
    /// This class expose all different kind of operations that a reader can perform. <para />
    /// It allow you to connect with a reader, turn on/off the antennas, to execute read or write 
    /// commands or to perform an inventory. <para />
    /// It deal with tags to use them for inventory or read or write operations.
    /// </summary>
    public partial class CAENRFIDReader : System.IDisposable
    {
        #region Write tag data

        /// <summary>
        /// Write data in the tag memory.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="membank">Memory bank specification: (0)Reserved, (1)EPC, (2)TID, (3)User.</param>
        /// <param name="address">Byte offset.
        /// <para /> e.g. address=2 writes starting at byte '2' (address 0 being the first one)
        /// </param>
        /// <param name="nbyte">Length of data to write [MAX 16 BYTE].</param>
        /// <param name="twrite">Values to write.</param>
        /// <param name="SecurePassword">Password with which unlock secure state. Default value 0, default password.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void WriteTagData_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 membank, Int16 address,
                                                             Int16 nbyte, byte[] twrite, int SecurePassword)
        {
            // The packet length starts at HEADER_SIZE and grows by the byte count each Add call
            // returns, so every attribute must be added through `len +=` before SetPacketLength,
            // or the declared length will not match the bytes sent.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            // The value AddHeader returns identifies this request; CheckHeader compares it with
            // the reply so a reply to some other exchange is rejected.
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2WRITETAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            // The reader takes the tag length as a short, so the tag identity goes out as a length
            // attribute followed by the identifier bytes, in that order.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank);
            // The byte offset goes out under the TAGADDRESS attribute id and the byte count under
            // LENGTH; the reader matches these ids in this order for this command, so changing an id
            // or the order changes what the reader reads.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte);
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, twrite);
            // The password always goes out as a 32-bit attribute, even when it is 0.
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword);
            // This must come after the last Add call, because later additions would not be counted
            // in the declared length.
            buffer.SetPacketLength(len);
            // Each step has its own error code, so the code in the message shows whether sending,
            // receiving, header matching or command matching failed.
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k575]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k576]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k577]");
            // A reply with a different command code is treated as a communication error even when
            // the header matched.
            if (!buffer.CheckCommand((short)Commands.G2WRITETAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k578]");
            // Any status text other than exactly "Status_OK" (ordinal, case-sensitive) becomes the
            // message of the thrown exception, so reader-side failures reach the caller as text.
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }


        #endregion
        #region Block functions
        /// <summary>
        /// EPC C1Gen2 NXP Manufacture specific: Block write data into tag.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="membank">Memory bank specification: (0)Reserved, (1)EPC, (2)TID, (3)User.</param>
        /// <param name="address">Byte offset.
        /// <para /> e.g. address=2 writes starting at byte '2' (address 0 being the first one)
        /// </param>
        /// <param name="blockLength">(MAX 128) Length of block in bytes [even number 2-256].</param>
        /// <param name="nbyte">Length of data to write [MAX 16 BYTE].
        /// <para /> The remaining bytes of the block will be filled with zeros.
        /// </param>
        /// <param name="twrite">Data to write.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void BlockWriteTagData_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 membank, Int16 address,
                                                                   Int16 blockLength, Int16 nbyte, byte[] twrite)
        {
            // This overload sends no password attribute, so the reader gets no secure password for
            // this write.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2BLOCKWRITETAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address);
            // Block length and data length both go out under the LENGTH attribute id; the reader
            // tells them apart only by position, so blockLength must stay ahead of nbyte.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, blockLength);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte);
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, twrite);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k575]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k576]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k577]");
            if (!buffer.CheckCommand((short)Commands.G2BLOCKWRITETAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k578]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC C1Gen2 NXP Manufacture specific: Block write data into tag.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="membank">Memory bank specification: (0)Reserved, (1)EPC, (2)TID, (3)User.</param>
        /// <param name="address">Byte offset.
        /// <para /> e.g. address=2 writes starting at byte '2' (address 0 being the first one)
        /// </param>
        /// <param name="blockLength">(MAX 128) Length of block in bytes [even number 2-256].</param>
        /// <param name="nbyte">Length of data to write [MAX 16 BYTE].
        /// <para /> The remaining bytes of the block will be filled with zeros.
        /// </param>
        /// <param name="twrite">Data to write.</param>
        /// <param name="accessPassword">Password with which unlock secure state.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void BlockWriteTagData_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 membank, Int16 address,
                                                                   Int16 blockLength, Int16 nbyte, byte[] twrite, int accessPassword)
        {
            // Same packet as the overload without a password, with the access password added as
            // the last attribute.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2BLOCKWRITETAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, address);
            // Both values share the LENGTH id and are told apart by position: blockLength first,
            // then nbyte.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, blockLength);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, nbyte);
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, twrite);
            // The password must stay after the payload to keep the attribute order used by the
            // overload without a password.
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, accessPassword);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k575]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k576]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k577]");
            if (!buffer.CheckCommand((short)Commands.G2BLOCKWRITETAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k578]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }
        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific:
        /// Write a BlockPermalock to lock a block permanently.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="membank">Memory bank specification.</param>
        /// <param name="BlockPtr">Block Pointer specifying start block (0-9).</param>
        /// <param name="Blockrange">Range of blocks to lock, MAX 64 (0-63)
        /// <para /> e.g. Blockrange=1: value of '1' means lock of one block = 8 blocks.
        /// </param>
        /// <param name="Mask">[8Byte] Bit representation of those blocks, which shall be locked.
        /// <para /> MSB of first byte is Block0 etc.
        /// </param>
        /// <param name="SecurePassword">Secure Password with which unlock secure state.  </param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void LockBlockPermalock_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 membank, Int16 BlockPtr,
                                                                   Int16 Blockrange, byte[] Mask, int SecurePassword)
        {
            // The start block goes out under TAGADDRESS and the block range under LENGTH, with the
            // lock bitmap as the payload.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2LOCKBLOCKPERMABLOCK_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, membank);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, BlockPtr);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, Blockrange);
            // Mask is sent as given, with no length check here; its size comes from the array
            // itself.
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, Mask);
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword);
            buffer.SetPacketLength(len);
            // Error codes k579 to k582 are unique to this command.
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k579]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k580]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k581]");
            if (!buffer.CheckCommand((short)Commands.G2LOCKBLOCKPERMABLOCK_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k582]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }
        #endregion

        #region Lock/Kill tag
        /// <summary>
        /// EPC Class1 Gen 2: Lock/unlock memory banks.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="BankMask">Memory Banks to modify: Passwords (bit 3 &amp; 4), USER (bit 5), TID (bit 6), EPC (bit 7).</param>
        /// <param name="PositionMask">Byte address of first byte to lock or unlock.</param>
        /// <param name="LengthMask">Length of data to lock or unlock. </param>
        /// <param name="Mask">Lock Mask to determine desired changes to lock status.
        /// <para /> Set bit to '1' to modify, bits set to '0' remain unchanged.
        /// <para />
        /// MSB -&gt; LSB of Byte 1 : - (RFU), - (RFU), "W": Kill pw write enable, "W": Kill pw read/write enable, 
        /// <para /> "W": Access pw write enable, "W": Access pw read/write enable, "B0": Reserved.
        /// <para />
        /// MSB -&gt; LSB of Byte 2 : "W": EPC Memory Write Enable, "W": EPC Memory Enable, "W": TID Memory Write Enable, 
        /// <para /> "W": TID Memory Enable, "W": USER Memory Write Enable, "W": USER Memory Enable, 
        /// <para /> "W": Access pw read/write enable, "W": Access pw read/write enable.
        /// <para />
        /// </param>
        /// <param name="payload">Behavior (Bit 0=Permanent(O)|Temporary(1), Bit 1 ...7 RFU).</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void LockTag_EPC_C1G2(string Source, Int16 BankMask, Int16 PositionMask, Int16 LengthMask,
                                                        byte[] Mask, int payload)
        {
            // This overload addresses no tag identity; the bank, position, length and lock mask
            // fill the attributes that the tag-based overloads use for the tag.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2LOCKTAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            // BankMask goes under MEMBANK, PositionMask under TAGADDRESS and LengthMask under
            // TAGIDLENGTH, and the lock mask bytes under TAGID; the reader reads these by
            // attribute id, so the ids must not be swapped.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, BankMask);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, PositionMask);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, LengthMask);
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask);
            // The payload goes out as a 32-bit integer attribute, not as a byte array, although
            // only its low bits are described.
            len += buffer.AddIntAVP((short)AVPCommands.AVP_PAYLOAD, payload);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k583]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k584]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k585]");
            if (!buffer.CheckCommand((short)Commands.G2LOCKTAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k586]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC Class1 Gen 2: Lock/unlock memory banks.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="payload">Behavior (Bit 0=Permanent(0)|Temporary(1), Bit 1 ...7 RFU)</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void LockTag_EPC_C1G2(string Source, CAENRFIDTag tag, int payload)
        {
            // The tag-based lock sends only the tag identity and payload, with no bank or mask
            // attributes.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2LOCKTAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddIntAVP((short)AVPCommands.AVP_PAYLOAD, payload);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k587]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k588]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k589]");
            if (!buffer.CheckCommand((short)Commands.G2LOCKTAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k590]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }
        /// <summary>
        /// EPC Class1 Gen 2: Lock/unlock memory banks.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="BankMask">Memory Banks to modify: Passwords (bit 3 &amp; 4), USER (bit 5), TID (bit 6), EPC (bit 7)</param>
        /// <param name="PositionMask">Byte address of first byte to lock or unlock.</param>
        /// <param name="LengthMask">Length of data to lock or unlock</param>
        /// <param name="Mask">Lock Mask to determine desired changes to lock status.
        /// <para /> Set bit to '1' to modify, bits set to '0' remain unchanged.
        /// <para />
        /// MSB -&gt; LSB of Byte 1: - (RFU), - (RFU), "W": Kill pw write enable, "W": Kill pw read/write enable, 
        /// <para /> "W": Access pw write enable, "W": Access pw read/write enable, "B0": Reserved.
        /// <para />
        /// MSB -&gt; LSB of Byte 2:  "W": EPC Memory Write Enable, "W": EPC Memory Enable, "W": TID Memory Write Enable, 
        /// <para /> "W": TID Memory Enable, "W": USER Memory Write Enable, "W": USER Memory Enable, 
        /// <para /> "W": Access pw read/write enable, "W": Access pw read/write enable.
        /// <para />
        /// </param>
        /// <param name="payload">Behavior (Bit 0=Permanent(0)|Temporary(1), Bit 1 ...7 RFU)</param>
        /// <param name="SecurePassword">Secure Password with which unlock secure state. </param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void LockTag_EPC_C1G2(string Source, Int16 BankMask, Int16 PositionMask, Int16 LengthMask, 
            byte[] Mask, int payload, int SecurePassword)
        {
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2LOCKTAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, BankMask);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, PositionMask);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, LengthMask);
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask);
            len += buffer.AddIntAVP((short)AVPCommands.AVP_PAYLOAD, payload);
            // The secure password follows the payload, matching the overload without a password
            // apart from this extra attribute.
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k591]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k592]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k593]");
            if (!buffer.CheckCommand((short)Commands.G2LOCKTAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k594]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC Class1 Gen 2: Lock/unlock memory banks.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="payload">Behavior (Bit 0=Permanent(0)|Temporary(1), Bit 1 ...7 RFU)</param>
        /// <param name="SecurePassword">Secure Password with which unlock secure state. </param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void LockTag_EPC_C1G2(string Source, CAENRFIDTag tag, int payload, int SecurePassword)
        {
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2LOCKTAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            // The payload comes before the password here as well, so both tag-based overloads
            // share one attribute order.
            len += buffer.AddIntAVP((short)AVPCommands.AVP_PAYLOAD, payload);
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k595]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k596]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k597]");
            if (!buffer.CheckCommand((short)Commands.G2LOCKTAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k598]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }
        /// <summary>
        /// EPC Class1 Gen 2: Kills a tag.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="passwd">8 Byte Kill password.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void KillTag_EPC_C1G2(string Source, CAENRFIDTag tag, int passwd)
        {
            // The kill password goes out under the same G2PWD attribute used for access
            // passwords elsewhere; as a C# int it holds 32 bits.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2KILLTAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, passwd);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k599]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k600]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k601]");
            if (!buffer.CheckCommand((short)Commands.G2KILLTAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k602]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }


        /// <summary>
        /// EPC Class1 Gen 2: Kills a tag.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="BankMask">Memory Banks to modify: Passwords (bit 3 &amp; 4), USER (bit 5), TID (bit 6), EPC (bit 7)</param>
        /// <param name="PositionMask">Byte address of first byte to lock or unlock.</param>
        /// <param name="LengthMask">Length of data to lock or unlock.</param>
        /// <param name="Mask">Lock Mask to determine desired changes to lock status.
        /// <para /> Set bit to '1' to modify, bits set to '0' remain unchanged.
        /// <para />
        /// MSB -&gt; LSB of Byte 1 : - (RFU), - (RFU), "W": Kill pw write enable, "W": Kill pw read/write enable, 
        /// <para /> "W": Access pw write enable, "W": Access pw read/write enable, "B0": Reserved.
        /// <para />
        /// MSB -&gt; LSB of Byte 2 : "W": EPC Memory Write Enable, "W": EPC Memory Enable, "W": TID Memory Write Enable, 
        /// <para /> "W": TID Memory Enable, "W": USER Memory Write Enable, "W": USER Memory Enable, 
        /// <para /> "W": Access pw read/write enable, "W": Access pw read/write enable
        /// <para />
        /// </param>
        /// <param name="passwd">8 Byte Kill password.</param>        
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void KillTag_EPC_C1G2(string Source, Int16 BankMask, Int16 PositionMask, Int16 LengthMask, 
            byte[] Mask, int passwd)
        {
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2KILLTAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            // The kill request with masks uses the same attribute mapping as the mask-based lock:
            // MEMBANK, TAGADDRESS, TAGIDLENGTH, then the mask bytes under TAGID.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_MEMBANK, BankMask);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGADDRESS, PositionMask);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, LengthMask);
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Mask);
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, passwd);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k603]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k604]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k605]");
            if (!buffer.CheckCommand((short)Commands.G2KILLTAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k606]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }

        #endregion

        #region ID stuff
        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific: Program a C1G2 EPC Gen2 tag with a custom Network Stored Identifier.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="nsi">NSI for programming 0-32000.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void ProgramID_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 nsi)
        {
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2PROGRAMID_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            // The identifier goes out as a 16-bit short, so values outside the short range cannot
            // be passed.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_G2NSI, nsi);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k607]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k608]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k609]");
            if (!buffer.CheckCommand((short)Commands.G2PROGRAMID_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k610]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific: Program a C1G2 EPC Gen2 tag with a custom Network Stored Identifier.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="nsi">NSI for programming 0-32000.</param>
        /// <param name="SecurePassword">Secure Password with which unlock secure state. </param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void ProgramID_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 nsi, int SecurePassword)
        {
            // Same packet as the overload without a password, plus the secure password as the last
            // attribute.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2PROGRAMID_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_G2NSI, nsi);
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, SecurePassword);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k611]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k612]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k613]");
            if (!buffer.CheckCommand((short)Commands.G2PROGRAMID_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k614]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }


        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific: Program a C1G2 EPC Gen2 tag with a custom Network Stored Identifier.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="NSI">Network Stored Identifier for programming</param>
        /// <param name="blockLength">Length of block in bytes [0-8].</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void BlockProgramID_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 NSI, Int16 blockLength)
        {
            // Error codes k607 to k610 are shared with ProgramID_EPC_C1G2, so the code alone does
            // not show which of these commands failed.
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2BLOCKPROGRAMID_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_G2NSI, NSI);
            // The block length goes out under the LENGTH attribute, after the identifier.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, blockLength);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k607]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k608]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k609]");
            if (!buffer.CheckCommand((short)Commands.G2BLOCKPROGRAMID_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k610]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific: Program a C1G2 EPC Gen2 tag with a custom Network Stored Identifier.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="tag">Tag with unique id to select.</param>
        /// <param name="NSI">Network Stored Identifier for programming.</param>
        /// <param name="blockLength">Length of block in bytes [0-8].</param>
        /// <param name="password">Secure Password with which unlock secure state.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void BlockProgramID_EPC_C1G2(string Source, CAENRFIDTag tag, Int16 NSI, Int16 blockLength, int password)
        {
            short len = HEADER_SIZE;
            string status;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2BLOCKPROGRAMID_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_G2NSI, NSI);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, blockLength);
            // The password is the last attribute, after the block length.
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, password);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k607]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k608]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k609]");
            if (!buffer.CheckCommand((short)Commands.G2BLOCKPROGRAMID_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k610]");
            status = buffer.getAVPStatus();
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC Class1 Gen 2: Check if one or more Tags are within the range of the antenna.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <returns>If is at least a tag in the range of the antenna.</returns>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal bool Query_EPC_C1G2(string Source)
        {
            // Only the reader name is sent; the reader chooses which tags answer.
            short len = HEADER_SIZE;
            short count;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2QUERYTAG_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k615]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k616]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k617]");
            if (!buffer.CheckCommand((short)Commands.G2QUERYTAG_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k618]");
            // A status other than "Status_OK" returns false instead of throwing, so "no tag" and
            // other reader-side statuses look the same to the caller; transport and matching
            // failures still throw.
            if (buffer.getAVPStatus().Equals("Status_OK"))
                return true;
            return false;
        }

        /// <summary>
        /// EPC Class1 Gen 2: Check for an Acknowledgment.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <returns>Array of bytes containing read data.</returns>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal byte[] QueryAck_EPC_C1G2(string Source)
        {
            String status;
            short len = HEADER_SIZE;
            short count;
            // Starts empty, but is always replaced by the reply data or an exception before
            // returning.
            byte[] response = new byte[0];
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.G2QUERYACK_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k619]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k620]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k621]");
            if (!buffer.CheckCommand((short)Commands.G2QUERYACK_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k622]");
            try
            {
                // The data is read from the TAGID attribute with a requested length of 0.
                response = buffer.getDataAVP((short)AVPCommands.AVP_TAGID, 0);
                status = buffer.getAVPStatus();
            }
            catch (CAENRFIDException ex)
            {
                // The rethrown exception carries the whole text of the first one, including its
                // type name and stack trace, as its message.
                throw new CAENRFIDException(ex.ToString());
            }
            // The data is returned only when the status is exactly "Status_OK"; otherwise the
            // status becomes the exception message.
            if (status.Equals("Status_OK")) return response;
            throw new CAENRFIDException(status);
        }

        #endregion

        #region Untraceable
        /// <summary>
        /// EPC Class1 Gen 2 NXP: Set Untraceable functionality.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="u">Set Untraceable bit.</param>
        /// <param name="hideEPC">Set or clear hide EPC.</param>
        /// <param name="hideTID">Hide the TID to deny including it in the Inventory list.</param>
        /// <param name="hideUser">Hide the user data to deny including it in the Inventory list.</param>
        /// <param name="range">Range bits to change.</param>
        /// <param name="newEPCLen">Specify the amount of EPC Bytes to enle the algorithm to move to the next section of the EPC memory.</param>
        /// <param name="password">Secure Password with which unlock secure state. </param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void Untraceable_EPC_C1G2(string Source, CAENRFIDTag Tag, bool u, bool hideEPC, byte hideTID, 
            bool hideUser, ushort range, ushort newEPCLen, uint password)
        {
            short len = HEADER_SIZE;
            // range fills bits 0 and 1 of the option word, so only 0 to 3 fit; larger values would
            // spill into the hideUser bit.
            if (range > 3)
            {
                throw new CAENRFIDException("Invalid parameter");
            }
            // hideTID fills bits 3 and 4, so only 0 to 3 fit; larger values would overlap the
            // hideEPC bit.
            if (hideTID > 3)
            {
                throw new CAENRFIDException("Invalid parameter");
            }
            string status;
            short count;
            // Option word layout: bits 0-1 range, bit 2 hideUser, bits 3-4 hideTID, bit 5 hideEPC,
            // bit 6 u. For example range=2, hideUser, hideTID=1, u gives 2+4+8+64 = 78 (0x4E).
            short tmp = (short)range;
            if (hideUser)
            {
                tmp |= (1 << 2);
            }
            // The shift happens on an int and is then cast to short; after the check above the
            // result is at most 24.
            tmp |= (short)(hideTID << 3);
            if (hideEPC)
            {
                tmp |= (1 << 5);
            }
            if (u)
            {
                tmp |= (1 << 6);
            }
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.UNTRACEABLE_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)Tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Tag.GetId());
            // The packed option word goes under OPTION and the new EPC length under
            // TAGIDLENGTH. This is the second TAGIDLENGTH attribute in the packet, so the reader
            // tells it apart from the tag length by position.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_OPTION, tmp);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)newEPCLen);
            // The unsigned password is cast to int; in an unchecked context the 32 bits are kept,
            // so values above int.MaxValue go out as negative numbers with the same bit pattern.
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, (int)password);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k623]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k624]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k625]");
            if (!buffer.CheckCommand((short)Commands.UNTRACEABLE_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k626]");
            try
            {
                status = buffer.getAVPStatus();
            }
            catch (CAENRFIDException ex)
            {
                // The rethrown exception carries the first exception's full text as its message.
                throw new CAENRFIDException(ex.ToString());
            }
            if (status.Equals("Status_OK")) return;
            throw new CAENRFIDException(status);
        }
        #endregion


        #region CMD EPC C1G2 subcommands
        /// <summary>
        /// EPC Class1 Gen 2 NXP: Performs a mutual authentication with the tag.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="senRep">TagMessage in reply to CAENRFID_c1g2_Authenticate is unencrypted.</param>
        /// <param name="incRepLen">CAENRFID_c1g2_IncRepLen MUST be set for protocol correctness.</param>
        /// <param name="csi">Cryptographic Suite Identifier:
        /// <para />CAENRFID_c1g2_CSI0: Reflect Plaintext.
        /// <para />CAENRFID_c1g2_CSI1: Read Ciphertext A.
        /// <para />CAENRFID_c1g2_CSI12: Read Ciphertext B.
        /// <para /> All other combination are invalid and reserved for future use.
        /// </param>
        /// <param name="challenge">Bitmask to user for authenticate.</param>
        /// <param name="repLen">Length of the required response in bits.
        /// <para /> Only required if IncRepLen is ser otherwise not used.
        /// </param>
        /// <param name="password">Secure Password with which unlock secure state.</param>
        /// <returns>Array of bytes containing authenticated received message.</returns>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal byte[] Authenticate_EPC_C1G2(string Source, CAENRFIDTag Tag, bool senRep, bool incRepLen, char csi, 
            byte[] challenge, Int16 repLen, uint password)
        {
            short len = HEADER_SIZE;
            string status;
            short count, opt;
            byte[] response = null;
            // The option word holds the CSI in the low byte, incRepLen at 0x100 and senRep at
            // 0x200. For example csi=(char)1 with senRep set and incRepLen clear gives 0x201.
            opt = (short)csi;
            if (senRep) opt |= 0x200;
            if (incRepLen) opt |= 0x100;
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            len += buffer.AddCommand((short)Commands.AUTHENTICATE_COMMAND);
            len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)Tag.GetLength());
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Tag.GetId());
            len += buffer.AddShortAVP((short)AVPCommands.AVP_OPTION, opt);
            // challenge must not be null, since its Length is read here; its length and bytes go
            // out as a LENGTH and TAG_VALUE pair.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, (short)challenge.Length);
            len += buffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, challenge);
            // repLen goes out under a second LENGTH attribute after the challenge, even when
            // incRepLen is clear; the reader tells the two LENGTH values apart by position.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, repLen);
            len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, (int)password);
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k627]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k628]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k629]");
            if (!buffer.CheckCommand((short)Commands.AUTHENTICATE_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k630]");
            try
            {
                // The reply is read from TAG_VALUE using repLen as the requested length, so the same
                // value sets both the request and how the reply is read.
                response = buffer.getDataAVP((short)AVPCommands.AVP_TAG_VALUE, repLen);
                status = buffer.getAVPStatus();
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
            if (status.Equals("Status_OK")) return response;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC Class1  Gen 2: Execute a custom user defined command.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="SubCmd">Sub-command code.</param>
        /// <param name="Length">Length of data payload in bytes.</param>
        /// <param name="Data">Data payload.</param>
        /// <param name="TRLength">Expected length of CAENRFID_c1g2_TagReply.</param>
        /// <returns>Array of bytes containing read data.</returns>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal byte[] CustomCMD_EPC_C1G2(string Source, CAENRFIDTag Tag, byte SubCmd, Int16 Length, byte[] Data, Int16 TRLength)
        {
            // Passes a null password, so the full overload leaves out the password attribute.
            return CustomCMD_EPC_C1G2(Source, Tag, SubCmd, Length, Data, TRLength, null);
        }

        /// <summary>
        /// EPC Class1  Gen 2: Execute a custom user defined command.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="SubCmd">Subcommand code.</param>
        /// <param name="Length">Length of data payload in bytes.</param>
        /// <param name="Data">Data payload.</param>
        /// <param name="TRLength">Expected length of CAENRFID_c1g2_TagReply.</param>
        /// <param name="SecurePassword">Secure Password with which unlock secure state.</param>
        /// <returns>Array of bytes containing read data.</returns>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal byte[] CustomCMD_EPC_C1G2(string Source, CAENRFIDTag Tag, byte SubCmd, Int16 Length, byte[] Data, 
            Int16 TRLength, int? SecurePassword)
        {
            // Each optional attribute is left out rather than sent empty: no name when Source is
            // null, no tag when Tag is null, no payload when Length is 0, no password when
            // SecurePassword is null.
            short len = HEADER_SIZE;
            string status;
            short count;
            byte[] response = new byte[0];
            // The sub-command code goes out as a one-byte data attribute, not as a short.
            byte[] SubCmdData = new byte[1];
            IOBuffer buffer = new IOBuffer(m_data_provider);
            count = buffer.AddHeader();
            SubCmdData[0] = SubCmd;
            len += buffer.AddCommand((short)Commands.G2CUSTOMCMD_COMMAND);
            if (Source != null)
                len += buffer.AddStringAVP((short)AVPCommands.AVP_SOURCE_NAME, Source);
            if (Tag != null)
            {
                len += buffer.AddShortAVP((short)AVPCommands.AVP_TAGIDLENGTH, (short)Tag.GetLength());
                len += buffer.AddDataAVP((short)AVPCommands.AVP_TAGID, Tag.GetId());
            }
            len += buffer.AddDataAVP((short)AVPCommands.AVP_SUBCMD, SubCmdData);
            // Data is sent only when Length is not 0, so callers with no payload may pass null
            // Data. Length is sent as given and is not checked against Data.Length.
            if (Length != 0)
            {
                len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, (short)Length);
                len += buffer.AddDataAVP((short)AVPCommands.AVP_TAG_VALUE, Data);
            }
            // TRLength always goes out, after the optional payload pair; like the payload length
            // it uses the LENGTH id and is told apart by position.
            len += buffer.AddShortAVP((short)AVPCommands.AVP_LENGTH, TRLength);
            if (SecurePassword != null)
            {
                len += buffer.AddIntAVP((short)AVPCommands.AVP_G2PWD, (int)SecurePassword);
            }
            buffer.SetPacketLength(len);
            if (!buffer.SendPacket())
                throw new CAENRFIDException("@ Communication Error [k635]");
            if (!buffer.GetPacket())
                throw new CAENRFIDException("@ Communication Error [k636]");
            if (!buffer.CheckHeader(count))
                throw new CAENRFIDException("@ Communication Error [k637]");
            if (!buffer.CheckCommand((short)Commands.G2CUSTOMCMD_COMMAND))
                throw new CAENRFIDException("@ Communication Error [k638]");
            try
            {
                // The reply payload is read with TRLength as the requested length.
                response = buffer.getDataAVP((short)AVPCommands.AVP_TAG_VALUE, TRLength);
                status = buffer.getAVPStatus();
            }
            catch (CAENRFIDException ex)
            {
                // An exception whose text contains "Status_OK" is taken as success with an empty
                // reply, so commands that get a good status but no readable payload return an
                // empty array rather than throw.
                if (ex.ToString().IndexOf("Status_OK", StringComparison.Ordinal) >= 0)
                {
                    // Callers must handle a zero-length result here even when TRLength is not 0.
                    response = new byte[0];
                    status = "Status_OK";
                }
                else
                    throw new CAENRFIDException(ex.ToString());
            }
            if (status.Equals("Status_OK")) return response;
            throw new CAENRFIDException(status);
        }

        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific:	Change the access condition for data stored in memory to allow/deny READ access.
        /// <para /> The password can not be read back. Allows you to limit the readability of the tag contents, and is a crude 
        /// form of protection when the access password is also configured.
        /// <para /> You need to read out the EPC before doing this.
        /// <para /> WARNING: Use with CAUTION, this process is irreversible.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_ReadProtect(string Source, CAENRFIDTag Tag)
        {
            byte[] Data = null;
            // Sub-command 13 with no payload and no reply data; this overload sends no password
            // attribute.
            byte subCmd = (byte)CustomCommandCode.NXP_ReadProtect;
            short Length = 0;
            short TRLength = 0;
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }

        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific:	Change the access condition for data stored in memory to allow/deny READ access.
        /// <para /> WARNING: Use with CAUTION, this process is irreversible.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="SecurePassword">Access Code.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_ReadProtect(string Source, CAENRFIDTag Tag, int SecurePassword)
        {
            byte[] Data = null;
            // Same sub-command 13 as the overload without a password; only the password attribute
            // is added.
            byte subCmd = (byte)CustomCommandCode.NXP_ReadProtect;
            short Length = 0;
            short TRLength = 0;
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength, SecurePassword);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }

        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific:	Reset the readability of the memory and removes the possibility to privacy reset 
        /// the tag if the Gen2 Access command is not set and the access password is zero when execute this command.
        /// <para /> Needs to supply a valid password.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="SecurePassword">Access Code.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_ResetReadProtect(string Source, CAENRFIDTag Tag, int SecurePassword)
        {
            // A four-byte payload goes with sub-command 14; Length must stay equal to Data.Length,
            // because the full overload does not check that the two agree.
            byte[] Data = new byte[4];
            byte subCmd = (byte)CustomCommandCode.NXP_ResetReadProtect;
            short Length = 4;
            short TRLength = 0;
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength, SecurePassword);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }

        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific:	Set the EAS access bit.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="EAS">EAS bit value.</param>
        /// <param name="SecurePassword">Access Code.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_ChangeEAS(string Source, CAENRFIDTag Tag, bool EAS, int SecurePassword)
        {
            byte subCmd = (byte)CustomCommandCode.NXP_ChangeEAS;
            byte[] Data = new byte[2];
            short Length = 2;
            short TRLength = 0;
            // Two-byte payload: Data[0] is always 0x00 and Data[1] carries the flag, so EAS=true
            // sends 00 01 and false sends 00 00.
            if (EAS) Data[1] = 0x01;
            else Data[1] = 0x00;
            Data[0] = 0x00;
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength, SecurePassword);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }
        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific:	Ask the tag to modify the backscattered signal when not responding to queries.
        /// <para /> Tag has to be in open or secured state to be enable to execute this command.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal byte[] NXP_EAS_Alarm(string Source, CAENRFIDTag Tag)
        {
            byte subCmd = (byte)CustomCommandCode.NXP_EAS_Alarm;
            byte[] Data = null;
            short Length = 0;
            // An 8-byte reply is requested, and the bytes are returned to the caller; the reply
            // may be empty when only a status comes back.
            short TRLength = 8;
            try
            {
                return CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }

        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific: Receive additional information when calibrate the tag.
        /// <para /> Follow this flow:
        /// <para /> - Read EPC -
        /// <para /> - Calibrate -
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_Calibrate(string Source, CAENRFIDTag Tag)
        {
            byte[] Data = null;
            byte subCmd = (byte)CustomCommandCode.NXP_Calibrate;
            short Length = 0;
            // A 34-byte reply is requested, but this method discards it and only failures show.
            short TRLength = 34;
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }


        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific:		Receive additional information when calibrate the tag.
        /// <para /> Follow this flow:
        /// <para /> - Read EPC -
        /// <para /> - Calibrate -
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="SecurePassword">Access Code.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_Calibrate(string Source, CAENRFIDTag Tag, int SecurePassword)
        {
            byte[] Data = null;
            byte subCmd = (byte)CustomCommandCode.NXP_Calibrate;
            short Length = 0;
            // Same request as the overload without a password, with the password attribute added;
            // the reply is discarded here too.
            short TRLength = 34;
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength, SecurePassword);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }

        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific:		Update the configuration word stored in the memory to enable the user to customize tag functionality.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="ConfigWord">NXP config values.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_ChangeConfig(string Source, CAENRFIDTag Tag, ushort ConfigWord)
        {
            byte subCmd = (byte)CustomCommandCode.NXP_ChangeConfig;
            byte[] Data = new byte[2];
            short Length = 2;
            short TRLength = 0;
            // The config word goes out low byte first: 0x1234 gives Data[0]=0x34 and Data[1]=0x12.
            Data[1] = (byte)(ConfigWord >> 8);
            Data[0] = (byte)(ConfigWord);
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }


        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific:		Update the configuration word stored in the memory to enable the user to customize tag functionality.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Tag">Tag with unique id to select.</param>
        /// <param name="ConfigWord">NXP config values.</param>
        /// <param name="SecurePassword">Access Code.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_ChangeConfig(string Source, CAENRFIDTag Tag, ushort ConfigWord, int SecurePassword)
        {
            byte subCmd = (byte)CustomCommandCode.NXP_ChangeConfig;
            byte[] Data = new byte[2];
            short Length = 2;
            short TRLength = 0;
            // Same low-byte-first order as the overload without a password: 0xABCD gives
            // Data[0]=0xCD and Data[1]=0xAB.
            Data[1] = (byte)(ConfigWord >> 8);
            Data[0] = (byte)(ConfigWord);
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, subCmd, Length, Data, TRLength, SecurePassword);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }

        /// <summary>
        /// EPC Class1  Gen 2 NXP Manufacture specific: Switch on the support of the unique serial number field in the ACK.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <param name="Enable">Enable or disable the unique serial number field.</param>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal void NXP_EnableBrandIdentifier(string Source, bool Enable)
        {
            byte subCmd = (byte)CustomCommandCode.NXP_EnableBrandIdentifier;

            byte[] Data = new byte[2];

            short Length = 2;
            short TRLength = 0;

            // Only Data[0] carries the flag, and Data[1] stays 0, so enabling sends 01 00 and
            // disabling sends 00 00.
            if (Enable) Data[0] = 0x01;

            try
            {
                // No tag is passed, so the request carries no tag attributes and is not aimed at
                // any single tag.
                CustomCMD_EPC_C1G2(Source, null, subCmd, Length, Data, TRLength);
            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }

        /// <summary>
        /// EPC Class1 Gen 2 NXP Manufacture specific: Performs an inventory action that provide the brand identifier as an extra field for every present supported tag.
        /// </summary>
        /// <param name="Source">Name of reader to use.</param>
        /// <returns>Array of CAENRFIDTag_NXP_UCODE8 with an extra field containing the brand identifier of the tag.</returns>
        /// <exception cref="CAENRFIDException">Something wrong happened. Please read the exception error information.</exception>
        protected internal CAENRFIDTag_NXP_UCODE8[] NXP_InventoryWithBrandIdentifier(string Source)
        {
            try
            {
                // Errors from both the inventory and the conversion are rewrapped, so the caller
                // sees only CAENRFIDException, with the first exception's text as its message.
                CAENRFIDTag[] tags = InventoryTag(Source, 1, null, 0, 0, 0x0000, InventorySubCommand.buildNoneSubCommand());
                return BrandIdentifierFromTags(tags);

            }
            catch (CAENRFIDException e)
            {
                throw new CAENRFIDException(e.ToString());
            }
        }
        #endregion CMD EPC C1G2 subcommands

    }
}
