/*
 * Each nonzero value uses its own bit, so GData can test them with bitwise AND.
 */
namespace com.renvolor.RFIDLibrary
{
    internal enum WPers
    {
        NO_PERS_ENABLED = 0,
        WP_1170E13 = 1,
        WP_1170X05 = 2,
    }
}
