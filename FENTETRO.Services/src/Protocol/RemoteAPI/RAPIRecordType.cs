/*
 * Record type codes: 0x00 through 0x1F run without gaps, then 0xC8 for product-specific records
 * and 0xFF for an unknown type. The enum keeps the default int base, but every value fits in one
 * byte.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum RAPIRecordType
    {
        /// <summary>
        /// Being 0, this is also default(RAPIRecordType), so an unassigned record type reads as
        /// mode setup, not REC_UNKNOWN.
        /// </summary>
        REC_MODE_SETUP = 0x00,
        REC_KEY_STANDARD_MACRO = 0x01,  //!< RECTYP_FACTORY_STANDARD_MACRO
        REC_KEY_ROTATING_MACRO = 0x02,  //!< RECTYP_FACTORY_ROTATING_MACRO
        REC_KEY_DELAYED_MACRO = 0x03,  //!< RECTYP_FACTORY_DELAYED_MACRO
        REC_KEY_ACTIVITY_LABEL_TABLE = 0x04,  //!< RECTYP_FACTORY_ACTIVITY_LABEL_TABLE
        REC_KEY_FAV_CHAN_TABLE = 0x05,  //!< RECTYP_FACTORY_FAV_CHAN_TABLE
        REC_KEY_FAV_CHAN_LABEL_TABLE = 0x06,  //!< RECTYP_FACTORY_FAV_CHAN_LABEL_TABLE
        REC_KEY_MOVER = 0x07,  //!< RECTYP_FACTORY_MOVER
        REC_KEY_SYNTHESIZER_MOVER = 0x08,  //!< RECTYP_FACTORY_SYNTHESIZER_MOVER
        REC_KEY_LEARNER = 0x09,  //!< RECTYP_FACTORY_LEARNER_TABLE
        REC_KEY_SOFT_LABEL_TABLE = 0x0A,  //!< RECTYP_FACTORY_SOFT_LABEL_TABLE
        REC_MODE_PUNCH_THRU = 0x0B,  //!< RECTYP_FACTORY_MUTE_TABLE
        REC_EVENT_MACRO = 0x0C,  //!< RECTYP_FACTORY_EVENT_MACRO
        REC_MAPPING_TABLE = 0x0D,  //!< RECTYP_FACTORY_MAPPING_TABLE
        REC_UPGRADE_CODE_TYPE1D = 0x0E,  //!< RECTYP_FACTORY_UPGRADE_CODE_TYPE1D
        REC_UPGRADE_CODE_TYPE1P = 0x0F,  //!< RECTYP_FACTORY_UPGRADE_CODE_TYPE1P
        REC_UPGRADE_CODE_TYPE2 = 0x10,  //!< RECTYP_FACTORY_UPGRADE_CODE_TYPE2
        REC_QUICK_LIST_SEARCH = 0x11,  //!< RECTYP_FACTORY_QUICK_LIST_SEARCH
        REC_LCD_SETUP = 0x12,  //!< RECTYP_FACTORY_LCD_SETUP
        REC_TIMER_SETUP = 0x13,  //!< RECTYP_FACTORY_TIMER_SETUP
        REC_SIO_REGISTRY = 0x14,  //!< RECTYP_FACTORY_SIO_REGISTRY = 
        REC_MODE_SETUP_LABEL_TABLE = 0x15,  //!< RECTYP_FACTORY_MODE_SETUP_LABEL_TABLE = 
        REC_TEST_ID_LIST = 0x16,  //!< RECTYP_FACTORY_TEST_ID_LIST = 
        REC_FAV_IDLIST = 0x17,  //!< RECTYP_FACTORY_FAV_IDLIST = 
        REC_IMAGE_ID_TAG = 0x18,  //!< RECTYP_FACTORY_IMAGE_ID_TAG = 
        REC_GENERAL_IR_KEY_PT = 0x19,  //!< RECTYP_FACTORY_GENERAL_IR_KEY_PT = 
        Reserved = 0x1A, // RESERVED
        Rec_XMP2_INFO = 0x1B,
        REC_ZWAVE_EVENTS_TABLE = 0x1C,  //!< RECTYP_FACTORY_ZWAVE_EV
        /// <summary>
        /// The two WITH_DELAY types, 0x1D and 0x1E, sit apart from the plain label tables at 0x06
        /// and 0x04.
        /// </summary>
        REC_KEY_FAV_CHAN_LABEL_TABLE_WITH_DELAY = 0x1D,
        REC_KEY_ACTIVITY_LABEL_TABLE_WITH_DELAY = 0x1E,
        REC_ACTIVITY_ASSIST_TABLE = 0x1F,
        /// <summary>
        /// Codes 0x20 to 0xC7 have no name; casting one yields an unnamed value whose ToString is
        /// just the number.
        /// </summary>
        REC_PRODUCT_SPECIFIC = 0xC8,                //!< RECTYP_FACTORY_PRODUCT_SPECIFIC =    
        /// <summary>
        /// 0xFF is the largest byte value, the last code a one-byte field can hold.
        /// </summary>
        REC_UNKNOWN = 0xFF              //!< RECTYP_UNKNOWN_RECORD_TYPE =
    }
}
