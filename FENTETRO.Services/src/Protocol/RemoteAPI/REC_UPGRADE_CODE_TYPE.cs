/*
 * Carries an opaque payload that takes every remaining byte of the buffer; Size and GetBytes
 * simply reflect the stored array.
 */
using System;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class REC_UPGRADE_CODE_TYPE : IRAPIDataStructure
    {
        public byte[] Data;
        public int Size{
            get
            {
                int size = 0;
                if (this.Data != null)
                {
                    size = Data.Length;
                }

                return size;
            }
        }
        
        public byte[] GetBytes()
        {
            return this.Data;
        }

        /// <summary>
        /// Everything from index to the end becomes Data, and index ends at data.Length. With no
        /// bytes left, Data keeps its old value and the load still succeeds. GetBytes returns this
        /// same array, not a copy.
        /// </summary>
        public bool Load(byte[] data, ref int index)
        {
            bool isLoaded = false;
            try
            {
                int size = data.Length - index;
                if (size > 0)
                { 
                    this.Data = new byte[size];
                    Array.Copy(data, index, Data, 0, size);
                    index += size;
                }
                isLoaded = true;
            }
            catch (Exception)
            {

            }
            return isLoaded;
        }
    }
}
