/*
 * Encodes the fixed six-byte header that starts each RemoteAPI user record: a two-byte NextRecord
 * value, then the record type, flag, mode key and regular key bytes.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class RECORD_HEADER : IRAPIDataStructure
    {
        private const int RECORD_HEADER_Size = 6;
        

        public byte ModeKey;
        public ushort NextRecord;
        public RAPIRecordType RecordType = RAPIRecordType.REC_UNKNOWN; 
        public byte RecordFlag;
        public byte RegularKey;

       
        public const byte ModeKey_AllModes = 0x00;
        public const byte RegularKey_NotSpecific = 0x00;

        public int Size
        {
            get
            {
                return RECORD_HEADER_Size;
            }
        }

        /// <summary>
        /// Each value is a single distinct bit, so the flags can be OR-ed together into RecordFlag.
        /// </summary>
        public enum RecordHearde_RecordFlag{
            FLAG_USER_LOCK_UNLOCKED		= 0x40,
            FLAG_SERVICE_LOCK_UNLOCKED	= 0x20,
            FLAG_DISCARDED_RECORD_Active = 0x80
        }

        public byte[] GetBytes()
        {
            byte[] bytes = new byte[RECORD_HEADER_Size];
            int index = 0;
            // NextRecord is written high byte first, so 0x0123 becomes 0x01, 0x23.
            bytes[index++] = (byte) ((NextRecord & 0xFF00) >> 8);
            bytes[index++] = (byte )(NextRecord & 0x00FF);

            bytes[index++] = (byte)RecordType;
            bytes[index++] = RecordFlag;
            bytes[index++] = ModeKey;
            bytes[index++] = RegularKey;

            return bytes;
        }

        /// <summary>
        /// Returns false without reading when data is null or shorter than six bytes. Otherwise it
        /// reads the fields in GetBytes order and moves index past them.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            if (data != null && data.Length >= RECORD_HEADER_Size)
            {
                NextRecord = DataUtils.GetShortValue( data, ref index);
                RecordType = (RAPIRecordType)data[index++];
                RecordFlag = data[index++];
                ModeKey = data[index++];
                RegularKey = data[index++];
                isLoaded = true;
            }

            return isLoaded;
        }
    }
}
