/*
 * Contract for binding an implementer to a target of type T.
 */
namespace FENTETRO.Nevo.Interfaces
{
    public interface IBindToObject<T>
    {
        void Bind(T target);
    }
}
