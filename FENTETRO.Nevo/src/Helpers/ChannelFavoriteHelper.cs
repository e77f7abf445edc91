/*
 * Turns a channel string into a list of NevoAction steps that tune a device, first zero-padding
 * numeric channels to the digit count the device's TuningBehavior asks for. Both macro builders
 * share FormatChannelNumber and hand its result to NevoAction.CreateChannelMacroList; the second
 * also appends a callback action.
 */
using System;
using System.Collections.Generic;

using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Helpers
{
    public sealed class ChannelFavoriteHelper
    {
        /// <summary>
        /// Accepts an optional sign, digits, and at most one decimal point followed by at least one
        /// digit, so "12", "+5" and "5.1" all match.
        /// </summary>
        private static System.Text.RegularExpressions.Regex _regex = new System.Text.RegularExpressions.Regex(@"^[-+]?[0-9]*\.?[0-9]+$");

        /// <summary>
        /// Returns null when device or behavior is null or the channel is empty. The conversion
        /// flag is not checked, so a channel that fails formatting is passed on unchanged.
        /// </summary>
        public static List<NevoAction> CreateChannelFavoriteMacro(Device device, TuningBehavior behavior, string channel)
        {
            List<NevoAction> chanMacro = null;
            if (device != null && behavior != null && !String.IsNullOrEmpty(channel))
            {
                bool didConvert = false;
                string chanFormatted = FormatChannelNumber(channel, behavior.DigitFormat, out didConvert);

                chanMacro = NevoAction.CreateChannelMacroList(device, chanFormatted, behavior);
            }
            return chanMacro;
        }

        public static List<NevoAction> CreateChannelFavoriteMacro(Device device, TuningBehavior behavior, string channel, object sender, NevoAction.NevoActionCallback callback)
        {
            List<NevoAction> chanMacro = null;
            if (device != null && behavior != null && !String.IsNullOrEmpty(channel))
            {
                bool didConvert = false;
                string chanFormatted = FormatChannelNumber(channel, behavior.DigitFormat, out didConvert);

                chanMacro = NevoAction.CreateChannelMacroList(device, chanFormatted, behavior);

                NevoAction nevoCallback = NevoAction.CreateCallbackAction(sender, callback);
                if (nevoCallback != null)
                {
                    chanMacro.Add(nevoCallback);
                }
            }
            return chanMacro;
        }

        public static string FormatChannelNumber(string chanNumber, TuningBehavior.ChannelDigitFormat format, out bool result)
        {
            string formatted = String.Empty;
            int intValue = 0;
            result = false;
            // Both tests must pass: the regex lets "5.1" through but Int32.TryParse rejects the
            // decimal point, so such a value returns unchanged with result false. IsMatch throws
            // on null, which the macro builders rule out with their empty check.
            if (_regex.IsMatch(chanNumber) && Int32.TryParse(chanNumber, out intValue))
            { 
                switch (format)
                {
                    case TuningBehavior.ChannelDigitFormat.FormatMajor:
                        // The D specifier sets a minimum width and never truncates: 7 becomes "07"
                        // here, "007" for FormatMinor and "0007" for the four-digit cases, while
                        // 123 stays "123".
                        formatted = intValue.ToString("D2");
                        break;
                    case TuningBehavior.ChannelDigitFormat.FormatMinor:
                        formatted = intValue.ToString("D3");
                        break;
                    case TuningBehavior.ChannelDigitFormat.FormatMinorAmerica:
                        formatted = intValue.ToString("D4");
                        break;
                    default:
                        formatted = intValue.ToString("D4");
                        break;
                }
                result = true;
            }
            else
            {
                formatted = chanNumber;
            }
            return formatted;
        }
    }
}
