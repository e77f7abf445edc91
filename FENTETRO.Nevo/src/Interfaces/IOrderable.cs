/*
 * Exposes the NevoBase config entity used to order an item; the contract is covariant in T.
 */
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Interfaces
{
    public interface IOrderable<out T> where T : NevoBase
    {
        T OrderableConfigEntity { get; }
    }
}
