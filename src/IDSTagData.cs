/*
 * Mutable holder for a reading: an ADError flag, a range limit and a sensor value. They start as
 * false, 0 and 0, and each is exposed through a plain get/set property.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
    public class IDSTagData
    {
        private bool ADError_i;
        private UInt32 RangeLimit_i;
        private UInt32 SensorValue_i;

        public IDSTagData()
        {
            ADError_i = false;
            RangeLimit_i = 0;
            SensorValue_i = 0;
        }

        public bool ADError
        {
            get { return ADError_i; }
            set { ADError_i = value; }
        }

        public UInt32 RangeLimit
        {
            get { return RangeLimit_i; }
            set { RangeLimit_i = value; }
        }

        public UInt32 SensorValue
        {
            get { return SensorValue_i; }
            set { SensorValue_i = value; }
        }
    }
}
