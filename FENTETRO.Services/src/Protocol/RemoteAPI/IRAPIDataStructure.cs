/*
 * Contract for structures with a byte Size, GetBytes output and Load from an offset.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    internal interface IRAPIDataStructure
    {
        int Size { get; }
        byte[] GetBytes();
        bool Load(byte[] data, ref int index);
    }
}
