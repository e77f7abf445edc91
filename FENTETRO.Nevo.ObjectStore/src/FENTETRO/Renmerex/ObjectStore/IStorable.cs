using System.Collections.Generic;
using ObjectStore;

namespace FENTETRO.Nevo.ObjectStore
{
  /// <summary>
  /// An object stays in at most one store, found by its registration number. That number is above
  /// zero while the object is stored and -1 otherwise.
  /// </summary>
  public interface IStorable
  {
    /// <summary>
    /// A tree like structure of associations to other IStorables.  Used to manage the relation between
    /// other IStorables.  Useful for extensions for things like routing, path finding or complex searches and filters.
    /// </summary>
    /// <value>The set of associations (relations) between this IStorable and other IStorables in its store.</value>
    List<int[]> Associations{ get; set; }

    /// <summary>
    /// A set of children associated to a parent object. Used to show a hierarchy, such as Site to Room to Device to Button.
    /// </summary>
    /// <value>The children.</value>
    HashSet<int>  Children { get; set; }


    /// <summary>
    /// Gets or sets the global registration number used to identify the IStorable.
    /// </summary>
    /// <value>The registration number.</value>
    int           RegistrationNumber{ get; set; }

    /// <summary>
    /// Gets or sets the IStore that this IStorable belongs to.
    /// </summary>
    /// <value>The store.</value>
    IStore        Store{ get; set; }

    /// <summary>
    /// Checks to see whether the associated IStore contains this object.
    /// </summary>
    /// <returns><c>true</c>, if associated IStore contains this object, <c>false</c> otherwise.</returns>
    bool InStore();

    /// <summary>
    /// Used to send a notification across IStorables contained in the same IStore.  Currently this method only
    /// sends the notification to all associated IStorables.
    /// </summary>
    /// <returns><c>true</c>, if notification was sent, <c>false</c> otherwise.</returns>
    /// <param name="p">Any relevant data sent in the notification.</param>
    bool Notify(NotifyParams p);
    
    /// <summary>
    /// Called when an IStorable is added to the children of this IStorable.  Used to specify whether or not the IStorable
    /// can be added.  Nominally should return true.
    /// </summary>
    /// <returns><c>true</c>, if add child was oned, <c>false</c> otherwise.</returns>
    /// <param name="child">Child.</param>
    bool OnAddChild(IStorable child);
  }

  /// <summary>
  /// Helper enum denoting the imported type for an IStore. FULL is the configuration's XML save;
  /// Lightweight leaves out pages and buttons.
  /// </summary>
  public enum SaveType { None, XML, Template, Lightweight,
    NONE = None, normal = None, FULL = XML, deviceTemplate = Template }

}
