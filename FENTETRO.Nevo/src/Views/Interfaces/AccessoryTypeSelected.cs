/*
 * Callback that receives a selected IRAccessoryType.
 */
using FENTETRO.Nevo.Config.HomeControl;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public delegate void AccessoryTypeSelected(IRAccessoryType type);
}
