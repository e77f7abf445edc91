using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace FENTETRO.Services.RoviMedia
{
    /// <remarks/>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/richMediaService", IncludeInSchema=false)]
    public enum ItemChoiceType {
        
        /// <remarks/>
        CreditId,
        
        /// <remarks/>
        ImageId,
        
        /// <remarks/>
        ParentImageId,
        
        /// <remarks/>
        ProgramId,
        
        /// <remarks/>
        SourceId,
    }
}
