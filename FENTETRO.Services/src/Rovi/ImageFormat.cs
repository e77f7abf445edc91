using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FENTETRO.Services.Rovi
{
    /// <remarks/>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum ImageFormat {
        
        /// <remarks/>
        JPG,
        
        /// <remarks/>
        GIF,
        
        /// <remarks/>
        PNG,
    }
}
