// Replacement of the companion Java service's com.fentetro.control.IQuickset binder: the local
// code search over the code database (types, brands, models with fuzzy scores, codesets) and
// the devices set up in the service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.OS;

namespace CompanionService
{
    /// <summary>
    /// Answers the IQuickset calls by transaction code, reading arguments in the order the comments
    /// give and replying with arrays, a device parcel or ints. Its search state links the calls:
    /// RetrieveBrands stores the type and brand list and clears the models; RetrieveModels scores
    /// the chosen brand's models with ModelMatch.FuzzyScore, drops those under the threshold, sorts
    /// them best first and stores them with their scores. RetrieveModels, RetrieveCodesets,
    /// RetrieveCodesetsByBrand and RetrieveModelFuzzyValues take indexes into those stored lists,
    /// so the calls must come in that order. Most calls check the auth key and reply with null, or
    /// NotAuthorized, when it is wrong.
    /// </summary>
    public class QuicksetBinder : ServiceBinder
    {
        public const string DESCRIPTOR = "com.fentetro.control.IQuickset";
        private const int DefaultFuzzyThreshold = 50;

        // The search state the index calls refer to, as in the original service: the brand list
        // of the last RetrieveBrands, the model list (with scores) of the last RetrieveModels.
        private string _brandType;
        private string[] _brands = new string[0];
        private Model[] _models = new Model[0];
        private int[] _modelScores = new int[0];
        private int _fuzzyThreshold = DefaultFuzzyThreshold;

        public QuicksetBinder(Companion service) : base(service)
        {
        }

        public override string Descriptor
        {
            get { return DESCRIPTOR; }
        }

        protected override bool Handle(int code, Parcel data, Parcel reply)
        {
            switch (code)
            {
                case 1: // ActivateQuicksetService(callerToken)
                    WriteBool(reply, Service.Activate(data.ReadString()));
                    return true;
                case 2: // IsOnlineRegistered(): this service has no online account
                    WriteBool(reply, false);
                    return true;
                case 3: // GetAuthToken()
                    reply.WriteString(Service.AuthToken);
                    return true;
                case 4:  // AddDevice(authKey, deviceType, label, codeset, brand)
                case 14: // AddDeviceWithModel(..., model)
                    {
                        string authKey = data.ReadString();
                        string typeName = data.ReadString();
                        string label = data.ReadString();
                        string codeset = data.ReadString();
                        string brand = data.ReadString();
                        string model = code == 14 ? data.ReadString() : null;
                        DeviceRecord device = Service.IsAuthorized(authKey) ? Service.AddDevice(typeName, label, codeset, brand, model) : null;
                        WriteDevice(reply, device);
                        return true;
                    }
                case 5: // GetDeviceCodeset(authKey, id)
                    {
                        string authKey = data.ReadString();
                        int id = data.ReadInt();
                        DeviceRecord device = Service.IsAuthorized(authKey) ? Service.Devices.FirstOrDefault(d => d.Id == id) : null;
                        reply.WriteString(device == null ? null : device.Codeset);
                        return true;
                    }
                case 6: // RetrieveDeviceTypes(authKey)
                    reply.WriteStringArray(Service.IsAuthorized(data.ReadString()) ? Service.Database.TypeNames() : null);
                    return true;
                case 7: // RetrieveBrands(type, search, authKey)
                    {
                        string typeName = data.ReadString();
                        string search = data.ReadString();
                        string authKey = data.ReadString();
                        string[] brands = null;
                        if (Service.IsAuthorized(authKey) && Service.Database.FindType(typeName) != null)
                        {
                            brands = Service.Database.Brands(typeName, search);
                            _brandType = typeName;
                            _brands = brands;
                            _models = new Model[0];
                            _modelScores = new int[0];
                        }
                        reply.WriteStringArray(brands);
                        return true;
                    }
                case 8: // RetrieveModels(brandIndex, search, authKey): scored, best first, threshold applied
                    {
                        int brandIndex = data.ReadInt();
                        string search = data.ReadString();
                        string authKey = data.ReadString();
                        string[] models = null;
                        if (Service.IsAuthorized(authKey) && brandIndex >= 0 && brandIndex < _brands.Length)
                        {
                            var scored = Service.Database.ModelsOf(_brandType, _brands[brandIndex])
                                .Select(m => new { Model = m, Score = ModelMatch.FuzzyScore(search, m.Name) })
                                .Where(s => s.Score >= _fuzzyThreshold)
                                .OrderByDescending(s => s.Score)
                                .ToArray();
                            _models = scored.Select(s => s.Model).ToArray();
                            _modelScores = scored.Select(s => s.Score).ToArray();
                            models = _models.Select(m => m.Name).ToArray();
                        }
                        reply.WriteStringArray(models);
                        return true;
                    }
                case 9: // RetrieveCodesets(modelIndex, authKey): the model's codesets of the searched type
                    {
                        int modelIndex = data.ReadInt();
                        string authKey = data.ReadString();
                        string[] codesets = null;
                        if (Service.IsAuthorized(authKey) && modelIndex >= 0 && modelIndex < _models.Length)
                        {
                            HashSet<string> ofType = new HashSet<string>(Service.Database.CodesetsOfType(_brandType).Select(c => c.Id));
                            codesets = _models[modelIndex].Codesets.Where(ofType.Contains).ToArray();
                        }
                        reply.WriteStringArray(codesets);
                        return true;
                    }
                case 10: // RetrieveCodesetsByBrand(brandIndex, authKey)
                    {
                        int brandIndex = data.ReadInt();
                        string authKey = data.ReadString();
                        string[] codesets = null;
                        if (Service.IsAuthorized(authKey) && brandIndex >= 0 && brandIndex < _brands.Length)
                        {
                            codesets = Service.Database.CodesetsOfType(_brandType)
                                .Where(c => string.Equals(c.Brand, _brands[brandIndex], StringComparison.OrdinalIgnoreCase))
                                .Select(c => c.Id).ToArray();
                        }
                        reply.WriteStringArray(codesets);
                        return true;
                    }
                case 11: // RetrieveModelFuzzyValues(count, authKey): scores of the first count models
                    {
                        int count = data.ReadInt();
                        string authKey = data.ReadString();
                        reply.WriteIntArray(Service.IsAuthorized(authKey) ? _modelScores.Take(Math.Max(0, count)).ToArray() : null);
                        return true;
                    }
                case 12: // SetFuzzyThreshold(threshold, authKey): 0 to 100
                    {
                        int threshold = data.ReadInt();
                        string authKey = data.ReadString();
                        int result = Result.NotAuthorized;
                        if (Service.IsAuthorized(authKey))
                        {
                            result = (threshold >= 0 && threshold <= 100) ? Result.Ok : Result.Failed;
                            if (result == Result.Ok)
                            {
                                _fuzzyThreshold = threshold;
                            }
                        }
                        reply.WriteInt(result);
                        return true;
                    }
                case 13: // GetCodesetBinary(authKey, codeset)
                    {
                        string authKey = data.ReadString();
                        string codeset = data.ReadString();
                        Codeset known = Service.IsAuthorized(authKey) ? Service.Database.FindCodeset(codeset) : null;
                        reply.WriteByteArray(known == null ? null : CodeDatabase.ToBinary(known));
                        return true;
                    }
                case 15: // OpenDatabase(1 QuickSet, 2 QuickSet mini)
                    {
                        int id = data.ReadInt();
                        bool opened = Service.Database.Databases.ContainsKey(id);
                        if (opened)
                        {
                            Service.OpenDatabaseId = id;
                        }
                        WriteBool(reply, opened);
                        return true;
                    }
                case 16: // GetDevicesXML(authKey) -> length, then the bytes (with their own length)
                    {
                        string authKey = data.ReadString();
                        byte[] xml = Service.IsAuthorized(authKey) ? Encoding.UTF8.GetBytes(Service.DevicesXml()) : new byte[0];
                        reply.WriteInt(xml.Length);
                        if (xml.Length > 0)
                        {
                            reply.WriteByteArray(xml);
                        }
                        return true;
                    }
            }
            return false;
        }
    }
}
