/*
 * Eight options: equal, not equal, greater-than and lower-than comparisons, each under a SEL_ and
 * a UNS_ prefix.
 */
namespace com.renvolor.RFIDLibrary
{
    public enum CAENRFIDSelUnselOptions
    {
        SEL_EQUAL,
        SEL_NOT_EQUAL,
        SEL_GREATER_THAN,
        SEL_LOWER_THAN,
        UNS_EQUAL,
        UNS_NOT_EQUAL,
        UNS_GREATER_THAN,
        UNS_LOWER_THAN
    }


}
