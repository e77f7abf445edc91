/*
 * Identifies a first-time screen: None, Splash or Eula, numbered from zero.
 */
namespace FENTETRO.Nevo.Controllers
{
    internal enum FirstTimeScreens
    {
        None = 0,
        Splash = 1,
        Eula = 2
    }
}
