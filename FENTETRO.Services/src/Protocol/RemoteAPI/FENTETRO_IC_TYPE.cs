/*
 * IC type codes grouped by family: the C51 group counts from JB at 1 to P5 at 9, HCS08 from 16 to
 * 18, MAXQ from 20 to 25.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum FENTETRO_IC_TYPE
    {
        Unknown = 0,

        // C51
        JB = 1,
        J9,
        J5,
        KB,
        K9,
        K5,
        PB,
        P9,
        P5,

        // HCS08        
        HCS08RC60 = 16,
        HCS08RC32,
        HCS08RC16,
        
        // MAXQ
        MAXQ610 = 20,
        MAXQ612,
        MAXQ61H,
        MAXQ613,
        MAXQ61C,
        MAXQ622,
    }
}
