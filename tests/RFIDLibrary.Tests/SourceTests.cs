/*
 * Checks a logical source's own settings, each test on a freshly connected reader. Read points are
 * added and removed, each inventory and EPC C1G2 setter is read back by its getter, and a Q above
 * 15 is refused. All fifteen setters run before any getter, so a setter that overwrote another
 * setting would show in the reads.
 */
using com.renvolor.RFIDLibrary;
using Xunit;

namespace RFIDLibrary.Tests
{
    public class SourceTests : ReaderTest
    {
        [Fact]
        public void ReadPointsAreAddedCheckedAndRemoved()
        {
            // Ant2 is not among Source_0's read points at the start, so the second check sees only
            // what AddReadPoint did.
            Assert.False(Source.isReadPointPresent("Ant2"));
            Source.AddReadPoint("Ant2");
            Assert.True(Source.isReadPointPresent("Ant2"));
            Source.RemoveReadPoint("Ant2");
            Assert.False(Source.isReadPointPresent("Ant2"));
        }

        [Fact]
        public void InventorySettingsRoundTrip()
        {
            // Each setting gets its own value, such as 3, 5, 200 and 50, so a getter that returned
            // another setting's value fails its assert.
            Source.SetReadCycle(3);
            Source.SetInventoryCounts(5);
            Source.SetInventoryDwellTime(200);
            Source.SetInventoryQuietTime(50);
            Source.SetQ_EPC_C1G2(6);
            Source.SetMinQ_EPC_C1G2(2);
            Source.SetMaxQ_EPC_C1G2(9);
            Source.SetNumMinQ_EPC_C1G2(4);
            Source.SetTIDLength(8);
            Source.SetSession_EPC_C1G2(CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S2);
            Source.SetTarget_EPC_C1G2(CAENRFIDLogicalSourceConstants.EPC_C1G2_TARGET_B);
            Source.SetSelected_EPC_C1G2(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECTED_YES);
            Source.SetSelectTarget_EPC_C1G2(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TARGET_SELECTEDFLAG);
            Source.SetSelectAction_EPC_C1G2(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_ACTION_101);
            Source.SetSelectTruncate_EPC_C1G2(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TRUNCATE_TRUE);

            Assert.Equal(3, Source.GetReadCycle());
            Assert.Equal(5, Source.GetInventoryCounts());
            Assert.Equal(200, Source.GetInventoryDwellTime());
            Assert.Equal(50, Source.GetInventoryQuietTime());
            Assert.Equal(6, Source.GetQ_EPC_C1G2());
            Assert.Equal(2, Source.GetMinQ_EPC_C1G2());
            Assert.Equal(9, Source.GetMaxQ_EPC_C1G2());
            Assert.Equal(4, Source.GetNumMinQ_EPC_C1G2());
            Assert.Equal(8, Source.GetTIDLength());
            Assert.Equal(CAENRFIDLogicalSourceConstants.EPC_C1G2_SESSION_S2, Source.GetSession_EPC_C1G2());
            Assert.Equal(CAENRFIDLogicalSourceConstants.EPC_C1G2_TARGET_B, Source.GetTarget_EPC_C1G2());
            Assert.Equal(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECTED_YES, Source.GetSelected_EPC_C1G2());
            Assert.Equal(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TARGET_SELECTEDFLAG, Source.GetSelectTarget_EPC_C1G2());
            Assert.Equal(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_ACTION_101, Source.GetSelectAction_EPC_C1G2());
            Assert.Equal(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TRUNCATE_TRUE, Source.GetSelectTruncate_EPC_C1G2());
            Source.SetSelected_EPC_C1G2(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TARGET_SELECTEDFLAG);
            Assert.Equal(CAENRFIDLogicalSourceConstants.EPC_C1G2_SELECT_TARGET_SELECTEDFLAG, Source.GetSelected_EPC_C1G2());
            // Resetting the session has no assertion; the call only has to succeed.
            Source.ResetSession_EPC_C1G2();
        }

        [Fact]
        public void QOutsideZeroToFifteenIsRefusedBeforeSending()
        {
            Assert.Throws<CAENRFIDException>(() => Source.SetQ_EPC_C1G2(16));
            // Q must stay within 0 to 15: the refused 16 leaves the starting 4 in place.
            Assert.Equal(4, Source.GetQ_EPC_C1G2());
        }
    }
}
