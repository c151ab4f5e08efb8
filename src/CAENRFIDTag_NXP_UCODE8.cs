/*
 * Extends CAENRFIDTag for identifiers that end in a brand identifier. Two constructors split the
 * last BRAND_ID_LENGTH bytes off an existing tag or notification; the other two take the ID and
 * brand bytes already separated. It also keeps a source name, which stays "n/a" when there is no
 * logical source.
 */
using System;

namespace com.renvolor.RFIDLibrary
{
    public class CAENRFIDTag_NXP_UCODE8 : CAENRFIDTag
    {

        /// <summary>
        /// Public, static and not readonly, so any assignment changes the split length for every
        /// later construction.
        /// </summary>
        public static int BRAND_ID_LENGTH = 2;

        private byte[] _brand_ID;
        private String _source_name = "n/a";
        /// <summary>
        /// Example: a 14-byte ID of length 14 gives brand bytes 12–13 and a 12-byte ID of length
        /// 12. A length below 2 fails when allocating t_id. The base call uses tag.GetReadPoint,
        /// which throws if the source tag has no read point.
        /// </summary>
        public CAENRFIDTag_NXP_UCODE8(CAENRFIDTag tag) :
            base(tag.GetId(), tag.GetLength(), tag.GetSource(), tag.GetReadPoint())
        {
            short size = this.GetLength();

            this._brand_ID = new byte[BRAND_ID_LENGTH];
            byte[] t_id = new byte[size - BRAND_ID_LENGTH];

            Array.Copy(this.GetId(), size - BRAND_ID_LENGTH, _brand_ID, 0, BRAND_ID_LENGTH);
            Array.Copy(this.GetId(), t_id, size - BRAND_ID_LENGTH);
            this.setId(t_id);
            this.setLength((short)(size - BRAND_ID_LENGTH));
            
            if (this.GetSource() != null){
                _source_name = this.GetSource().GetName();
            }

        }
        public CAENRFIDTag_NXP_UCODE8(CAENRFIDNotify notification) :
            base(notification.getTagID(), notification.getTagLength(), null, notification.getReadPoint())
        {
            short size = this.GetLength();

            this._brand_ID = new byte[BRAND_ID_LENGTH];
            byte[] t_id = new byte[size - BRAND_ID_LENGTH];

            Array.Copy(this.GetId(), size - BRAND_ID_LENGTH, _brand_ID, 0, BRAND_ID_LENGTH);
            Array.Copy(this.GetId(), t_id, size - BRAND_ID_LENGTH);
            this.setId(t_id);
            this.setLength((short)(size - BRAND_ID_LENGTH));

            _source_name = notification.getTagSource();
        }

        public CAENRFIDTag_NXP_UCODE8(byte[] tag_id, short length, byte[] brand_id,
                CAENRFIDLogicalSource source, String read_point) :
            base(tag_id, length, source, read_point)
        {
            _brand_ID = (byte[])brand_id.Clone();
            // source must not be null here, because GetName is called on it directly.
            _source_name = source.GetName();
        }

        public CAENRFIDTag_NXP_UCODE8(byte[] tag_id, short length, byte[] brand_id,
                String source_name, String read_point) :
            base(tag_id, length, null, read_point)
        {
            _brand_ID = (byte[])brand_id.Clone();
            _source_name = source_name;
        }

        public byte[] getBrandIdentifier()
        {
            return _brand_ID;
        }

        public String getTagSource()
        {
            return _source_name;
        }

        
    }
}
