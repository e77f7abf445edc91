/*
 * Builds sample configurations in memory and loads device and page templates as XML from the
 * assets of Config.Context, which must be set first. Loading a device's template goes through
 * Load, LoadDeviceTemplatePages, GetTemplateStream and OpenStream for the device template. It then
 * goes through LoadPage, GetPageStream and OpenStream for each page the template lists, applies
 * overrides, and merges the pages into the device. Stream lookups return null on any failure,
 * which the loaders turn into an exception or a null result. Save writes a device back out as XML.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
	public class Templates
	{
		public static Configuration CreateDefaultConfiguration()
		{
			Configuration configuration = new Configuration();
			User user = configuration.NewUser();
			user.Name = "Default User";
			user.Label = "You";
			configuration.DefaultUser = user;
			Location location = configuration.NewLocation();
			location.Name = "Default Location";
			location.Label = "Here";
			Room room = new Room(location, user);
			room.Name = "Default Room";
			room.Label = "Living Room";
			room.ChannelGuideSettings.Country = "";
			configuration.NewBlaster(BlasterVariant.QS);
			return configuration;
		}

		public static Configuration CreatePortalOCES14DemoConfiguration()
		{
			Configuration configuration = CreateDefaultConfiguration();
			CreateDefaultConfiguration();
			// Needs the configuration built above to already hold at least one room and one user.
			Room room = configuration.AllRooms[0];
			User user = configuration.AllUsers[0];
			foreach (Device allDevice in configuration.AllDevices)
			{
				configuration.DeleteItem(allDevice);
			}
			Device device = new Device(room, user);
			device.CodeSet = "T0818";
			device.Label = "Sharp TV";
			Device device2 = new Device(room, user);
			device2.CodeSet = "R1320";
			device2.Label = "Sound Bar";
			Device device3 = new Device(room, user);
			device3.CodeSet = "C1877";
			device3.Label = "STB";
			return configuration;
		}

		public static void CreateTestVector1(Configuration c)
		{
			User user = c.NewUser();
			user.Name = "Default User";
			user.Label = "You";
			c.DefaultUser = user;
			Location location = c.NewLocation();
			location.Name = "Default Location";
			location.Label = "Here";
			Room room = new Room(location, user);
			room.Name = "Room 3";
			room.Label = "Template Test";
			Blaster blaster = c.NewBlaster(BlasterVariant.QS);
			room.Associate(blaster);
			foreach (TemplateType item in new Enumerator(typeof(TemplateType), 1))
			{
				Device device = new Device(room, user);
				device.Associate(blaster);
				device.Template = item;
				device.Name = item.ToString();
				device.Label = item.ToString();
				device.DeviceTypeName = item.ToString();
				// Each listed case sets its code set and continues to the next template, so the
				// null assignment after the switch runs only for template values not listed.
				// Several types share a code set, such as the four home-control types sharing
				// H0000.
				switch (item)
				{
				case TemplateType.AMP:
					device.CodeSet = "A0000";
					continue;
				case TemplateType.CD:
					device.CodeSet = "D0000";
					continue;
				case TemplateType.Cable:
					device.CodeSet = "C0000";
					continue;
				case TemplateType.DVD:
					device.CodeSet = "Y0000";
					continue;
				case TemplateType.DirecTV:
					device.Brand = "DirecTV";
					device.CodeSet = "S0000";
					continue;
				case TemplateType.Drapes:
				case TemplateType.GenericHomeControl:
				case TemplateType.HVAC:
				case TemplateType.Lighting:
					device.CodeSet = "H0000";
					continue;
				case TemplateType.Misc_Audio:
					device.CodeSet = "M0000";
					continue;
				case TemplateType.Receiver:
					device.CodeSet = "R0000";
					continue;
				case TemplateType.Satellite:
					device.CodeSet = "S0000";
					continue;
				case TemplateType.TIVO:
					device.Brand = "TiVO";
					device.CodeSet = "V0000";
					continue;
				case TemplateType.TV:
					device.CodeSet = "T0000";
					// TV is the only case that also sets DeviceType.
					device.DeviceType = "T";
					continue;
				case TemplateType.VCR:
					device.CodeSet = "V0000";
					continue;
				}
				device.CodeSet = null;
			}
		}

		public static Stream GetPageStream(PageTemplateType type, Regions region)
		{
			if (type == PageTemplateType.Unknown)
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The enum name is upper-cased and every X becomes an underscore, so a value named Fox
			// would resolve to Templates/Page/FO_.xml.
			string text = type.ToString().ToUpperInvariant();
			if (text.Contains("X"))
			{
				text = text.Replace('X', '_');
			}
			stringBuilder.Append(text);
			stringBuilder.Append(".xml");
			string text2 = Path.Combine("Templates", "Page");
			text2 = Path.Combine(text2, stringBuilder.ToString());
			Config.DebugWriteLine("### Page Template: " + text2);
			return OpenStream(text2);
		}

		public static Stream GetTemplateStream(Regions region, TemplateType type)
		{
			if (type == TemplateType.None)
			{
				return null;
			}
			// The file name joins the upper-cased template name and the upper-cased first name
			// that EnumNames.First gives for the region. For example, TV with a first name of Us
			// would open Templates/Device/TV_US.xml.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(type.ToString().ToUpperInvariant());
			stringBuilder.Append("_");
			stringBuilder.Append(EnumNames.First(region).ToUpperInvariant());
			stringBuilder.Append(".xml");
			return OpenStream(Path.Combine(Path.Combine("Templates", "Device"), stringBuilder.ToString()));
		}

		/// <summary>
		/// Returns false when the device has no template or no pages come back. A missing or
		/// unreadable device template throws from LoadDeviceTemplatePages and is not caught here.
		/// </summary>
		public static bool Load(Device device, Regions region)
		{
			if (device == null)
			{
				throw new ArgumentNullException();
			}
			if (device.Template == TemplateType.None)
			{
				return false;
			}
			List<Page> list = LoadDeviceTemplatePages(device.Template, region);
			if (list == null)
			{
				return false;
			}
			device.MergeWithTemplate(list);
			return true;
		}

		public static List<Page> LoadDeviceTemplatePages(TemplateType template, Regions region)
		{
			if (template == TemplateType.None)
			{
				return null;
			}
			DeviceTemplate deviceTemplate = null;
			using (Stream stream = GetTemplateStream(region, template))
			{
				if (stream == null)
				{
					throw new Exception("Device Template " + ((object)template).ToString() + " not found.");
				}
				deviceTemplate = (DeviceTemplate)(object)new XmlSerializer(typeof(DeviceTemplate)).Deserialize(stream);
				if (deviceTemplate == null)
				{
					throw new Exception("Unable to load device template " + ((object)template).ToString());
				}
				deviceTemplate.Pages = new List<Page>();
				// num counts positions in PageTemplates and advances even when a page fails to
				// load, so Order and PageNumber keep each page's listed position. With three pages
				// listed and the second missing, the loaded pages get 0 and 2.
				int num = 0;
				foreach (PageTemplateType pageTemplate in deviceTemplate.PageTemplates)
				{
					Page page = LoadPage(pageTemplate, region);
					if (page != null)
					{
						// The page name is always replaced by the page template name, overriding
						// whatever the page XML held.
						page.Name = ((object)pageTemplate).ToString();
						page.Order = num;
						page.PageNumber = num;
						Control[] controls = page.Controls;
						foreach (Control control in controls)
						{
							page.PageNumber = num;
						}
						deviceTemplate.Pages.Add(page);
					}
					num++;
				}
				// Overrides are applied only after every listed page has been loaded.
				if (deviceTemplate.Overrides != null)
				{
					Override.Imbue(deviceTemplate.Overrides, deviceTemplate.Pages.ToArray());
				}
			}
			return deviceTemplate.Pages;
		}

		public static Page LoadPage(PageTemplateType pageType, Regions region)
		{
			if (pageType == PageTemplateType.Unknown)
			{
				return null;
			}
			// Any failure, including a missing page file, is caught and returns null, which the
			// caller skips.
			try
			{
				Page page = null;
				using (Stream stream = GetPageStream(pageType, region))
				{
					if (stream == null)
					{
						throw new Exception("Page Template " + ((object)pageType).ToString() + " not found.");
					}
					page = (Page)(object)new XmlSerializer(typeof(Page)).Deserialize(stream);
					if (page.Name == null)
					{
						page.Name = ((object)pageType).ToString();
					}
				}
				return page;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public static Stream OpenStream(string fullName)
		{
			Stream stream = null;
			try
			{
				// The exception for a missing context is caught below, so it also ends as a null
				// stream rather than reaching the caller.
				if (Config.Context == null)
				{
					throw new InvalidOperationException("Must set FENTETRO.Renmerex.Context.Context before loading a configuration.");
				}
				stream = Config.Context.Assets.Open(fullName);
			}
			catch (Exception)
			{
				stream = null;
			}
			return stream;
		}

		public static bool Save(string fullName, Device device)
		{
			// The store's save type is switched to deviceTemplate only while serializing, and the
			// finally block sets it to normal whether serialization succeeds or fails. A failure
			// returns false.
			device.Store.SaveTypeInProgress = ObjectStore.SaveType.deviceTemplate;
			try
			{
				using (FileStream fileStream = new FileStream(fullName, FileMode.Create))
				{
					new XmlSerializer(typeof(Device)).Serialize((Stream)fileStream, (object)device);
				}
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				device.Store.SaveTypeInProgress = ObjectStore.SaveType.normal;
			}
			return true;
		}
	}
}
