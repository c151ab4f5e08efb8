/*
 * Drives event inventories on the inherited reader and source. The handlers put tag events and
 * end-of-inventory events into blocking queues, so the test thread can wait for them with a
 * timeout. Each test starts a continuous inventory and takes a few tag events. It then stops the
 * inventory by abort, force abort or disconnect and checks that no more tags arrive. Most tests
 * end with a plain one-shot inventory that expects two tags, which shows the connection still
 * answers after the stream stops.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.renvolor.RFIDLibrary;
using ReaderStandIn;
using Xunit;
using Flag = com.renvolor.RFIDLibrary.CAENRFIDLogicalSource.InventoryFlag;

namespace RFIDLibrary.Tests
{
    public class EventInventoryTests : ReaderTest
    {
        /// <summary>
        /// CONTINUOUS is accepted only together with FRAMED; ContinuousWithoutFramedIsRefused
        /// checks that CONTINUOUS alone makes the call return false.
        /// </summary>
        private const ulong Continuous = (ulong)(Flag.FRAMED | Flag.CONTINUOUS);
        private readonly BlockingCollection<CAENRFIDTag> tags = new BlockingCollection<CAENRFIDTag>();
        private readonly BlockingCollection<CAENRFIDEventInventoryTagEndEventArgs> ends = new BlockingCollection<CAENRFIDEventInventoryTagEndEventArgs>();

        public EventInventoryTests()
        {
            Reader.CAENRFIDEvent += (sender, e) =>
            {
                // Event args can be null; skipping them keeps the handler from reading TagsData on
                // null.
                if (e != null)
                    foreach (CAENRFIDTag tag in e.TagsData)
                        tags.Add(tag);
            };
            Reader.CAENRFIDEventInventoryTagEndEvent += (sender, e) => ends.Add(e);
        }

        /// <summary>
        /// Waits up to five seconds for one tag event and fails the test if none comes.
        /// </summary>
        private CAENRFIDTag NextTag()
        {
            CAENRFIDTag tag;
            Assert.True(tags.TryTake(out tag, 5000), "no tag event");
            return tag;
        }

        /// <summary>
        /// Takes whatever is queued without waiting; an empty result after a pause means the stream
        /// has stopped.
        /// </summary>
        private List<CAENRFIDTag> Drain()
        {
            List<CAENRFIDTag> drained = new List<CAENRFIDTag>();
            CAENRFIDTag tag;
            while (tags.TryTake(out tag))
                drained.Add(tag);
            return drained;
        }

        [Fact]
        public void EventInventoryReportsTagsUntilAborted()
        {
            ulong flags = Continuous | (ulong)(Flag.RSSI | Flag.TID_READING | Flag.XPC | Flag.PC | Flag.PHASE | Flag.FREQUENCY);
            Assert.True(Source.EventInventoryTag(new byte[0], 0, 0, flags));
            // Only two tags answer a plain inventory, so a third event shows that the continuous
            // inventory keeps reporting repeated reads.
            List<CAENRFIDTag> seen = new List<CAENRFIDTag> { NextTag(), NextTag(), NextTag() };
            Reader.InventoryAbort();

            // Byte 11 is the last EPC byte, the only one that tells the two tags apart.
            CAENRFIDTag second = seen.First(t => t.GetId()[11] == 2);
            Assert.Equal(-510, second.GetRSSI());
            Assert.Equal(StandInReader.Hex("E2801105200074A500020304"), second.GetTID());
            Assert.Equal(StandInReader.Hex("3000"), second.GetPC());
            Assert.Equal(865700, second.GetFrequency());
            CAENRFIDEventInventoryTagEndEventArgs end;
            Assert.True(ends.TryTake(out end, 5000));
            Assert.False(end.IsError);

            // Discards events already queued, then waits 100 ms so that any late report would show
            // up in the second drain.
            Drain();
            Thread.Sleep(100);
            Assert.Empty(Drain());
            Assert.Equal(2, Source.InventoryTag().Length);
        }

        [Fact]
        public void EventInventoryRunsAgainAfterEitherAbort()
        {
            Assert.True(Source.EventInventoryTag(new byte[0], 0, 0, Continuous));
            NextTag();
            Reader.InventoryAbort();

            Assert.True(Source.EventInventoryTag(new byte[0], 0, 0, Continuous));
            NextTag();
            // ForceAbort returns true here because an inventory is running; with none running it
            // returns false, as AnAbortWithNoInventoryRunningReturns checks.
            Assert.True(Reader.ForceAbort(2000));

            Assert.True(Source.EventInventoryTag(new byte[0], 0, 0, Continuous));
            NextTag();
            Assert.True(Reader.ForceAbort(2000));
            Assert.Equal(2, Source.InventoryTag().Length);
        }

        [Fact]
        public void DisconnectStopsARunningEventInventory()
        {
            Assert.True(Source.EventInventoryTag(new byte[0], 0, 0, Continuous));
            NextTag();
            Reader.Disconnect();
            Drain();
            Thread.Sleep(100);
            Assert.Empty(Drain());
        }

        [Fact]
        public void ContinuousWithoutFramedIsRefused()
        {
            Assert.False(Source.EventInventoryTag(new byte[0], 0, 0, (ulong)Flag.CONTINUOUS));
            Assert.Equal(2, Source.InventoryTag().Length);
        }

        [Fact]
        public void AnAbortWithNoInventoryRunningReturns()
        {
            // InventoryAbort with nothing running must return without throwing, and the reader
            // must keep answering after it.
            Reader.InventoryAbort();
            Assert.False(Reader.ForceAbort(500));
            Assert.Equal(2, Source.InventoryTag().Length);
        }
    }
}
