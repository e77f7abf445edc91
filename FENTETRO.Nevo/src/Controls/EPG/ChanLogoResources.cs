/*
 * Keeps channel logo entries keyed by source id, each with a url, a file path under a base folder
 * and a texture, behind one lock. Entries are added or updated as textures arrive, looked up by
 * id, and copied out for iteration. The set persists to an XML index whose root holds a tick
 * timestamp and the base folder. Load reads that index back, handing each ChanLogo element to
 * ChanLogoResource.Read, while Write asks each entry to write itself. DeleteResources and
 * FreeResources run per-entry cleanup and empty the map.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Nevo.Controls.EPG.Resources;
using com.fentetro.nevo.render;


namespace FENTETRO.Nevo.Controls.EPG
{
    public class ChanLogoResources
    {
        #region Constants
        /// <summary>
        /// Root element name; the next two constants are its attribute names.
        /// </summary>
        private const string XmlTag = "ChanLogoResources";
        private const string XmlTag_Timestamp = "Time";
        private const string XmlTag_BaseFolder = "Base";
        #endregion

        #region Fields
        /// <summary>
        /// Set to now on construction and replaced by Load when the file holds a parseable tick
        /// count. Write stores it as ticks.
        /// </summary>
        private DateTime _timestamp;
        private string _baseFolder = string.Empty;
        private Dictionary<int, ChanLogoResource> _resources = new Dictionary<int,ChanLogoResource>();
        /// <summary>
        /// Guards _resources in every method below that adds, reads, enumerates or clears it.
        /// </summary>
        private object _lockObj = new object();
        #endregion

        #region Properties
        public int Count
        {
            get
            {
                return _resources.Count;
            }
        }

        public DateTime TimeStamp
        {
            get
            {
                return _timestamp;
            }
            set
            {
                _timestamp = value;
            }
        }

        public string BaseFolder
        {
            get
            {
                return _baseFolder;
            }
            set
            {
                _baseFolder = value;
            }
        }
        #endregion

        #region Constructors
        public ChanLogoResources(string baseFolder)
        {
            _timestamp = System.DateTime.Now;
            _baseFolder = baseFolder;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A new id gets an entry whose path is Path.Combine(base folder, file); for example,
        /// "logos" and "12.png" give "logos/12.png" with the platform separator. An existing id
        /// keeps its url and path and only takes the new texture.
        /// </summary>
        public void AddResource(int sourceId, LoadableTexture texture, string url, string file)
        {
            lock (_lockObj)
            {
                ChanLogoResource resource = null;
                if(!_resources.TryGetValue(sourceId, out resource))
                {
                    resource = new ChanLogoResource(sourceId, url, Path.Combine(_baseFolder, file));
                    resource.Texture = texture;
                    _resources.Add(sourceId, resource);
                }
                else
                {
                    resource.Texture = texture;
                }
            }
        }

        /// <summary>
        /// Calls DeleteResource on each entry, then clears. An exception is logged and skips the
        /// Clear, so entries after the failing one stay in the map.
        /// </summary>
        public void DeleteResources()
        {
            if (_resources != null)
            {
                lock (_lockObj)
                {
                    try
                    {
                        foreach (KeyValuePair<int, ChanLogoResource> kvp in _resources)
                        {
                            kvp.Value.DeleteResource();
                        }

                        _resources.Clear();
                    }
                    catch (Exception ex)
                    {
                        FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine("ChanLogoResources.DeleteResources: " + ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Like DeleteResources but calls FreeResource. Exceptions are not caught here, and the
        /// lock is released as they leave.
        /// </summary>
        public void FreeResources()
        {
            if (_resources != null)
            {
                lock (_lockObj)
                {
                    foreach (KeyValuePair<int, ChanLogoResource> kvp in _resources)
                    {
                        kvp.Value.FreeResource();
                    }

                    _resources.Clear();
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public Texture GetChanResource(int sourceId)
        {
            LoadableTexture texture = null;
            ChanLogoResource resource = null;

            if (_resources != null)
            {
                lock (_lockObj)
                {
                    if (_resources.TryGetValue(sourceId, out resource))
                    {
                        texture = resource.Texture;
                    }
                }
            }

            return texture;
        }

        /// <summary>
        /// Returns a copy so callers can iterate without the lock; the copy is taken under the
        /// lock.
        /// </summary>
        public List<ChanLogoResource> GetResources()
        {
            List<ChanLogoResource> resources = new List<ChanLogoResource>();
            lock (_lockObj)
            {
                resources.AddRange(_resources.Values);
            }
            return resources;
        }

        /// <summary>
        /// A missing file does nothing. Entries are added to any already present, and any read
        /// error is logged.
        /// </summary>
        public void Load(string file)
        {
            if (File.Exists(file))
            {
                try
                {
                    using (XmlTextReader reader = new XmlTextReader(file))
                    {
                        // With no resolver, the reader fetches no external DTDs or entities.
                        reader.XmlResolver = null;
                        reader.Read();

                        // Continues only when the first node read is the root element.
                        if (reader.Name == XmlTag)
                        {
                            string temp = reader.GetAttribute(XmlTag_Timestamp);
                            if (!string.IsNullOrEmpty(temp))
                            {
                                long time = 0;
                                // The timestamp changes only when the attribute parses as a tick
                                // count; otherwise the current value stays.
                                if (long.TryParse(temp, out time))
                                {
                                    _timestamp = new DateTime(time);
                                }
                            }

                            // Replaces the base folder, with null when the attribute is absent.
                            _baseFolder = reader.GetAttribute(XmlTag_BaseFolder);

                            while (reader.Read())
                            {
                                if (reader.IsStartElement() && reader.Name == "ChanLogo")
                                {
                                    ChanLogoResource resource = new ChanLogoResource();
                                    if (resource.Read(reader, _baseFolder))
                                    {
                                        lock (_lockObj)
                                        {
                                            // Dictionary.Add throws on a repeated source id. The
                                            // outer catch logs it and ends the load, keeping the
                                            // entries read so far.
                                            _resources.Add(resource.SourceId, resource);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Writes the root with its timestamp and base folder, then each entry. It stops at the
        /// first entry whose Write returns false, and still closes the root. Failures are logged.
        /// </summary>
        public void Write(string file)
        {
            try
            {
                using (XmlTextWriter writer = new XmlTextWriter(file, System.Text.Encoding.UTF8))
                {
                    writer.WriteStartElement(XmlTag);
                    writer.WriteAttributeString(XmlTag_Timestamp, _timestamp.Ticks.ToString());
                    writer.WriteAttributeString(XmlTag_BaseFolder, _baseFolder);

                    lock (_lockObj)
                    {
                        foreach (KeyValuePair<int, ChanLogoResource> pair in _resources)
                        {
                            if (!pair.Value.Write(writer))
                            {
                                break;
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }
        #endregion
    }    
}
