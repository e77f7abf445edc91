using System;

namespace FENTETRO.Services.EPG.Model
{
    /// <summary>
    /// The airings one schedule request returned, with the service they were asked for, so a
    /// late reply can be matched against the service that is current when it arrives.
    /// </summary>
    [Serializable]
    public class TvSchedule
    {
        public TvAiringEx[] Airings;
        public int ServiceId;

        public TvSchedule()
        {
        }

        public TvSchedule(int serviceId, TvAiringEx[] airings)
        {
            ServiceId = serviceId;
            Airings = airings;
        }
    }
}
