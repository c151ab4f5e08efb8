// Part of the reader stand-in (see ReaderStandIn.cs): the reader's event mode and its trigger
// and power buttons.

namespace ReaderStandIn
{
    public partial class StandInReader
    {
        // Event mode bits as the library sends them: trigger events 4, power events 8.
        private const short TriggerEvents = 4, PowerEvents = 8;
        // Event values the reader reports: trigger button 8, power button 10.
        private const int TriggerPressed = 8, PowerPressed = 10;

        private short eventMode;

        private short SetEventMode(Request request, Reply reply, Connection connection)
        {
            eventMode = request.Short(Avp.EVENTMODE);
            return Status.OK;
        }

        /// <summary>
        /// A press of the trigger button: reported to the clients when trigger events are on.
        /// </summary>
        public void PressTrigger()
        {
            SendEvent(TriggerEvents, TriggerPressed);
        }

        /// <summary>
        /// A press of the power button: reported to the clients when power events are on.
        /// </summary>
        public void PressPower()
        {
            SendEvent(PowerEvents, PowerPressed);
        }

        /// <summary>
        /// An event record between replies: 01 00, the size 10, the event type AVP code, the
        /// value.
        /// </summary>
        private void SendEvent(short modeBit, int value)
        {
            if ((eventMode & modeBit) == 0)
                return;
            byte[] record = Reply.Chunk(Avp.EVENTTYPE, value);
            record[0] = 0x01;
            lock (connections)
                foreach (Connection connection in connections)
                    connection.Send(record);
        }
    }
}
