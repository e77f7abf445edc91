/*
 * Numbers each blaster kind explicitly, so the stored integers stay fixed.
 */
namespace FENTETRO.Services.Blaster
{
    public enum BlasterType : int
    {
        LocalIR = 0,
        PCSimulation = 1,
        Polynesia = 2,
        IRBridge = 3,
        UCE = 4,
        Portal = 5
    }
}
