/*
 * Frames and parses RAPI packets made of two length bytes, a command or status byte, the payload,
 * and a one-byte XOR checksum. The length counts every byte after the two length bytes. The
 * command constructors build this frame through ToRAPIBytes and keep it as both the inherited
 * Payload and the raw data. The byte-array constructor splits a received frame into status, record
 * length, payload and checksum.
 */
using FENTETRO.Services.Protocol.RemoteAPI;
using System;

namespace FENTETRO.Services.Protocol
{
	/// <summary>
	/// Class for creating RAPI (Remote API) packets
	/// </summary>
	public class RAPIPacket : UAPIPacket
	{
		private byte _checksum;
		private byte[] _rawData;
		/// <summary>
		/// Set only by the parsing constructor, so packets built here report 0.
		/// </summary>
		private ushort _recordLength;
		public RAPICommand Command;
		public byte[] RAPIPayload;
		public RAPIStatus Status = RAPIStatus.Unknown;

		/// <summary>
		/// Status comes from byte 2, the checksum from the last byte, and the record length from
		/// the first two bytes. The payload is copied only when the record length equals the frame
		/// length minus 2. For a 7-byte frame with length 5, bytes 3 to 5 are copied, and byte 6,
		/// the checksum, is left out. A shorter frame or a length mismatch leaves RAPIPayload null.
		/// </summary>
		public RAPIPacket(byte[] data) : base(data)
		{
			try
			{
				if (data != null && data.Length >= MinRAPIPacketSize)
				{
					_rawData = data;

					Status = (RAPIStatus)_rawData[2];

					_checksum = _rawData[_rawData.Length - 1];

					int off = 0;
					_recordLength = DataUtils.GetShortValue(_rawData, ref off);

					//
					// Two byte size value in the front, so the record size value should be size - 2.
					//
					if (_recordLength == (_rawData.Length - 2))
					{
						int len = _recordLength - 2;

						if (len > 0)
						{
							RAPIPayload = new byte[len];
							Array.Copy(_rawData, 3, RAPIPayload, 0, len);
						}
					}
				}
			} 
			catch (Exception)
			{
			}
		}

		public RAPIPacket(RAPICommand command, byte[] payload)
			: base(UAPIPacket.AppID.Remote, 0x41)
		{
			// Command must be set before ToRAPIBytes runs, because that method writes it into byte
			// 2.
			Command = command;
			RAPIPayload = payload;
			Payload = ToRAPIBytes(payload);
			_rawData = Payload;
		}

		public RAPIPacket(RAPICommand command) 
			: base(UAPIPacket.AppID.Remote, 0x41)
		{
			Command = command;
			RAPIPayload = null;
			Payload = ToRAPIBytes(null);
			_rawData = Payload;
		}

		public RAPIPacket(RAPICommand command, byte payload) 
			: base(UAPIPacket.AppID.Remote, 0x41)
		{
			Command = command;
			RAPIPayload = new byte[1];
			RAPIPayload[0] = payload;
			Payload = ToRAPIBytes(RAPIPayload);
			_rawData = Payload;
		}

		public RAPIPacket() 
			: base(UAPIPacket.AppID.Remote, 0x41)
		{
			
		}

		public byte CheckSum
		{
			get { return _checksum; }
		}

		public byte[] GetRawData
		{
			get { return _rawData; }
		}

		public ushort RecordLength
		{
			get { return _recordLength; }
		}

		/// <summary>
		/// XOR of every byte; null or empty input gives 0.
		/// </summary>
		private byte GetChecksum(byte[] data)
		{
			byte cs = 0;

			if (data != null && data.Length > 0)
			{
				foreach (byte b in data)
				{
					cs ^= b;
				}
			}
			return cs;
		}

		/// <summary>
		/// A 3-byte payload gives a 7-byte frame with length field 00 05. The checksum covers
		/// everything before it: for example, command 0x10 with no payload gives 00 02 10 and
		/// checksum 0x12.
		/// </summary>
		private byte[] ToRAPIBytes(byte[] RAPIData)
		{
			byte[] byteArray = null;
			try
			{
				int len = (RAPIData == null) ? 0 : RAPIData.Length;
				byteArray = new byte[len + MinRAPIPacketSize];

				// length field
				byteArray[0] = (byte) ((((byteArray.Length - 2) >> 8)) & 0xFF);
				byteArray[1] = (byte) (((byteArray.Length - 2)) & 0xFF);

				// sub command
				byteArray[2] = (byte) Command;

				if (len > 0) Array.Copy(RAPIData, 0, byteArray, 3, len);

				//checksum
				var csData = new byte[byteArray.Length - 1];
				if (csData.Length > 0)
				{
					Array.Copy(byteArray, 0, csData, 0, byteArray.Length - 1);
					_checksum = byteArray[byteArray.Length - 1] = GetChecksum(csData);
				}
			}
			catch (Exception)
			{
			}

			return byteArray;
		}

		/// <summary>
		/// Number of address bytes the address-based builders write: 4 for the listed MAXQ types, 0
		/// for Unknown, and 2 for every other type, including unlisted ones.
		/// </summary>
		public static int GetRemoteAddressSize(FENTETRO_IC_TYPE icType)
		{
			int addressSize = 2;
			switch (icType)
			{
				case FENTETRO_IC_TYPE.Unknown:
					addressSize = 0;
					break;
				case FENTETRO_IC_TYPE.JB:
				case FENTETRO_IC_TYPE.J9:
				case FENTETRO_IC_TYPE.J5:
				case FENTETRO_IC_TYPE.KB:
				case FENTETRO_IC_TYPE.K9:
				case FENTETRO_IC_TYPE.K5:
				case FENTETRO_IC_TYPE.PB:
				case FENTETRO_IC_TYPE.P9:
				case FENTETRO_IC_TYPE.P5:
				case FENTETRO_IC_TYPE.HCS08RC60:
				case FENTETRO_IC_TYPE.HCS08RC32:
				case FENTETRO_IC_TYPE.HCS08RC16:
				case FENTETRO_IC_TYPE.MAXQ613:
					addressSize = 2;
					break;
				case FENTETRO_IC_TYPE.MAXQ610:
				case FENTETRO_IC_TYPE.MAXQ612:
				case FENTETRO_IC_TYPE.MAXQ61H:
				case FENTETRO_IC_TYPE.MAXQ61C:
				case FENTETRO_IC_TYPE.MAXQ622:
					addressSize = 4;
					break;
			}

			return addressSize;
		}

		public void SetRawPayload(byte[] data)
		{
			// data is copied with its length bytes as given, and the XOR over all of data is
			// appended as one extra byte.
			if (data != null && data.Length >= 3)
			{
				Command = (RAPICommand)data[2];
				Payload = new byte[data.Length + 1];
				System.Array.Copy(data, Payload, data.Length);

				RAPIPayload = new byte[data.Length - 3];
				Array.Copy(data, 3, this.RAPIPayload, 0, this.RAPIPayload.Length);
				Payload[data.Length] = this.GetChecksum(data);
				_rawData = Payload;
			}
		}

		public override string ToString()
		{
			var strBuilder = new System.Text.StringBuilder();
			var str = string.Empty;

			// Returns an empty string while no raw data exists. Each payload byte prints as two
			// hex digits.
			if (_rawData != null)
			{
				if (this.RAPIPayload != null)
				{
					foreach (var b in this.RAPIPayload)
					{
						strBuilder.AppendFormat("{0:X02} ", b);
					}
				}

				str = string.Format("Len:{0}, Status:{1}, Payload:{2}", _recordLength, Status.ToString(), strBuilder.ToString());
			}

			return str;
		}

		/// <summary>
		/// Recomputes the XOR over every byte but the last and compares it with the stored
		/// checksum. Any exception, such as one from an empty raw array, gives false.
		/// </summary>
		public bool VerifyChecksum()
		{
			bool flag = false;

			try
			{
				if (_rawData != null)
				{
					var b = new byte[_rawData.Length - 1];
					Array.Copy(_rawData, b, b.Length);
					flag = (_checksum == GetChecksum(b));
				}
			}
			catch (Exception)
			{
			}
			return flag;
		}

		/// <summary>
		/// Two length bytes, the command or status byte and the checksum: a packet with no payload.
		/// </summary>
		public const int MinRAPIPacketSize = 4;
		private const int RAPIRecordLengthSize = 2;
		public const byte RAPI_AllDeviceTypes = 0xFF;
	}
}
