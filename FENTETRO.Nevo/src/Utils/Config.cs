/*
 * Keeps a one-step undo for reordering Device and Shortcut config entities. SortDevices and
 * SortShortcuts first copy each entity's current Order into a static dictionary and then renumber
 * Order to match list position. The matching RollBack method writes those saved values back,
 * clears the dictionary on success and returns the list sorted by the restored Order. The
 * snapshots are static and shared by every caller, so a rollback undoes whichever sort of that
 * kind ran last.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.NevoCommon.Diagnostic;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;
using Device = FENTETRO.Nevo.Config.Device;

#endregion

namespace FENTETRO.Nevo.Utils
{
  public static class Config
  {
    #region Fields

    /// <summary>
    /// Snapshot of each device's Order from the last SortDevices call, keyed by the entity object
    /// itself; a successful RollBackLastDevicesSort empties it.
    /// </summary>
    private static Dictionary<Device, Int32> _lastOrderedDevices = new Dictionary<Device, int>();

    private static Dictionary<Shortcut, Int32> _lastOrderedShortcuts = new Dictionary<Shortcut, int>();

    #endregion

    #region Properties

    /// <summary>
    /// Returns the live dictionary rather than a copy, so changes made through it affect the next
    /// rollback.
    /// </summary>
    public static Dictionary<Device, Int32> LastOrderedDevices
    {
      get { return _lastOrderedDevices; }
    }

    public static Dictionary<Shortcut, Int32> LastOrderedShortcuts
    {
      get { return _lastOrderedShortcuts; }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Restores the Order values saved by the last SortDevices call and returns a new list ordered
    /// by them.
    /// </summary>
    public static List<IOrderable<Device>> RollBackLastDevicesSort(List<IOrderable<Device>> collectionToRollback)
    {
      try
      {
        // With no snapshot the method returns null rather than the list, so callers must check for
        // null before using the result.
        if (_lastOrderedDevices == null || _lastOrderedDevices.Count == 0)
          return null;

        lock (collectionToRollback)
        {
          // Each saved entity must match exactly one wrapper by ==. Zero or several matches make
          // Single throw, and control jumps to the catch. The snapshot then stays uncleared, some
          // orders may already be restored, and the list is still returned sorted.
          foreach (var key in _lastOrderedDevices.Keys)
            collectionToRollback.Single(f => f.OrderableConfigEntity == key).OrderableConfigEntity.Order =
              _lastOrderedDevices[key];
        }

        // Clearing happens only after every order is restored, so a second rollback returns null
        // instead of reapplying the same values.
        lock (_lastOrderedDevices)
        {
          _lastOrderedDevices.Clear();
        }
      }
      catch (Exception ex)
      {
        Debug.WriteLine("Rollback order exception: " + ex.Message);
      }

      // Example: restored orders 2, 0, 1 on items A, B, C give the list B, C, A.
      return collectionToRollback.OrderBy(f => f.OrderableConfigEntity.Order).ToList();
    }
   
    public static List<IOrderable<Shortcut>> RollBackLastShortcutsSort(List<IOrderable<Shortcut>> collectionToRollback)
    {
      try
      {
        if (_lastOrderedShortcuts == null || _lastOrderedShortcuts.Count == 0)
          return null;

        Debug.DebugWriteLine("Rollback order of list Shortcut");

        lock (collectionToRollback)
        {
          foreach (var key in _lastOrderedShortcuts.Keys)
          {
            if (key == null) continue;

            collectionToRollback.Single(f => f.OrderableConfigEntity == key).OrderableConfigEntity.Order =
              _lastOrderedShortcuts[key];
          }
        }

        lock (_lastOrderedShortcuts)
        {
          _lastOrderedShortcuts.Clear();
        }
      }
      catch (Exception ex)
      {
        Debug.WriteLine("Rollback order exception: " + ex.Message);
      }

      return collectionToRollback.OrderBy(f => f.OrderableConfigEntity.Order).ToList();
    }
   
    /// <summary>
    /// Saves the current orders, then sets each entity's Order to its index in the list. Returns
    /// true only if at least one value differed.
    /// </summary>
    public static Boolean SortDevices(List<IOrderable<Device>> entityWrappers)
    {
      try
      {
        if (entityWrappers == null || entityWrappers.Count == 0)
          return false;

        Debug.DebugWriteLine("Reorder list of: " + entityWrappers[0].GetType());

        // The snapshot is taken before renumbering so rollback can undo it. If the same entity
        // appears twice, Add throws. The catch then returns false, leaving a partial snapshot and
        // no renumbering.
        lock (_lastOrderedDevices)
        {
          _lastOrderedDevices.Clear();

          foreach (var wrapper in entityWrappers)
          {
            _lastOrderedDevices.Add(wrapper.OrderableConfigEntity, wrapper.OrderableConfigEntity.Order);
          }
        }

        var hasChanged = false;
        lock (entityWrappers)
        {
          // Example: orders 5, 0, 1 become 0, 1, 2, and the method returns true. Orders 0, 1, 2
          // stay the same and the method returns false.
          for (var i = 0; i < entityWrappers.Count; ++i)
          {
            var e = entityWrappers[i].OrderableConfigEntity;
            if (e.Order != i)
            {
              hasChanged = true;
            }

            e.Order = i;
          }
        }

        return hasChanged;
      }
      catch (Exception ex)
      {
        Debug.WriteLine("Reorder entitites exception: " + ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Same steps as SortDevices, but for shortcuts. It shares _lastOrderedShortcuts with
    /// RollBackLastShortcutsSort.
    /// </summary>
    public static Boolean SortShortcuts(List<IOrderable<Shortcut>> entityWrappers)
    {
      try
      {
        if (entityWrappers == null || entityWrappers.Count == 0)
          return false;

        Debug.DebugWriteLine("Reorder list of: " + entityWrappers[0].GetType());

        lock (_lastOrderedShortcuts)
        {
          _lastOrderedShortcuts.Clear();

          foreach (var wrapper in entityWrappers)
          {
            _lastOrderedShortcuts.Add(wrapper.OrderableConfigEntity, wrapper.OrderableConfigEntity.Order);
          }
        }

        var hasChanged = false;
        lock (entityWrappers)
        {
          for (var i = 0; i < entityWrappers.Count; ++i)
          {
            var e = entityWrappers[i].OrderableConfigEntity;
            if (e.Order != i)
            {
              hasChanged = true;
            }

            e.Order = i;
          }
        }

        return hasChanged;
      }
      catch (Exception ex)
      {
        Debug.WriteLine("Reorder entitites exception: " + ex.Message);
      }

      return false;
    }

    #endregion
  }
}
