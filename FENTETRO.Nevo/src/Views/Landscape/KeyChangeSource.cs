/*
 * Enumerates two sources of a key change: its label or its icon.
 */
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.Nevo.Views.Landscape
{
    public enum KeyChangeSource
    {
        Label,

        Icon
    }
}
