/*
 * Declares the accept test used by TypeFilter, FilterChain and the filtered Collect.Objects
 * overloads.
 */
namespace FENTETRO.Nevo.ObjectStore
{

    public interface IObjectFilter
    {
        bool accept(IStorable obj);
    }

}
