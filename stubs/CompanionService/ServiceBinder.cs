// Replacement of the companion Java service: the common part of its binders (interface token
// check, reply header, the device parcel the app's QuicksetDevice reads).
using System.Collections.Generic;
using Android.OS;

namespace CompanionService
{
    public abstract class ServiceBinder : Binder
    {
        /// <summary>
        /// The platform's interface-query code, answered with the descriptor.
        /// </summary>
        private const int INTERFACE_TRANSACTION = 1598968902;

        protected readonly Companion Service;

        protected ServiceBinder(Companion service)
        {
            Service = service;
        }

        public abstract string Descriptor { get; }

        /// <summary>
        /// Reads the arguments of the call (after the token) and writes its result; false for a
        /// code the interface does not have.
        /// </summary>
        protected abstract bool Handle(int code, Parcel data, Parcel reply);

        protected override bool OnTransact(int code, Parcel data, Parcel reply, int flags)
        {
            if (code == INTERFACE_TRANSACTION)
            {
                reply.WriteString(Descriptor);
                return true;
            }
            // Throws for a parcel written for another interface.
            data.EnforceInterface(Descriptor);
            // The reply starts with the "no exception" header the proxies' ReadException takes.
            reply.WriteNoException();
            lock (Service.Lock)
            {
                return Handle(code, data, reply);
            }
        }

        protected static void WriteBool(Parcel reply, bool value)
        {
            reply.WriteInt(value ? 1 : 0);
        }

        /// <summary>
        /// A device as the app's QuicksetDevice(Parcel) reads it: presence int, id, codeset, name,
        /// brand, type name, key ids.
        /// </summary>
        protected void WriteDevice(Parcel reply, DeviceRecord device)
        {
            if (device == null)
            {
                reply.WriteInt(0);
                return;
            }
            reply.WriteInt(1);
            reply.WriteInt(device.Id);
            reply.WriteString(device.Codeset);
            reply.WriteString(device.Label);
            reply.WriteString(device.Brand);
            reply.WriteString(device.TypeName);
            reply.WriteIntArray(Service.KeysOf(device.Codeset));
        }

        protected void WriteDevices(Parcel reply, IList<DeviceRecord> devices)
        {
            if (devices == null)
            {
                reply.WriteInt(-1);
                return;
            }
            reply.WriteInt(devices.Count);
            foreach (DeviceRecord device in devices)
            {
                WriteDevice(reply, device);
            }
        }

        /// <summary>
        /// Reads a device the app wrote (presence int, then the QuicksetDevice fields); null for
        /// an empty entry.
        /// </summary>
        protected static DeviceRecord ReadDevice(Parcel data)
        {
            if (data.ReadInt() == 0)
            {
                return null;
            }
            DeviceRecord device = new DeviceRecord();
            device.Id = data.ReadInt();
            device.Codeset = data.ReadString();
            device.Label = data.ReadString();
            device.Brand = data.ReadString();
            device.TypeName = data.ReadString();
            data.CreateIntArray();
            return device;
        }
    }
}
