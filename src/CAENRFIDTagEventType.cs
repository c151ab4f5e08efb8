/*
 * Brings in System for the Obsolete attribute placed on the tag event kinds.
 */
using System;


namespace com.renvolor.RFIDLibrary{
    /// <summary>
    /// Marked obsolete, so any use compiles with a warning; the members take implicit values 0
    /// through 3.
    /// </summary>
    [Obsolete("This enum is obsolete.It's supported for retro-compatibility")]
    public enum CAENRFIDTagEventType
    {
        TAG_GLIMPSED,
        TAG_OBSERVED,
        TAG_LOST,
        TAG_UNKNOWN
    }
}
