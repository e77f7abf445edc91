/*
 * Loads per-id key-function metadata (label, icon and anchor) from two XML templates into
 * dictionaries, then answers lookups against them through one lazily created instance. The
 * constructor parses the main template, whose failures propagate, and then a second template,
 * whose failures are only logged. GetAllFunctions and GetPairedFunctions first fetch a codeset's
 * key map from MasterControl. They then turn either each listed id, or each function group whose
 * ids are all available, into KeyFunctionItem entries, using the main dictionaries for labels and
 * icons. The lookup methods return an empty string, or Center, for ids the templates don't list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FENTETRO.NevoCommon;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Nevo.Config;
using FENTETRO.Services.Data;

namespace FENTETRO.Services.Managers
{
    public class KeyEditManager
    {
        public static string DEFAULTKEYICON = "stop";

        private static KeyEditManager _singleton = null;
        private const string FUNCTION = "Function";
        private const string FUNCTION_GROUP = "//FunctionGroup";
        private const string ICON = "icon";
        private const string ID = "id";

        /// <summary>
        /// The dictionaries without UCE in their name hold the main template's data; the UCE ones
        /// hold the second template's and stay null if that template fails before they are created.
        /// </summary>
        private Dictionary<int, Anchor> _anchorDictionary;
        private Dictionary<int, Anchor> _anchorUCEDictionary;
        /// <summary>
        /// Kept so that group lookups can run later without reloading the template.
        /// </summary>
        private XmlNode _functions;
        private Dictionary<int, string> _iconDictionary;
        private Dictionary<int, string> _iconUCEDictionary;
        private Dictionary<int, string> _labelDictionary;
        private Dictionary<int, string> _labelUCEDictionary;


        protected KeyEditManager()
        {
            _labelDictionary = new Dictionary<int, string>();
            _iconDictionary = new Dictionary<int, string>();
            _anchorDictionary = new Dictionary<int, Anchor>();

            Stream functionStream = FENTETRO.Nevo.Config.Config.GetTemplateStream(NevoStringManager.GetResourceString("FunctionsFileName"));

            XmlDocument doc = new XmlDocument();
            doc.Load(functionStream);

            _functions = doc.SelectSingleNode("//FunctionList");
            // //Function matches every Function element anywhere, including those nested in
            // FunctionGroup elements. A missing or non-numeric id, or a missing label, throws out
            // of the constructor. Dictionary.Add also throws on a repeated id, so an id listed
            // both on its own and inside a group aborts construction.
            foreach (XmlNode node in doc.SelectNodes("//Function"))
            {
                int id = int.Parse(node.Attributes[ID].Value);
                string label = NevoStringManager.GetResourceString(node.Attributes["label"].Value);
                string icon = node.Attributes[ICON] != null ? node.Attributes[ICON].Value : string.Empty;
                Anchor anchor = default(Anchor);
                // A missing anchor attribute or a name that is not an Anchor member is logged and
                // leaves default(Anchor), the enum's zero value.
                try
                {
                    anchor = (Anchor)Enum.Parse(typeof(Anchor), node.Attributes["anchor"].Value);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());

                }
                _labelDictionary.Add(id, label);
                _iconDictionary.Add(id, icon);
                _anchorDictionary.Add(id, anchor);
            }

            #region UISStyle Key Editor
            // Everything for the second template sits in one try. A failure is only logged, and
            // the UCE dictionaries keep whatever was added before it, or stay null if the load
            // failed first.
            try
            {
                functionStream = FENTETRO.Nevo.Config.Config.GetTemplateStream(NevoStringManager.GetResourceString("UCEFunctionsFileName"));
                doc = new XmlDocument();
                doc.Load(functionStream);
                XmlNodeList nodes = doc.SelectNodes("//Function");
                _iconUCEDictionary = new Dictionary<int, string>();
                _labelUCEDictionary = new Dictionary<int, string>();
                _anchorUCEDictionary = new Dictionary<int, Anchor>();
                foreach (XmlNode node in nodes)
                {
                    int id = int.Parse(node.Attributes[ID].Value);
                    string label = NevoStringManager.GetResourceString(node.Attributes["label"].Value);
                    string icon = node.Attributes[ICON] != null ? node.Attributes[ICON].Value : string.Empty;
                    Anchor anchor = default(Anchor);
                    try
                    {
                        anchor = (Anchor)Enum.Parse(typeof(Anchor), node.Attributes["anchor"].Value);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.ToString());

                    }

                    
                    _labelUCEDictionary.Add( id, label);
                    _iconUCEDictionary.Add( id, icon);
                    _anchorUCEDictionary.Add( id, anchor);
                }
                
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            #endregion
        }

        /// <summary>
        /// Created on first read and reused afterwards, so the templates are parsed once. If the
        /// main template throws, _singleton stays null and the next read tries again.
        /// </summary>
        public static KeyEditManager Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new KeyEditManager();
                }
                return _singleton;
            }
        }

        /// <summary>
        /// Returns the codeset's KeyMap array of function ids, or null when MasterControl has no
        /// such codeset or it has no key map.
        /// </summary>
        private int[] AllAvaliableFunctions(string codeset, BlasterVariant variant)
        {
            BlasterBinary binary = MasterControl.Instance.GetCodeset(variant, codeset);
            if (binary != null && binary.KeyMap != null)
            {
                return binary.KeyMap;
            }
            return null;
        }

        /// <summary>
        /// Flattens every group's child Function ids in document order; ids shared between groups
        /// appear more than once.
        /// </summary>
        private List<int> GetPairFunctionIdList()
        {
            List<int> idList = new List<int>();
            // Because the path starts with //, SelectNodes searches the whole document that
            // _functions belongs to, not only below it.
            foreach (XmlNode groupNode in _functions.SelectNodes(FUNCTION_GROUP))
            {
                IEnumerable<int> ids = groupNode.SelectNodes(FUNCTION).Cast<XmlNode>().Select(f => int.Parse(f.Attributes[ID].Value));
                idList.AddRange(ids);
            }

            return idList;
        }

        /// <summary>
        /// Builds one single-id item per key-map entry, in key-map order; ids missing from the main
        /// template get an empty label and icon. A null or empty key map gives an empty list.
        /// </summary>
        public List<KeyFunctionItem> GetAllFunctions(string codeset, BlasterVariant variant)
        {
            List<KeyFunctionItem> keyItemList = new List<KeyFunctionItem>();


            int[] keyMap = AllAvaliableFunctions(codeset, variant);


            if (keyMap != null && keyMap.Length > 0)
            {
                foreach (int id in keyMap)
                {
                    KeyFunctionItem function = new KeyFunctionItem();
                    string label = GetResourceFunctionLabel(id);
                    string icon = GetResourceFunctionIcon(id);
                    function.Functions.Add(id, label);
                    function.Icon = string.IsNullOrEmpty(icon) ? string.Empty : icon;
                    keyItemList.Add(function);
                }
            }
            return keyItemList;
        }

        /// <summary>
        /// Adds one item per group whose ids are all in the key map, holding all of that group's
        /// ids and labels and no icon. For example, group {10, 11} with key map {5, 10, 11}
        /// intersects to 2, which matches the group's 2 ids, so the group is added; with key map
        /// {10} only 1 matches and the group is skipped.
        /// </summary>
        public List<KeyFunctionItem> GetPairedFunctions(string codeset, BlasterVariant variant)
        {
            List<KeyFunctionItem> pairedKeyItemList = new List<KeyFunctionItem>();

            int[] keyMap = AllAvaliableFunctions(codeset, variant);
            if (keyMap != null && keyMap.Length > 0)
            {
                List<int> availableFunctions = new List<int>(keyMap);
                foreach (XmlNode groupNode in _functions.SelectNodes(FUNCTION_GROUP))
                {
                    IEnumerable<int> ids = groupNode.SelectNodes(FUNCTION).Cast<XmlNode>().Select(f => int.Parse(f.Attributes[ID].Value));
                    // Intersect yields distinct ids, so a group that lists an id twice never
                    // matches its own count. An empty group matches with 0 and yields an item with
                    // no functions.
                    int count = availableFunctions.Intersect(ids).Count();

                    if (count == ids.Count())
                    {

                        KeyFunctionItem function = new KeyFunctionItem();
                        function.Icon = string.Empty;
                        foreach (int id in ids)
                        {
                            string label = GetResourceFunctionLabel(id);
                            function.Functions.Add(id, label);
                        }
                        pairedKeyItemList.Add(function);
                    }
                }

            }
            return pairedKeyItemList;
        }

        /// <summary>
        /// Unknown ids get Center, while known ids whose anchor failed to parse return the stored
        /// zero value.
        /// </summary>
        public Anchor GetResourceFunctionAnchor( int functionId )
        {
            Anchor anchor = Anchor.Center;
            if (_anchorDictionary.ContainsKey(functionId))
            {
                anchor = _anchorDictionary[functionId];
            }
            return anchor;
        }

        public string GetResourceFunctionIcon(int functionId)
        {
            string label = string.Empty;
            if (_iconDictionary.ContainsKey(functionId))
            {
                label = _iconDictionary[functionId];
            }
            return label;
        }

        public string GetResourceFunctionLabel(int functionId)
        {
            string label = string.Empty;
            if (_labelDictionary.ContainsKey(functionId))
            {
                label = _labelDictionary[functionId];
            }
            return label;
        }

        /// <summary>
        /// Unlike the other lookups, this one needs the UCE dictionary to have been created by the
        /// constructor.
        /// </summary>
        public string GetResourceUCEFunctionIcon(int functionId)
        {
            string label = string.Empty;
            if (_iconUCEDictionary.ContainsKey(functionId))
            {
                label = _iconUCEDictionary[functionId];
            }
            return label;
        }
    }
}
