/*
 * Adds, removes, lists and synchronises a blaster's device configuration, with the blaster named
 * by a string; changes report a ServiceResult.
 */
using System.Collections.Generic;
using FENTETRO.Nevo.Config;

namespace FENTETRO.NevoCommon.Interfaces
{
    public interface IDeviceManager
    {
        ServiceResult AddDevice(Device device, string blaster);
        List<Device> GetConfiguration(string blaster);
        ServiceResult RemoveDevice(Device device, string blaster);
        ServiceResult SyncConfiguration(List<Device> devices, string blaster);
    }
}
