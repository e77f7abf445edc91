/*
 * When handled, applies the context's guide settings to the room and keeps the room's previous
 * settings so that OnBack can put them back.
 */
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Services.EPG.Model;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Flow.Implementation.ProgramGuideSetupFlow.States
{
	public class TestCompleteState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			var ctx = context as ProgramGuideSetupContext;
			previousSettings = ctx.Room.ChannelGuideSettings;
			ctx.Room.ChannelGuideSettings = ctx.ChannelGuideSettings;
		}

		public void OnBack (IContext context, IState fromState)
		{
			var ctx = (context as ProgramGuideSetupContext);
			ctx.Room.ChannelGuideSettings = (previousSettings);
		}

		/// <summary>
		/// Only Handle sets this; an OnBack before Handle writes this field's default value to the
		/// room.
		/// </summary>
		FENTETRO.Nevo.Config.GuideSettings previousSettings;

		#endregion
	}
}
