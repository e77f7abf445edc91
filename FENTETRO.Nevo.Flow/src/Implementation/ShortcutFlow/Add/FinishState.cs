/*
 * Adds the recorded shortcut to the room unless the room already holds it, and announces it with
 * ENTITY_ADDED when it has commands.
 */
using System;
using System.Collections.Generic;

using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Flow.Implementation.ShortcutFlow.Add
{
	public class FinishState: IState
	{
		#region IState implementation

		public void Handle (IContext context)
		{
			var ctx = (ShortcutContext)context;

			// A null CurrentShortcut makes the whole state do nothing.
			if (ctx.Optimize && ctx.CurrentShortcut != null){
				ctx.CurrentShortcut.Compress ();
			}

			if (ctx.CurrentShortcut != null){
				if (!ctx.Room.Shortcuts.Contains(ctx.CurrentShortcut)){

					// The raw events are copied before Associate and written back afterwards, so
					// RawEvents ends up as this pre-association copy, or as an empty list if it
					// was null.
					List<KeyLogEvent> evts = new List<KeyLogEvent>();
					if (ctx.CurrentShortcut.RawEvents != null){
						evts.AddRange(ctx.CurrentShortcut.RawEvents);
					}
					
					ctx.CurrentShortcut.Associate(ctx.Room);
					ctx.Room.Shortcuts.Add(ctx.CurrentShortcut);

					if (!ctx.CurrentShortcut.HasCommands && evts != null && evts.Count > 0){
						Debug.DebugWriteLine("Raw events from shortcut is removed.");
					}

					ctx.CurrentShortcut.RawEvents = evts;
				}

				// Also runs when the shortcut was already in the room.
				if (ctx.CurrentShortcut.HasCommands){
					ctx.Room.Notify(new NotifyParams(){ Event = NotifyEvent.ENTITY_ADDED, From = ctx.CurrentShortcut  });
				}
			}
		}

		public void OnBack (IContext context, IState fromState)
		{
		}

		#endregion
	}
}
