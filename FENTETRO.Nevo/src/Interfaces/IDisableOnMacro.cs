/*
 * Contract for switching an implementer off or back on through one flag.
 */
namespace FENTETRO.Nevo.Interfaces
{
    public interface IDisableOnMacro
    {
        void Disable(bool disable);
    }
}
