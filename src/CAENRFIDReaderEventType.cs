/*
 * Codes the kind of event a reader reports, from a no-op at 0 to trigger and power button presses.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDReaderEventType
    {
        EVT_TYPE_NOP = 0,
        EVT_TYPE_TRIGGER_BUTTON_PRESSED = 8,
        EVT_TYPE_POWER_BUTTON_PRESSED = 10,
        /// <summary>
        /// An undefined event uses a large value far outside the range of the others.
        /// </summary>
        EVT_TYPE_UNDEF = 16514043
    }
}
