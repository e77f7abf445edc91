/*
 * Builds a mini remote preview for a device from given remote and button themes, a label and a
 * shape id, which SetTheme applies after the base constructor.
 */
namespace FENTETRO.Nevo.Controls
{
	using com.fentetro.nevo.render;
	using FENTETRO.Nevo.Config;
	using FENTETRO.Nevo.Enums;

	public class MiniRemoteCustomization : MiniRemoteTemplate
	{
		public MiniRemoteCustomization(ThemeManager themes, GLFont font, FENTETRO.Nevo.Config.Device device, RemoteTheme remotes, ButtonTheme buttons, string label, int remoteShapeId) : base(themes, font)
		{
			this._device = device;
			base.SetTheme(remotes, buttons, label, (RemoteShapeType) remoteShapeId);
		}
	}
}
