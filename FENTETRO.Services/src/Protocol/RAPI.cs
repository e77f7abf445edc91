/*
 * Builds the request packets sent to the remote and reads its replies. Each static builder lays
 * out a command-specific payload, with multi-byte values written most significant byte first, and
 * passes it with a RAPICommand to a RAPIPacket constructor, which adds the length header and
 * checksum. Address-based commands take an addressSize, such as the value from
 * RAPIPacket.GetRemoteAddressSize, which sets how many address bytes are written. On the reply
 * side, GetRemoteConfig decodes a device-configuration payload into a RemoteConfig, and
 * ProcessResponse maps the status byte of a raw response to a ueic_status_t.
 */
using System;
using FENTETRO.Services.Protocol.RemoteAPI;

namespace FENTETRO.Services.Protocol
{
	public class RAPI
	{
		/// <summary>
		/// Byte count that IC_Read requests; it fills the two-byte size field of a DataRead
		/// payload.
		/// </summary>
		public const ushort ICDataReadRequestSize = 44;

		/// <summary>
		/// The payload is addressSize address bytes, most significant first, then the read length
		/// as high byte and low byte. For example, addressSize 2, srcAddress 0x1234 and
		/// dataSizeToRead 44 give 12 34 00 2C. An addressSize of 0 leaves only the two length
		/// bytes.
		/// </summary>
		public static RAPIPacket DataRead(uint srcAddress, ushort dataSizeToRead, int addressSize)
		{
			byte[] payload = new byte[addressSize + 2];

			int idx = 0;
			for (int i = addressSize - 1; i >= 0; i--)
			{
				int shifter = i*8;
				payload[idx++] = (byte) ((srcAddress >> shifter) & 0xFF);
			}

			payload[idx++] = (byte) ((dataSizeToRead & 0xFF00) >> 8);
			payload[idx] = (byte) (dataSizeToRead & 0xFF);

			return new RAPIPacket(RAPICommand.DataRead, payload);
		}

		public static RAPIPacket IC_Read(uint srcAddress, int addressSize)
		{
			return (DataRead(srcAddress, ICDataReadRequestSize, addressSize));
		}

		/// <summary>
		/// The payload starts with five fixed bytes: device type, device code high then low, IR
		/// flag and frame count. irData follows, copied unchanged. A null irData sends only the
		/// five bytes.
		/// </summary>
		public static RAPIPacket SendIRFunction(byte devicetype, ushort devicecode, byte irFlag, byte frameCount, byte[] irData)
		{
			int len = 5;
			byte[] payload = null;
			if (irData != null) len += irData.Length;
			payload = new byte[len];
			payload[0] = devicetype;
			payload[1] = (byte)((devicecode & 0xFF00) >> 8);
			payload[2] = (byte)(devicecode & 0xFF);
			payload[3] = irFlag;
			payload[4] = frameCount;
			if (irData != null)Array.Copy(irData, 0, payload, 5, irData.Length);
			return new RAPIPacket(RAPICommand.SendIRFunctionXF, payload);
		}

		public static RAPIPacket SendKey(byte modeKeyCode, byte irFlag, byte frameCount, byte functKeyCode)
		{
			byte[] payload = new byte[4];
			payload[0] = modeKeyCode;
			payload[1] = irFlag;
			payload[2] = frameCount;
			payload[3] = functKeyCode;
			return new RAPIPacket(RAPICommand.SendKey, payload);
		}

		/// <summary>
		/// Fixed five-byte DataReadXF request. GetActiveConfig() sends the same bytes, and
		/// GetMacroRecord differs only in the second byte.
		/// </summary>
		public static RAPIPacket DataReadAllModes()
		{
			byte[] payload = new byte[5];
			payload[0] = 0x01;
			payload[1] = 0x00;
			payload[2] = 0xFF;
			payload[3] = 0xFF;
			payload[4] = 0xFF;
			return new RAPIPacket(RAPICommand.DataReadXF, payload);
		}

		public static RAPIPacket GetActiveConfig()
		{
			byte[] payload = new byte[5];
			payload[0] = 0x01;
			payload[1] = 0x00;
			payload[2] = 0xFF;
			payload[3] = 0xFF;
			payload[4] = 0xFF;
			return new RAPIPacket(RAPICommand.DataReadXF, payload);
		}

		public static RAPIPacket GetMacroRecord()
		{
			byte[] payload = new byte[5];
			payload[0] = 0x01;
			payload[1] = 0x01;
			payload[2] = 0xFF;
			payload[3] = 0xFF;
			payload[4] = 0xFF;
			return new RAPIPacket(RAPICommand.DataReadXF, payload);
		}

		/// <summary>
		/// Same DataReadXF layout as the overload without parameters, but the first byte is 0x03
		/// and the caller's device byte sits at index 3.
		/// </summary>
		public static RAPIPacket GetActiveConfig(byte device)
		{
			byte[] payload = new byte[5];
			payload[0] = 0x03;
			payload[1] = 0x00;
			payload[2] = 0xFF;
			payload[3] = device;
			payload[4] = 0xFF;
			return new RAPIPacket(RAPICommand.DataReadXF, payload);
		}

		/// <summary>
		/// Returns null when the packet or its payload is null or empty. Otherwise payload[0] is
		/// the record count, and each record takes 16 bytes starting at idx*16. Each record holds
		/// the mode at offset 5, the device code big-endian at offsets 8 and 9, and the bytes at
		/// offsets 0x0B and 0x0D for AddDeviceConfig. For idx 1 these positions are 21, 24 and 25,
		/// 27 and 29.
		/// </summary>
		public static RemoteConfig GetRemoteConfig(RAPIPacket packet)
		{
			RemoteConfig remoteConfig = null;

			if (packet != null)
			{
				byte[] payload = packet.RAPIPayload;

				if (payload != null && payload.Length > 0)
				{
					remoteConfig = new RemoteConfig();
					try 
					{
					// The bounds check compares idx with payload.Length, but the reads reach
					// idx*16+13, so a short payload still throws. The empty catch then returns the
					// RemoteConfig with the records already added.
					for (int idx = 0; (idx < payload[0]) && (idx < payload.Length); idx++)
					{
						ushort activeDeviceCode = (ushort)((payload[(idx * 16) + 0x08] << 8) | (payload[(idx * 16) + 0x08 + 0x01]));
						DeviceModeType mode = (DeviceModeType)(payload[(idx * 16) + 0x05]);
						remoteConfig.AddDeviceConfig(mode, activeDeviceCode, payload[(idx * 16) + 0x0B], payload[(idx * 16) + 0x0D]);
					}
					}
					catch (Exception)
					{

					}
				}
			} 

			return remoteConfig;
		}

		public static RAPIPacket GetVersion(byte blockNumber)
		{
			// Uses the one-byte constructor, so the block number is the whole payload.
			return new RAPIPacket(RAPICommand.GetVersion, blockNumber);
		}

		/// <summary>
		/// The first three bytes match GetActiveConfig(byte). The mode sits at index 3, followed by
		/// 0xFF and 0x00.
		/// </summary>
		public static RAPIPacket SetMode(byte mode)
		{
			byte[] payload = new byte[6];
			payload[0] = 0x03;
			payload[1]=0x00;
			payload[2]=0xFF;
			payload[3]=mode;
			payload[4]=0xFF;
			payload[5]=0x00;
			return new RAPIPacket(RAPICommand.XFFDRAWrite, payload);
		}

		/// <summary>
		/// SetMode's six bytes followed by the codeset high byte then low byte. For example,
		/// codeset 0x0123 appends 01 23.
		/// </summary>
		public static RAPIPacket SetCodeset(byte mode, ushort codeset)
		{
			byte[] payload = new byte[8];
			payload[0] = 0x03;
			payload[1]=0x00;
			payload[2]=0xFF;
			payload[3]=mode;
			payload[4]=0xFF;
			payload[5]=0x00;
			payload[6] = (byte) ((codeset & 0xFF00) >> 8);
			payload[7] = (byte) (codeset & 0xFF);
		return new RAPIPacket(RAPICommand.XFFDRAWrite, payload);
		}

		/// <summary>
		/// Device type, then the device code big-endian. RemoveUpgrade uses the same three-byte
		/// layout.
		/// </summary>
		public static RAPIPacket TestDeviceCode(byte deviceType, ushort deviceCode)
		{
			byte[] payload = new byte[3];
			payload[0] = deviceType;
			payload[1] = (byte) ((deviceCode & 0xFF00) >> 8);
			payload[2] = (byte) (deviceCode & 0xFF);
			return new RAPIPacket(RAPICommand.RAPITestDevice, payload);
		}

		//
		// RAPIPacket payload should include all GET REMOTES DATA (2.4.1) commands
		//
		public static RAPIPacket CreateRawPacket(byte[] payload)
		{
			// The caller's bytes must already hold the two length bytes and the command at index
			// 2. SetRawPayload only appends the checksum and ignores input shorter than three
			// bytes, which leaves an empty packet.
			RAPIPacket packet = new RAPIPacket();
			packet.SetRawPayload(payload);
			return packet;
		}

		public static RAPIPacket AppInfoGet()
		{
			return new RAPIPacket(RAPICommand.XFAppInfoGet);
		}

		/// <summary>
		/// Reads only response[2], the same status position the parsing RAPIPacket constructor
		/// uses. Null or shorter input gives ueic_general_error without reaching the switch.
		/// </summary>
		public ueic_status_t ProcessResponse(byte[] response)
		{
			var status = ueic_status_t.ueic_unknown_error;

			if (response == null || response.Length < 3)
			{
				status = ueic_status_t.ueic_general_error;
			}
			else
			{
				switch (response[2])
				{
					case 0x0:
						status = ueic_status_t.ueic_success;
						break;

					case 0x1:
						status = ueic_status_t.ueic_xmp2_invalid_command;
						break;

					case 0x2:
						status = ueic_status_t.ueic_xmp2_checksum_error;
						break;

					case 0x3:
						status = ueic_status_t.ueic_xmp2_invalid_address;
						break;

					case 0x4:
						status = ueic_status_t.ueic_xmp2_invalid_parameters;
						break;

					// 0x5, 0x6 and every value not listed share this branch. The cases after it
					// still match, because the order of cases does not affect matching.
					case 0x5:
					case 0x6:
					default:
						status = ueic_status_t.ueic_xmp2_general_error;
						break;

					case 0x7:
						status = ueic_status_t.ueic_xmp2_memory_full;
						break;

					case 0x80: // XMP 2.0 FDR Error codes
						status = ueic_status_t.ueic_xmp2_invalid_slot;
						break;
					case 0x81:
						status = ueic_status_t.ueic_xmp2_invalid_device_type;
						break;
					case 0x82:
						status = ueic_status_t.ueic_xmp2_invalid_device_code;
						break;
					case 0x83:
						status = ueic_status_t.ueic_xmp2_invalid_key_code;
						break;

					case 0xB1: // XMP 2.0 RAPI Error codes
						status = ueic_status_t.ueic_xmp2_invalid_host_command;
						break;
					case 0xB2:
						status = ueic_status_t.ueic_xmp2_invalid_host_checksum;
						break;
					case 0xB3:
						status = ueic_status_t.ueic_xmp2_no_remote_ack;
						break;
					case 0xB4:
						status = ueic_status_t.ueic_xmp2_fatal_error;
						break;
					case 0xB5:
						status = ueic_status_t.ueic_xmp2_rs232_error;
						break;
					case 0xB6:
						status = ueic_status_t.ueic_xmp2_no_remote_data;
						break;
				}
			}

			return (status);
		}

		/// <summary>
		/// The payload is the destination address as addressSize bytes, most significant first,
		/// followed directly by the data. A null dataToWrite returns null instead of a packet.
		/// DataWrite builds the same bytes under its own command.
		/// </summary>
		public static RAPIPacket DataRMWrite(uint destAddress, byte[] dataToWrite, int addressSize)
		{
			RAPIPacket packet = null;

			if (dataToWrite != null)
			{
				byte[] payload = new byte[addressSize + dataToWrite.Length];

				int idx = 0;
				for (int i = addressSize - 1; i >= 0; i--)
				{
					int shifter = i*8;
					payload[idx++] = (byte) ((destAddress >> shifter) & 0xFF);
				}
				Array.Copy(dataToWrite, 0, payload, idx, dataToWrite.Length);

				packet = new RAPIPacket(RAPICommand.DataRMWriteXF, payload);
			}

			return packet;
		}

		public static RAPIPacket DataWrite(uint destAddress, byte[] dataToWrite, int addressSize)
		{
			RAPIPacket packet = null;

			if (dataToWrite != null)
			{
				byte[] payload = new byte[addressSize + dataToWrite.Length];

				int idx = 0;
				for (int i = addressSize - 1; i >= 0; i--)
				{
					int shifter = i*8;
					payload[idx++] = (byte) ((destAddress >> shifter) & 0xFF);
				}
				Array.Copy(dataToWrite, 0, payload, idx, dataToWrite.Length);

				packet = new RAPIPacket(RAPICommand.DataWrite, payload);
			}

			return packet;
		}

		// this is the FDRA command only in newer rapi firmware
		public static RAPIPacket DownloadCodesetData(byte[] data)
		{
			// The data becomes the whole payload unchanged, and null returns no packet.
			RAPIPacket packet = null;

			if (data != null)
			{
				packet = new RAPIPacket(RAPICommand.XFFDRAWrite, data);
			}
			return packet;
		}
		// this is the FDREA command only in newer rapi firmware
		public static RAPIPacket RecordSet(byte[] data)
		{
			// There is no null check here. Null data produces a packet with an empty payload,
			// because ToRAPIBytes treats null as zero length.
			return new RAPIPacket(RAPICommand.XFFDREAWrite, data);
		}
		// this is the FDREB command only in newer rapi firmware
		public static RAPIPacket RecordRemove(byte[] data)
		{
			return new RAPIPacket(RAPICommand.XFFDREBWrite, data);
		}
		public static RAPIPacket FDRAMemGet()
		{
			return new RAPIPacket(RAPICommand.XFFDRMemGet);
		}
		/// <summary>
		/// The lower address is written first, then the upper, each as addressSize big-endian
		/// bytes. With addressSize 2, lower 0x1000 and upper 0x2000, the payload is 10 00 20 00.
		/// </summary>
		public static RAPIPacket DataErase(uint upperAddress, uint lowerAddress, int addressSize)
		{
			byte[] payload = new byte[addressSize * 2];

			int idx = 0;
			for (int i = addressSize - 1; i >= 0; i--)
			{
				int shifter = i * 8;
				payload[idx++] = (byte)((lowerAddress >> shifter) & 0xFF);
			}
			for (int i = addressSize - 1; i >= 0; i--)
			{
				int shifter = i * 8;
				payload[idx++] = (byte)((upperAddress >> shifter) & 0xFF);
			}
			return new RAPIPacket(RAPICommand.EraseXF, payload);

		}
		public static RAPIPacket IC_InfoRequest()
		{
			return new RAPIPacket(RAPICommand.ICInfoRequest);
		}
		public static RAPIPacket EnterBootLoader()
		{
			return new RAPIPacket(RAPICommand.EnterBootLoader);
		}
		public static RAPIPacket Exit()
		{
			return new RAPIPacket(RAPICommand.Exit);
		}

		// this is a command for xmp 2.0  FDRE (FDRE, FDRF) write/read Remove functions
		public static RAPIPacket RemoveAllUpgradeCodes()
		{
			// Same type/code layout as RemoveUpgrade, with device type 0xFF and code 0x0000.
			byte[] payload = new byte[3] { 0xff, 0x00, 0x00 }; // 3 bytes 0xff 0x00 0x00
			return new RAPIPacket(RAPICommand.RemoveUpgradeCode, payload);
		}
		public static RAPIPacket RemoveUnusedUpgrade()
		{
			return new RAPIPacket(RAPICommand.RemoveUnusedUpgrade);
		}
		public static RAPIPacket RemoveUpgrade(byte deviceType, ushort deviceCode)
		{
			byte[] payload = new byte[3];

			payload[0] = deviceType;
			payload[1] = (byte)((deviceCode & 0xFF00) >> 8);
			payload[2] = (byte)((deviceCode & 0x00FF));

			return new RAPIPacket(RAPICommand.RemoveUpgradeCode, payload);
		}
		public static RAPIPacket ListUpgrade(byte deviceType)
		{
			return new RAPIPacket(RAPICommand.ListUpgradeCode, deviceType);
		}
		public static RAPIPacket ListeAllUpgrade()
		{
			// 0xFF equals RAPIPacket.RAPI_AllDeviceTypes. The cast selects the single-byte
			// constructor rather than the byte-array one.
			return new RAPIPacket(RAPICommand.ListUpgradeCode, (byte)0xFF);
		}
	}
}
