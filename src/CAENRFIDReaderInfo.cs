/*
 * Holds a reader's model and serial number, set once through an internal constructor and readable
 * only through two getters; there are no setters.
 */
using System;
namespace com.renvolor.RFIDLibrary
{
    public class CAENRFIDReaderInfo
    {
        private String Model;
        private String SerialNumber;

        protected internal CAENRFIDReaderInfo(String model, String serial)
        {
            this.Model = model;
            this.SerialNumber = serial;
        }

        public String GetModel()
        {
            return this.Model;
        }
        public String GetSerialNumber()
        {
            return this.SerialNumber;
        }
    }
}
