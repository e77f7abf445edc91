/*
 * Callback that receives the CelebrityInfo of a selected celebrity.
 */
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.Controls.EPG.About
{
    public delegate void CelebritySelected(CelebrityInfo celebrity);
}
