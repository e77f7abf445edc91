/*
 * Tracks which functions the user marked as worked and which function is under test, and keeps any
 * view it is switched to in step with that state. Worked marks arrive through the view's
 * WorksClicked event and build up in a list. SetCurrentFunction takes a snapshot of a device
 * context and pushes it to the current view. On a view switch, the click handler moves to the new
 * view, and the stored current function and each worked function are replayed into it. Reset
 * empties the list and resets the view.
 */
using System.Collections.Generic;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.Nevo.Controllers
{
    public class CodeTestPanelController : ControlBase<ICodeTestPanelView>
    {
        /// <summary>
        /// Entries are appended in click order with no duplicate check, so a function clicked twice
        /// is replayed twice on the next view switch.
        /// </summary>
        private List<WorkedFunction> _workedFunctions = new List<WorkedFunction>();
        private CurrentFunction _currentFunction;

        public int MaxWorkedButtons
        {
            set { CurrentView.MaxWorkedButtons = value; }
        }

        public bool Visible
        {
            set { CurrentView.Visible = value; }
        }

        private void OnWorksClicked(int functionId, string functionName)
        {
            var selectedFunction = new WorkedFunction() {FunctionId = functionId, FunctionName = functionName};
            _workedFunctions.Add(selectedFunction);
        }

        protected override void SwitchView(ICodeTestPanelView oldView, ICodeTestPanelView newView)
        {
            if (oldView != null)
                oldView.WorksClicked -= OnWorksClicked;

            // Removing the handler before adding it keeps the subscription single when the new
            // view is already subscribed, for example when the same view is switched in again.
            newView.WorksClicked -= OnWorksClicked;
            newView.WorksClicked += OnWorksClicked;

            // _currentFunction is a struct, so before SetCurrentFunction is first called its
            // CodeSet is null and nothing is pushed to the new view.
            if (!string.IsNullOrWhiteSpace(_currentFunction.CodeSet))
                newView.SetCurrentFunction(_currentFunction.WorkedFunction.FunctionId,
                    _currentFunction.WorkedFunction.FunctionName, _currentFunction.DeviceTypeName,
                    _currentFunction.Brand, _currentFunction.Control, _currentFunction.CodeSet,
                    _currentFunction.CurrentFunctionItteration, _currentFunction.TotalFunctionitterations);

            if (_workedFunctions.Count == 0)
                return;

            // Each stored mark is replayed in the order it was clicked so the new view shows the
            // same worked buttons as the old one.
            foreach (var workedFunction in _workedFunctions)
            {
                newView.ProcessWorksClicked(workedFunction.FunctionId, workedFunction.FunctionName);
            }

            base.SwitchView(oldView, newView);
        }

        public void Reset()
        {
            // Clearing the list means later view switches replay no worked functions until new
            // clicks arrive.
            _workedFunctions.Clear();

            CurrentView.Reset();
        }

        /// <summary>
        /// The context is copied into _currentFunction as well as sent to the view, so a later
        /// SwitchView can restore the same function, codeset and iteration counts on a new view.
        /// </summary>
        public void SetCurrentFunction(DeviceContext context)
        {
            var selectedFunction = new WorkedFunction()
            {
                FunctionId = context.FunctionId,
                FunctionName = context.FunctionName
            };

            _currentFunction = new CurrentFunction()
            {
                CodeSet = context.Codeset,
                Control = context.Control,
                DeviceTypeName = context.TypeName,
                Brand = context.Brand,
                WorkedFunction = selectedFunction,
                TotalFunctionitterations = context.CurFunctionTestsTotal,
                CurrentFunctionItteration = context.CurFunctionTestsItteration
            };

            CurrentView.SetCurrentFunction(context.FunctionId, context.FunctionName, context.TypeName,
                context.Brand, context.Control, context.Codeset,
                context.CurFunctionTestsItteration, context.CurFunctionTestsTotal);
        }

        /// <summary>
        /// Value-type snapshot of the function under test, read back in SwitchView.
        /// </summary>
        private struct CurrentFunction
        {
            public string Brand;
            public string CodeSet;
            public IControl Control;
            public int CurrentFunctionItteration;
            public string DeviceTypeName;
            public int TotalFunctionitterations;
            public WorkedFunction WorkedFunction;
        }

        private struct WorkedFunction
        {
            public int FunctionId;
            public string FunctionName;
        }
    }
}
