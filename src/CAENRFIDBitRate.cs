/*
 * Enumerates the bit-rate settings by name. Members take consecutive implicit values from 0 except
 * where a value is written, so inserting a member shifts the value of every later one.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
    public enum CAENRFIDBitRate
    {
        /// <summary>
        /// The three obsolete members hold 0, 1 and 2, not their replacements' values, which start
        /// at 3.
        /// </summary>
        [Obsolete("Replaced by DSB_ASK_FM0_TX10RX40.")]
        TX10RX40,
        [Obsolete("Replaced by DSB_ASK_FM0_TX40RX40.")]
        TX40RX40,
        [Obsolete("Replaced by DSB_ASK_FM0_TX40RX160.")]
        TX40RX160,
        DSB_ASK_FM0_TX10RX40,
        DSB_ASK_FM0_TX40RX40,
        DSB_ASK_FM0_TX40RX160,
        DSB_ASK_FM0_TX160RX400,
        /// <summary>
        /// The explicit 7 equals what implicit numbering gives after 6.
        /// </summary>
        DSB_ASK_M2_TX40RX160 = 7,
        PR_ASK_M4_TX40RX250,
        PR_ASK_M4_TX40RX300,
        PR_ASK_M2_TX40RX250,
        DSB_ASK_M4_TX40RX256,
        PR_ASK_M4_TX40RX320,
        PR_ASK_FM0_TX40RX640,
        PR_ASK_M4_TX80RX320,
        PR_ASK_M4_TX40RX256,
        DSB_ASK_M8_TX40RX256,
        PR_ASK_M2_TX133RX640,
        PR_ASK_M2_TX50RX320,
        PR_ASK_M4_TX50RX320,
        PR_ASK_M4_TX50RX250,
        PR_ASK_FM0_TX133RX640,
        PR_ASK_M2_TX66RX320,
        PR_ASK_M8_TX50RX160,
        PR_ASK_M4_TX133RX640,
        DSB_ASK_FM0_TX160RX640,
        DSB_ASK_M2_TX160RX640,
        PR_ASK_FM0_TX66RX426,
        IPX_PPM_RX256
    }
}
