/*
 * Rates a read point as bad, good or poor; good is 1 and poor is 2, so the values do not follow
 * quality order.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDReadPointStatus
    {
        STATUS_BAD = 0,
        STATUS_GOOD = 1,
        STATUS_POOR = 2
    }
}
