using System;


namespace FENTETRO.Services.EPG.Model
{
    [Serializable]
    public enum SourceType
    {
        /// <summary>
        /// Values go up from zero in order; adding or moving members renumbers everything after
        /// them.
        /// </summary>
        PPV = 0,    //along with , pay per view , On Demand , Savings , etc
        Premium, //When source is Premium
        LO,       //When source is Local Cable
        Basic,    //When source is Cable Basic Channels
        Broadcast,//When source is Local Over Air OR Local Satellite
        Blend,    //When source is a Combination of any of above.
        VOD,      //When source is VOD
        Network   //When program is on the Network (We wont see this much)
    }
}
