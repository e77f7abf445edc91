/*
 * Builds a room of devices from a UCE XML document. Import loads the stream and makes an
 * uneditable room named UCEActivities with a localized label. It gives the room one blaster of the
 * UCE variant, then adds one device for each /C/a element that has an i attribute, taking the
 * device's id, source and name from the attributes. The first such device becomes the room's
 * default device. When no element has an i attribute, the method returns null instead of a room.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using FENTETRO.Nevo.ObjectStore;

namespace FENTETRO.Nevo.Config
{
    public class UCE
    {
        static public Room Import( Stream docStream, Configuration c)
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the document
            // refers to.
            document.XmlResolver = null;
            document.Load(docStream);

            var DefaultRoom = new Room(c.DefaultLocation, c.DefaultUser);
            DefaultRoom.Name = "UCEActivities";
            DefaultRoom.Label = StringResourcesManager.GetResourceString("UCEDefaultRoomName");
            DefaultRoom.IsEditable = false;

            // The resource lookup may return an empty string, or its own key when no translation
            // exists; in either case the English label is used.
            if (string.IsNullOrEmpty(DefaultRoom.Label) || DefaultRoom.Label== "UCEDefaultRoomName")
            {
                DefaultRoom.Label = "Home Activities";
            }

            // Remove devices & shortcuts
            foreach (var s in DefaultRoom.Shortcuts)
            {
                c.DeleteItem(s);
            }
            
            foreach (var d in DefaultRoom.Devices)
            {
                c.DeleteItem(d);
            }

            Blaster blaster = new Blaster();
            // One string serves as the blaster's label, name and MAC address.
            blaster.Label = blaster.Name = blaster.MACAddress = "UCESetopBox";
            blaster.Variant = BlasterVariant.UCE;
            DefaultRoom.Associate(blaster);

            var nodeList = document.SelectNodes("/C/a");

            bool DevicesFound = false;

            if (nodeList != null)
            {
                foreach (XmlNode node in nodeList)
                {
                    XmlAttributeCollection nodeAttributes = node.Attributes;

                    XmlNode idnode = nodeAttributes.GetNamedItem("i");
                    // Elements without an i attribute are skipped and do not count toward
                    // DevicesFound.
                    if (idnode == null) continue;

                    DevicesFound = true;

                    Device device = new Device(DefaultRoom, c.DefaultUser);
                    XmlNode source = nodeAttributes.GetNamedItem("s");

                    // UCEId is derived from the new XML
                    // Source attribute may contain regions. 
                    if (source != null)
                        device.UCESource = source.Value;

                    device.UCEId = idnode.Value;
                    XmlNode name = nodeAttributes.GetNamedItem("n");
                    // Device label is taken from the XML name attribute if present
                    if (name != null)
                        device.Label = name.Value;
                    // UCE XML doesn't always have Name so check device.Label == String.IsNullOrEmpty
                    if (string.IsNullOrEmpty(device.Label))
                    {
                        device.Label = UCEConstants.GetUCEDeviceName(device.UCEId);
                    }

                    // Name is always the id attribute, while Label comes from the n attribute or,
                    // failing that, from the id's lookup.
                    device.Name = idnode.Value;
                    // Called once per device with the UCE variant, the device's codeset and the
                    // UCE key map.
                    c.NewBlasterBinary(blaster.Variant, device.CodeSet, UCEConstants.GetKeyMap());

                    if (DefaultRoom.DefaultDevice == null)
                        DefaultRoom.DefaultDevice = device;
                }
            }
            // If no devices are found that means there is no Home Activities. Returning null DefaultRoom is handled properly
            if (!DevicesFound)
                DefaultRoom = null; 

            return DefaultRoom;
        }
    }
}
