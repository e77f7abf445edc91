/*
 * Contract for a flow context: initialise, handle the current state, push states.
 */
namespace FENTETRO.Nevo.Flow.Abstract
{
   public interface IContext
   {
      void Handle();
      void Init();
      void SetState(IState newState);
   }
}
