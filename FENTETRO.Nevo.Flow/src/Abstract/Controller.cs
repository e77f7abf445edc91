using FENTETRO.Nevo.Config;
using FENTETRO.NevoCommon.Interfaces;

namespace FENTETRO.Nevo.Flow.Abstract
{  
   /// <summary>
   /// Base controller that creates its context once in the constructor through the CreateContext
   /// overrides.
   /// </summary>
   public abstract class Controller<TContext> : IController where TContext : Context
   {
      #region FIELDS
      protected TContext _context;
      #endregion

      #region CONSTRUCTOR
      protected Controller(ISetup setup, IControl control, IDeviceManager devmgr,
         Location location, User user, Room room, Configuration config)
      {
        // CreateContext is virtual and called from the base constructor, so subclass fields are
        // not yet set when it runs.
        _context = CreateContext(setup, control, devmgr, location, user, room, config);
      }

      protected Controller(ISetup setup, IControl control, IDeviceManager devmgr, IActionManager actionMgr,
         Location location, User user, Room room, Configuration config)
      {
         // Goes through the overload that takes an action manager; unless overridden it falls back
         // to the short form and drops actionMgr.
         _context = CreateContext(setup, control, devmgr, actionMgr, location, user, room, config);
      }
      #endregion

      #region PROPERTIES
      /// <summary>
      /// Returns current context
      /// </summary>
      public TContext Context
      {
         get { return _context; }
      }      
      #endregion

      #region METHODS

      protected abstract TContext CreateContext(ISetup setup, IControl control, IDeviceManager devmgr,
         Location location, User user, Room room, Configuration config);

      
      /// <summary>
      /// If not overriden, calls short version of CreateContext.
      /// Override this to create Context with all input parameters.
      /// </summary>
      protected virtual TContext CreateContext(ISetup setup, IControl control, IDeviceManager devmgr, IActionManager actionMgr,
         Location location, User user, Room room, Configuration config)
      {
         // actionMgr is dropped here, so a context built this way has a null ActionMgr.
         return CreateContext(setup, control, devmgr, location, user, room, config);
      }

      /// <summary>
      /// Method to do the initialization
      /// </summary>
      public abstract void Init();

      /// <summary>
      /// method to handle the request
      /// </summary>
      public abstract void ProcessRequest();

      public abstract void Reload();

      /// <summary>
      /// rollback 
      /// </summary>
      public abstract void Rollback();
      #endregion
   }
}
