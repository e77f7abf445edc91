/*
 * Collects per-mode device settings in a dictionary keyed by mode type: a codeset plus channel and
 * volume lock bytes stored as DeviceModeType values.
 */
using System.Collections.Generic;

namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public class RemoteConfig
    {
        public Dictionary<DeviceModeType, DeviceModeConfig> DeviceConfigs = new Dictionary<DeviceModeType, DeviceModeConfig>();

        public RemoteConfig()
        {
        }

        /// <summary>
        /// The first configuration added for a mode type wins; later calls for the same type are
        /// ignored rather than overwriting or throwing. Lock bytes are cast as they are, so values
        /// that are not DeviceModeType members are kept unchanged.
        /// </summary>
        public void AddDeviceConfig(DeviceModeType modeType, ushort codeset, byte volLockmode, byte chLockmode)
        {
            DeviceModeConfig config = new DeviceModeConfig();
            config.Codeset = codeset;
            config.ChannelLock = (DeviceModeType)chLockmode;
            config.VolumeLock = (DeviceModeType)volLockmode;

            if (!this.DeviceConfigs.ContainsKey(modeType))
            {
                this.DeviceConfigs.Add(modeType, config);
            }
        }
    }

    public class DeviceModeConfig
    {
        public DeviceModeType ChannelLock;
        public ushort Codeset;
        public DeviceModeType VolumeLock;
    }
}
