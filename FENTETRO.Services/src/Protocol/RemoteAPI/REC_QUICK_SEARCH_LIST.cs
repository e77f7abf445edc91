/*
 * Serializes a list of device codes as a count byte followed by each DEVICE's own bytes. Size
 * assumes three bytes per device, so 4 devices give 3 * 4 + 1 = 13.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_QUICK_SEARCH_LIST: IRAPIDataStructure 
    {
        public DEVICE[] DeviceCodes;
        public byte NumberOfDeviceIDs;
        public REC_QUICK_SEARCH_LIST()
        {
        }

        public int Size
        {
            get {
                return  3*NumberOfDeviceIDs + 1;
            }
        }

        /// <summary>
        /// Devices are written only for a nonzero count and a non-null array. Every array entry is
        /// then written, so the array length must equal the count.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.Add(NumberOfDeviceIDs);
            if (NumberOfDeviceIDs > 0 && DeviceCodes != null)
            {
                foreach (DEVICE id in DeviceCodes)
                {
                    byte[] device = id.GetBytes();
                    bytes.AddRange(device);
                }

            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Success is set right after the count byte and cleared when any DEVICE.Load fails; the
        /// loop stops there and leaves the later slots null. A zero count keeps the previous array.
        /// </summary>
        public bool Load( byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                NumberOfDeviceIDs = data[index++];
                isLoaded = true;
                if( NumberOfDeviceIDs > 0 )
                {
                    DeviceCodes = new DEVICE[NumberOfDeviceIDs];
                    for( int i =0; i < NumberOfDeviceIDs; i++ )
                    {
                        DEVICE device = new DEVICE ();
                        if(device.Load (data,ref index))
                        {
                            DeviceCodes[i] = device;
                        }
                        else
                        {
                            isLoaded = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return isLoaded;
        }
    }
}
