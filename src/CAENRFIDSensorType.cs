/*
 * Names sensor kinds; temperature, at 0, is the only one defined.
 */
namespace com.renvolor.RFIDLibrary{
    public enum CAENRFIDSensorType
    {
        SENSOR_TYPE_TEMPERATURE = 0
    }
}
