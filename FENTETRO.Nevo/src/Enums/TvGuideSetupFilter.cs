/*
 * TV guide setup filter levels: Standart, High, Premium, Pay and Adult.
 */
namespace FENTETRO.Nevo.Enums
{
    public enum TvGuideSetupFilter
    {
        Standart = 0,
        High = 1,
        Premium = 2,
        Pay = 3,
        Adult = 4
    }
}
