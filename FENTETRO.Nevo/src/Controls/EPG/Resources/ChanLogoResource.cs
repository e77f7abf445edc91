/*
 * Holds one channel logo entry (source id, download URL, local file and texture) and reads or
 * writes it as a ChanLogo element with URL, File and Id attributes.
 */
using System.IO;
using System.Xml;

namespace FENTETRO.Nevo.Controls.EPG.Resources
{
    public class ChanLogoResource
    {
        public const string XmlTag = "ChanLogo";
        private const string XmlTag_File = "File";
        private const string XmlTag_Id = "Id";
        private const string XmlTag_URL = "URL";
        public int SourceId;
        public LoadableTexture Texture;
        public string LocalFile = string.Empty;
        public string Url = string.Empty;

        public ChanLogoResource(int sourceId, string url, string file)
        {
            SourceId = sourceId;
            Url = url;
            LocalFile = file;
        }

        public ChanLogoResource()
        { 
        }

        public void DeleteResource() 
        {
            FreeResource();
            if (File.Exists(LocalFile))
            {
                File.Delete(LocalFile);
                // LocalFile is cleared only when the file existed and was deleted.
                LocalFile = string.Empty;
            }
        }

        public void FreeResource()
        {
            if (Texture != null)
            {
                // The texture is released through NevoSmart.DeleteExternal and then dropped from
                // this entry.
                FENTETRO.Nevo.NevoSmart.Instance.DeleteExternal(Texture);
                Texture = null;
            }
        }

        /// <summary>
        /// File holds only the name that Write stored, so it is joined to baseFolder here. A
        /// missing or unparsable Id leaves SourceId at 0. The method returns false only for a null
        /// reader.
        /// </summary>
        public bool Read(XmlTextReader reader, string baseFolder)
        {
            bool r = false;
            if (reader != null)
            {
                Url = reader.GetAttribute(XmlTag_URL);
                LocalFile = reader.GetAttribute(XmlTag_File);
                if (!string.IsNullOrEmpty(LocalFile))
                {
                    LocalFile = Path.Combine(baseFolder, LocalFile);
                }
                int.TryParse(reader.GetAttribute(XmlTag_Id), out SourceId);
                r = true;
            }
            return r;
        }

        public bool Write(XmlTextWriter writer)
        {
            bool r = false;
            if (writer != null)
            {
                writer.WriteStartElement(XmlTag);
                writer.WriteAttributeString(XmlTag_URL, Url);
                if (!string.IsNullOrEmpty(LocalFile))
                {
                    // Only the file name is written, so the index does not depend on the full
                    // path, and the attribute is left out when LocalFile is empty.
                    writer.WriteAttributeString(XmlTag_File, Path.GetFileName(LocalFile));
                }
                writer.WriteAttributeString(XmlTag_Id, SourceId.ToString());
                writer.WriteEndElement();
                r = true;
            }
            return r;
        }
    }
}
