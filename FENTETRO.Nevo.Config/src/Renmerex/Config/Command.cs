/*
 * Holds one settable integer, Target, with no other state or behavior.
 */
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
	public class Command
	{
		public int Target { get; set; }
	}
}
