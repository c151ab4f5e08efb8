namespace com.renvolor.RFIDLibrary
{
    /// <summary>
    /// Port type enumeration
    /// </summary>
    public enum CAENRFIDPort
    {
        /** The reader is connected via RS232 port */
        CAENRFID_RS232,
        /** The reader is connected via TCP/IP (LAN or Wi-Fi) */
        CAENRFID_TCP,
        /** The reader is connected via USB port (build CDC-ACM) */
        CAENRFID_USB
    }
}
