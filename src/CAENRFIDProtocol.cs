/*
 * Gives each tag air protocol a fixed integer code from 0 to 7, with 7 marking an undefined
 * protocol.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDProtocol
    {
        CAENRFID_ISO18000_6b = 0,
        CAENRFID_EPC119 = 1,
        CAENRFID_EPC_C1G1 = 2,
        CAENRFID_KEEP_ALIVE = 3,
        CAENRFID_EPC_C1G2 = 4,
        CAENRFID_MULTYPROTOCOL = 5,
        CAENRFID_BARCODE = 6,
        CAENRFID_AIR_PROTOCOL_UNDEFINED = 7
    }
}
