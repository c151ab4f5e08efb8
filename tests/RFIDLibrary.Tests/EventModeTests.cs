using System.Collections.Concurrent;
using System.Collections.Generic;
using com.renvolor.RFIDLibrary;
using Xunit;

namespace RFIDLibrary.Tests
{
    public class EventModeTests : ReaderTest
    {
        [Fact]
        public void TriggerAndPowerPressesReachTheHandler()
        {
            // The queue lets the test wait up to five seconds for each event value the handler
            // receives.
            BlockingCollection<CAENRFIDReaderEventType> events = new BlockingCollection<CAENRFIDReaderEventType>();
            Reader.CAENRFIDEventModeNotification += (sender, e) => events.Add(e.GetEventValue());
            Reader.SetEventMode(new HashSet<CAENRFIDReaderEventMode>
            {
                CAENRFIDReaderEventMode.EVTMODE_TRIGGER_EVENT, CAENRFIDReaderEventMode.EVTMODE_POWER_EVENT
            });

            CAENRFIDReaderEventType received;
            StandIn.PressTrigger();
            Assert.True(events.TryTake(out received, 5000));
            Assert.Equal(CAENRFIDReaderEventType.EVT_TYPE_TRIGGER_BUTTON_PRESSED, received);
            // Replies go on working between event records.
            Assert.Equal(1, Source.GetReadCycle());
            StandIn.PressPower();
            Assert.True(events.TryTake(out received, 5000));
            Assert.Equal(CAENRFIDReaderEventType.EVT_TYPE_POWER_BUTTON_PRESSED, received);
            Assert.Equal(2, Source.InventoryTag().Length);
        }
    }
}
