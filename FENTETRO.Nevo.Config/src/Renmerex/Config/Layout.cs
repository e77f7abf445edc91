using System.Collections.Generic;
using System.Linq;

namespace FENTETRO.Nevo.Config
{
    /// <summary>
    /// Functions for creating a device layout from a codeset
    /// </summary>
    static public class Layout
    {
        /// <summary>
        /// Returns which outrons in a codeset don't have keys placed.
        /// </summary>
        static public string[] ComputeUnpickedOutrons(Device device)
        {
            MasterControl mc = MasterControl.Instance;

            var blaster = device.GetBlaster();
            // Null (not an empty array) means the device has no blaster, codeset or key map.
            if (blaster == null) return null;

            var codeset = mc.GetCodeset(blaster.Variant, device.CodeSet);
            if (codeset == null) return null;

            int[] keys = codeset.KeyMap;
            if (keys == null || keys.Length == 0) return null;

            // go through all the pages and get the picked outrons
            var PickedOutrons = new List<string>();
            foreach (var p in device.Pages)
            {
                foreach (var c in p.Controls)
                {
                    foreach (var e in c.Events)
                    {
                        // Picks are upper-cased for the Except below, so a null Pick throws here.
                        PickedOutrons.Add(e.Pick.ToUpper());
                    }
                }
            }

            // Get the list of outrons
            var ValidOutrons = new List<string>();
            foreach(var k in keys)
            {
                // Only the first character of the codeset string is passed; a codeset that
                // translates to null is skipped.
                string outron = mc.Translate(blaster.Variant, device.CodeSet[0], k);
                if (outron != null) ValidOutrons.Add(outron);
            }

            // Exclude VOLUP/VOLDWN it would be unusual to pick those
            PickedOutrons.Add("VL-");
            PickedOutrons.Add("VL+");

            // Distinct plus Except makes the result unique and excludes every pick, comparing
            // case-sensitively against upper-cased picks.
            return ValidOutrons.Distinct().Except(PickedOutrons).ToArray();
        }

        static public Page[] LayoutUnpickedOutrons(Device device)
        {
            return PickOntoPages(ComputeUnpickedOutrons(device));
        }

        /// <summary>
        /// Pick the given outrons onto "Unpicked" pages.
        /// </summary>
        /// <param name="Outrons"></param>
        /// <returns></returns>
        static public Page[] PickOntoPages(string[] Outrons)
        {
            // No outrons gives null, never an empty page array.
            if (Outrons == null || Outrons.Length == 0) return null;

            // Always a single 15-key page; outrons past the fifteenth are dropped.
            var page = Templates.LoadPage(PageTemplateType.Slim3x5, Regions.US);
            int Key = 0;
            foreach (var c in page.Controls)
            {
                if (Key >= Outrons.Length)
                {
                    // Spare slots get "-" and keep their template pick.
                    c.Label = "-";
                }
                else
                {
                    c.Label = Outrons[Key];
                    // Assumes every template control has at least one event.
                    c.Events[0].Pick = Outrons[Key];
                }

                ++Key;
            }

            return new Page[] { page };
        }
    }
}
