/*
 * Writes single bytes, byte arrays and 16- and 32-bit integers, and reads byte ranges, 16-, 32-
 * and 64-bit integers and floats. Every put and get advances one shared cursor. Numbers follow the
 * order chosen with order(), which defaults to big-endian. BitConverter works in host order, and
 * toBE or toLE swap bytes only when the host differs from the target. The same swap restores a
 * value on read. Reading back what was written needs rewind or position first, because the cursor
 * sits after the last write.
 */
using System;
namespace com.renvolor.RFIDLibrary.Data
{
    internal class ByteBuffer
    {
        /// <summary>
        /// m_byte_order starts as BIG_ENDIAN because that is the enum's zero value, so a buffer
        /// used without calling order() is big-endian.
        /// </summary>
        public enum ByteOrder
        {
            BIG_ENDIAN    = 0,
            LITTLE_ENDIAN = 1
        };

        ByteOrder m_byte_order;
        byte[] m_buffer;
        /// <summary>
        /// One cursor serves both puts and gets, and each call advances it by the number of bytes
        /// it touched.
        /// </summary>
        int m_position;

        internal ByteBuffer(int capacity) {
            m_buffer = new byte[capacity];
        }

        /// <summary>
        /// Clones the array, so later writes to the buffer never reach the caller's array and the
        /// caller's writes never reach the buffer.
        /// </summary>
        internal ByteBuffer(byte[] array)
        {
            m_buffer = (byte[])array.Clone();
        }

        private Int16 swap(Int16 value)
        {
            return (Int16)(((value << 8) & 0xFF00) | ((value >> 8) & 0x00FF));
        }

        /// <summary>
        /// Swaps each half and exchanges the halves, so 0x11223344 becomes 0x44332211. The &amp;
        /// 0xFFFF drops sign extension from a negative Int16 half before the halves are combined.
        /// </summary>
        private Int32 swap(Int32 value)
        {
            Int16 lowerToHighBytes   = swap((Int16)(value & 0xFFFF));
            Int16 higherToLowerBytes = swap((Int16)((value & 0xFFFF0000) >> 16));
            
            return (Int32)((lowerToHighBytes << 16) | (higherToLowerBytes & 0xFFFF));
        }

        private Int64 swap(Int64 value)
        {
            Int32 lowerToHighBytes   = swap((Int32)(value & 0xFFFFFFFF));
            Int32 higherToLowerBytes = swap((Int32)((value & unchecked((Int64)0xFFFFFFFF00000000)) >> 32));

            return (Int64)(((Int64)lowerToHighBytes << 32) | (higherToLowerBytes & 0xFFFFFFFF));
        }

        /// <summary>
        /// Reverses the four bytes of the float's host representation through BitConverter rather
        /// than bit arithmetic.
        /// </summary>
        private Single swap(Single value)
        {
            byte[] b = new byte[4];
            byte[] a = BitConverter.GetBytes(value);
            b[0] = a[3];
            b[1] = a[2];
            b[2] = a[1];
            b[3] = a[0];
            return BitConverter.ToSingle(b, 0);
        }

        /// <summary>
        /// toBE swaps only on a little-endian host and toLE only on a big-endian host. The get
        /// methods reuse them because a second swap undoes the first.
        /// </summary>
        private Int16 toBE(Int16 value)
        {
            if (BitConverter.IsLittleEndian)
                return swap(value);
            else
                return value;
        }

        private Int32 toBE(Int32 value)
        {
            if (BitConverter.IsLittleEndian)
                return swap(value);
            else
                return value;
        }

        private Int64 toBE(Int64 value)
        {
            if (BitConverter.IsLittleEndian)
                return swap(value);
            else
                return value;
        }

        private Single toBE(Single value)
        {
            if (BitConverter.IsLittleEndian)
                return swap(value);
            else
                return value;
        }

        private Int16 toLE(Int16 value)
        {
            if (BitConverter.IsLittleEndian)
                return value;
            else
                return swap(value);
        }

        private Int32 toLE(Int32 value)
        {
            if (BitConverter.IsLittleEndian)
                return value;
            else
                return swap(value);
        }

        private Int64 toLE(Int64 value)
        {
            if (BitConverter.IsLittleEndian)
                return value;
            else
                return swap(value);
        }

        private Single toLE(Single value)
        {
            if (BitConverter.IsLittleEndian)
                return value;
            else
                return swap(value);
        }

        /// <summary>
        /// Leaves m_buffer null, so hasArray returns false and puts, gets and capacity fail on this
        /// instance.
        /// </summary>
        public ByteBuffer() {
        }

        /// <summary>
        /// Converts to the target order first, then BitConverter writes host order. Example:
        /// big-endian 0x0102 on a little-endian host swaps to 0x0201, whose bytes come out as 01
        /// 02. Writing past capacity makes Array.Copy throw.
        /// </summary>
        public ByteBuffer putShort(Int16 value) {
            Int16 temp = 0;
            switch (m_byte_order) {
                case ByteOrder.BIG_ENDIAN:    temp = toBE(value); break;
                case ByteOrder.LITTLE_ENDIAN: temp = toLE(value); break;
            }
            byte[] converted = BitConverter.GetBytes(temp);
            Array.Copy(converted, 0, m_buffer, m_position, converted.Length);
            m_position += converted.Length;
            return this;
        }

        public ByteBuffer putInt(int value) {
            Int32 temp = 0;
            switch (m_byte_order) {
				case ByteOrder.BIG_ENDIAN:    temp = toBE(value); break;
				case ByteOrder.LITTLE_ENDIAN: temp = toLE(value); break;
			}
			byte[] converted = BitConverter.GetBytes(temp);
			Array.Copy(converted, 0, m_buffer, m_position, converted.Length);
			m_position += converted.Length;
            return this;
        }

        public ByteOrder order() {
            return m_byte_order;
        }

        public ByteBuffer order(ByteOrder bo) {
            m_byte_order = bo;
            return this;
        }

        public int position() {
            return m_position;
        }

        /// <summary>
        /// Accepts 0 through capacity inclusive; at capacity no further byte can be read or
        /// written.
        /// </summary>
        public ByteBuffer position(int newPosition) {
            if(newPosition<0 || newPosition>m_buffer.Length)
                throw new Exception("ByteBuffer: position must be >= 0 and < buffer capacity");
            m_position = newPosition;
            return this;
        }

        public static ByteBuffer allocate(int capacity) {
            return new ByteBuffer(capacity);
        }

        public bool hasArray() {
            return m_buffer != null;
        }
        
        public byte[] array() {
            if(!hasArray())
                throw new Exception("ByteBuffer: no valid backs available");
            return m_buffer;
        }

        /// <summary>
        /// Copies the array through the constructor rather than sharing it.
        /// </summary>
        public static ByteBuffer wrap(byte[] array) //@ byte[] => ByteBuffer
        {
            return new ByteBuffer(array);
        }

        public int capacity() {
            return m_buffer.Length;
        }

        /// <summary>
        /// Resets only the cursor; byte order and contents stay.
        /// </summary>
        public ByteBuffer rewind() {
            m_position = 0;
            return this;
        }

        /// <summary>
        /// Reads two bytes in host order, advances the cursor, then applies the same conversion as
        /// putShort, so a value written and read with one byte order comes back unchanged.
        /// </summary>
        public Int16 getShort() {
            Int16 temp = BitConverter.ToInt16(m_buffer, m_position);
            m_position += 2;
            switch (m_byte_order)
            {
                case ByteOrder.BIG_ENDIAN:    temp = toBE(temp); break;
                case ByteOrder.LITTLE_ENDIAN: temp = toLE(temp); break;
            }
            return temp;
        }

        public Int32 getInt() {
            Int32 temp = BitConverter.ToInt32(m_buffer, m_position);
			m_position += 4;
			switch (m_byte_order)
			{
				case ByteOrder.BIG_ENDIAN:    temp = toBE(temp); break;
				case ByteOrder.LITTLE_ENDIAN: temp = toLE(temp); break;
			}
			return temp;
        }

        public Int64 getLong() {
            Int64 temp = BitConverter.ToInt64(m_buffer, m_position);
            m_position += 8;
            switch (m_byte_order)
            {
                case ByteOrder.BIG_ENDIAN:    temp = toBE(temp); break;
                case ByteOrder.LITTLE_ENDIAN: temp = toLE(temp); break;
            }
            return temp;
        }

        public Single getFloat() {
            Single temp = BitConverter.ToSingle(m_buffer, m_position);
            m_position += 4;
            switch (m_byte_order)
            {
                case ByteOrder.BIG_ENDIAN:    temp = toBE(temp); break;
                case ByteOrder.LITTLE_ENDIAN: temp = toLE(temp); break;
            }
            return temp;
        }

        public ByteBuffer put(byte b) {
            m_buffer[m_position++] = b;
            return this;
        }

        /// <summary>
        /// Copies raw bytes with no byte-order conversion.
        /// </summary>
        public ByteBuffer put(byte[] src)
        {
            Array.Copy(src, 0, m_buffer, m_position, src.Length);
            m_position += src.Length;
            return this;
        }

        /// <summary>
        /// Copies length bytes from the cursor into dst starting at offset, then advances by
        /// length.
        /// </summary>
        public ByteBuffer get(byte[] dst, int offset, int length) 
        {
            Array.Copy(m_buffer, m_position, dst, offset, length);
            m_position += length;
            return this;
        }

    }
}
