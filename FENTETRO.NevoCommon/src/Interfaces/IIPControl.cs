/*
 * Queues an outron command for a device on the IP control path.
 */
using System.Collections.Generic;

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.DataType;

namespace FENTETRO.NevoCommon.Interfaces
{
    public interface IIPControl
    {
        void Queue(Device device, string outron);
    }
}
