/*
 * Builds UCE request buffers: each Create method hands one UCECommands byte to QS2Packet and
 * returns its ToBytes() result, with only the key command adding a four-byte UCESendKeyData
 * payload. Alongside are big-endian integer converters and ValidateHeader, which checks a buffer's
 * first four bytes against UEIMAGIC; the class holds no instance state.
 */
using System;


namespace FENTETRO.Services.Blaster.UCE
{
    public sealed class UCECommandManager
    {
        /// <summary>
        /// Matches UCESendKeyData.DataSize and the length of the array its GetData returns.
        /// </summary>
        public const int SendKeyPayloadSize = 4;

        /// <summary>
        /// ValidateHeader compares a buffer's first four bytes against these, in order.
        /// </summary>
        public static readonly byte[] UEIMAGIC = new byte[] { (byte)'U', (byte)'E', (byte)'I', (byte)'c' };


        /// <summary>
        /// Command option byte passed with a UCE request: NonSync for a plain request and
        /// reply, FENTETROConnectionSetting for requests about the box itself.
        /// </summary>
        public enum CommandMapping : byte
        {
            NonSync = 0x00,
            FENTETROConnectionSetting = 0x01
        }

        /// <summary>
        /// Sub-requests of FENTETROConnectionSetting. The blaster passes the value as the send
        /// count of the request, so each is at least 1.
        /// </summary>
        public enum SubCommandMapping : byte
        {
            ClientRequestVersion = 0x01,
            ClientRequestDeviceList = 0x02
        }


        public sealed class UCECommands
        {
            /// <summary>
            /// One-byte command codes that the Create methods below pass as the first QS2Packet
            /// constructor argument.
            /// </summary>
            public const byte
                RequestCurrentMode = 0x4D,
                SetConfiguration = 0x53,
                RequestConfiguration = 0x43,
                RequestDeviceList = 0x44,
                SendRemoteKey = 0x49,
                RequestFirmwareVersion = 0x56;
        }


        public static byte[] CreateGetConfigCommand()
        {
            QS2Packet packet = new QS2Packet(UCECommands.RequestConfiguration);

            return (packet.ToBytes());
        }


        public static byte[] CreateGetCurrentModeCommand()
        {
            QS2Packet packet = new QS2Packet(UCECommands.RequestCurrentMode);

            return (packet.ToBytes());
        }


        public static byte[] CreateRequestDeviceList()
        {
            QS2Packet packet = new QS2Packet(UCECommands.RequestDeviceList);

            return (packet.ToBytes());
        }

        public static byte[] CreateRequestFirmwareVersion()
        {
            QS2Packet packet = new QS2Packet(UCECommands.RequestFirmwareVersion);

            return packet.ToBytes();
        }


        /// <summary>
        /// Only the third payload byte varies: keycode 0x20 yields payload 00 00 20 00.
        /// </summary>
        public static byte[] CreateSenKeyCommand(byte keycode)
        {
            byte[] data = new UCESendKeyData(keycode).GetData();
            QS2Packet packet = new QS2Packet(UCECommands.SendRemoteKey, 0, data);

            return (packet.ToBytes());
        }


        /// <summary>
        /// Big-endian: each pass takes the top byte then shifts it out, so 0x01020304 gives 01 02
        /// 03 04.
        /// </summary>
        public static byte[] HostToNetworkLong(Int32 x)
        {
            byte[] buffer = new byte[4];

            for(int i = 0; i < 4; ++i)
            {
                buffer[i] = (byte)(x >> 24); ;
                x <<= 8;
            }

            return (buffer);
        }


        /// <summary>
        /// Same scheme on 16 bits; x is an Int16, so -2 (0xFFFE) gives FF FE.
        /// </summary>
        public static byte[] HostToNetworkShort(Int16 x)
        {
            byte[] buffer = new byte[2];

            for(int i = 0; i < 2; ++i)
            {
                buffer[i] = (byte)(x >> 8); ;
                x <<= 8;
            }

            return (buffer);
        }


        /// <summary>
        /// Reads x[0..3] most significant first: 01 02 03 04 gives 0x01020304 and FF FF FF FE gives
        /// -2; fewer than four bytes throws IndexOutOfRangeException, extra bytes are ignored.
        /// </summary>
        public static int NetworkToHostLong(byte[] x)
        {
            int result = 0;

            for(int i = 0; i < 4; ++i)
            {
                result <<= 8;
                result |= (x[i] & 0xFF);
            }

            return (result);
        }


        /// <summary>
        /// Two-byte counterpart: 01 02 gives 258; needs at least two bytes.
        /// </summary>
        public static Int16 NetworkToHostShort(byte[] x)
        {
            Int16 result = 0;

            for(int i = 0; i < 2; ++i)
            {
                result <<= 8;
                result |= (Int16)(x[i] & 0xFF);
            }

            return (result);
        }


        /// <summary>
        /// Returns false for null or arrays shorter than four bytes; bytes after the fourth are not
        /// examined.
        /// </summary>
        public static bool ValidateHeader(byte[] key)
        {
            bool validHeader = false;


            if(key != null && key.Length >= UCECommandManager.UEIMAGIC.Length)
            {
                validHeader = key[0] == UCECommandManager.UEIMAGIC[0] &&
                        key[1] == UCECommandManager.UEIMAGIC[1] &&
                        key[2] == UCECommandManager.UEIMAGIC[2] &&
                        key[3] == UCECommandManager.UEIMAGIC[3];
            }


            return (validHeader);
        }
    }
}
