/*
 * Checks EPC C1G2 tag memory commands on Source_0's two tags: reads, writes and block writes, EPC
 * reprogramming, locks, block permalock and kill. Each tag is reached either as a tag from an
 * inventory or through a mask on bank 1. Banks follow Gen2 numbering: 0 reserved, 1 EPC, 2 TID, 3
 * user. tags[1] holds AccessPassword at offset 4 of bank 0 and needs it for protected operations,
 * while tags[0] needs none. Each test starts with both tags unchanged.
 */
using System.Linq;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;

namespace RFIDLibrary.Tests
{
    public class TagMemoryTests : ReaderTest
    {
        /// <summary>
        /// This value is read back from tags[1] at offset 4 of bank 0 below, so it is that tag's
        /// access password.
        /// </summary>
        private const int AccessPassword = 0x12345678;
        // Gen2 lock payload: lock the user bank (mask bits 11-10, action bits 1-0 = 10).
        private const int LockUser = 0x00C02;

        /// <summary>
        /// Each call runs a new inventory; the tests rely on tags[0] and tags[1] coming back in the
        /// same order every time.
        /// </summary>
        private CAENRFIDTag[] Tags()
        {
            return Source.InventoryTag();
        }

        [Fact]
        public void ReadsByTagByMaskAndWithPassword()
        {
            CAENRFIDTag[] tags = Tags();
            Assert.Equal(StandInReader.Hex("E2801105"), Source.ReadTagData_EPC_C1G2(tags[0], 2, 0, 4));
            // The second tag selected by the last byte of its EPC; its TID from byte 8.
            Assert.Equal(StandInReader.Hex("00020304"), Source.ReadTagData_EPC_C1G2(1, 88, 8, new byte[] { 0x02 }, 2, 8, 4));
            // Both ways of naming tags[1] read its access password from the reserved bank when
            // given that password.
            Assert.Equal(StandInReader.Hex("12345678"), Source.ReadTagData_EPC_C1G2(tags[1], 0, 4, 4, AccessPassword));
            Assert.Equal(StandInReader.Hex("12345678"), Source.ReadTagData_EPC_C1G2(1, 88, 8, new byte[] { 0x02 }, 0, 4, 4, AccessPassword));
        }

        [Fact]
        public void WritesChangeWhatLaterReadsAndInventoriesReturn()
        {
            CAENRFIDTag[] tags = Tags();
            Source.WriteTagData_EPC_C1G2(tags[0], 3, 0, 2, new byte[] { 0x11, 0x22 });
            Source.WriteTagData_EPC_C1G2(tags[1], 3, 2, 2, new byte[] { 0x33, 0x44 }, AccessPassword);
            Source.WriteTagData_EPC_C1G2(1, 88, 8, new byte[] { 0x01 }, 3, 4, 2, new byte[] { 0x55, 0x66 });
            Source.WriteTagData_EPC_C1G2(1, 88, 8, new byte[] { 0x02 }, 3, 6, 2, new byte[] { 0x77, 0x88 }, AccessPassword);
            Source.BlockWriteTagData_EPC_C1G2(tags[0], 3, 8, 4, 2, new byte[] { 0x99, 0xAA });
            Source.BlockWriteTagData_EPC_C1G2(tags[1], 3, 8, 4, 2, new byte[] { 0xBB, 0xCC }, AccessPassword);
            // Offsets count bytes. tags[0] got 1122 at 0, 5566 at 4 and 99AA at 8, with zeros
            // between; tags[1] got 3344 at 2, 7788 at 6 and BBCC at 8.
            Assert.Equal(StandInReader.Hex("1122000055660000" + "99AA0000"), Source.ReadTagData_EPC_C1G2(tags[0], 3, 0, 12));
            Assert.Equal(StandInReader.Hex("0000334400007788" + "BBCC0000"), Source.ReadTagData_EPC_C1G2(tags[1], 3, 0, 12));

            // A new EPC written into the EPC bank is what the next inventory reports.
            Source.WriteTagData_EPC_C1G2(tags[0], 1, 14, 2, new byte[] { 0x00, 0x09 });
            // Two bytes at offset 14 of bank 1 replace the EPC's last two bytes, so tags[0] now
            // ends in 0009.
            Assert.Equal(StandInReader.Hex("300833B2DDD9014000000009"), Tags()[0].GetId());
        }

        [Fact]
        public void ProgramIdGivesTheTagANewEpc()
        {
            CAENRFIDLogicalSource source1 = Reader.GetSource("Source_1");
            byte[] epc = StandInReader.Hex("AABBCCDDEEFF001122334455");
            // Source_1 sees a single tag; the length passed with each new EPC is its byte count,
            // 12 here and 8 below.
            source1.ProgramID_EPC_C1G2(new CAENRFIDTag(epc, 12, source1), 0x21);
            Assert.Equal(epc, Assert.Single(source1.InventoryTag()).GetId());

            byte[] shorter = StandInReader.Hex("0102030405060708");
            source1.BlockProgramID_EPC_C1G2(new CAENRFIDTag(shorter, 8, source1), 0, 2);
            CAENRFIDTag tag = Assert.Single(source1.InventoryTag());
            Assert.Equal(shorter, tag.GetId());
            source1.ProgramID_EPC_C1G2(tag, 0x21, 0);
            source1.BlockProgramID_EPC_C1G2(tag, 0x21, 2, 0);
            Assert.Equal(StandInReader.Hex("2021"), source1.ReadTagData_EPC_C1G2(tag, 1, 2, 2));
        }

        [Fact]
        public void LockedBankRefusesWritesWithoutTheAccessPassword()
        {
            CAENRFIDTag tag = Tags()[1];
            Source.LockTag_EPC_C1G2(tag, LockUser, AccessPassword);
            CAENRFIDException error = Assert.Throws<CAENRFIDException>(
                () => Source.WriteTagData_EPC_C1G2(tag, 3, 0, 2, new byte[] { 1, 2 }));
            Assert.Contains("Tag Locked Error", error.Message);
            Source.WriteTagData_EPC_C1G2(tag, 3, 0, 2, new byte[] { 1, 2 }, AccessPassword);

            // The factory-locked TID refuses every write.
            Assert.Throws<CAENRFIDException>(() => Source.WriteTagData_EPC_C1G2(tag, 2, 0, 2, new byte[] { 1, 2 }, AccessPassword));
        }

        [Fact]
        public void LockByMaskAndWithoutPasswordNeedAnOpenTag()
        {
            // The mask 0x01 picks tags[0], which is locked without a password; 0x02 picks tags[1],
            // which needs AccessPassword.
            Source.LockTag_EPC_C1G2(1, 88, 8, new byte[] { 0x01 }, LockUser);
            Source.LockTag_EPC_C1G2(1, 88, 8, new byte[] { 0x02 }, LockUser, AccessPassword);
            CAENRFIDTag[] tags = Tags();
            Assert.Throws<CAENRFIDException>(() => Source.WriteTagData_EPC_C1G2(tags[1], 3, 0, 2, new byte[] { 1, 2 }));
            // Without the password the second tag is not secured and takes no lock.
            Assert.Throws<CAENRFIDException>(() => Source.LockTag_EPC_C1G2(tags[1], LockUser));
            // tags[0] takes a zero lock payload without a password.
            Source.LockTag_EPC_C1G2(tags[0], 0);
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            CAENRFIDTag tag = Tags()[1];
            CAENRFIDException error = Assert.Throws<CAENRFIDException>(() => Source.ReadTagData_EPC_C1G2(tag, 3, 0, 2, 0x0BADBAD0));
            Assert.Contains("Insufficient Privileges", error.Message);
            Assert.Throws<CAENRFIDException>(() => Source.KillTag_EPC_C1G2(tag, 0x0BADBAD0));
            // Neither refused call removed a tag.
            Assert.Equal(2, Tags().Length);
        }

        [Fact]
        public void BlockPermalockIsReadBackAndBlocksWrites()
        {
            CAENRFIDTag tag = Tags()[0];
            // The mask 0x4000 leaves the first bit clear and sets the second, so the block holding
            // offset 2 is locked and the one holding offset 0 stays writable.
            Source.LockBlockPermaLock_EPC_C1G2(tag, 3, 0, 1, new byte[] { 0x40, 0x00 }, 0);
            Assert.Equal(new byte[] { 0x40, 0x00 }, Source.ReadBLockPermalock_EPC_C1G2(tag, 3, 0, 1, 0));
            Assert.Throws<CAENRFIDException>(() => Source.WriteTagData_EPC_C1G2(tag, 3, 2, 2, new byte[] { 1, 2 }));
            Source.WriteTagData_EPC_C1G2(tag, 3, 0, 2, new byte[] { 1, 2 });
        }

        [Fact]
        public void AKilledTagIsGoneFromTheNextInventory()
        {
            CAENRFIDTag tag = Tags()[0];
            Source.KillTag_EPC_C1G2(tag, 0x11111111);
            Assert.Equal(StandInReader.Hex("300833B2DDD9014000000002"), Assert.Single(Tags()).GetId());
            CAENRFIDException error = Assert.Throws<CAENRFIDException>(() => Source.ReadTagData_EPC_C1G2(tag, 2, 0, 4));
            Assert.Contains("Tag not present", error.Message);

            Source.KillTag_EPC_C1G2(1, 88, 8, new byte[] { 0x02 }, 0x22222222);
            // With both tags killed, the inventory returns null rather than an empty array.
            Assert.Null(Tags());
        }
    }
}
