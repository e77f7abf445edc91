/*
 * A searchable device-type list whose match rule also treats "television" and "tv" as the same
 * word.
 */
using System;
using System.Linq;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.SetupWizard
{
    public class FullTypeList : SearchListButton
    {
        public FullTypeList(int width, int height, ThemeManager themes)
            : base(width, height, themes)
        {
            _inputHint = NevoResourceManager.GetString("Dlg_DeviceType_Hint");
        }

        /// <summary>
        /// All checks are case-insensitive. A row matches if its label contains the text; or the
        /// text is a prefix of "television" and the label contains "tv" ("tele" matches "TV Box");
        /// or the text starts with "tv" and the label is exactly "television".
        /// </summary>
        protected override bool IsMatchSearchCriteria(string itemLabel, string searchText)
        {
            string television = "television";            
            if (itemLabel.ToLower().Contains(searchText.ToLower()))
            {
                return true;
            }            
            else if (television.StartsWith(searchText.ToLower()) && itemLabel.ToLower().Contains("tv"))
            {
                return true;
            }
            else if (searchText.ToLower().StartsWith("tv") && itemLabel.ToLower() == television)
            {
                return true;
            }
            return false;
        }
    }
}
