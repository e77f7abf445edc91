using FENTETRO.Renmerex.ObjectStore;

namespace FENTETRO.Renmerex.Config
{
	/// <summary>
	/// Holds only a Target value.
	/// </summary>
	public class Command
	{
		public int Target { get; set; }
	}
}
