/*
 * Parameterless void callback delegate; it signals only, passing no data.
 */
namespace FENTETRO.Services
{
    public delegate void IControlCallback();    
}
