using System;
using System.Collections.Generic;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Protocol;

namespace FENTETRO.Services.Blaster
{
    /// <summary>
    /// UAPI layer over a data link: reads the packets the link receives, joins fragmented ones,
    /// and raises RAPIPacketEvent for Remote API replies (application Remote, opcode 0x41, the RAPI
    /// frame as payload) and UAPIPacketEvent for every other packet. CreateFragments splits a
    /// packet for links that take small packets only.
    /// </summary>
    public class UAPI
    {
        private const byte RAPIOpCode = 0x41;
        private const byte FragmentMask = (byte)UAPIPacket.BaseOptions.FragmentStart;
        private const int HeaderSize = 4;

        private readonly object _lockReceive = new object();
        private IDataComm _dataComm;
        private UAPIPacket _fragmentHeader;
        private List<byte> _fragmentPayload;

        public event Action<RAPIPacket> RAPIPacketEvent;
        public event Action<UAPIPacket> UAPIPacketEvent;

        /// <summary>
        /// A null link gives a UAPI that never raises an event.
        /// </summary>
        public UAPI(IDataComm dataComm)
        {
            _dataComm = dataComm;
            if (_dataComm != null)
            {
                _dataComm.DataAvailableEvent += HandleDataAvailable;
            }
        }

        /// <summary>
        /// Splits the packet's payload over packets of at most maxSize bytes each (header
        /// included), marked FragmentStart, Fragmented and FragmentEnd; all keep the packet's
        /// application, opcode and sequence. A packet that fits is returned as the only element.
        /// </summary>
        public static UAPIPacket[] CreateFragments(UAPIPacket packet, int maxSize)
        {
            byte[] payload = packet.Payload ?? new byte[0];
            int chunk = Math.Max(1, maxSize - HeaderSize);
            if (payload.Length <= chunk)
            {
                return new[] { packet };
            }

            int count = (payload.Length + chunk - 1) / chunk;
            UAPIPacket[] fragments = new UAPIPacket[count];
            for (int i = 0; i < count; i++)
            {
                int offset = i * chunk;
                byte[] part = new byte[Math.Min(chunk, payload.Length - offset)];
                Array.Copy(payload, offset, part, 0, part.Length);

                UAPIPacket.BaseOptions fragmentOption = (i == 0) ? UAPIPacket.BaseOptions.FragmentStart
                    : (i == count - 1) ? UAPIPacket.BaseOptions.FragmentEnd
                    : UAPIPacket.BaseOptions.Fragmented;
                UAPIPacket.BaseOptions options = (UAPIPacket.BaseOptions)(((byte)packet.Options & ~FragmentMask) | (byte)fragmentOption);
                fragments[i] = new UAPIPacket(packet.Application, options, packet.OpCode, part);
                fragments[i].Sequence = packet.Sequence;
            }
            return fragments;
        }

        private void HandleDataAvailable(object sender)
        {
            IDataComm dataComm = _dataComm;
            if (dataComm == null)
            {
                return;
            }
            try
            {
                byte[] data;
                while ((data = dataComm.ReadBytes()) != null)
                {
                    if (data.Length < HeaderSize)
                    {
                        continue;
                    }
                    UAPIPacket packet = Assemble(new UAPIPacket(data));
                    if (packet != null)
                    {
                        Dispatch(packet);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the whole packet once its last fragment is in, null while fragments are still
        /// coming. A fragment without a start is dropped.
        /// </summary>
        private UAPIPacket Assemble(UAPIPacket packet)
        {
            lock (_lockReceive)
            {
                byte fragment = (byte)((byte)packet.Options & FragmentMask);
                if (fragment == 0)
                {
                    return packet;
                }
                if (fragment == (byte)UAPIPacket.BaseOptions.FragmentStart)
                {
                    _fragmentHeader = packet;
                    _fragmentPayload = new List<byte>(packet.Payload);
                    return null;
                }
                if (_fragmentPayload == null)
                {
                    Logger.DebugWriteLine("UAPI: fragment without start dropped");
                    return null;
                }
                _fragmentPayload.AddRange(packet.Payload);
                if (fragment != (byte)UAPIPacket.BaseOptions.FragmentEnd)
                {
                    return null;
                }
                UAPIPacket.BaseOptions options = (UAPIPacket.BaseOptions)((byte)_fragmentHeader.Options & ~FragmentMask);
                UAPIPacket whole = new UAPIPacket(_fragmentHeader.Application, options, _fragmentHeader.OpCode, _fragmentPayload.ToArray());
                whole.Sequence = _fragmentHeader.Sequence;
                _fragmentHeader = null;
                _fragmentPayload = null;
                return whole;
            }
        }

        private void Dispatch(UAPIPacket packet)
        {
            if (packet.Application == UAPIPacket.AppID.Remote && packet.OpCode == RAPIOpCode)
            {
                var rapiHandler = RAPIPacketEvent;
                if (rapiHandler != null)
                {
                    rapiHandler(new RAPIPacket(packet.Payload));
                    return;
                }
            }
            var handler = UAPIPacketEvent;
            if (handler != null)
            {
                handler(packet);
            }
        }
    }
}
