using System;

namespace com.renvolor.RFIDLibrary
{
    /// <summary>
    /// Kept only for compatibility; order matters because values are implicit, READCYCLE_MODE 0
    /// through NOEVENT_MODE 2.
    /// </summary>
    [Obsolete("This enum is obsolete. No longer support")]
    public enum CAENRFIDEventMode
    {
        /**
         * Notify event at the end of an inventory cycle.
         */
        READCYCLE_MODE,
        /**
         * Notify event after a specific time, still in the reading phase.
         */
        TIME_MODE,
        /**
         * No notification event generated.
         */
        NOEVENT_MODE
    }
}
