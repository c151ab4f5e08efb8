/*
 * Chooses which reader events are reported, using values that combine like bit flags.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDReaderEventMode
    {
        EVTMODE_NO_EVENT = 2,
        EVTMODE_TRIGGER_EVENT = 4,
        EVTMODE_POWER_EVENT = 8,
        /// <summary>
        /// 12 is the trigger value 4 plus the power value 8.
        /// </summary>
        EVTMODE_TRIGGER_POWER_EVENT = 12
    }
}
