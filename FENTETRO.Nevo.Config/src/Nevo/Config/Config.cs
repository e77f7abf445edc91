/*
 * Static helpers for Android logging and for opening XML template assets; Context must be set
 * before any template can be opened.
 */
using System;
using System.IO;
using FENTETRO.Nevo.ObjectStore;
using System.Xml.Serialization;
using Android.Content;

namespace FENTETRO.Nevo.Config
{
    public class Config
    {
        public static void Debug(string text)
        {
            // Null or empty text is not logged.
            if (!string.IsNullOrEmpty(text))
                Android.Util.Log.Debug("FENTETRO.NevoSmart", text);
        }

        public static void DebugWriteLine(string text)
        {
        }

        public static Stream GetTemplateStream(string TemplateName)
        {
            // For the name "Room" this opens Templates/Room.xml from the app assets.
            var templatePath = Path.Combine("Templates", (TemplateName + ".xml"));
            Stream stream = null;

            try
            {          
                // This throw is caught below, so a missing Context, like a missing asset, yields
                // null rather than an exception.
                if (Context == null)
                    throw new InvalidOperationException("Must set FENTETRO.Nevo.Context.Context before loading a configuration.");
                stream = Context.Assets.Open(templatePath);
            }
            catch (Exception)
            {
                stream = null;
            }
            return stream;
        }

        public static Context Context
        {
            get;
            set;
        }
    }
}
