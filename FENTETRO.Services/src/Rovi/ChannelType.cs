using System.Xml.Serialization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.CodeDom.Compiler;

namespace FENTETRO.Services.Rovi
{
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    /// <remarks/>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum ChannelType {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("24-Hours")]
        [EnumMember(Value=@"24-Hours")]
        Item24Hours,
        
        /// <remarks/>
        Partial,
        
        /// <remarks/>
        Shared,
    }
}
