namespace FENTETRO.Nevo.Config.Interfaces
{
    /// <summary>
    /// The key lookups of MasterControl that the power and input panels use.
    /// </summary>
    public interface IMasterControl
    {
        /// <summary>
        /// The first valid key id of the given type for the codeset and blaster variant, or null
        /// when the codeset has none.
        /// </summary>
        int? ValidKey(string codeSet, KeyType type, BlasterVariant variant);
    }
}
