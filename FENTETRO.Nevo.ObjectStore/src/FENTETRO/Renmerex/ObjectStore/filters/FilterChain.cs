namespace FENTETRO.Nevo.ObjectStore.filters
{
    public class FilterChain : IObjectFilter
    {

        internal IObjectFilter[] filters;

        //Asserts that the objects meet all the filter conditions..likely for order of operation filters
        public FilterChain(IObjectFilter[] iObjectFilters)
        {
            this.filters = iObjectFilters;
        }

        /// <summary>
        /// Accepts only when every filter accepts, and stops at the first refusal. An empty chain
        /// accepts everything.
        /// </summary>
        public bool accept(IStorable obj)
        {
            for (int i = 0; i < filters.Length; i++)
            {
                if (!filters[i].accept(obj))
                    return false;
            }
            return true;
        }
    }
}
