/*
 * One step of the device add flow. With no brand chosen, it loads the brands for the type letter
 * and moves to BrandChoiceState. Otherwise it picks a code test state and runs it.
 */
using System;
using System.Collections.Generic;

using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow.Add
{
   /// <summary>
   /// Choosing top brand.
   /// When handled checks if Brand is filled:
   /// - no - retrieves all brands and goes to choose brand state.
   /// - yes - goes to CodeTestState/CodeTestStateSmart
   /// </summary>
   public class TopBrandChoiceState : IState
   {
      #region IState Members

      public void Handle(IContext context)
      {
         try
         {
            DeviceContext tempContext = (DeviceContext)context;
            tempContext.OnWait(true);

            Debug.DebugWriteLine(String.Format("Selected top brand: {0}", tempContext.Brand));

            if (String.IsNullOrEmpty(tempContext.Brand))
            {
               Debug.DebugWriteLine("Get all brands for: " + tempContext.TypeLetter);
               String[] brands = tempContext.Setup.GetBrands(tempContext.TypeLetter);
               // The list is cleared before filling so brands from an earlier pass are not kept; a
               // null result leaves it empty.
               tempContext.Brands.Clear();
               if (brands != null)
                  tempContext.Brands.AddRange(brands);
               // The new state is pushed before the wait indicator is cleared and
               // OnBrandsRetrieved fires, so those callbacks already see BrandChoiceState as
               // current.
               tempContext.SetState(new BrandChoiceState());
               tempContext.OnWait(false);
               tempContext.OnBrandsRetrieved();
               return;
            }
            else
            {
               // A non-null SetupMap selects CodeTestStateSmart; Handle then runs the chosen state
               // on a new task.
               tempContext.SetState(tempContext.SetupMap != null ? (IState)new CodeTestStateSmart() : new CodeTestState());
               tempContext.OnWait(false);
               tempContext.Handle();
               return;
            }
         }
         catch(Exception ex)
         {
            Debug.WriteLine(ex.ToString());
            // The exception is rethrown; when this is reached through Context.Handle, that task's
            // catch writes it to debug output.
            throw;
         }
      }

      public void OnBack(IContext context, IState fromState)
      {
         DeviceContext tempContext = (DeviceContext)context;
         tempContext.OnTopBrandsRetrieved();
      }

      #endregion
   }
}
