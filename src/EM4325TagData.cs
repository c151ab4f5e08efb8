/*
 * Holds a tag's UID plus four-byte sensor-data and UTC arrays. SetSensordata and SetUTC copy into
 * the existing arrays, so longer input throws. SetUID first allocates a new UID of the given
 * length, and data must fit in it.
 */
using System;
namespace com.renvolor.RFIDLibrary
{
	internal class EM4325TagData
	{

		private byte[] UID;
		private byte[] SensorData;
		private byte[] UTC;

		public EM4325TagData(int UIDlength)
		{
			UID = new byte[UIDlength];
			SensorData = new byte[4];
			UTC = new byte[4];
		}

		public byte[] GetUID()
		{
			return UID;
		}
        public void SetUID(byte[] data, int length)
		{
            UID = new byte[length];
			data.CopyTo(UID, 0);
		}

		public byte[] GetSensorData()
		{
			return SensorData;
		}

		public void SetSensordata(byte[] data)
		{
			data.CopyTo(SensorData, 0);
		}

		public byte[] GetUTC()
		{
			return UTC;
		}

		public void SetUTC(byte[] data)
		{
			data.CopyTo(UTC, 0);
		}		
	}
}
