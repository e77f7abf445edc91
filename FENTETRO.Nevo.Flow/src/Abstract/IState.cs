/*
 * A flow step that a context runs and notifies when the flow returns to it.
 */
namespace FENTETRO.Nevo.Flow.Abstract
{
   public interface IState
   {
      void Handle(IContext context);
      void OnBack(IContext context, IState fromState);
   }
}
