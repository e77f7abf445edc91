/*
 * Defines two RemoteAPI records for device modes. REC_MODE_SETUP holds a device code followed by
 * seven single-byte mode settings, written and read in the same field order.
 * REC_MODE_SETUP_LABEL_TABLE holds a count of modes, their mode key codes, a label font byte and
 * one length-prefixed LABEL per mode. Its Load consumes the layout that its GetBytes produces.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_MODE_SETUP: IRAPIDataStructure
    {
        public DEVICE DeviceCode;
        public byte ModeFlag;
        public byte AudioModeKey;
        public byte VideoModeKey;
        public byte ChannelModeKey;
        public byte IRSource;
        public byte InputSource;
        public byte NavigationLockSource;

        public LABEL Brand;
        public LABEL Model;

        public REC_MODE_SETUP()
        {
        }

        public int Size
        {
            get 
            {
                // The result is DeviceCode.Size plus the seven bytes from ModeFlag to
                // NavigationLockSource, plus the sizes of Brand and Model when they are non-null.
                int size = DeviceCode.Size + 7;
                if (Brand != null)
                {
                    size += Brand.Size;
                }

                if( Model != null )
                {
                    size += Model.Size;
                }
                return size;
            }
        }

        /// <summary>
        /// Writes the device code's own bytes, then the seven setting bytes in the order Load reads
        /// them.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            bytes.AddRange(DeviceCode.GetBytes());
            bytes.Add(ModeFlag);
            bytes.Add(AudioModeKey);
            bytes.Add( VideoModeKey);
            bytes.Add( ChannelModeKey);
            bytes.Add (IRSource);
            bytes.Add(InputSource);
            bytes.Add(NavigationLockSource);
            return bytes.ToArray();
        }

        public bool Load(byte[] data, ref int index)
        {
            // A read past the end throws and is caught. False is returned, with index already
            // moved past the bytes read so far and some fields already updated.
            bool isLoaded = false;
            try
            {
                // The device is rebuilt from a type byte and a two-byte value read by
                // DataUtils.GetShortValue, so the device code takes three bytes in this record.
                DEVICE device = new DEVICE();
                device.DeviceType = data[index++];
                device.ID = DataUtils.GetShortValue(data, ref index); // must be 2 bytes
                DeviceCode = device;
                ModeFlag = data[index++];
                AudioModeKey = data[index++];
                VideoModeKey = data[index++];
                ChannelModeKey = data[index++];
                IRSource = data[index++];
                InputSource = data[index++];
                NavigationLockSource = data[index++];

                isLoaded = true;
            }
            catch (Exception)
            {
            }
            return isLoaded;
        }
    }

    /// <summary>
    /// Layout is count N, N mode keys, a font byte, then N labels. For example, N = 2 with labels
    /// "TV" and "DVD" gives 2 + 2 + 3 + 4 = 11 bytes.
    /// </summary>
    public class REC_MODE_SETUP_LABEL_TABLE : IRAPIDataStructure
    {
        public LabelFontType FontType;
        public LABEL[] Labels;
        public byte[] ModeKeys;
        public byte NumberOfModes;

        public REC_MODE_SETUP_LABEL_TABLE()
        {
        }

        public int Size
        {
            get
            {
                int count = 2 + NumberOfModes;
                
                if (NumberOfModes > 0 && Labels != null)
                {
                    foreach (LABEL label in Labels)
                    {
                        count += label.Size;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// ModeKeys is added as it stands when N is nonzero, and Labels is written whenever it is
        /// non-null, so both must match NumberOfModes.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            try
            {
                bytes.Add(NumberOfModes);
                if (NumberOfModes > 0)
                {
                    bytes.AddRange(ModeKeys);
                }
                bytes.Add((byte)FontType);
                if (Labels != null)
                {
                    foreach (LABEL label in Labels)
                    {
                        bytes.AddRange(label.GetBytes());
                    }
                }
            }
            catch (Exception)
            {

            }

            return bytes.ToArray();
        }

        /// <summary>
        /// Null data returns false and leaves index unchanged. Labels is always allocated with N
        /// entries, even when N is 0. A label that fails stops the loop and returns false, leaving
        /// the remaining entries null.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            if (data != null)
            {
                try
                {
                    NumberOfModes = data[index++];
                    if (NumberOfModes > 0)
                    {
                        ModeKeys = new byte[NumberOfModes];
                        Array.Copy(data, index, ModeKeys, 0, ModeKeys.Length);
                        index += NumberOfModes;
                    }
                    FontType = (LabelFontType)data[index++];
                    Labels = new LABEL[NumberOfModes];
                    isLoaded = true;
                    for (int i = 0; i < Labels.Length; i++)
                    {
                        Labels[i] = new LABEL();
                        if (!Labels[i].Load(data, ref index))
                        {
                            isLoaded = false;
                            return isLoaded;
                        }
                    }
                    // Ends in success unless an exception is thrown or a label fails to load.
                    isLoaded = true;
                }
                catch (Exception)
                {
                }
            }
            return isLoaded;
        }
    }

}
