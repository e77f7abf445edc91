/*
 * Models one UAPI packet: a four-byte header of options, sequence, application ID and opcode,
 * followed by a payload. The byte-array constructor splits received bytes, while the other
 * constructors and the static factories build outgoing packets. ToBytes writes the header back in
 * the same order, so parsing and serializing mirror each other. The nested enums and masks name
 * byte values used in the header and in configuration, status and error payloads. No factory
 * assigns Sequence, so a caller that needs one must set it before calling ToBytes.
 */
using System;
using System.Text;

namespace FENTETRO.Services.Protocol
{
    public class UAPIPacket
    {
        /// <summary>
        /// These are the values of the third header byte. Casting an unlisted byte still succeeds
        /// and keeps the raw number.
        /// </summary>
        public enum AppID : byte
        {
            UAPI = 0,
            OTA = 0x01,
            Blaster = 0x10,
            Remote = 0x11,
            Activity = 0x20,
            URC = 0x21,
            Text = 0x22,
            RemoteFinder = 0x23,
            Alert = 0x24,
            Motion = 0x30,
            Orientation = 0x31,
            Relative = 0x32,
            RelativeHi = 0x33,
            Absolute = 0x34,
            AbsoluteHi = 0x35,
            RawCompressedAudio = 0x36,
            Tap = 0x40,
            Accelerometer = 0x41,
            VirtualKeys = 0x42,
            BatteryStatus = 0x43,
            HID = 0x50,
            Audio = 0x60,
            ConfigAppMain = 0x80,
            ConfigTouchpad = 0x81,
            ConfigAccelerometer = 0x82
        }

        /// <summary>
        /// The factories pass 0x41 and 0x42 as raw bytes, which equal AppData and KeepAlive here.
        /// </summary>
        public enum BaseOpCode : byte
        {
            AppControl = 0x00,
            Config = 0x01,
            NVM = 0x02,
            State = 0x03,
            Reset = 0x04,
            GetAll = 0x05,
            VersionInfo = 0x10,
            NameResponse = 0x20,
            HardwareInfo = 0x21,
            Error = 0x3F,
            AppBase = 0x40,
            AppData = 0x41,
            KeepAlive = 0x42,
            OTA = 0x43
        };

        /// <summary>
        /// These are bit flags for the first header byte, so a received value may combine several;
        /// 0x84 is AckRequest with Immediate. FragmentStart (0x30) is the Fragmented and
        /// FragmentEnd bits set together.
        /// </summary>
        public enum BaseOptions : byte
        {
            None = 0x00,
            AckRequest = 0x80,
            AckResponse = 0x40,
            FragmentStart = 0x30,
            Fragmented = 0x20,
            FragmentEnd = 0x10,
            Immediate = 0x04,
            MoreData = 0x08
        };

        public enum CharType : byte
        {
            UTF8 = 0x01,
            UTF16 = 0x02,
            UTF32 = 0x03
        };

        public enum ConfigAbsolute : byte
        {
            TxIntervalMsValue = 0x06
        }

        public enum ConfigAccel : byte
        {
            RawDataEnabled = 0x01
        }

        /// <summary>
        /// Together with ConfigTypeMask and ConfigLengthMask, this mask splits one byte: bits 7-6
        /// hold the ConfigAction, bits 5-4 the ConfigType and bits 3-0 a length. For example, 0x62
        /// decodes as Set, Byte, length 2.
        /// </summary>
        public const byte ConfigActionMask = 0xC0;

        public enum ConfigAction : byte
        {
            Get = 0x00,
            Set = 0x40,
            NVM = 0x80,
            Error = 0xC0
        };

        public enum ConfigActivity : byte
        {
            WakeOnMotionEnabled = 0x01
        }

        public const byte ConfigLengthMask = 0x0F;

        public enum ConfigOTA : byte
        {
            DefaultLength = 0x01,
            RemoteTimeout = 0x02,
            HostTimeout = 0x03
        }

        public enum ConfigOfn : byte
        {
            ModeState = 0x01,
            RelAccelEnabled = 0x02,
            RelDecelEnabled = 0x03,
            OrientationSwapState = 0x04,
            OrientationYInvState = 0x05,
            OrientationXInvState = 0x06,
            EngineConfigData = 0x07,
            RelPhyToLogData = 0x08,
            RelTraverseTimeData = 0x09,
            RelDecelDampleMsData = 0x0A,
            RelDecelCoeffData = 0x0B
        }

        public enum ConfigOrientation : byte
        {
            DetectEnabled = 0x01
        }

        public enum ConfigRelative : byte
        {
            AccelEnabled = 0x01,
            DecelEnabled = 0x02,
            PhysicalToLogicalValue = 0x03,
            TraverseTime = 0x04,
            DecelSampleMs = 0x05,
            TxIntervalMsData = 0x06,
            DecelCoeffData = 0x07,
            FingerNotification = 0x08,
            TapDuration = 0x09,
            Orientation = 0x0A,
            SendClick = 0x0B,
            SendSelect = 0x0C,
            AccelCoeff = 0x0D,
            SendEnter = 0x0E,
            FingerNotificationFeedback = 0x0F
        }

        public enum ConfigRemoteFinder : byte
        {
            Timeout = 0x01
        }

        public enum ConfigText : byte
        {
            KeyboardEnabled = 0x01,
            SymbolShiftEnabled = 0x02,
            CapsShiftEnabled = 0x03
        }

        public enum ConfigTouchpad : byte
        {
            TapZoneStandardState = 0x01,
            ModeState = 0x02,
            TapIntervalMsData = 0x03
        }

        public const byte ConfigTypeMask = 0x30;

        public enum ConfigType : byte
        {
            Bool = 0x00,
            Char = 0x10,
            Byte = 0x20,
            Int = 0x30
        }

        public enum ConfigUAPI : byte
        {
            Status = 0x00,
            VersionInfo = 0x01,
            ProductInfo = 0x02,
            PollingRate = 0x03,
            HardwareInfo = 0x04,
            AutoPollState = 0x05
        }

        public enum ConfigURC : byte
        {
            MultiKey = 0x01
        }

        /// <summary>
        /// These are the ASCII control codes 0x00 to 0x1F, plus DEL at 0x7F.
        /// </summary>
        public enum ControlChars : byte
        {
            NULL = 0x00,
            START_OF_HEADING = 0x01,
            START_OF_TEXT = 0x02,
            END_OF_TEXT = 0x03,
            END_OF_TRANSMISSION = 0x04,
            ENQUIRY = 0x05,
            ACKNOWLEDGE = 0x06,
            BELL = 0x07,
            BACKSPACE = 0x08,
            HORIZONTAL_TABULATION = 0x09,
            LINE_FEED = 0x0A,
            VERTICAL_TABULATION = 0x0B,
            FORM_FEED = 0x0C,
            CARRIAGE_RETURN = 0x0D,
            SHIFT_OUT = 0x0E,
            SHIFT_IN = 0x0F,
            DATA_LINK_ESCAPE = 0x10,
            DEVICE_CONTROL_ONE = 0x11,
            DEVICE_CONTROL_TWO = 0X12,
            DEVICE_CONTROL_THREE = 0x13,
            DEVICE_CONTROL_FOUR = 0x14,
            NEGATIVE_ACKNOWLEDGE = 0x15,
            SYNCHRONOUS_IDLE = 0x16,
            END_OF_TRANSMISSION_BLOCK = 0x17,
            CANCEL = 0x18,
            END_OF_MEDIUM = 0x19,
            SUBSTITUTE = 0x1A,
            ESCAPE = 0x1B,
            FILE_SEPARATOR = 0x1C,
            GROUP_SEPARATOR = 0x1D,
            RECORD_SEPARATOR = 0x1E,
            UNIT_SEPARATOR = 0x1F,
            Delete = 0x7F
        }

        /// <summary>
        /// Mask 0x07 covers the low three bits, which hold every listed status value.
        /// </summary>
        public enum UAPI_CB_Status : byte
        {
            Disabled = 0x00,
            Enabled = 0x01,
            FragmentationDisabled = 0x03,
            FragmentationEnabled = 0x04,
            Mask = 0x07
        }

        /// <summary>
        /// The codes are numbered like Linux errno values, with 0 for success, and the underlying
        /// type is int rather than byte.
        /// </summary>
        public enum Error : int
        {
            SUCESS = 0x00,
            EPERM = 0x01,
            ESRCH = 3,
            E2BIG = 7,
            ENOEXEC = 8,
            EAGAIN = 11,
            ENOMEM = 12,
            EACCES = 13,
            EFAULT = 14,
            EBUSY = 16,
            EEXIST = 17,
            ENODEV = 19,
            EINVAL = 22,
            ENOSPC = 28,
            ENAMETOOLONG = 36,
            ENOSYS = 38,
            ENOMSG = 42,
            EBADRQC = 56,
            ENODATA = 61,
            ETIME = 62,
            ECOMM = 70,
            EPROTO = 71,
            EBADMSG = 74,
            EOVERFLOW = 75,
            EILSEQ = 84,
            EMSGSIZE = 90,
            ENOPROTOOPT = 92,
            EPROTONOSUPPORT = 93,
            EPFNOSUPPORT = 96,
            ENETDOWN = 100,
            ENETUNREACH = 101,
            ENETRESET = 102,
            ECONNRESET = 104,
            ENOBUFS = 105,
            ETIMEDOUT = 110,
            ECONNREFUSED = 111,
            EHOSTDOWN = 112
        };

        /// <summary>
        /// Each value is a single bit, so capabilities can be combined and tested with a bitwise
        /// AND; RFHardwareCapability works the same way.
        /// </summary>
        public enum IRHardwareCapability : int
        {
            IR = 0x0001,
            XMP1 = 0x0002,
            XMP2 = 0x0004
        }

        public enum OTAFileType : byte
        {
            Firmware = 0x00,
            Binary = 0x01,
            Media = 0x02,
            Text = 0x03
        };

        public enum OTAOpcode : byte
        {
            NewImage = 0x41,
            DataRequest = 0x42,
            DataReply = 0x43,
            CRCRequest = 0x44,
            CRCReply = 0x45,
            ApplyUpdate = 0x4F
        };

        public enum OrientationBits : byte
        {
            Down = 0x00,
            Up = 0x01,
            PortraitDown = 0x02,
            PortraitUp = 0x03,
            LandscapeRight = 0x04,
            LandscapeLeft = 0x05
        }

        public enum RFHardwareCapability : int
        {
            RF4CE = 0x00001,
            Bluetooth = 0x00002,
            ZWave = 0x00004
        }

        public enum UAPIOpCode : byte
        {
            ProductInfo = 0x05,
            GetMessage = 0x41,
            EchoRequest = 0x42,
            EchoReply = 0x43,
            AppInfoRequest = 0x44,
            AppInfoReply = 0x45,
            FeatureList = 0x46,
            MessagePending = 0x47,
            ThroughputRequest = 0x48,
            ThroughputReply = 0x49,
            ThroughputStop = 0x0A,
            ThroughputReport = 0x0B
        }

        /// <summary>
        /// Opcodes of replies the blasters look for. The remote-info request (opcode 0x44) is
        /// answered with the status response 0x45, whose payload lists the bridge's virtual remotes.
        /// A byte constant, so it compares with OpCode directly.
        /// </summary>
        public static class OpCodeType
        {
            public const byte FENTETRO_OP_STATUS_RESP = (byte)UAPIOpCode.AppInfoReply;
        }

        /// <summary>
        /// These defaults remain when a received array is shorter than four bytes.
        /// </summary>
        public AppID Application = AppID.UAPI;
        public byte OpCode;
        public BaseOptions Options = BaseOptions.None;
        /// <summary>
        /// ToBytes and ToString read Payload.Length, so Payload must be non-null when they run.
        /// </summary>
        public byte[] Payload;
        public byte Sequence;

        public UAPIPacket(byte[] data)
        {
            // The header is read only when at least four bytes exist. A null array throws here,
            // since nothing in the constructor catches.
            if (data.Length > 3)
            {
                this.Options = (BaseOptions)data[0];
                this.Sequence = data[1];
                this.Application = (AppID)data[2];
                this.OpCode = data[3];
            }
            // Bytes after the header become the payload. Four bytes or fewer give an empty,
            // non-null payload.
            if (data.Length > 4)
            {
                this.Payload = new byte[data.Length - 4];
                Array.Copy(data, 4, this.Payload, 0, this.Payload.Length);
            }
            else
            {
                Payload = new byte[0];
            }
        }

        /// <summary>
        /// The given array is stored as the payload without a copy, so later changes to it show up
        /// in ToBytes.
        /// </summary>
        public UAPIPacket(AppID app, BaseOptions o, byte opcode, byte[] data)
        {
            this.Application = app;
            this.Options = o;
            this.OpCode = opcode;
            this.Payload = data;
        }

        /// <summary>
        /// The payload starts empty, so ToBytes yields a bare four-byte header.
        /// </summary>
        public UAPIPacket(AppID app, byte opcode)
        {
            this.Payload = new byte[0];
            this.Application = app;
            this.OpCode = opcode;
        }

        /// <summary>
        /// Opcode 0x41 has the value of BaseOpCode.AppData, and the given payload is sent under the
        /// Blaster application.
        /// </summary>
        public static UAPIPacket CreateBlasterCommandPacket(byte[] data)
        {
            return new UAPIPacket(AppID.Blaster, BaseOptions.None, 0x41, data);
        }

        public static UAPIPacket CreateGetBatteryStatusPacket()
        {
            // Opcode 0x42 has the value of BaseOpCode.KeepAlive. CreateKeepAlivePacket sends the
            // same opcode to Blaster instead, both with empty payloads.
            return new UAPIPacket(AppID.BatteryStatus, 0x42);
        }

        public static UAPIPacket CreateKeepAlivePacket()
        {
            return new UAPIPacket(AppID.Blaster, 0x42);
        }

        public static UAPIPacket CreateStopIRPacket()
        {
            // This is a blaster command with a one-byte payload of 0x00. With Sequence 0, ToBytes
            // gives 00 00 10 41 00.
            byte[] dat = { 0x00 };
            return new UAPIPacket(AppID.Blaster, BaseOptions.None, 0x41, dat);
        }

        public static UAPIPacket GetRemoteInfo()
        {
            // Opcode 0x44 has the value of UAPIOpCode.AppInfoRequest, sent with an empty payload.
            return new UAPIPacket(AppID.UAPI, 0x44);
        }

        public static UAPIPacket GetConfiguration()
        {
            // Asks the UAPI application for GetAll (0x05), with no payload.
            return new UAPIPacket(AppID.UAPI, (byte)BaseOpCode.GetAll);
        }

        public byte[] ToBytes()
        {
            // The length is the payload plus four header bytes, so a three-byte payload serializes
            // to seven bytes.
            byte[] msg = new byte[Payload.Length + 4];
            msg[0] = (byte)this.Options;
            msg[1] = this.Sequence;
            msg[2] = (byte)this.Application;
            msg[3] = this.OpCode;

            System.Array.Copy(Payload, 0, msg, 4, Payload.Length);

            return msg;
        }
        public override string ToString()
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in Payload)
            {
                hex.AppendFormat("{0:X02} ", b);
            }
            // Each payload byte is printed as two hex digits followed by a space, and Application
            // prints by enum name, or as its number when unlisted. For example: Ops:00, Seq:00,
            // App:Blaster, OpCode:41, Payload:00 (with a trailing space).
            return string.Format("Ops:{0:X02}, Seq:{1:X02}, App:{2}, OpCode:{3:X02}, Payload:{4}", (byte)Options, Sequence, Application, OpCode, hex.ToString());
        }
    }
}
