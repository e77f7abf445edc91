/*
 * Exposes the application's folder paths and reads a whole stream into a byte array.
 */
using System.IO;

namespace FENTETRO.NevoCommon.Interfaces
{
    public interface INevoFileManager
    {
        string ApplicationFolder { get; }
        string AssetsFolder { get; }
        string ConfigFolder { get; }
        string TemporaryFolder { get; }

        byte[] ReadFileStream(Stream fileStream);
    }
}
