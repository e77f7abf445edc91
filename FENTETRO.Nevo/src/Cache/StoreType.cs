using System.Linq.Expressions;

namespace FENTETRO.Nevo.Cache {
    /// <summary> 
    /// Possible a cache stores (backends)
    /// </summary>
    public enum StoreType {
        File = 0,
        SqLite = 1
    }
}
