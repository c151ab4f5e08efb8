using System;
using System.Linq;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;
using Flag = com.renvolor.RFIDLibrary.CAENRFIDLogicalSource.InventoryFlag;

namespace RFIDLibrary.Tests
{
    public class InventoryTests : ReaderTest
    {
        private static readonly byte[] Epc1 = StandInReader.Hex("300833B2DDD9014000000001");
        private static readonly byte[] Epc2 = StandInReader.Hex("300833B2DDD9014000000002");

        [Fact]
        public void InventoryReportsTheTagsInRangeOfTheSource()
        {
            CAENRFIDTag[] tags = Source.InventoryTag();
            Assert.Equal(new[] { Epc1, Epc2 }, tags.Select(t => t.GetId()));
            Assert.Equal("Ant0", tags[0].GetReadPoint());
            Assert.Equal(CAENRFIDProtocol.CAENRFID_EPC_C1G2, tags[0].GetType());
        }

        [Fact]
        public void FlagsAddRssiTidXpcPcPhaseAndFrequency()
        {
            ulong flags = (ulong)(Flag.RSSI | Flag.TID_READING | Flag.XPC | Flag.PC | Flag.PHASE | Flag.FREQUENCY);
            CAENRFIDTag[] tags = Source.InventoryTag(new byte[0], 0, 0, flags);
            Assert.Equal(2, tags.Length);
            Assert.Equal(-510, tags[1].GetRSSI());
            Assert.Equal(StandInReader.Hex("E2801105200074A500020304"), tags[1].GetTID());
            Assert.Equal(StandInReader.Hex("3000"), tags[1].GetPC());
            Assert.Equal(865700, tags[1].GetFrequency());
            // The phase is compared to three decimal places because the expected value is a float
            // product.
            Assert.Equal(0.087f * 0x220, tags[1].GetPhaseBegin(), 3);
        }

        [Fact]
        public void OneShotInventoryNeverAsksForAStream()
        {
            // The stream flags are given to the one-shot call, which still returns an ordinary
            // list; the plain inventory after it gets both tags, so no stream was left running.
            ulong flags = (ulong)(Flag.FRAMED | Flag.CONTINUOUS | Flag.EVENT_TRIGGER | Flag.RSSI);
            CAENRFIDTag[] tags = Source.InventoryTag(new byte[0], 0, 0, flags);
            Assert.Equal(new short[] { -480, -510 }, tags.Select(t => t.GetRSSI()));
            Assert.Equal(2, Source.InventoryTag().Length);
        }

        [Fact]
        public void CompactInventoryReportsEachTag()
        {
            ulong flags = (ulong)(Flag.COMPACT | Flag.PHASE);
            CAENRFIDTag[] tags = Source.InventoryTag(new byte[0], 0, 0, flags);
            Assert.Equal(new[] { Epc1, Epc2 }, tags.Select(t => t.GetId()));
            Assert.Equal(0.087f * 0x110, tags[1].GetPhaseEnd(), 3);
        }

        [Fact]
        public void ReadAndWriteSubCommandsRunOnEachTag()
        {
            // Writes the two bytes CA FE to user bank address 4 of every tag with password 0; a
            // result code of 0 means the write succeeded on that tag.
            InventorySubCommand write = InventorySubCommand.buildWriteSubCommand(CAENRFIDTag.MemBanks.USER, 4, new byte[] { 0xCA, 0xFE }, 0);
            CAENRFIDTag[] written = Source.InventoryTag(write);
            Assert.All(written, t => Assert.Equal(0, t.GetSubCommandResultCode()));

            // Reads the same place back; each tag must return the two bytes just written.
            InventorySubCommand read = InventorySubCommand.buildReadSubCommand(CAENRFIDTag.MemBanks.USER, 4, 1, 0);
            CAENRFIDTag[] tags = Source.InventoryTag(read);
            Assert.Equal(2, tags.Length);
            Assert.All(tags, t => Assert.Equal(new byte[] { 0xCA, 0xFE }, t.GetSubCommandData()));
        }

        [Fact]
        public void BufferKeepsTheReadsUntilCleared()
        {
            Source.InventoryTag();
            // Mask 0x02, 8 bits long, at bit 88: bit 88 starts byte 11, the last EPC byte, so only
            // Epc2 matches. That adds one read to the buffer, giving 2 + 1 = 3.
            Source.InventoryTag(new byte[] { 0x02 }, 8, 88);
            Assert.Equal(3, Source.GetBufferSize());
            Assert.Equal(new[] { Epc1, Epc2, Epc2 }, Source.GetBufferedData().Select(t => t.GetId()));
            // Called with 1 and 1, the buffer read returns a single entry, Epc2.
            Assert.Equal(Epc2, Assert.Single(Source.GetBufferedData(1, 1)).GetId());
            Source.ClearBuffer();
            Assert.Equal(0, Source.GetBufferSize());
            // After clearing, the buffer read gives null, not an empty array.
            Assert.Null(Source.GetBufferedData());
        }

        [Fact]
        public void QueryFindsATagAndQueryAckReturnsItsPcAndEpc()
        {
            Assert.True(Source.Query_EPC_C1G2());
            byte[] answer = Source.QueryAck_EPC_C1G2();
            // The answer starts with the 2-byte PC and then the 12-byte EPC of the first tag, so
            // its first 14 bytes are compared.
            Assert.Equal(StandInReader.Hex("3000").Concat(Epc1), answer.Take(14));
            // Without the Ant0 read point, the query finds no tag.
            Source.RemoveReadPoint("Ant0");
            Assert.False(Source.Query_EPC_C1G2());
        }
    }
}
