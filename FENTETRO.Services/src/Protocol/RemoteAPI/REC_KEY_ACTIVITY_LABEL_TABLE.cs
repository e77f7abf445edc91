/*
 * Serializes a table of N key activities as a count byte, N key codes, N key macros, a label font
 * byte, and then N labels. KeyCodes, Macros and Labels are parallel arrays, and each must hold
 * NumberOfActivies entries for GetBytes and Size to agree with Load. With a zero count, only the
 * count byte and the font byte are written or read.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_KEY_ACTIVITY_LABEL_TABLE : IRAPIDataStructure
    {
        public LabelFontType FontType;
        public byte[] KeyCodes;
        public LABEL[] Labels;
        public KeyMacro[] Macros;
        public byte NumberOfActivies;
        public REC_KEY_ACTIVITY_LABEL_TABLE()
        {
        }

        /// <summary>
        /// Example: 2 activities with 3-byte macros and labels of 4 and 5 bytes give 2 + 2 + 6 + 9
        /// = 19. A null Macros or Labels array with a nonzero count throws in the loop and is
        /// swallowed, returning the partial count.
        /// </summary>
        public int Size
        {
            get
            {
                int count = 0;
                try
                {
                    count = 2 + NumberOfActivies; // Number of activities + Label Font type +  Keycodes always available
                    if (NumberOfActivies > 0)
                    {
                        foreach (KeyMacro macro in Macros)
                        {
                            count += macro.Size;
                        }

                        foreach (LABEL label in Labels)
                        {
                            count += label.Size;
                        }
                    }
                }
                catch (Exception)
                {
                }
                return count;
            }
        }

        /// <summary>
        /// The font byte sits between the macros and the labels, so Load must read in this same
        /// order. A null array with a nonzero count throws, and only the bytes added so far are
        /// returned.
        /// </summary>
        public byte[] GetBytes()
        {
            List<byte> bytes = new List<byte>();

            try
            {
                bytes.Add(NumberOfActivies);
                
                if (NumberOfActivies > 0)
                {
                    bytes.AddRange(KeyCodes);
                    foreach (KeyMacro macro in Macros)
                    {
                        bytes.AddRange(macro.GetBytes());
                    }
                }

                bytes.Add((byte)FontType);

                if (NumberOfActivies > 0)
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
        /// Reads in GetBytes order and moves index past everything it consumes. After a macro
        /// fails, the font byte is still read, but the labels are skipped and false is returned.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                

                NumberOfActivies = data[index++];
                
                if (NumberOfActivies > 0)
                {
                    KeyCodes = new byte[NumberOfActivies];
                    Array.Copy(data, index, KeyCodes, 0, NumberOfActivies);
                    index += NumberOfActivies;

                    // Success is assumed here and cleared if any macro fails to load.
                    isLoaded = true;
                    Macros = new KeyMacro[NumberOfActivies];
                    for (int i = 0; i < NumberOfActivies; i++)
                    {
                        Macros[i] = new KeyMacro();
                        if (!Macros[i].Load(data, ref index))
                        {
                            isLoaded = false;
                            break;
                        }
                    }
                }
                FontType = (LabelFontType)data[index++];
                if (NumberOfActivies > 0 && isLoaded)
                {
                    Labels = new LABEL[NumberOfActivies];

                    for (int i = 0; i < NumberOfActivies; i++)
                    {
                        Labels[i]= new LABEL ();
                        if( !Labels[i].Load( data, ref index ) )
                        {
                            isLoaded = false;
                            break;
                        }
                    }
                }

                // An empty table counts as loaded; otherwise the macro and label results above stand.
                isLoaded = NumberOfActivies == 0 || isLoaded;
            }
            catch (Exception)
            {
            }
            return isLoaded;
        }
    }
}
