/*
 * Holds one model search hit: model name, codeset, match value and internal flag, all set by the
 * constructor. ToString returns only the model name, so string conversion shows the model rather
 * than the type name.
 */
using System;

namespace FENTETRO.NevoCommon.DataType
{
    public class ModelSearchResult
    {
        public string Codeset = String.Empty;
        public bool IsInternal = false;
        public int MatchedValue = 0;
        public string Model = String.Empty;

        public ModelSearchResult(string model, string codeset, int val, bool isInternal)
        {
            Model = model;
            Codeset = codeset;
            MatchedValue = val;
            IsInternal = isInternal;
        }

        public override string ToString()
        {
            return Model;
        }
    }
}
