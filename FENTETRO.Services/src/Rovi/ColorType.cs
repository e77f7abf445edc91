using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace FENTETRO.Services.Rovi
{

    /// <remarks/>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum ColorType {
        
        /// <remarks/>
        Unknown,
        
        /// <remarks/>
        Color,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Black and White")]
        [EnumMember(Value=@"Black and White")]
        BlackandWhite,
        
        /// <remarks/>
        Colorized,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("Color & BW Episodes")]
        [EnumMember(Value=@"Color & BW Episodes")]
        ColorBWEpisodes,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("May be colorized")]
        [EnumMember(Value=@"May be colorized")]
        Maybecolorized,
    }
}
