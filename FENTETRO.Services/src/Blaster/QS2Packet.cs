/*
 * Represents a binary packet with an eight-byte header followed by the payload. The header holds
 * the four-byte UEIMAGIC value, a type byte, a subtype byte and a two-byte payload size.
 * CreateQS2Packet parses received bytes into this form, and ToBytes writes it back, with
 * UCECommandManager's short conversions applied to the size field in each direction. IsUCEHeader
 * checks only the magic.
 */
using System;
using System.Collections.Generic;
using FENTETRO.Collections;
using FENTETRO.NevoCommon.Diagnostic;
using System.Linq;

namespace FENTETRO.Services.Blaster
{
    public class QS2Packet
    {
        public const int HEADERSIZE = 8;

        public byte SubType;
        public byte Type;
        public byte[] Payload;
        /// <summary>
        /// Kept apart from Payload: parsing and the size-only constructor can leave it non-zero
        /// while Payload is null.
        /// </summary>
        public Int16 PayloadSize;

        private byte[] _header = FENTETRO.Services.Blaster.UCE.UCECommandManager.UEIMAGIC;

        public QS2Packet(byte type, byte subtype, Int16 size)
        {
            Type = type;
            SubType = subtype;
            PayloadSize = size;
        }

        /// <summary>
        /// A null payload leaves PayloadSize at 0 and Payload null.
        /// </summary>
        public QS2Packet(byte type, byte subtype, byte[] payload)
        {
            Type = type;
            SubType = subtype;

            if (payload != null)
            {
                this.PayloadSize = (Int16)payload.Length;
                this.Payload = payload;
            }
        }

        public QS2Packet(byte type)
        {
            Type = type;
        }

        /// <summary>
        /// Returns null when data is null, shorter than the header, lacks the magic, or throws
        /// while parsing. The payload is copied only when the declared size is positive and fully
        /// present. Otherwise Payload stays null while PayloadSize keeps the declared value, so a
        /// header claiming 4 bytes followed by only 2 gives size 4 and no payload.
        /// </summary>
        public static QS2Packet CreateQS2Packet(byte[] data)
        {
            QS2Packet packet = null;
            if (data != null && data.Length >= QS2Packet.HEADERSIZE)
            {
                try
                {
                    byte[] tempArray = new byte[4];
                    Array.Copy(data, 0, tempArray, 0, 4);
                    if (UCE.UCECommandManager.ValidateHeader(tempArray))
                    {
                        tempArray = new byte[2];
                        byte[] payload = null;
                        Array.Copy(data, 6, tempArray, 0, 2);
                        Int16 payLoadSize = UCE.UCECommandManager.NetworkToHostShort(tempArray);
                        if (payLoadSize > 0 && (data.Length - QS2Packet.HEADERSIZE) >= payLoadSize)
                        {
                            payload = new byte[payLoadSize];
                            Array.Copy(data, QS2Packet.HEADERSIZE, payload, 0, payLoadSize);
                        }

                        packet = new QS2Packet(data[4], data[5], payload);
                        packet.PayloadSize = payLoadSize;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(" ---- QS2Packet.CreateQS2Packet : " + ex.ToString());
                }
            }
            return packet;
        }

        /// <summary>
        /// Requires a full header length even though only the first four bytes are compared.
        /// </summary>
        public static bool IsUCEHeader(byte[] data)
        {
            bool matched = false;

            if (data != null && data.Length >= QS2Packet.HEADERSIZE)
            {
                matched = data[0] == FENTETRO.Services.Blaster.UCE.UCECommandManager.UEIMAGIC[0] &&
                            data[1] == FENTETRO.Services.Blaster.UCE.UCECommandManager.UEIMAGIC[1] &&
                            data[2] == FENTETRO.Services.Blaster.UCE.UCECommandManager.UEIMAGIC[2] &&
                            data[3] == FENTETRO.Services.Blaster.UCE.UCECommandManager.UEIMAGIC[3];
            }

            return matched;
        }

        public byte[] ToBytes()
        {
            List<byte> dataBytes = new List<byte>();
            dataBytes.AddRange(_header);
            dataBytes.Add(Type);
            dataBytes.Add(SubType);
            dataBytes.AddRange(FENTETRO.Services.Blaster.UCE.UCECommandManager.HostToNetworkShort(PayloadSize));

            // The size field is written even when no payload follows, so a packet from the
            // size-only constructor serializes as its eight header bytes alone.
            if (PayloadSize > 0 && Payload != null)
            {
                dataBytes.AddRange(Payload);
            }

            return dataBytes.ToArray();
        }
    }
}
