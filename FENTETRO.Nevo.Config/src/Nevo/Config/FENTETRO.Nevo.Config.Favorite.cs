/*
 * A named, ordered configuration item that also has an icon, serialized as "Favorite".
 */
namespace FENTETRO.Nevo.Config
{
	[System.Xml.Serialization.XmlRootAttribute("Favorite")]
	public class Favorite : NevoBase
	{
		[System.Xml.Serialization.XmlElementAttribute("Icon")]
		public string Icon {
			get;
			set;
		}

		public Favorite ()
		{
		}
	}
}
