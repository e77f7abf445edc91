using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace FENTETRO.Services.Rovi
{
    /// <summary>
    ///  Text encoding format desired. Default value is "PlainText".
    /// </summary>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum EncodingFormat {
        
        /// <remarks/>
        PlainText,
        
        /// <remarks/>
        HTML,
    }
}
