/*
 * Numbers RF regulations, mostly by country and some by standard, with consecutive codes 0 to 28.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDRFRegulations
    {
        /// <summary>
        /// ETSI_302208 at 0 and ETSI_302208_UB at 22 are separate codes, so a value of 22 does not
        /// fall back to 0.
        /// </summary>
        ETSI_302208 = 0,
        ETSI_300220 = 1,
        FCC_US = 2,
        MALAYSIA = 3,
        JAPAN = 4,
        KOREA = 5,
        AUSTRALIA = 6,
        CHINA = 7,
        TAIWAN = 8,
        SINGAPORE = 9,
        BRAZIL = 10,
        JAPAN_STD_T106 = 11,
        JAPAN_STD_T107 = 12,
        PERU = 13,
        SOUTH_AFRICA = 14,
        CHILE = 15,
        /// <summary>
        /// JAPAN_STD_T106_L takes 16, after CHILE, rather than sitting next to the other Japan
        /// entries at 4, 11 and 12.
        /// </summary>
        JAPAN_STD_T106_L = 16,
        HONG_KONG = 17,
        INDONESIA = 18,
        ISRAEL = 19,
        RUSSIA = 20,
        NEW_ZELAND = 21,
        ETSI_302208_UB = 22,
        INDIA = 23,
        THAILAND = 24,
        URUGUAY = 25,
        VIETNAM = 26,
        PHILIPPINES = 27,
        VENEZUELA = 28
    }
}
