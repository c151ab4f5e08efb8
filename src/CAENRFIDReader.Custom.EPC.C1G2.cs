/*
 * Builds the byte payloads for a set of chip-specific custom commands on EPC Class 1 Gen 2 tags
 * and sends each one through CustomCMD_EPC_C1G2. Each command gets a command code, a payload
 * length and a response length. Most commands come as a pair of overloads, and the one with an
 * extra int SecurePassword passes that value on as a final argument. Multi-byte fields such as
 * addresses, pointers and passwords are packed most significant byte first. Two further helpers
 * split raw tag IDs into a tag part and a trailing brand part. Every method wraps a caught
 * CAENRFIDException in a new one built from its ToString text, while other exception types pass
 * through unchanged.
 */
using System;
using System.Collections;

namespace com.renvolor.RFIDLibrary
{
    public partial class CAENRFIDReader
    {

        /// <summary>
        /// Search tags with the brand identifier contained in the input Array<b />
        /// </summary>

        protected  internal CAENRFIDTag_NXP_UCODE8[] BrandIdentifierFromTags(CAENRFIDTag[] raw_tags)
        {
            // Converts each raw tag into a CAENRFIDTag_NXP_UCODE8 by treating the last
            // BRAND_ID_LENGTH bytes of its ID as the brand identifier and the bytes before them as
            // the tag ID. Source and read point are copied over unchanged. The result keeps the
            // input order, and it is null when the input is null or empty, never a zero-length
            // array.
            try
            {
                int num;
                // Collects the converted tags first, so the result array can be sized from the
                // final count.
                ArrayList list = new ArrayList();
                CAENRFIDTag_NXP_UCODE8[] tags = null;
                // A null input skips all work, and the method returns the initial null.
                if (raw_tags != null)
                {
                    for (int i = 0; i < raw_tags.Length; i++)
                    {
                        byte[] tagId;
                        byte[] brandId;

                        // GetLength is taken as the ID length and must be at least
                        // BRAND_ID_LENGTH. A shorter ID gives a negative size, so the allocation
                        // throws, and that exception is not a CAENRFIDException, so it is not
                        // rewrapped.
                        tagId = new byte[raw_tags[i].GetLength() - CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH];
                        brandId = new byte[CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH];
                        Array.Copy(raw_tags[i].GetId(), tagId, raw_tags[i].GetLength() - CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH);
                        // Takes the brand bytes from the tail of the ID. For a 12-byte ID and a
                        // brand length of 2, the copy above takes bytes 0 to 9 as the tag ID and
                        // this one takes bytes 10 and 11 as the brand ID.
                        Array.Copy(raw_tags[i].GetId(), raw_tags[i].GetLength() - CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH, brandId, 0, CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH);
                        // The new tag's length is the shortened tag ID length, cast to short, not
                        // the original ID length.
                        CAENRFIDTag_NXP_UCODE8 item = new CAENRFIDTag_NXP_UCODE8(tagId, (short)tagId.Length, brandId, raw_tags[i].GetSource(), raw_tags[i].GetReadPoint());
                        list.Add(item);
                    }
                    num = list.Count;
                    // An empty input array leaves the count at 0, so tags stays null rather than
                    // becoming an empty array.
                    if (num > 0)
                    {
                        tags = new CAENRFIDTag_NXP_UCODE8[num];
                        for (int i = 0; i < num; i++)
                        {
                            // Taking element 0 and then removing it walks the list from the front,
                            // so output index i matches input index i.
                            tags[i] = (CAENRFIDTag_NXP_UCODE8)list[0];
                            list.RemoveAt(0);
                        }
                    }
                }
                return tags;
            }
            catch (CAENRFIDException ex)
            {
                // The rethrown exception carries the original only as text from ToString, with no
                // inner exception attached.
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Search tags, with the brand identifier, contained in the input Array<b />
        /// </summary>
        protected internal CAENRFIDTag_NXP_UCODE8[] BrandIdentifierFromNotifications(CAENRFIDNotify[] notifications)
        {
            // Does the same split as BrandIdentifierFromTags, reading the ID, length, source and
            // read point from notifications instead of tags. It returns null for null or empty
            // input.
            try
            {
                int num;
                ArrayList list = new ArrayList();
                CAENRFIDTag_NXP_UCODE8[] tags = null;
                if (notifications != null)
                {
                    for (int i = 0; i < notifications.Length; i++)
                    {
                        byte[] tagId;
                        byte[] brandId;

                        // getTagLength, not the length of the getTagID array, decides the split
                        // point. It must be at least BRAND_ID_LENGTH, or the negative allocation
                        // throws outside the CAENRFIDException catch.
                        tagId = new byte[notifications[i].getTagLength() - CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH];
                        brandId = new byte[CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH];
                        Array.Copy(notifications[i].getTagID(), tagId, notifications[i].getTagLength() - CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH);
                        // Copies the last BRAND_ID_LENGTH bytes of the reported length as the
                        // brand ID, the same tail split as in BrandIdentifierFromTags.
                        Array.Copy(notifications[i].getTagID(), notifications[i].getTagLength() - CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH, brandId, 0, CAENRFIDTag_NXP_UCODE8.BRAND_ID_LENGTH);
                        CAENRFIDTag_NXP_UCODE8 item = new CAENRFIDTag_NXP_UCODE8(tagId, (short)tagId.Length, brandId, notifications[i].getTagSource(), notifications[i].getReadPoint());
                        list.Add(item);
                    }
                    num = list.Count;
                    if (num > 0)
                        tags = new CAENRFIDTag_NXP_UCODE8[num];
                    // This loop sits outside the count check, but when num is 0 its body never
                    // runs, so the null tags array is never indexed.
                    for (int i = 0; i < num; i++)
                    {
                        tags[i] = (CAENRFIDTag_NXP_UCODE8)list[0];
                        list.RemoveAt(0);
                    }
                }
                return tags;
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }



        /// <summary>
        /// ReadLock Command for Tag using HITACHI RFID chip (CMD Code: 0x80)<b />
        /// </summary>
        protected internal void Hitachi_ReadLock(string Source, CAENRFIDTag Tag, short Payload)
        {
            // Sends the readLock command with a 2-byte payload taken from the two halves of
            // Payload. The response length is 0 and the command returns nothing.
            byte[] lsData = new byte[2];
            byte CmdCode = (byte)CustomCommandCode.Hitachi_readLock;
            short lsDataLength = 2;
            short RLRPayloadLength = 0;
            // The short is widened with sign extension before masking, but the mask keeps only
            // bits 8 to 15. For example, Payload 0x0102 gives lsData {0x01, 0x02}.
            lsData[0] = (byte)((Payload & 0xff00) >> 8);//Lock option parameter
            lsData[1] = (byte)(Payload & 0xff);//Tag lock configuration value


            try
            {
                // The result of the call is discarded. Failure is seen only through an exception.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }



        /// <summary>
        /// ReadLock Command for Tag using HITACHI RFID chip with secure password (CMD Code: 0x80)<b />
        /// </summary>
        protected internal void Hitachi_ReadLock(string Source, CAENRFIDTag Tag, short Payload, int SecurePassword)
        {
            // Builds the same 2-byte payload as the overload above and adds SecurePassword as the
            // final argument to CustomCMD_EPC_C1G2.
            byte[] lsData = new byte[2];
            byte CmdCode = (byte)CustomCommandCode.Hitachi_readLock;
            short lsDataLength = 2;
            short RLRPayloadLength = 0;
            lsData[0] = (byte)((Payload & 0xff00) >> 8);//Lock option parameter
            lsData[1] = (byte)(Payload & 0xff);//Tag lock configuration value


            try
            {
                // The secure variant differs from the plain one only by this extra argument, and
                // the payload bytes are identical.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }



        /// <summary>
        /// Write Multiple Words Command for Tag using HITACHI RFID chip (CMD Code: 0x81)<b />
        /// </summary>
        protected internal void Hitachi_WriteMultipleWords(string Source, CAENRFIDTag Tag, short membank, short address, short nbyte, byte[] twrite)
        {
            // Sends the WriteMultipleWords command. The header carries the bank, a big-endian word
            // address and the byte count, followed by the data bytes.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_WriteMultipleWords;
            byte[] lsData;
            // The total includes the header. Writing 6 bytes gives a 10-byte payload, with the
            // data at indices 4 to 9.
            short lsDataLength = (short)(4 + nbyte);
            short RLRPayloadLength = 0;
            // The frame is a 4-byte header (bank, address high, address low, count) followed by
            // nbyte data bytes, and lsDataLength, what gets passed on, counts both.
            lsData = new byte[lsDataLength];
            lsData[0] = (byte)membank;
            lsData[1] = (byte)((address & 0xff00) >> 8); //word address MSB
            lsData[2] = (byte)(address & 0xff); //word address LSB
            // This byte keeps only the low 8 bits of nbyte, while the frame length above uses the
            // full value.
            lsData[3] = (byte)nbyte;
            // twrite must hold at least nbyte bytes, or indexing throws IndexOutOfRangeException,
            // which the catch below does not wrap.
            for (int i = 0; i < nbyte; i++)
            {
                lsData[4 + i] = twrite[i];
            }


            try
            {
                // The response length is 0, so nothing is read back and the method returns void.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Write Multiple Words Command for Tag using HITACHI RFID chip protectect by Secure Password(CMD Code: 0x81)<b />
        /// </summary>
        protected internal void Hitachi_WriteMultipleWords(string Source, CAENRFIDTag Tag, short membank, short address, short nbyte, byte[] twrite, int SecurePassword)
        {
            // Builds the same header and data frame as the overload above, and sends it with
            // SecurePassword appended to the call.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_WriteMultipleWords;
            byte[] lsData;
            short lsDataLength = (short)(4 + nbyte);
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];
            lsData[0] = (byte)membank;
            lsData[1] = (byte)((address & 0xff00) >> 8); //word address MSB
            lsData[2] = (byte)(address & 0xff); //word address LSB
            lsData[3] = (byte)nbyte;
            for (int i = 0; i < nbyte; i++)
            {
                lsData[4 + i] = twrite[i];
            }


            try
            {
                // The only difference from the plain overload is the SecurePassword argument.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Block Lock Command for Tag (CMD Code: 0x82)<b />
        /// </summary>
        protected internal void Hitachi_BlockLock(string Source, CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte PayLoad)
        {

            // Sends BlockLock with a fixed 6-byte payload: the block number, the four bytes of
            // UserPassword with the highest byte first, and the PayLoad byte last.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_BlockLock;
            byte[] lsData;
            short lsDataLength = 6;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = BlockNum;
            // The mask is an unsigned literal, so the expression is evaluated as long. Even a
            // negative password yields its top byte here. UserPassword 0x12345678 becomes 0x12,
            // 0x34, 0x56, 0x78 in indices 1 to 4.
            lsData[1] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[2] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[3] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[4] = (byte)(UserPassword & 0xFF);

            // PayLoad is passed through as a single byte with no checking.
            lsData[5] = PayLoad;


            try
            {
                // This is a write-only command, so the response length is 0 and the result is
                // ignored.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Block Lock Command for Tag with secure password(CMD Code: 0x82)<b />
        /// </summary>
        protected internal void Hitachi_BlockLock(string Source, CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte PayLoad, int SecurePassword)
        {

            // Builds the same 6-byte BlockLock frame as the overload above and forwards
            // SecurePassword to CustomCMD_EPC_C1G2.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_BlockLock;
            byte[] lsData;
            short lsDataLength = 6;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = BlockNum;
            lsData[1] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[2] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[3] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[4] = (byte)(UserPassword & 0xFF);

            lsData[5] = PayLoad;


            try
            {
                // SecurePassword travels as a separate argument and is not packed into lsData.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Block Read Lock Command for Tag (CMD Code: 0x83)<b />
        /// </summary>
        protected internal void Hitachi_BlockReadLock(string Source, CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte PayLoad)
        {

            // Uses the same 6-byte layout as BlockLock (block number, big-endian UserPassword,
            // then PayLoad) but sends the BlockReadLock command code.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_BlockReadLock;
            byte[] lsData;
            short lsDataLength = 6;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = BlockNum;
            lsData[1] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[2] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[3] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[4] = (byte)(UserPassword & 0xFF);

            lsData[5] = PayLoad;


            try
            {
                // The response length is 0, and the returned bytes are not used.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Block Read Lock Command for Tag with Secure Password (CMD Code: 0x83)<b />
        /// </summary>
        protected internal void Hitachi_BlockReadLock(string Source, CAENRFIDTag Tag, byte BlockNum, int UserPassword, byte PayLoad, int SecurePassword)
        {

            // This is the secure-password counterpart of BlockReadLock, with an identical payload
            // and an extra SecurePassword argument.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_BlockReadLock;
            byte[] lsData;
            short lsDataLength = 6;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = BlockNum;
            lsData[1] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[2] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[3] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[4] = (byte)(UserPassword & 0xFF);

            lsData[5] = PayLoad;


            try
            {
                // Only the command code and the trailing password separate this from the secure
                // BlockLock overload.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Get System Informarion Command for Tag (CMD Code: 0x84)<b />
        /// </summary>
        protected internal byte[] Hitachi_GetSystemInformation(string Source, CAENRFIDTag Tag)
        {

            // Sends GetSystemInformation with a 2-byte all-zero payload and asks for a 16-byte
            // response, which is returned unchanged.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_GetSystemInformation;
            short lsDataLength = 2;
            byte[] lsData = new byte[lsDataLength];
            lsData[0] = 0x00;
            lsData[1] = 0x00;

            // This value goes to CustomCMD_EPC_C1G2 as the response length. The bytes returned are
            // passed straight back to the caller.
            short RLRPayloadLength = 16;

            try
            {
                // The returned array comes straight from CustomCMD_EPC_C1G2 without any length
                // check or copy here.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Get System Informarion Command for Tag with Secure Password(CMD Code: 0x84)<b />
        /// </summary>
        protected internal byte[] Hitachi_GetSystemInformation(string Source, CAENRFIDTag Tag, int SecurePassword)
        {

            // This is the same request as the overload above: two zero bytes and a 16-byte
            // response length, plus SecurePassword.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_GetSystemInformation;
            byte[] lsData = new byte[2];
            lsData[0] = 0x00;
            lsData[1] = 0x00;
            short lsDataLength = 2;


            short RLRPayloadLength = 16;

            try
            {
                // The response array is returned as is, exactly like the plain overload.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Set Attenuate Command for Tag (CMD Code: 0x85)<b />
        /// Attenuate Level: R460/R490-000(N1.02A)/R460-000(N1.0.1A)<br />
        /// - 0x00: Normal Mode<br />
        /// - 0x14: Attenuate Mode<br />
        /// R430/R490-000/R420<br />
        /// - 0x00: Normal Mode<br />
        /// - 0x08: Attenuate Mode<br />
        /// </summary>
        protected internal void Hitachi_SetAttenuate(string Source, CAENRFIDTag Tag, byte Level, bool LevelLock)
        {

            // Sends SetAttenuate with a 2-byte payload: the level byte, then a lock flag byte.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_SetAttenuate;
            byte[] lsData;
            short lsDataLength = 2;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            // Level is forwarded unchecked. The values listed in the summary are not enforced
            // here.
            lsData[0] = Level;

            // The boolean is turned into 1 for true and 0 for false in the second payload byte.
            if (LevelLock)
                lsData[1] = 1;
            else
                lsData[1] = 0;

            try
            {
                // The response length is 0, so nothing comes back from a successful call.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Set Attenuate Command for Tag with Secure Password (CMD Code: 0x85)<b />
        /// Attenuate Level: R460/R490-000(N1.02A)/R460-000(N1.0.1A)<br />
        /// - 0x00: Normal Mode<br />
        /// - 0x14: Attenuate Mode<br />
        /// R430/R490-000/R420<br />
        /// - 0x00: Normal Mode<br />
        /// - 0x08: Attenuate Mode<br />
        /// </summary>
        protected internal void Hitachi_SetAttenuate(string Source, CAENRFIDTag Tag, byte Level, bool LevelLock, int SecurePassword)
        {

            // Builds the same level and lock-flag payload as the overload above, with
            // SecurePassword passed on at the end.
            byte CmdCode = (byte)CustomCommandCode.Hitachi_SetAttenuate;
            byte[] lsData;
            short lsDataLength = 2;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = Level;

            if (LevelLock)
                lsData[1] = 1;
            else
                lsData[1] = 0;

            try
            {
                // Apart from the SecurePassword argument, this call matches the plain
                // SetAttenuate.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }







        //
        // FUJITSU-SPECIFIC FUNCTIONS
        //



        /// <summary>
        /// Fujitsu Refresh Command For Tag (CMD Code: 0x86)<b />
        /// </summary>
        protected internal void Fujitsu_Refresh(string Source, CAENRFIDTag Tag, byte option)
        {

            // Sends Refresh with a 2-byte payload whose first byte is always zero and whose second
            // byte is the caller's option.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_Refresh;
            byte[] lsData;
            short lsDataLength = 2;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = option; //Command Option

            try
            {
                // No response bytes are expected, so the result is dropped.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Fujitsu Refresh Command with Secure Password For Tag (CMD Code: 0x86)<b />
        /// </summary>
        protected internal void Fujitsu_Refresh(string Source, CAENRFIDTag Tag, byte option, int SecurePassword)
        {

            // This is the secure-password version of Refresh, with the same two payload bytes.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_Refresh;
            byte[] lsData;
            short lsDataLength = 2;
            short RLRPayloadLength = 0;

            lsData = new byte[lsDataLength];
            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = option; //Command Option

            try
            {
                // SecurePassword is the only extra value compared with the plain Refresh call.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength,SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Change Word Lock Command for Tag (CMD Code: 0x87)<b />
        /// </summary>
        protected internal void Fujitsu_ChgWordLock(string Source, CAENRFIDTag Tag, byte MemBank, short WordPtr, byte Payload, int UserPassword)
        {

            // Sends ChgWordLock with an 8-byte payload: a big-endian WordPtr, a zero byte, the
            // Payload byte, and UserPassword most significant byte first.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ChgWordLock;
            byte[] lsData;
            short lsDataLength = 8;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            // WordPtr 0x0102 gives bytes 0x01 then 0x02 at indices 0 and 1.
            lsData[0] = (byte)((WordPtr & 0xff00) >> 8); //WordPtr MSB
            lsData[1] = (byte)(WordPtr & 0xff);//WordPtr LSB
            lsData[2] = 0; //cmd payload length MSB
            lsData[3] = Payload;
            // Indices 4 to 7 hold UserPassword, for example 0xAABBCCDD as AA, BB, CC, DD.
            lsData[4] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[5] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[6] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[7] = (byte)(UserPassword & 0xFF);



            try
            {

                // The response length is 0, and the call is made only for its effect.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Change Word Lock Command for Tag, protected by Secure Password (CMD Code: 0x87)<b />
        /// </summary>
        protected internal void Fujitsu_ChgWordLock(string Source, CAENRFIDTag Tag, byte MemBank, short WordPtr, byte Payload, int UserPassword, int SecurePassword)
        {

            // Builds the same 8-byte ChgWordLock frame as the overload above and sends it with
            // SecurePassword.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ChgWordLock;
            byte[] lsData;
            short lsDataLength = 8;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = (byte)((WordPtr & 0xff00) >> 8); //WordPtr MSB
            lsData[1] = (byte)(WordPtr & 0xff);//WordPtr LSB
            lsData[2] = 0; //cmd payload length MSB
            lsData[3] = Payload;
            lsData[4] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[5] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[6] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[7] = (byte)(UserPassword & 0xFF);



            try
            {

                // The only change from the plain overload is the trailing SecurePassword argument.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Change Block Lock Command for Tag (CMD Code: 0x88)<b />
        /// </summary>
        protected internal void Fujitsu_ChgBlockLock(string Source, CAENRFIDTag Tag, byte BlockGroupPtr, int Payload, int UserPassword, int SecurePassword)
        {

            // Sends ChgBlockLock with a 10-byte payload: a zero byte, BlockGroupPtr, the 32-bit
            // Payload, then UserPassword. Both 32-bit values are packed highest byte first.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ChgBlockLock;
            byte[] lsData;
            short lsDataLength = 10;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = BlockGroupPtr;
            // Payload is a full 32-bit value here, unlike the single-byte payloads of the
            // word-lock commands. 0x01020304 becomes 01, 02, 03, 04 at indices 2 to 5.
            lsData[2] = (byte)((Payload & 0xFF000000) >> 24);
            lsData[3] = (byte)((Payload & 0xFF0000) >> 16);
            lsData[4] = (byte)((Payload & 0xFF00) >> 8);
            lsData[5] = (byte)(Payload & 0xFF);
            // UserPassword follows directly after Payload, at indices 6 to 9.
            lsData[6] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[7] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[8] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[9] = (byte)(UserPassword & 0xFF);



            try
            {
                // In this overload SecurePassword is the sixth parameter, and it is passed on to
                // CustomCMD_EPC_C1G2 rather than written into the frame.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// Change Block Lock Command for Tag (CMD Code: 0x88)<b />
        /// </summary>
        protected internal void Fujitsu_ChgBlockLock(string Source, CAENRFIDTag Tag, byte BlockGroupPtr, int Payload, int UserPassword)
        {

            // This is the plain ChgBlockLock overload, with the same 10-byte frame and no
            // SecurePassword argument.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ChgBlockLock;
            byte[] lsData;
            short lsDataLength = 10;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = BlockGroupPtr;
            lsData[2] = (byte)((Payload & 0xFF000000) >> 24);
            lsData[3] = (byte)((Payload & 0xFF0000) >> 16);
            lsData[4] = (byte)((Payload & 0xFF00) >> 8);
            lsData[5] = (byte)(Payload & 0xFF);
            lsData[6] = (byte)((UserPassword & 0xFF000000) >> 24);
            lsData[7] = (byte)((UserPassword & 0xFF0000) >> 16);
            lsData[8] = (byte)((UserPassword & 0xFF00) >> 8);
            lsData[9] = (byte)(UserPassword & 0xFF);



            try
            {
                // No response is expected, so the call result is not used.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Read Block Lock Command for Tag (CMD Code: 0x89)<b />
        /// </summary>
        protected internal byte[] Fujitsu_ReadBlockLock(string Source, CAENRFIDTag Tag, byte BlockGroupPtr)
        {

            // Sends ReadBlockLock with a zero byte and the group pointer, and returns the 2-byte
            // response.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ReadBlockLock;
            byte[] lsData;
            short lsDataLength = 2;
            // Two response bytes are requested. The array from CustomCMD_EPC_C1G2 is returned as
            // is.
            short RLRPayloadLength = 2;
            lsData = new byte[lsDataLength];

            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = BlockGroupPtr;

            try
            {
                // Returning directly means the caller gets whatever array CustomCMD_EPC_C1G2
                // produced, unchecked and uncopied.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Read Block Lock Command for Tag (CMD Code: 0x89)<b />
        /// </summary>
        protected internal byte[] Fujitsu_ReadBlockLock(string Source, CAENRFIDTag Tag, byte BlockGroupPtr, int SecurePassword)
        {

            // This is the secure-password version of ReadBlockLock, with the same 2-byte request
            // and 2-byte response length.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ReadBlockLock;
            byte[] lsData;
            short lsDataLength = 2;
            short RLRPayloadLength = 2;
            lsData = new byte[lsDataLength];

            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = BlockGroupPtr;

            try
            {
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Change Block Group Password Command for Tag (CMD Code: 0x8A)<b />
        /// </summary>
        protected internal void Fujitsu_ChgBlockGroupPassword(string Source, CAENRFIDTag Tag, byte BlockGroupPtr, int NewPassword, int CurrentPassword)
        {

            // Sends ChgBlockGroupPassword with a 10-byte payload: a zero byte, BlockGroupPtr,
            // NewPassword, then CurrentPassword, each 32-bit value packed highest byte first.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ChgBlockGroupPassword;
            byte[] lsData;
            short lsDataLength = 10;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = BlockGroupPtr;
            // NewPassword fills indices 2 to 5 and comes before the current one. Swapping the two
            // arguments would send them in the wrong positions.
            lsData[2] = (byte)((NewPassword & 0xFF000000) >> 24);
            lsData[3] = (byte)((NewPassword & 0xFF0000) >> 16);
            lsData[4] = (byte)((NewPassword & 0xFF00) >> 8);
            lsData[5] = (byte)(NewPassword & 0xFF);
            // CurrentPassword fills indices 6 to 9.
            lsData[6] = (byte)((CurrentPassword & 0xFF000000) >> 24);
            lsData[7] = (byte)((CurrentPassword & 0xFF0000) >> 16);
            lsData[8] = (byte)((CurrentPassword & 0xFF00) >> 8);
            lsData[9] = (byte)(CurrentPassword & 0xFF);

            try
            {
                // The response length is 0, so no bytes are read back.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Change Block Group Password Command for Tag protected by Secure Password (CMD Code: 0x8A)<b />
        /// </summary>
        protected internal void Fujitsu_ChgBlockGroupPassword(string Source, CAENRFIDTag Tag, byte BlockGroupPtr, int NewPassword, int CurrentPassword, int SecurePassword)
        {

            // Builds the same 10-byte frame as the overload above, with SecurePassword passed on
            // as a separate argument.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_ChgBlockGroupPassword;
            byte[] lsData;
            short lsDataLength = 10;
            short RLRPayloadLength = 0;
            lsData = new byte[lsDataLength];

            lsData[0] = 0; //cmd payload length MSB
            lsData[1] = BlockGroupPtr;
            lsData[2] = (byte)((NewPassword & 0xFF000000) >> 24);
            lsData[3] = (byte)((NewPassword & 0xFF0000) >> 16);
            lsData[4] = (byte)((NewPassword & 0xFF00) >> 8);
            lsData[5] = (byte)(NewPassword & 0xFF);
            lsData[6] = (byte)((CurrentPassword & 0xFF000000) >> 24);
            lsData[7] = (byte)((CurrentPassword & 0xFF0000) >> 16);
            lsData[8] = (byte)((CurrentPassword & 0xFF00) >> 8);
            lsData[9] = (byte)(CurrentPassword & 0xFF);
            try
            {
                // SecurePassword is separate from CurrentPassword, which is already inside lsData.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// FJS ISO : Burst Write (CMD Code: 0x8B)<b />
        /// </summary>
        protected internal byte Fujitsu_BurstWrite(string Source, CAENRFIDTag Tag, byte MemBank, short address, byte nbyte, byte[] data)
        {

            // Sends BurstWrite with a 4-byte header (bank, big-endian address, byte count)
            // followed by the data, and returns the first byte of a 1-byte response.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_BurstWrite;
            byte[] lsData;
            // nbyte is a byte, so the payload is at most 4 + 255 = 259 bytes. Writing 8 bytes
            // gives a 12-byte payload.
            short lsDataLength = (short)(4 + (short)nbyte);
            short RLRPayloadLength = 1;
            lsData = new byte[lsDataLength];

            lsData[0] = MemBank; //Mem Bank
            lsData[1] = (byte)((address & 0xff00) >> 8); //word address MSB
            lsData[2] = (byte)(address & 0xff); //word address LSB
            lsData[3] = nbyte; //Byte Count
            // data must contain at least nbyte bytes. Otherwise Array.Copy throws an
            // ArgumentException, which is not wrapped by the catch below.
            Array.Copy(data, 0, lsData, 4, nbyte);

            try
            {
                // Only element 0 of the response is returned. An empty response would make this
                // index throw outside the CAENRFIDException catch.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength)[0];
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// FJS ISO : Burst Write protectect by secure password (CMD Code: 0x8B)<b />
        /// </summary>
        protected internal byte Fujitsu_BurstWrite(string Source, CAENRFIDTag Tag, byte MemBank, short address, byte nbyte, byte[] data, int SecurePassword)
        {

            // Builds the same header and data frame as the plain BurstWrite and passes
            // SecurePassword with it.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_BurstWrite;
            byte[] lsData;
            short lsDataLength = (short)(4 + (short)nbyte);
            short RLRPayloadLength = 1;
            lsData = new byte[lsDataLength];

            lsData[0] = MemBank; //Mem Bank
            lsData[1] = (byte)((address & 0xff00) >> 8); //word address MSB
            lsData[2] = (byte)(address & 0xff); //word address LSB
            lsData[3] = nbyte; //Byte Count
            Array.Copy(data, 0, lsData, 4, nbyte);

            try
            {
                // As in the plain overload, only the first response byte is returned.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword)[0];
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// FJS ISO : Burst Erase (CMD Code: 0x8C)<b />
        /// </summary>
        protected internal byte Fujitsu_BurstErase(string Source, CAENRFIDTag Tag, byte MemBank, short address, byte nbyte)
        {

            // Sends BurstErase with a 4-byte header only (bank, big-endian address, byte count).
            // No data bytes follow.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_BurstErase;
            byte[] lsData;
            short lsDataLength = 4;
            // Two response bytes are requested, but only the first is handed back.
            short RLRPayloadLength = 2;
            lsData = new byte[lsDataLength];

            lsData[0] = MemBank; //Mem Bank
            lsData[1] = (byte)((address & 0xff00) >> 8); //word address MSB
            lsData[2] = (byte)(address & 0xff); //word address LSB
            lsData[3] = nbyte; //Byte Count


            try
            {
                // Index 0 of the 2-byte response is the return value, and the second byte is
                // dropped.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength)[0];
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// FJS ISO : Burst Erase protected by Secure Password (CMD Code: 0x8C)<b />
        /// </summary>
        protected internal byte Fujitsu_BurstErase(string Source, CAENRFIDTag Tag, byte MemBank, short address, byte nbyte, int SecurePassword)
        {

            // This is the secure-password version of BurstErase, with the same 4-byte header and
            // 2-byte response length.
            byte CmdCode = (byte)CustomCommandCode.Fujitsu_BurstErase;
            byte[] lsData;
            short lsDataLength = 4;
            short RLRPayloadLength = 2;
            lsData = new byte[lsDataLength];

            lsData[0] = MemBank; //Mem Bank
            lsData[1] = (byte)((address & 0xff00) >> 8); //word address MSB
            lsData[2] = (byte)(address & 0xff); //word address LSB
            lsData[3] = nbyte; //Byte Count


            try
            {
                // Again, only the first byte of the response is returned.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength, SecurePassword)[0];
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }






        //
        // EM4325-SpecificCommand
        //
        /// <summary>
        /// EM4325_Get_UID<b />
        /// Returns the UID read from the EM4325 module
        /// </summary>
        protected internal byte[] EM4325_GetUID(string Source, CAENRFIDTag Tag)
        {
            // Sends GetUID with no payload and returns the UID that follows a length byte in the
            // response.
            byte[] Payload = null;
            byte[] RespPayload;
            byte EM4325CmdCode = (byte)CustomCommandCode.EM4325_GetUID;

            try
            {
                short RLCmdPayloadLength = 0;
                // The response holds a length byte plus the UID, so 13 leaves room for a UID of up
                // to 12 bytes at indices 1 to 12.
                short RLRPayloadLength = 13;
                RespPayload = CustomCMD_EPC_C1G2(Source, Tag, EM4325CmdCode, RLCmdPayloadLength, Payload, RLRPayloadLength);

                // The first response byte gives the UID length. If it is 8, bytes 1 to 8 are
                // copied. A value larger than the response allows makes the loop throw
                // IndexOutOfRangeException, which is not wrapped.
                byte UIDLength = RespPayload[0];
                byte[] UID = new byte[UIDLength];

                for (int i = 0; i < UIDLength; i++)
                    UID[i] = RespPayload[i + 1];

                // The result is a new array sized to the reported length, separate from the
                // response buffer.
                return UID;
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }

        /// <summary>
        /// EM4325_Get_UID<b />
        /// Returns the UID read from the EM4325 module
        /// </summary>
        protected internal byte[] EM4325_GetUID(string Source, CAENRFIDTag Tag, int password)
        {
            // Performs the same GetUID exchange as the overload above, with the password passed on
            // to CustomCMD_EPC_C1G2.
            byte[] Payload = null;
            byte[] RespPayload;
            byte EM4325CmdCode = (byte)CustomCommandCode.EM4325_GetUID;

            try
            {
                short RLCmdPayloadLength = 0;
                short RLRPayloadLength = 13;
                RespPayload = CustomCMD_EPC_C1G2(Source, Tag, EM4325CmdCode, RLCmdPayloadLength, Payload, RLRPayloadLength,password);

                // The parsing matches the plain overload: the length byte comes first, then the
                // UID bytes.
                byte UIDLength = RespPayload[0];
                byte[] UID = new byte[UIDLength];

                for (int i = 0; i < UIDLength; i++)
                    UID[i] = RespPayload[i + 1];

                return UID;
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// EM4325_Get_Sensor_Data<b />
        /// Returns the Data from the Sensor
        /// </summary>
        protected internal void EM4325_GetSensorData(string Source, CAENRFIDTag Tag, bool UIDEnable, ref byte[] UID, bool NewSample, ref byte[] Sensor, ref byte[] UTC)
        {
            byte[] Payload;
            byte[] RespPayload;
            // Sends GetSensorData with a one-byte flag payload, then splits the response into the
            // sensor bytes, the UTC bytes and, optionally, the UID. All three are returned through
            // the ref parameters.
            byte CCSCmdCode = (byte)CustomCommandCode.EM4325_GetSensorData;

            try
            {
                short CCSCmdPayloadLength = 1;
                short RLRPayloadLength = 8;
                Payload = new byte[CCSCmdPayloadLength];

                // Bit 0 asks for the UID and raises the expected response from 8 to 21 bytes: 8
                // fixed bytes, a length byte at index 8, and up to 12 UID bytes at indices 9 to
                // 20.
                if (UIDEnable)
                {
                    Payload[0] = 1;
                    RLRPayloadLength = 21;
                }

                // Bit 1 requests a new sample. It is ORed in, so both flags together give 0x03,
                // and NewSample alone gives 0x02 because the new array starts at zero.
                if (NewSample)
                    Payload[0] |= 2;


                // The whole response is parsed below, and the response length above must match
                // what is read: 8 bytes without UID, 21 with.
                RespPayload = CustomCMD_EPC_C1G2(Source, Tag, CCSCmdCode, CCSCmdPayloadLength, Payload, RLRPayloadLength);

                // The sensor data is response bytes 0 to 3.
                Sensor = new byte[4];
                for (int i = 0; i < 4; i++)
                    Sensor[i] = RespPayload[i];

                UTC = new byte[4];
                // UTC comes from response bytes 4 to 7.
                for (int i = 0; i < 4; i++)
                    UTC[i] = RespPayload[i + 4];

                // When UIDEnable is false, the UID ref parameter is left as the caller passed it
                // and is not reset.
                if (UIDEnable)
                {
                    // Index 8 gives the UID length. A value of 12 fills indices 9 to 20, the last
                    // byte of the 21-byte response.
                    byte UIDLength = RespPayload[8];
                    UID = new byte[UIDLength];
                    for (int i = 0; i < UIDLength; i++)
                        UID[i] = RespPayload[i + 9];
                }
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// EM4325_SendSPI<b />
        /// Returns the Data received by the slave device
        /// </summary>
        protected internal byte[] EM4325_SendSPI(string Source, CAENRFIDTag Tag, byte SPIConfig, byte[] SPICmd, int SlaveSPILength)
        {
            // Forwards to do_EM4325_SendSPI without a password, so the nullable parameter stays
            // null.
            return do_EM4325_SendSPI(Source, Tag, SPIConfig, SPICmd, SlaveSPILength);
        }

        /// <summary>
        /// EM4325_SendSPI<b />
        /// Returns the Data received by the slave device
        /// </summary>
        protected internal byte[] EM4325_SendSPI(string Source, CAENRFIDTag Tag, byte SPIConfig, byte[] SPICmd, int SlaveSPILength, int SecurePassword)
        {
            // Forwards with SecurePassword, which do_EM4325_SendSPI uses to choose the password
            // overload of CustomCMD_EPC_C1G2.
            return do_EM4325_SendSPI(Source, Tag, SPIConfig, SPICmd, SlaveSPILength, SecurePassword);
        }

        /// <summary>
        /// Builds the SendSPI payload (command length, config byte, command bytes, and an optional
        /// zero pad) and returns the raw response. A null SecurePassword selects the call without a
        /// password.
        /// </summary>
        private byte[] do_EM4325_SendSPI(string Source, CAENRFIDTag Tag, byte SPIConfig, byte[] SPICmd, int SlaveSPILength, int? SecurePassword = null)
        {
            byte[] Payload = null;
            byte[] RespPayload;
            byte SPICmdCode = (byte)CustomCommandCode.EM4325_SendSPI;
            short SPICmdPayloadLength = 0;
            short SPIRLRPayloadLength = 0;
            bool odd = false;

            try
            {
                // Two header bytes are added to the command length. A null SPICmd throws
                // NullReferenceException here, outside what the catch wraps.
                SPICmdPayloadLength = (short)(SPICmd.Length + 2);
                // An even total is padded by one byte, so the sent length is always odd. A 2-byte
                // command gives 4, padded to 5. A 3-byte command gives 5, which is sent unpadded.
                if (SPICmdPayloadLength % 2 == 0)
                {
                    SPICmdPayloadLength++;
                    odd = true;
                }
                Payload = new byte[SPICmdPayloadLength];
                if (odd)
                    Payload[SPICmdPayloadLength - 1] = 0;
                // The first byte holds the unpadded command length, not the padded payload length.
                Payload[0] = (byte)SPICmd.Length;
                Payload[1] = SPIConfig;
                SPICmd.CopyTo(Payload, 2);
                // SlaveSPILength is cast to short and used as the response length. Values above
                // 32767 do not survive the cast intact.
                SPIRLRPayloadLength = (short)SlaveSPILength;

                // The nullable password decides which CustomCMD_EPC_C1G2 overload runs. Both send
                // the same payload.
                if (SecurePassword != null)
                {
                    RespPayload = CustomCMD_EPC_C1G2(Source, Tag, SPICmdCode, SPICmdPayloadLength, Payload, SPIRLRPayloadLength, (int)SecurePassword);
                }
                else
                {
                    RespPayload = CustomCMD_EPC_C1G2(Source, Tag, SPICmdCode, SPICmdPayloadLength, Payload, SPIRLRPayloadLength);
                }

                return RespPayload;
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// EM4325_ResetAlarm<b />
        /// Reset Alarm form module
        /// </summary>
        protected internal void EM4325_ResetAlarms(string Source, CAENRFIDTag Tag, int SecurePassword)
        {
            // Sends ResetAlarms with no payload and no response. Only a secure-password form
            // exists.
            byte[] Payload = null;
            byte ResetAlarmCmdCode = (byte)CustomCommandCode.EM4325_ResetAlarms;
            short ResetAlarmCmdPayloadLength = 0;
            short ResetAlarmRLRPayloadLength = 0;

            try
            {
                // Null payload with length 0 means only the command code and SecurePassword are
                // sent.
                CustomCMD_EPC_C1G2(Source, Tag, ResetAlarmCmdCode, ResetAlarmCmdPayloadLength, Payload, ResetAlarmRLRPayloadLength, SecurePassword);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// exBroadcast Sync Command<b />
        /// Send the time reference to the sensor tags.<b />
        /// </summary>
        protected internal void ISO180006C_BroadcastSync(byte[] UTC)
        {
            // BroadcastSync passes null for both source and tag, unlike every other command here,
            // which names a specific tag.
            string Source = null;
            CAENRFIDTag Tag = null;
            byte CmdCode = (byte)CustomCommandCode.ISO180006C_BroadcastSync;

            try
            {
                short lsDataLength = 4;
                short RLRPayloadLength = 0;
                // The UTC array is sent as the payload directly. The length is fixed at 4 whatever
                // UTC's actual length is.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, UTC, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }



        //
        // IDS-SpecificCommand
        //
        /// <summary>
        /// Initialize IDS SL900A Tag Command<b />
        /// </summary>

        protected internal void IDS_SL900A_Initialize(string Source, CAENRFIDTag Tag, ushort DelayTime, ushort ApplicationData)
        {
            // Sends Initialize with a 4-byte payload: DelayTime, then ApplicationData, each as a
            // big-endian 16-bit value.
            byte[] lsData = null;
            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_Initialize;
            short lsDataLength = 4;
            short RLRPayloadLength = 0;

            lsData = new byte[lsDataLength];
            // ushort values need no masking for the high byte. DelayTime 0x1234 gives 0x12 then
            // 0x34.
            lsData[0] = (byte)(DelayTime >> 8);
            lsData[1] = (byte)(DelayTime & 0xff);
            lsData[2] = (byte)(ApplicationData >> 8);
            lsData[3] = (byte)(ApplicationData & 0xff);
            try
            {
                // No response bytes are expected.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }

        }



        /// <summary>
        /// Set Log config of IDS SL900A Tag Command<b />
        /// </summary>
        protected internal void IDS_SL900A_SetLog(string Source, CAENRFIDTag Tag, uint LogMode)
        {
            // Sends SetLog with a 4-byte payload: a zero byte followed by the low three bytes of
            // LogMode, highest first.
            byte[] lsData = null;
            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_SetLog;
            short lsDataLength = 4;
            short RLRPayloadLength = 0;

            lsData = new byte[lsDataLength];
            lsData[0] = 0;
            // The top byte of LogMode is never sent. 0x00ABCDEF and 0xFFABCDEF both produce 00,
            // AB, CD, EF.
            lsData[1] = (byte)((LogMode >> 16) & 0xff);
            lsData[2] = (byte)((LogMode >> 8) & 0xff);
            lsData[3] = (byte)(LogMode & 0xff);
            try
            {
                // The response length is 0, and the result is discarded.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Start Log of IDS SL900A Tag Command<b />
        /// </summary>
        protected internal void IDS_SL900A_StartLog(string Source, CAENRFIDTag Tag, uint StartTime)
        {
            // Sends StartLog with StartTime as a full 32-bit big-endian value. Unlike SetLog, all
            // four bytes are used.
            byte[] lsData = null;
            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_StartLog;
            short lsDataLength = 4;
            short RLRPayloadLength = 0;

            lsData = new byte[lsDataLength];
            // StartTime 0x01020304 gives bytes 01, 02, 03, 04.
            lsData[0] = (byte)((StartTime >> 24) & 0xff);
            lsData[1] = (byte)((StartTime >> 16) & 0xff);
            lsData[2] = (byte)((StartTime >> 8) & 0xff);
            lsData[3] = (byte)(StartTime & 0xff);
            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }

        }

        /// <summary>
        /// End Log of IDS SL900A Tag Command
        /// </summary>
        protected internal void IDS_SL900A_EndLog(string Source, CAENRFIDTag Tag)
        {
            // Sends EndLog with a null payload of length 0 and expects no response.
            byte[] lsData = null;
            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_EndLog;
            short lsDataLength = 0;
            short RLRPayloadLength = 0;

            try
            {
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }



        /// <summary>
        /// Get Log state of IDS SL900A Tag Command
        /// </summary>
        protected internal byte[] IDS_SL900A_GetLogState(string Source, CAENRFIDTag Tag, bool ShelfLife)
        {
            // Sends GetLogState with a 2-byte request. ShelfLife selects both the flag in the
            // second byte and the size of the result: 20 bytes when set, 9 otherwise.
            byte[] lsData = null;
            byte[] data;
            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_GetLogState;
            short lsDataLength = 2;
            short RLRPayloadLength;

            lsData = new byte[lsDataLength];

            // The flag value and the result length must change together. The copy below takes
            // exactly data.Length bytes from the response.
            if (ShelfLife)
            {
                lsData[0] = 0;
                lsData[1] = 1;
                RLRPayloadLength = 20;
                data = new byte[20];
            }
            else
            {
                lsData[0] = 0;
                lsData[1] = 0;
                RLRPayloadLength = 9;
                data = new byte[9];
            }
            try
            {
                // Copies the first data.Length bytes into a new array. A response shorter than 20
                // or 9 bytes makes Array.Copy throw ArgumentException, which is not wrapped.
                Array.Copy(CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength), 0, data, 0, data.Length);
                return data;
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }


        }


        /// <summary>
        /// Get Temprerature or Battery of IDS SL900A Tag Command
        /// </summary>
        protected internal byte[] IDS_SL900A_GetSensorValue(string Source, CAENRFIDTag Tag, byte SensorType)
        {
            // Sends GetSensorValue with a zero byte and SensorType, and returns the 2-byte
            // response as received.
            byte[] lsData = null;

            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_GetSensorValue;
            short lsDataLength = 2;
            short RLRPayloadLength = 2;

            IDSTagData TagData = new IDSTagData();

            lsData = new byte[lsDataLength];

            lsData[0] = 0;
            // SensorType is forwarded unchecked in the second byte.
            lsData[1] = SensorType;
            try
            {
                // Returns the array from CustomCMD_EPC_C1G2 directly.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, lsData, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }


        /// <summary>
        /// Set Log Limits of IDS SL900A Tag Command
        /// </summary>
        protected internal void IDS_SL900A_SetLogLimits(string Source, CAENRFIDTag Tag, byte[] LogLimits)
        {
            // Sends SetLogLimits with the caller's 5-byte array as the payload, after checking its
            // length.
            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_SetLogLimits;
            short lsDataLength = 5;
            short RLRPayloadLength = 0;

            // The length check runs before the try, so this exception reaches the caller directly
            // rather than being rewrapped. A null LogLimits throws NullReferenceException here.
            if (LogLimits.Length != 5)
                throw new CAENRFIDException("Invalid LogLimits Length");

            try
            {
                // LogLimits is passed as given, so its byte order is the caller's responsibility.
                CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, LogLimits, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }




        /// <summary>
        /// Get Measurement Setup IDS SL900A Tag Command
        /// </summary>
        protected internal byte[] IDS_SL900A_GetMeasurementSetup(string Source, CAENRFIDTag Tag)
        {
            // Sends GetMeasurementSetup with no payload and returns a 16-byte response.
            byte CmdCode = (byte)CustomCommandCode.IDS_SL900A_GetMeasurementSetup;
            short lsDataLength = 0x0000;
            short RLRPayloadLength = 0x10;
            try
            {
                // Passing null with length 0 sends only the command code. The response array is
                // returned unchanged.
                return CustomCMD_EPC_C1G2(Source, Tag, CmdCode, lsDataLength, null, RLRPayloadLength);
            }
            catch (CAENRFIDException ex)
            {
                throw new CAENRFIDException(ex.ToString());
            }
        }



    }
}
