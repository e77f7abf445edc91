/*
 * Command bytes for the RAPI protocol in three blocks, 0x01–0x04, 0x50–0x53 and 0x80–0x8F,
 * followed by alias names that reuse those bytes. Because an alias is the same value, both names
 * compare equal, and Enum.ToString or a debugger may show either one.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum RAPICommand : byte
    {
        /// <summary>
        /// None is 0, the value of an unset RAPICommand.
        /// </summary>
        None                    = 0x00,
        CMD_DATAREAD            = 0x01,
        CMD_DATAWRITE           = 0x02,
        CMD_DATAERASE           = 0x03,
        CMD_CHECKSUM            = 0x04,
        CMD_ICINFO              = 0x50,
        CMD_ENTERBL             = 0x51,
        CMD_EXIT                = 0x52,
        CMD_GET_VERSION         = 0x53,
        /// <summary>
        /// 0x80 starts the last block, which runs without gaps to 0x8F.
        /// </summary>
        CMD_DATARMWRITE         = 0x80,
        CMD_RECORDGET           = 0x81,
        CMD_RECORDSET           = 0x82,
        CMD_RECORDREMOVE        = 0x83,
        CMD_FDRAMEMGET          = 0x84,
        CMD_SENDIRFUNCTION      = 0x85,
        CMD_SENDKEY             = 0x86,
        /// <summary>
        /// CMD_CHECKSUM and these three CFG commands are the only codes without an alias below.
        /// </summary>
        CMD_CFGSET              = 0x87,
        CMD_CFGRESET            = 0x88,
        CMD_CFGGET              = 0x89,
        CMD_REMOVE_UNUSED_UPG   = 0x8A,
        CMD_APPINFOGET          = 0x8B,
        CMD_LONGRECORDSET       = 0x8C,
        CMD_LIST_UPGRADE        = 0x8D,
        CMD_REMOVE_UPGRADE      = 0x8E,
        CMD_TEST_DEVICE_CODE    = 0x8F,

        // The names RAPI uses for the same command bytes. DataReadXF reads mode setup records,
        // XFFDREAWrite and XFFDREBWrite set and remove a record, and XFFDRAWrite writes a
        // codeset or mode record too long for a plain record set.
        DataRead                = CMD_DATAREAD,
        /// <summary>
        /// A switch cannot list an alias and its CMD_ name as separate cases, since they are the
        /// same constant.
        /// </summary>
        DataWrite               = CMD_DATAWRITE,
        EraseXF                 = CMD_DATAERASE,
        ICInfoRequest           = CMD_ICINFO,
        EnterBootLoader         = CMD_ENTERBL,
        Exit                    = CMD_EXIT,
        GetVersion              = CMD_GET_VERSION,
        DataRMWriteXF           = CMD_DATARMWRITE,
        DataReadXF              = CMD_RECORDGET,
        XFFDREAWrite            = CMD_RECORDSET,
        XFFDREBWrite            = CMD_RECORDREMOVE,
        XFFDRMemGet             = CMD_FDRAMEMGET,
        SendIRFunctionXF        = CMD_SENDIRFUNCTION,
        SendKey                 = CMD_SENDKEY,
        RemoveUnusedUpgrade     = CMD_REMOVE_UNUSED_UPG,
        XFAppInfoGet            = CMD_APPINFOGET,
        XFFDRAWrite             = CMD_LONGRECORDSET,
        ListUpgradeCode         = CMD_LIST_UPGRADE,
        RemoveUpgradeCode       = CMD_REMOVE_UPGRADE,
        RAPITestDevice          = CMD_TEST_DEVICE_CODE
    }
}
