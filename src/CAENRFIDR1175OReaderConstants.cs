/*
 * Lists charge types as integer codes 0 to 5: one for the reader itself, one default, and high and
 * low variants for Android and iOS devices.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDR1175OReaderConstants
    {
        CHARGETYPE_R1175O = 0,
        CHARGETYPE_DEV_DEFAULT = 1,
        CHARGETYPE_DEV_ANDROID_HIGH = 2,
        CHARGETYPE_DEV_ANDROID_LOW = 3,
        CHARGETYPE_DEV_IOS_HIGH = 4,
        CHARGETYPE_DEV_IOS_LOW = 5
    }
}
