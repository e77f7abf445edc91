/*
 * Contract for a flow controller: initialise, process a request, roll back.
 */
namespace FENTETRO.Nevo.Flow.Abstract
{
   public interface IController
   {
      void Init();
      void Rollback();
      void ProcessRequest();
   }
}
