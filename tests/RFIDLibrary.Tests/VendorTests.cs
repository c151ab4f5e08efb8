/*
 * Checks vendor-specific tag commands through the library. Untraceable, Authenticate and custom
 * commands run on Source_0, and NXP UCODE8 commands and brand identifiers on Source_2. Hitachi,
 * Fujitsu, EM4325, SL900A, Magnus and ORIDAO commands are covered as well. Many methods have
 * overloads with and without a trailing password argument, and the tests call both. Results are
 * often checked with ordinary ReadTagData_EPC_C1G2 reads, which count in bytes. Tag(1) is the tag
 * that needs AccessPassword.
 */
using System.Collections.Concurrent;
using System.Linq;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;

namespace RFIDLibrary.Tests
{
    public class VendorTests : ReaderTest
    {
        private const int AccessPassword = 0x12345678;

        /// <summary>
        /// Each call runs a new inventory and picks the tag at that position, so a tag changed by a
        /// command is seen as it is now.
        /// </summary>
        private CAENRFIDTag Tag(int index = 0)
        {
            return Source.InventoryTag()[index];
        }

        [Fact]
        public void UntraceableHidesPartOfTheEpc()
        {
            CAENRFIDTag tag = Tag(1);
            Source.Untraceable_EPC_C1G2(tag, false, true, 0, false, 0, 4, AccessPassword);
            // The next inventory reports only the first 8 of the tag's 12 EPC bytes.
            Assert.Equal(StandInReader.Hex("300833B2DDD90140"), Tag(1).GetId());
        }

        [Fact]
        public void AuthenticateAnswersTheChallenge()
        {
            byte[] challenge = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            byte[] first = Source.Authenticate_EPC_C1G2(Tag(), true, false, (char)1, challenge, 16, 0);
            byte[] again = Source.Authenticate_EPC_C1G2(Tag(), true, false, (char)1, challenge, 16, 0);
            challenge[0] = 0x99;
            byte[] other = Source.Authenticate_EPC_C1G2(Tag(), true, false, (char)1, challenge, 8, 0);
            Assert.Equal(16, first.Length);
            // The same challenge gives the same 16-byte answer. Changing the challenge's first
            // byte and asking for 8 bytes gives something other than the first 8 bytes of the
            // earlier answer.
            Assert.Equal(first, again);
            Assert.Equal(8, other.Length);
            Assert.NotEqual(first.Take(8), other);
        }

        [Fact]
        public void CustomCommandReturnsWhatTheLibraryAsksFor()
        {
            // Sub-command 19 answers with a length byte and the tag's UID.
            byte[] answer = Source.CustomCommand_EPC_C1G2(Tag(), 19, 0, null, 13);
            // Thirteen bytes are asked for: the length byte 12 plus the twelve UID bytes.
            Assert.Equal(new byte[] { 12 }.Concat(StandInReader.Hex("E2801105200074A500010203")), answer);
            // Sub-command 6 with two data bytes and an expected length of 0 answers with nothing.
            Assert.Empty(Source.CustomCommand_EPC_C1G2(Tag(1), 6, 2, new byte[] { 0, 1 }, 0, AccessPassword));
        }

        [Fact]
        public void NxpCommandsAndTheBrandIdentifier()
        {
            CAENRFIDLogicalSource source2 = Reader.GetSource("Source_2");
            // Source_2 sees one UCODE8 tag, whose brand identifier comes back apart from its
            // 12-byte EPC.
            CAENRFIDTag_NXP_UCODE8 ucode8 = Assert.Single(source2.NXP_InventoryWithBrandIdentifier());
            Assert.Equal(StandInReader.Hex("8E21"), ucode8.getBrandIdentifier());
            Assert.Equal(StandInReader.Hex("E2806894000040001234ABCD"), ucode8.GetId());
            // Without the brand identifier the inventory reports the EPC alone.
            CAENRFIDTag tag = Assert.Single(source2.InventoryTag());
            Assert.Equal(12, tag.GetLength());
            source2.NXP_EnableBrandIdentifier(true);
            // With the brand identifier enabled, it can also be taken from an ordinary inventory's
            // tags.
            CAENRFIDTag_NXP_UCODE8 fromTags = Assert.Single(source2.BrandIdentifierFromTags(source2.InventoryTag()));
            Assert.Equal(StandInReader.Hex("8E21"), fromTags.getBrandIdentifier());
            BlockingCollection<CAENRFIDNotify[]> notifications = new BlockingCollection<CAENRFIDNotify[]>();
#pragma warning disable 0618
            // The handler runs off the test thread; the blocking collection hands each
            // notification array over, and null events are skipped.
            Reader.CAENRFIDEvent += (sender, e) => { if (e != null) notifications.Add(e.Data); };
#pragma warning restore 0618
            ulong flags = (ulong)(CAENRFIDLogicalSource.InventoryFlag.FRAMED | CAENRFIDLogicalSource.InventoryFlag.CONTINUOUS);
            Assert.True(source2.EventInventoryTag(new byte[0], 0, 0, flags));
            CAENRFIDNotify[] notified;
            Assert.True(notifications.TryTake(out notified, 5000));
            // The continuous inventory is stopped once one notification has arrived, before the
            // remaining NXP commands go out.
            Reader.InventoryAbort();
            CAENRFIDTag_NXP_UCODE8 fromNotifications = Assert.Single(source2.BrandIdentifierFromNotifications(notified));
            Assert.Equal(StandInReader.Hex("8E21"), fromNotifications.getBrandIdentifier());
            Assert.Equal("Source_2", fromNotifications.getTagSource());
            source2.NXP_EnableBrandIdentifier(false);

            source2.NXP_ChangeEAS(tag, true, 0);
            // After ChangeEAS with true, the alarm answer is the first 8 bytes of the tag's ID.
            Assert.Equal(tag.GetId().Take(8), source2.NXP_EAS_Alarm());
            source2.NXP_ReadProtect(tag);
            source2.NXP_ReadProtect(tag, 0);
            source2.NXP_ResetReadProtect(tag, 0);
            source2.NXP_ChangeConfig(tag, 0x0010);
            source2.NXP_ChangeConfig(tag, 0x0010, 0);
#pragma warning disable 0618
            source2.NXP_Calibrate(tag);
            source2.NXP_Calibrate(tag, 0);
#pragma warning restore 0618
        }

        [Fact]
        public void HitachiCommands()
        {
            CAENRFIDTag tag = Tag();
            Source.Hitachi_WriteMultipleWords(tag, 3, 1, 4, new byte[] { 1, 2, 3, 4 });
            Source.Hitachi_WriteMultipleWords(Tag(1), 3, 1, 2, new byte[] { 5, 6 }, AccessPassword);
            // Address 1 of the Hitachi write lands at byte offset 2 of the read, so the write
            // counts in two-byte words.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, Source.ReadTagData_EPC_C1G2(tag, 3, 2, 4));
            byte[] info = Source.Hitachi_GetSystemInformation(tag);
            // System information is the tag's 12-byte UID followed by four more bytes, the same
            // with the password overload.
            Assert.Equal(StandInReader.Hex("E2801105200074A500010203" + "00000102"), info);
            Assert.Equal(info, Source.Hitachi_GetSystemInformation(tag, 0));
            Source.Hitachi_ReadLock(tag, 0x0102);
            Source.Hitachi_ReadLock(tag, 0x0102, 0);
            Source.Hitachi_BlockLock(tag, 1, 0, 1);
            Source.Hitachi_BlockLock(Tag(1), 1, AccessPassword, 1, AccessPassword);
            Source.Hitachi_BlockReadLock(tag, 1, 0, 1);
            Source.Hitachi_BlockReadLock(tag, 1, 0, 1, 0);
            Source.Hitachi_SetAttenuate(tag, 0x08, false, 0);
            Source.Hitachi_SetAttenuate(tag, 0x14, true);
            // After the call with true, a further SetAttenuate is refused with Tag Locked.
            Assert.Contains("Tag Locked", Assert.Throws<CAENRFIDException>(() => Source.Hitachi_SetAttenuate(tag, 0, false)).Message);
        }

        [Fact]
        public void FujitsuCommands()
        {
            CAENRFIDTag tag = Tag();
            // The return value counts the bytes written; word address 2 is byte offset 4, where
            // the read finds 9 8 7 6.
            Assert.Equal(4, Source.Fujitsu_BurstWrite(tag, 3, 2, 4, new byte[] { 9, 8, 7, 6 }));
            Assert.Equal(new byte[] { 9, 8, 7, 6 }, Source.ReadTagData_EPC_C1G2(tag, 3, 4, 4));
            Assert.Equal(2, Source.Fujitsu_BurstErase(tag, 3, 2, 2, 0));
            // Erasing 2 bytes from word 2 zeros bytes 4 and 5, leaving 7 and 6.
            Assert.Equal(new byte[] { 0, 0, 7, 6 }, Source.ReadTagData_EPC_C1G2(tag, 3, 4, 4));
            Assert.Equal(3, Source.Fujitsu_BurstWrite(Tag(1), 3, 0, 3, new byte[] { 1, 2, 3 }, AccessPassword));
            Assert.Equal(1, Source.Fujitsu_BurstErase(Tag(1), 3, 0, 1));

            Source.Fujitsu_ChgBlockLock(tag, 2, 0x0000A5A5, 0);
            Assert.Equal(new byte[] { 0xA5, 0xA5 }, Source.Fujitsu_ReadBlockLock(tag, 2));
            Source.Fujitsu_ChgBlockGroupPassword(tag, 2, 0x0BADF00D, 0);
            // Once the block group has the password 0x0BADF00D, changing its lock needs that
            // password; the later call sets it back to 0.
            Assert.Throws<CAENRFIDException>(() => Source.Fujitsu_ChgBlockLock(tag, 2, 0x5A5A, 0));
            Source.Fujitsu_ChgBlockLock(tag, 2, 0x5A5A, 0x0BADF00D, 0);
            Assert.Equal(new byte[] { 0x5A, 0x5A }, Source.Fujitsu_ReadBlockLock(tag, 2, 0));
            Source.Fujitsu_ChgBlockGroupPassword(tag, 2, 0, 0x0BADF00D, 0);
            Source.Fujitsu_Refresh(tag, 1);
            Source.Fujitsu_Refresh(tag, 1, 0);
            Source.Fujitsu_ChgWordLock(tag, 3, 1, 1, 0);
            Source.Fujitsu_ChgWordLock(Tag(1), 3, 1, 1, AccessPassword, AccessPassword);
        }

        [Fact]
        public void Em4325CommandsAndBroadcastSync()
        {
            CAENRFIDTag tag = Tag();
            Assert.Equal(StandInReader.Hex("E2801105200074A500010203"), Source.EM4325_GetUID(tag));
            Assert.Equal(StandInReader.Hex("E2801105200074A500010203"), Source.EM4325_GetUID(tag, 0));

            Source.ISO180006C_BroadcastSync(new byte[] { 0x00, 0x12, 0x34, 0x56 });
            byte[] uid = null, sensor = null, utc = null;
            Source.EM4325_GetSensorData(tag, true, ref uid, true, ref sensor, ref utc);
            // 21.5 °C in quarter degrees from -40 °C is 246 (0x0F6); the clock counts on from the
            // sync.
            Assert.Equal(new byte[] { 0x00, 0x00, 0x00, 0xF6 }, sensor);
            // The clock may have counted up to two past the synced 0x00123456 by the time it is
            // read.
            Assert.InRange(utc[0] << 24 | utc[1] << 16 | utc[2] << 8 | utc[3], 0x00123456, 0x00123458);
            Assert.Equal(StandInReader.Hex("E2801105200074A500010203"), uid);

            // The answer has the requested length: for 5 it is the three sent bytes padded with
            // two zeros, and for 1 only the first byte.
            Assert.Equal(new byte[] { 0xA1, 0xB2, 0xC3, 0, 0 }, Source.EM4325_SendSPI(tag, 0x01, new byte[] { 0xA1, 0xB2, 0xC3 }, 5));
            Assert.Equal(new byte[] { 0xA1 }, Source.EM4325_SendSPI(tag, 0x01, new byte[] { 0xA1, 0xB2 }, 1, 0));
            Source.EM4325_ResetAlarms(tag, 0);
        }

        [Fact]
        public void Sl900aCommands()
        {
            CAENRFIDTag tag = Tag();
            IDSTagData temperature = Source.SL900A_GetSensorValue(tag, 0);
            // Sensor 0 gives 246 and sensor 1 gives 750, which the battery level repeats as
            // 0x02EE.
            Assert.Equal(246u, temperature.SensorValue);
            Assert.Equal(750u, Source.SL900A_GetSensorValue(tag, 1).SensorValue);
            Assert.Equal(new byte[] { 0x02, 0xEE }, Source.SL900A_GetBatteryLevel(tag, true));

            Source.SL900A_Initialize(tag, 0x0102, 0x0304);
            Source.SL900A_SetLogMode(tag, 0x050607);
            Source.SL900A_SetLogLimits(tag, new byte[] { 1, 2, 3, 4, 5 });
            Source.SL900A_StartLog(tag, 0x0A0B0C0D);
            // While logging, the state is the five limit bytes, then 0x80, then the start time's
            // last three bytes.
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 0x80, 0x0B, 0x0C, 0x0D }, Source.SL900A_GetLogState(tag, false));
            Source.SL900A_EndLog(tag);
            Assert.Equal(20, Source.SL900A_GetLogState(tag, true).Length);
            // After EndLog the full state is 20 bytes, and the byte that held 0x80 while logging
            // is 0.
            Assert.Equal(0, Source.SL900A_GetLogState(tag, true)[5]);
            // The setup joins, in this order, the start time, the log limits, the log mode and the
            // two Initialize values.
            Assert.Equal(StandInReader.Hex("0A0B0C0D" + "0102030405" + "050607" + "01020304"), Source.SL900A_GetMeasurementSetup(tag));
            Assert.Equal(StandInReader.Hex("E2801105200074A500"), Source.SL900A_GetCalibrationData(tag));

            Source.SL900A_OpenArea(tag, 1, 0);
            Source.SL900A_SetPassword(tag, 1, 0x01020304);
            // Once area 1 has a password, opening it with 0 is refused and the password that was
            // set is needed.
            Assert.Throws<CAENRFIDException>(() => Source.SL900A_OpenArea(tag, 1, 0));
            Source.SL900A_OpenArea(tag, 1, 0x01020304);
        }

        [Fact]
        public void MagnusSensors()
        {
            CAENRFIDTag tag = Tag();
            Source.WriteTagData_EPC_C1G2(tag, 3, 0, 4, new byte[] { 0xCA, 0x1B, 0x00, 0x42 });
            // The temperature answer is 00F6, then the four bytes written at the start of the user
            // bank, then zeros up to 12 bytes.
            Assert.Equal(StandInReader.Hex("00F6CA1B0042000000000000"), Source.MAGNUSS3_ReadTemperature(tag));
            Assert.Equal(StandInReader.Hex("01230030"), Source.MAGNUSS3_ReadSensor(tag));
            Assert.Equal(StandInReader.Hex("01230030"), Source.MAGNUSS2_ReadSensor(tag));
        }

        [Fact]
        public void OridaoSessionBeginsCommandsAndEnds()
        {
            CAENRFIDTag tag = Tag();
            ushort handle = Source.ORIDAO_Begin(tag);
            // The first session gets handle 0x0204; after End, the next Begin gets 0x0205, one
            // higher.
            Assert.Equal(0x0204, handle);
            Assert.Equal(new byte[] { 0xAB, 0xCD }, Source.ORIDAO_Command(tag, handle, 16, new byte[] { 0xAB, 0xCD }, 16));
            // An odd byte count, and bits that end inside a byte: the data holds just the bytes
            // they need.
            Assert.Equal(new byte[] { 1, 2, 3 }, Source.ORIDAO_Command(tag, handle, 24, new byte[] { 1, 2, 3 }, 24));
            // 12 bits take two bytes, and the second byte holds only its high half.
            Assert.Equal(new byte[] { 0xAB, 0xC0 }, Source.ORIDAO_Command(tag, handle, 12, new byte[] { 0xAB, 0xC0 }, 12));
            Source.ORIDAO_End(tag);
            // The ended session's handle is refused.
            Assert.Throws<CAENRFIDException>(() => Source.ORIDAO_Command(tag, handle, 16, new byte[] { 0xAB, 0xCD }, 16));
            Assert.Equal(0x0205, Source.ORIDAO_Begin(tag, 0));
        }
    }
}
