/*
 * Label font weight; Normal is 0 and Bold is 1.
 */
namespace FENTETRO.Services.Protocol.RemoteAPI
{
    public enum LabelFontType : int
    {
        Normal,
        Bold
    }
}
