/*
 * Holds the shared state of the device add, edit and delete flows. Its public fields carry the
 * user's choices and the search progress between states. Its On methods raise events for
 * listeners, and OnBrandsRetrieved and OnTopBrandsRetrieved also refresh PrimaryMnemonic. Init
 * resets the per-device fields and the state collection. Rollback undoes a just-created device
 * when leaving CodeTestCompleteState before it is themed, then defers to the base rollback.
 */
using System.Collections.Generic;
using FENTETRO.NevoCommon.DataType;
using FENTETRO.NevoCommon.Interfaces;
using Device = FENTETRO.Nevo.Config.Device;
using Blaster = FENTETRO.Nevo.Config.Blaster;
using BlasterBinary = FENTETRO.Nevo.Config.BlasterBinary;
using Configuration = FENTETRO.Nevo.Config.Configuration;
using Location = FENTETRO.Nevo.Config.Location;
using FENTETRO.Nevo.Flow.Abstract;
using User = FENTETRO.Nevo.Config.User;
using Room = FENTETRO.Nevo.Config.Room;

namespace FENTETRO.Nevo.Flow.Implementation.DeviceFlow
{
    public class DeviceContext : Context
    {
        /// <summary>
        /// Declared with new, and no event of this type is declared in this class.
        /// </summary>
        public new delegate void PartialMatchFoundEventHandler();

        public string TypeName;
        public string SubTypeName;
        public string Brand = string.Empty;
        public List<string> Brands = new List<string>();
        public string CodeSearch;
        /// <summary>
        /// The codeset under test or chosen. It is set to empty when a search fails, and
        /// CodeTestStateSmart fills it from the map.
        /// </summary>
        public string Codeset = string.Empty;
        /// <summary>
        /// Incremented by CodeTestStateSmart on each failed search and reset by
        /// CodeTestCompleteState. A value above zero makes CodeTestFailedState.OnBack return to
        /// brand choice.
        /// </summary>
        public int CodeTestFailedCount;
        public int CurFunctionTestsItteration;
        public int CurFunctionTestsTotal;
        public BlasterBinary CurrentBlaster;
        public Device CurrentDevice;
        public string FunctionName = string.Empty;
        public int FunctionId;
        public bool IsCodeSearchSelected;
        /// <summary>
        /// Read and cleared by CodeTestStateSmart.Handle. MoveForward also sets IsIrFailed when a
        /// codeset cannot be tested.
        /// </summary>
        public bool IsIrFailed;
        public bool IsIrWorked;
        public bool IsModelSearchSelected;
        public bool IsPartialMatchConfirmed;
        public bool IsStartIrRequested;
        public bool IsStopIrRequested;
        public bool IsTypeDetailed;
        public bool IsWizardBackRequired;
        public bool IsNoConnection;
        public string MiniRemoteShapeId;
        public string MiniRemoteThemeId;
        public string ButtonThemeId;
        public string ModelSearch;
        public List<ModelSearchResult> Models = new List<ModelSearchResult>();
        public bool NewDeviceAdded;
        /// <summary>
        /// When non-null, BrandChoiceState picks the smart test. It is set to null if the map fails
        /// to load.
        /// </summary>
        public byte[] SetupMap;
        /// <summary>
        /// These limits are copied into the SetupMap before loading and are not reset by Init.
        /// </summary>
        public int SetupMapMaxTotalFunctions;
        public int SetupMapMaxWorkedFunctions;
        public List<PrimaryDeviceGroup> Subtypes = new List<PrimaryDeviceGroup>();
        public List<string> TopBrands = new List<string>();
        public List<NevoDeviceType> Types = new List<NevoDeviceType>();
        /// <summary>
        /// May hold several comma-separated letters, which CodeSearchState tries one by one.
        /// </summary>
        public string TypeLetter;
        public string PrimaryMnemonic = string.Empty;

        public DeviceContext(ISetup setup, IControl control, IDeviceManager devmgr, IActionManager actionMgr, Location location, User user, Room room, Configuration config) :
            base(setup, control, devmgr, actionMgr, location, user, room, config)
        {
        }

        /// <summary>
        /// Returns TypeLetter unchanged, as null or empty, when no letter is set, instead of asking
        /// Setup.
        /// </summary>
        public string TypeGroup
        {
            get
            {
                if (!string.IsNullOrEmpty(TypeLetter))
                    return Setup.GetDeviceTypeGroup(TypeLetter);
                return TypeLetter;
            }
        }

        /// <summary>
        /// Resets the per-device fields and clears the state collection. IsTypeDetailed goes back
        /// to true. The retrieved lists (Brands, TopBrands, Types, Subtypes, Models) and the
        /// setup-map limits keep their contents.
        /// </summary>
        public override void Init()
        {
            CurrentDevice = null;
            Name = string.Empty;
            Label = string.Empty;
            Icon = string.Empty;
            ModelSearch = null;
            CodeSearch = null;
            IsModelSearchSelected = false;
            IsCodeSearchSelected = false;
            IsWizardBackRequired = false;
            IsIrWorked = false;
            IsIrFailed = false;
            IsStartIrRequested = false;
            IsStopIrRequested = false;
            IsPartialMatchConfirmed = false;
            IsNoConnection = false;
            TypeLetter = string.Empty;
            TypeName = string.Empty;
            IsTypeDetailed = true;
            Brand = string.Empty;
            SetupMap = null;
            Codeset = string.Empty;
            FunctionName = string.Empty;
            FunctionId = 0;
            CurFunctionTestsItteration = 0;
            CurFunctionTestsTotal = 0;
            CodeTestFailedCount = 0;
            MiniRemoteShapeId = string.Empty;
            MiniRemoteThemeId = string.Empty;
            ButtonThemeId = string.Empty;
            PrimaryMnemonic = string.Empty;
            _stateCollection.Clear();
        }
        
        public delegate void TypesRetrievedEventHandler();
        public delegate void BrandsRetrievedEventHandler();
        public delegate void TopBrandsRetrievedEventHandler();
        public delegate void SubtypesRetrievedEventHandler();
        public delegate void WaitEventHandler(bool isStart);
        public delegate void IrFunctionAvailableEventHandler(bool isReset);
        public delegate void NoCodesFoundEventHandler();
        public delegate void NoCodesWorkedEventHandler();
        public delegate void CodeSetupCompleteEventHandler();
        public delegate void FinishEventHandler();
        public delegate void DeleteDeviceCompleteEventHandler();
        public delegate void NoConnectionEventHandler(bool isNoConnection);

        public event TypesRetrievedEventHandler TypesRetrieved;
        public event BrandsRetrievedEventHandler BrandsRetrieved;
        public event TopBrandsRetrievedEventHandler TopBrandsRetrieved;
        public event SubtypesRetrievedEventHandler SubtypesRetrieved;
        public event WaitEventHandler Wait;
        public event IrFunctionAvailableEventHandler IrFunctionAvailable;
        public event NoCodesFoundEventHandler NoCodesFound;
        public event NoCodesWorkedEventHandler NoCodesWorked;
        public event CodeSetupCompleteEventHandler CodeSetupComplete;
        public event FinishEventHandler Finish;
        public event DeleteDeviceCompleteEventHandler DeleteDeviceComplete;
        public event NoConnectionEventHandler NoConnection;

        /// <summary>
        /// Listeners run before PrimaryMnemonic is refreshed, so during the event they still see
        /// the old value.
        /// </summary>
        public virtual void OnBrandsRetrieved()
        {
            if (BrandsRetrieved != null)
                BrandsRetrieved();

            UpdateOSMPrimaryMnemonic();
        }

        public virtual void OnCodeSetupComplete()
        {
            if (CodeSetupComplete != null)
                CodeSetupComplete();
        }

        public virtual void OnDeleteDeviceComplete()
        {
            if (DeleteDeviceComplete != null)
                DeleteDeviceComplete();
        }

        public virtual void OnFinish()
        {
            if (Finish != null)
                Finish();
        }

        public virtual void OnIrFunctionAvailable(bool isReset)
        {
            if (IrFunctionAvailable != null)
                IrFunctionAvailable(isReset);
        }

        public virtual void OnNoCodesFound()
        {
            if (NoCodesFound != null)
                NoCodesFound();
        }

        public virtual void OnNoCodesWorked()
        {
            if (NoCodesWorked != null)
                NoCodesWorked();
        }

        public virtual void OnSubtypesRetrieved()
        {
            if (SubtypesRetrieved != null)
                SubtypesRetrieved();
        }

        public virtual void OnTopBrandsRetrieved()
        {
            if (TopBrandsRetrieved != null)
                TopBrandsRetrieved();

            UpdateOSMPrimaryMnemonic();
        }

        public virtual void OnTypesRetrieved()
        {
            if (TypesRetrieved != null)
                TypesRetrieved();
        }

        /// <summary>
        /// isStart true opens a wait and false closes it. The states send these in pairs around
        /// slow lookups.
        /// </summary>
        public virtual void OnWait(bool isStart)
        {
            if (Wait != null)
                Wait(isStart);
        }

        public virtual void OnNoConnection(bool isNoConnection)
        {
            if (NoConnection != null)
                NoConnection(isNoConnection);
        }

        /// <summary>
        /// Undo only applies when the current state is exactly CodeTestCompleteState, since
        /// subclasses do not match the type check. It also needs a device and an empty
        /// MiniRemoteThemeId. A normal device is deleted, while a ghosted one is stripped of its
        /// setup but kept.
        /// </summary>
        public override void Rollback()
        {
            if (CurrentState.GetType() == typeof(Add.CodeTestCompleteState) && CurrentDevice != null &&
                string.IsNullOrEmpty(MiniRemoteThemeId))
            {
                if (!CurrentDevice.IsGhostedDevice)
                {
                    Config.DeleteItem(CurrentDevice);
                    CurrentDevice = null;
                }
                else
                {
                    // it is ghosted device, need to reset it
                    CurrentDevice.Icon = string.Empty;
                    // DeviceType is read first and assigned back after the other fields are
                    // cleared, so the ghosted device keeps its type.
                    var deviceType = CurrentDevice.DeviceType;
                    CurrentDevice.CodeSet = null;
                    CurrentDevice.DeviceTypeName = string.Empty;
                    CurrentDevice.Brand = null;
                    CurrentDevice.Pages = null;
                    CurrentDevice.DeviceType = deviceType;
                }
            }
            base.Rollback();
        }

        /// <summary>
        /// With no TypeLetter, the previous PrimaryMnemonic is kept rather than cleared.
        /// </summary>
        private void UpdateOSMPrimaryMnemonic()
        {
            if (!string.IsNullOrEmpty(TypeLetter))
                PrimaryMnemonic = Setup.GetOSMPrimaryMnemonic(TypeLetter);
            
            FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(" ---- OSM Primary Mnemoic: " + PrimaryMnemonic);
        }
    }
}
