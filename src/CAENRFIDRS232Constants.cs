/*
 * Holds serial-port parity and flow-control codes in one enum, with each group counting from 0.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDRS232Constants
    {
        CAENRS232_Parity_None = 0,
        CAENRS232_Parity_Odd = 1,
        CAENRS232_Parity_Even = 2,
        /// <summary>
        /// The groups overlap in value, so Even parity and XonXoff are both 2 and the number alone
        /// cannot tell them apart.
        /// </summary>
        CAENRFID_RS232_FlowControl_XonXoff = 2,
        CAENRFID_RS232_FlowControl_Hardware = 1,
        CAENRFID_RS232_FlowControl_None = 0
    }
}
