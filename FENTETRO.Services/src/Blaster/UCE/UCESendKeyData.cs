/*
 * Holds a key-send payload; the constructor sets only KeyCode, so GetData returns Flag, Repeat,
 * KeyCode, Hi_KeyCode as zero, zero, keycode, zero.
 */
namespace FENTETRO.Services.Blaster.UCE
{
    internal class UCESendKeyData
    {
        public const int DataSize = 4;

        public byte
            Flag,
            Repeat,
            KeyCode,
            Hi_KeyCode;


        public UCESendKeyData(byte keycode)
        {
            this.KeyCode = keycode;
        }


        public byte[] GetData()
        {
            return (new byte[]
            {
                this.Flag,
                this.Repeat,
                this.KeyCode,
                this.Hi_KeyCode
            });
        }
    }
}
