/*
 * Keeps objects in an in-memory store under positive registration numbers (RNs) and links groups
 * of them as associations. StoreBase holds two sorted maps: objTree from RN to object, and
 * assocTree from RN to a list of entries, each entry being the sorted RNs of the other members of
 * one group. Associate and Disassociate sort the RNs and build each member's entry with
 * Generate.Permutations. They let every member veto through Notify before any change, then notify
 * again afterwards. StorableBase gives objects their RN, store reference and child set, and its
 * protected helpers reach the store through the static ObjectStore, Collect, Contains and Remove
 * helpers.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace FENTETRO.Nevo.ObjectStore
{

  public class Collect
  {
    /// <summary>
    /// Resolves each index the store contains to its object, in iteration order; absent indexes are
    /// skipped, and an object reached twice is kept once, as judged by List.Contains. With
    /// StoreBase, a negative index makes ContainsItem throw.
    /// </summary>
    public static List<IStorable> Objects(IStore store, ICollection<int> indexes)
    {
      List<IStorable> result = new List<IStorable>();

      if (store == null || indexes == null)
        throw new ArgumentException("null value");

      foreach (int i in indexes)
      {
        if (store.ContainsItem(i))
        {
          IStorable obj = store.GetObject(i);
          // The duplicate check scans the result list, so n indexes cost up to about n²/2
          // comparisons.
          if (!result.Contains(obj))
          {
            result.Add(store.GetObject(i));
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Gives the same result as the ICollection overload; an int[] argument binds here because
    /// IList&lt;int&gt; is the more specific type, which is how StoreBase.DistributeNotification
    /// reaches it.
    /// </summary>
    public static List<IStorable> Objects(IStore store, IList<int> indexes)
    {
        List<IStorable> result = new List<IStorable>();

        if (store == null || indexes == null)
            throw new ArgumentException("null value");

        foreach (int i in indexes)
        {
            if (store.ContainsItem(i))
            {
                IStorable obj = store.GetObject(i);
                if (!result.Contains(obj))
                {
                    result.Add(store.GetObject(i));
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Keeps only objects the filter accepts; filter is not checked for null, so a null filter
    /// throws NullReferenceException as soon as an index is found in the store.
    /// </summary>
    public static List<IStorable> Objects(IStore store, ICollection<int> indexes, IObjectFilter filter)
    {
      List<IStorable> result = new List<IStorable>();

      if (store == null || indexes == null)
        throw new ArgumentException("null value");

      foreach (int i in indexes)
      {
        if (store.ContainsItem(i))
        {
          IStorable obj = store.GetObject(i);
          if (filter.accept(obj) && !result.Contains(obj))
          {
            result.Add(obj);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Flattens association entries, such as a GetAssociations result, into objects; unlike the
    /// index overloads it calls GetObject without checking ContainsItem first. Example: entries
    /// [[1,2],[2,5]] with a filter that accepts everything give objects 1, 2, 5.
    /// </summary>
    public static List<IStorable> Objects(IStore store, IList<int[]> RNs, IObjectFilter filter)
    {
      List<IStorable> result = new List<IStorable>();
      if (RNs == null || store == null)
        throw new ArgumentException("null value");

      foreach (int[] AssocRNs in RNs)
      {
        foreach (int i in AssocRNs)
        {
          IStorable obj = store.GetObject(i);
          if (filter.accept(obj) && !result.Contains(obj))
          {
            result.Add(obj);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Unfiltered form of the entry flattening above, used by StorableBase.Associated.
    /// </summary>
    public static List<IStorable> Objects(IStore store, IList<int[]> RNs)
    {
      List<IStorable> result = new List<IStorable>();
      if (RNs == null || store == null)
        throw new ArgumentException("null value");

      foreach (int[] AssocRNs in RNs)
      {
        foreach (int i in AssocRNs)
        {
          IStorable obj = store.GetObject(i);
          if (!result.Contains(obj))
          {
            result.Add(obj);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Maps objects to their RNs and sorts them ascending, so input order does not matter: RNs 7,
    /// 2, 5 give [2, 5, 7]. An unregistered object contributes -1; a null array or element throws.
    /// </summary>
    public static int[] RNs(IStorable[] storables)
    {
      if (storables == null)
        throw new ArgumentException("Null array");

      int[] RNs = new int[storables.Length];

      for (int i = 0; i < RNs.Length; i++)
      {
        if (storables[i] == null)
          throw new ArgumentException("Null value");

        RNs[i] = storables[i].RegistrationNumber;
      }
      Array.Sort(RNs);
      return RNs;
    }

  }

  public class Contains
  {
    /// <summary>
    /// Compares through ObjectStore.ArrayEquals, which sorts both arrays in place, so every stored
    /// entry it checks, and the target, are left sorted.
    /// </summary>
    public static bool Array(List<int[]> list, int[] target)
    {
      if (list == null || target == null)
        throw new ArgumentException("null value");

      foreach (int[] stored in list)
      {
        if (ObjectStore.ArrayEquals(stored, target))
        {
          return true;
        }
      }
      return false;
    }

      /// <summary>
      /// Uses == on object, which compares references, so an equal but distinct object is not
      /// found; unlike ObjectStore.ArrayContains, null input throws.
      /// </summary>
      public static bool Array(object[] objects, object target)
      {
          if (objects == null || target == null) throw new ArgumentException("null value");
          foreach (object o in objects)
          {
              if (o == target) return true;
          }
          return false;
      }

  }


    public class TypeFilter : IObjectFilter
    {
        internal Type t;

        public TypeFilter(Type type)
        {
            t = type;
        }

        /// <summary>
        /// Matches the exact runtime type: an instance of a subclass of t is rejected, and a null
        /// obj throws.
        /// </summary>
        public bool accept(IStorable obj)
        {
            return (t.Equals(obj.GetType())); // System.Type doesnt override operator==, so we use Type.Equals
        }
    }

  public class Generate
  {
    // http://stackoverflow.com/questions/756055/listing-all-permutations-of-a-string-integer
    public static int[][] Permutations(int[] RNs)
    {
      // For each position i of the sorted array, builds the array with element i left out; row i
      // is the entry stored for member RNs[i]. Example: [3,1,2] is sorted in place to [1,2,3] and
      // yields [[2,3],[1,3],[1,2]].
      if (RNs == null || RNs.Length < 2)
        throw new ArgumentException();

      Array.Sort(RNs);
      int[][] output = RectangularArrays.ReturnRectangularIntArray(RNs.Length, RNs.Length - 1);

      for (int i = 0; i < RNs.Length; i++)
      {
        for (int j = 0; j < RNs.Length; j++)
        {
          // Elements after i move down one slot to close the gap left by the skipped element.
          if (j != i)
            output[i][j > i ? j - 1 : j] = RNs[j];
        }
      }
      return output;
    }
  }

  /// <summary>
  /// The store's own calls set Event, and DistributeNotification also fills Asoc with every member
  /// of the group, the notified object included.
  /// </summary>
  public class NotifyParams
  {
    public IStorable From { get; set; }
    public IStorable[] Asoc { get; set; }
    public NotifyEvent Event { get; set; }
  }

  public class ObjectStore
  {
    /// <summary>
    /// True for an empty array; a null element throws when InStore is called on it.
    /// </summary>
    public static bool AllInStore(IStorable[] storables)
    {
      if (storables == null)
        throw new ArgumentException();

      foreach (IStorable i in storables)
        if (!i.InStore()) return false;

      return true;
    }

    /// <summary>
    /// Compares by reference; a null array or target gives false rather than an exception.
    /// </summary>
    public static bool ArrayContains(object[] array, object target)
    {
      if (array == null || target == null)
        return false;

      for (int i = 0; i < array.Length; i++)
      {
        if (array[i] == target)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Compares as multisets by sorting both arrays in place, which changes the caller's arrays:
    /// [3,1] and [1,3] are equal, and both end as [1,3]. A null or a length difference gives false.
    /// </summary>
    public static bool ArrayEquals(int[] a1, int[] a2)
    {
      if (a1 == null || a2 == null || a1.Length != a2.Length)
        return false;

      Array.Sort(a1);
      Array.Sort(a2);

      for (int i = 0; i < a2.Length; i++)
      {
        if (a1[i] != a2[i])
          return false;
      }

      return true;
    }

    /// <summary>
    /// Takes the first non-null Store in the array, requires every other non-null Store to be that
    /// same instance, then assigns it to all elements. Throws when an element is null or no element
    /// has a store.
    /// </summary>
    public static void PropagateStore(IStorable[] storables)
    {
      if (storables == null)
        throw new ArgumentException();

      IStore store = null;

      // check that all nulls are accounted for, and throw error if there is no store
      for (int i = 0; i < storables.Length; i++)
      {
        if (storables[i] == null)
          throw new ArgumentException();

        if (store == null && storables[i].Store != null)
        {
          store = storables[i].Store;
        }

        // != on interface-typed values compares references, so two distinct store instances never
        // pass.
        if (store != null && storables[i].Store != null &&
             store != storables[i].Store)
          throw new ArgumentException("Objects belong to different stores");

      }

      if (store == null)
        throw new InvalidOperationException("No Stores avaliable");


      for (int i = 0; i < storables.Length; i++)
      {
        storables[i].Store = store;
      }

    }

    /// <summary>
    /// Assigns store to each object in order; an object already tied to another store throws, and
    /// by then the elements before it already hold store.
    /// </summary>
    public static void PropagateStore(IStore store, IStorable[] storables)
    {
      if (store == null || storables == null)
        throw new ArgumentException();

      foreach (IStorable storable in storables)
      {
        IStore store2 = storable.Store;
        if (store2 != null && !Object.ReferenceEquals(store2, store))
          throw new ArgumentException("Objects belong to different stores");

        storable.Store = store;
      }
    }

    /// <summary>
    /// Adds each object that is not InStore; with StoreBase, AddItem throws for any RN of 0 or
    /// more, so only objects still at a negative RN get through without an exception.
    /// </summary>
    public static void RegisterIfNeeded(IStore store, IStorable[] storables)
    {
      if (store == null || storables == null)
        throw new ArgumentException();

      foreach (IStorable storable in storables)
      {
        if (!storable.InStore()) // Doesnt add if it doesnt contain or if there is no global store
          store.AddItem(storable);
      }
    }
  }

  public class Remove
  {
    /// <summary>
    /// Deletes every entry set-equal to target; ArrayEquals sorts each compared entry and target in
    /// place.
    /// </summary>
    public static void All(List<int[]> list, int[] target)
    {
      if (list == null || target == null)
        throw new ArgumentException("null value");

      list.RemoveAll((int[] thingy) => { return ObjectStore.ArrayEquals(thingy, target); });
    }
  }

  /// <summary>
  /// RN starts at -1, the unregistered value, so InStore is false until a store assigns a number.
  /// </summary>
  public class StorableBase : IStorable
  {
    private int _rn = -1;
    /// <summary>
    /// Once Associate creates a member's list or Import registers it, this field and assocTree
    /// point to the same list instance, so a change made through either is seen by both.
    /// </summary>
    private List<int[]> _assoc;
    private HashSet<int> _children;

    [System.Xml.Serialization.XmlIgnore]
    protected SaveType SaveTypeInProgress { get { return Store == null ? SaveType.None : Store.SaveTypeInProgress; } }

    // XmlArray: the XmlSerializer that Mono runs here generates no code for XmlElement on a list of arrays.
    [System.Xml.Serialization.XmlArray("Associations")]
    public List<int[]> Associations
    {
      get
      {
        if (Store != null)
        {
          // During a Template or Lightweight save the getter returns null, so the serializer
          // writes no Associations; with no store, no save, or an XML save it returns the stored
          // list.
          if (Store.SaveTypeInProgress != SaveType.None && Store.SaveTypeInProgress != SaveType.XML)
            return null;
        }
        return _assoc;
      }
      set { _assoc = value; }
    }

    [System.Xml.Serialization.XmlIgnore]
    public HashSet<int> Children { get { if (_children == null) _children = new HashSet<int>(); return _children; } set { _children = value; } }

    [System.Xml.Serialization.XmlElement("RN")]
    public int RegistrationNumber { get { return _rn; } set { _rn = value; } }

    [System.Xml.Serialization.XmlIgnore]
    public IStore Store { get; set; }

    public StorableBase() { }
    /// <summary>
    /// Setting the store alone does not register the object; RN stays -1 until AddItem.
    /// </summary>
    public StorableBase(IStore globalStore)
    {
      Store = globalStore;
    }

    /// <summary>
    /// Checks run in this order: a store is required, and rn must be positive, differ from this
    /// object's RN, exist in the store and not already be a child.
    /// </summary>
    protected bool AddChild(int rn)
    {
      // must be added to store before we can support children
      if (Store == null)
        throw new InvalidOperationException("Object must be added to store before children are allowed.");

      if (rn <= 0)
        throw new ArgumentException("Invalid registration number rn.");

      if (rn == RegistrationNumber)
        throw new ArgumentException("Object cannot be child of itself.");

      if (!Store.ContainsItem(rn))
        throw new ArgumentException("Registration number not in store.");

      if (Children.Contains(rn))
        throw new InvalidOperationException("That object is already a child");

      // check if object should be added to store
      bool addClean = false;
      // A parent without a positive RN is registered first, so adding a child can register the
      // parent as a side effect.
      if (RegistrationNumber <= 0)
      {
        addClean = true;
        Store.AddItem(this);
      }

      IStorable o = null;
      if (Store.ContainsItem(rn))
        o = Store.GetObject(rn);
      else
        throw new ArgumentException("Invalid rn -- object not in store");

      // OnAddChild can veto; a parent registered by this call is then deleted again.
      if (OnAddChild(o) == false)
      {
        if (addClean)
          Store.DeleteItem(RegistrationNumber);
        return false;
      }

      // Only the number is kept; the child object itself is not changed.
      Children.Add(rn);
      return true;

    }

    /// <summary>
    /// The two stores are unified first: at least one is required, and if both are set they must be
    /// the same instance. An unregistered child is then added through AddItem, and the RN overload
    /// runs the checks and the veto.
    /// </summary>
    protected bool AddChild(IStorable child)
    {
      if (child == null)
        throw new ArgumentException("Child must not be null.");

      if (child == this)
        throw new ArgumentException("Object cannot be child of itself.");

      if (Store == null && child.Store == null) throw new InvalidOperationException("need at least one object to have a global store!");

      if (Store != null && child.Store != null && !Object.ReferenceEquals(Store, child.Store)) throw new ArgumentException("Objects are from different stores!");

      if (Store == null) Store = child.Store;
      else if (child.Store == null) child.Store = Store;

      int rn = child.RegistrationNumber;
      bool added = rn <= 0;

      if (rn <= 0)
        rn = Store.AddItem(child);

      if (rn <= 0) // Adding to the store failed.
        return false;

      bool success = AddChild(rn);

      // On failure, a child that this call registered is deleted again.
      if (rn != (int)StoreConstants.initRN && success == false)
      {
        // clean up in event of failure
        if (added)
          Store.DeleteItem(rn);
        return false;
      }

      return true;
    }

    /// <summary>
    /// Stores are propagated and objects registered before Collect.RNs, since an unregistered
    /// object would give -1 and Store.Associate rejects any RN of 0 or less.
    /// </summary>
    protected bool Associate(IStorable[] list)
    {
      ObjectStore.PropagateStore(list);
      ObjectStore.RegisterIfNeeded(Store, list);
      int[] RNs = Collect.RNs(list);
      return Store.Associate(RNs);
    }

    /// <summary>
    /// Returns the objects named in this object's entries. Throws without a store, and returns an
    /// empty list when the object is not in the store or has no associations.
    /// </summary>
    protected List<IStorable> Associated()
    {
      IStore store = Store;
      if (store == null)
        throw new InvalidOperationException("Globalstore required for this operation.");

      if (!InStore())
        return new List<IStorable>();

      List<int[]> list = store.GetAssociations(RegistrationNumber);
      if (list == null)
        return new List<IStorable>();

      return Collect.Objects(store, list);
    }

    /// <summary>
    /// Checks the count and that each associated object's exact type appears in types; one type may
    /// match several objects, so types [A, B] accept Asoc [A, A]. Because Asoc holds every group
    /// member, the notified object's own type must be listed too.
    /// </summary>
    protected bool AssociateTypesAreExactly(Type[] types, NotifyParams p)
    {
      if (p.Asoc == null || types.Length != p.Asoc.Length)
        return false;

      // for each passed in object, and for each associated object (they will have a 1:1 correlation since p.Asoc.Lenght == types.Lenght)
      foreach (IStorable a in p.Asoc)
      {
        bool typefound = false;

        // confirm each associated object has a specified type
        foreach (Type t in types)
          if (a.GetType() == t)
          {
            typefound = true;
            break;
          }

        if (!typefound) return false;
      }

      return true;
    }

    protected bool DeleteChild(IStorable child)
    {
      if (Store == null)
        throw new InvalidOperationException("Object must be added to store before children are allowed.");

      if (child == null)
        throw new ArgumentException("Child must not be null.");

      return DeleteChild(child.RegistrationNumber);
    }

    /// <summary>
    /// Only removes the number from Children; the child stays in the store. A non-child throws
    /// instead of returning false.
    /// </summary>
    protected bool DeleteChild(int rn)
    {
      if (Store == null)
        throw new InvalidOperationException("Object must be added to store before children are allowed.");

      if (rn <= 0)
        throw new ArgumentException("Invalid registration number.");

      if (!Children.Contains(rn))
        throw new InvalidOperationException("object not a child!");

      Children.Remove(rn);
      return true;
    }

    /// <summary>
    /// Unlike Associate, this neither propagates stores nor registers objects, so Store must
    /// already be set.
    /// </summary>
    protected bool Disassociate(IStorable[] list)
    {
      int[] RNs = Collect.RNs(list);
      return Store.Disassociate(RNs);
    }

    /// <summary>
    /// Filtered counterpart of Associated, but returns null rather than an empty list when the
    /// object is not in the store or has no associations.
    /// </summary>
    protected List<IStorable> SimpleFilter(IObjectFilter filter)
    {
      IStore store = Store;
      if (store == null)
        throw new InvalidOperationException("Globalstore required for this operation.");

      if (!InStore())
        return null;

      List<int[]> list = store.GetAssociations(RegistrationNumber);
      if (list == null)
        return null;

      return Collect.Objects(store, list, filter);
    }

    public bool InStore()
    {
      // An object deleted from a StoreBase has RN -1 and so reports false here.
      return RegistrationNumber > 0 && Store != null && Store.ContainsItem(RegistrationNumber);
    }

    /// <summary>
    /// Returning false from PreAssociate or PreDissassociate vetoes that change; StoreBase ignores
    /// the return value for the other events.
    /// </summary>
    public virtual bool Notify(NotifyParams p)
    {
      return true;
    }

    public virtual bool OnAddChild(IStorable child)
    {
      return true;
    }
  }

  public class StoreBase : IStore
  {
    private int nextRN;

    /// <summary>
    /// AddItem fills this with numbers from GetNextRN; Import uses the object's own RN.
    /// </summary>
    protected internal SortedDictionary<int, IStorable > objTree = new SortedDictionary<int, IStorable>();

    /// <summary>
    /// Example: after Associate([1,2,3]), key 1 holds [[2,3]], key 2 holds [[1,3]] and key 3 holds
    /// [[1,2]].
    /// </summary>
    protected internal SortedDictionary<int, List<int[]>> assocTree = new SortedDictionary<int, List<int[]>>();

    public SaveType SaveTypeInProgress { get; set; } // defines actions that objects can take. set by store, never by object

    public int Count { get { return objTree.Count; } }
    /// <summary>
    /// Exposes the live dictionary, not a copy.
    /// </summary>
    public SortedDictionary<int, IStorable> ObjectTree { get { return objTree; } }

    public StoreBase()
    {
      nextRN = 0;
    }

    /// <summary>
    /// All members share one params object. Because &amp;= keeps looping after a false, every
    /// member is told, and the result is true only if every call returned true.
    /// </summary>
    private bool DistributeNotification(NotifyParams p, int[] RNs)
    {
      List<IStorable> asoc = Collect.Objects(this, RNs);
      p.Asoc = asoc.ToArray();

      bool result = true;
      for (int i = 0; i < asoc.Count; ++i)
      {
        result &= asoc[i].Notify(p);
      }

      return result;
    }

    internal int GetNextRN()
    {
      // The next number is the largest key plus one, or initRN + 1 = 1 for an empty store. Keys
      // {1,2,5} give 6; after 5 is deleted the next number is 3, so the top number can be reused.
      int nextRN = StoreConstants.initRN + 1;

      if (objTree.Count > 0)
      {
        nextRN = 0;
        foreach (int i in objTree.Keys)
        {
          if (i > nextRN)
          {
            nextRN = i;
          }
        }
        nextRN++;
      }
      return nextRN;
    }

    public void AddIfNeeded(IStorable storable)
    {
      if (storable.InStore() == false)
      {
        AddItem(storable);
      }
    }

    public void AddIfNeeded(IStorable[] storables)
    {
      foreach (IStorable storable in storables)
        AddIfNeeded(storable);
    }

    /// <summary>
    /// RN and Store are set before PreAdd, so the object knows its number during PreAdd, but it
    /// joins objTree only between PreAdd and PostAdd. Notify results are ignored here.
    /// </summary>
    public int AddItem(IStorable obj)
    {
      if (obj == null || objTree.ContainsValue(obj) || obj.RegistrationNumber >= 0)
        throw new ArgumentException("obj cannot be null or in store");

      int RN = GetNextRN();
      obj.RegistrationNumber = RN;
      obj.Store = this;

      if (objTree.ContainsKey(RN))
        throw new Exception("Internal Error. Perhaps people have been messing with GetNextRN again?");

      obj.Notify(new NotifyParams() { Event = NotifyEvent.PreAdd });
      objTree.Add(RN, obj);
      obj.Notify(new NotifyParams() { Event = NotifyEvent.PostAdd });

      return RN;
    }

    /// <summary>
    /// This store is forced onto every object, unregistered ones are added, and the sorted RNs go
    /// to the int[] overload.
    /// </summary>
    public virtual bool Associate(IStorable[] storables)
    {
      if (storables == null)
        throw new ArgumentException("storable cannot be null");

      ObjectStore.PropagateStore(this, storables);
      AddIfNeeded(storables);
      int[] RNs = Collect.RNs(storables);

      return Associate(RNs); // In case of extension
    }

    /// <summary>
    /// Sorts the caller's array in place, so checking the first RN covers all of them. A false from
    /// any PreAssociate returns before anything changes; PostAssociate results do not affect the
    /// return.
    /// </summary>
    public virtual bool Associate(int[] RNs)
    {
      if (RNs == null || RNs.Length < 2)
        throw new ArgumentException();

      Array.Sort(RNs);
      if (RNs[0] <= 0)
        throw new ArgumentException("Invalid RN Present");

      int[][] permutes = Generate.Permutations(RNs);


      bool result = DistributeNotification(new NotifyParams() { Event = NotifyEvent.PreAssociate }, RNs);

      if (result == false)
        return result;

      for (int i = 0; i < RNs.Length; i++)
      {
        List<int[]> list;
        if (assocTree.ContainsKey(RNs[i]))
        {
          list = assocTree[RNs[i]];
        }
        else
        {
          list = new List<int[]>();
          assocTree.Add(RNs[i], list);
          // A new list is also handed to the object, so its Associations property reads the same
          // list.
          GetObject(RNs[i]).Associations = list;
        }

        // Contains.Array compares as sets, so associating the same group again adds no duplicate
        // entry.
        if (!Contains.Array(list, permutes[i]))
        {
          list.Add(permutes[i]);
        }
      }

      DistributeNotification(new NotifyParams() { Event = NotifyEvent.PostAssociate }, RNs);

      return result;
    }

    /// <summary>
    /// Objects keep their RN and Store, so InStore reports false for them, while AddItem still
    /// rejects them because their RN is not negative.
    /// </summary>
    public virtual void Clear()
    {
      objTree.Clear();
      assocTree.Clear();
    }

    /// <summary>
    /// A negative rn throws rather than returning false.
    /// </summary>
    public bool ContainsItem(int rn)
    {
      if (rn < 0)
        throw new ArgumentException("RN invalid");

      return objTree.ContainsKey(rn);
    }

    /// <summary>
    /// Looks up by RN only, so a different object carrying the same RN counts as present.
    /// </summary>
    public bool ContainsItem(IStorable obj)
    {
      if (obj == null)
        throw new ArgumentException("obj cannot be null");
      return objTree.ContainsKey(obj.RegistrationNumber);
    }

    /// <summary>
    /// Disassociation runs while the object is still in objTree, so DistributeNotification can
    /// still resolve it. Afterwards RN becomes -1, which AddItem accepts again. The object keeps
    /// its Store, and Children sets elsewhere are not touched.
    /// </summary>
    public bool DeleteItem(int rn)
    {
      // We need to disassociate all objects before removing
      if (rn < 0 || !objTree.ContainsKey(rn))
        throw new ArgumentException("RN invalid or not in store");

      IStorable o = GetObject(rn);
      o.Notify(new NotifyParams() { Event = NotifyEvent.PreDelete });

      Disassociate(rn);

      // even if disasociation fails, we remove it
      objTree.Remove(rn);
      o.Notify(new NotifyParams() { Event = NotifyEvent.PostDelete });
      o.RegistrationNumber = -1; // we no longer belong to this object. Null RN so it cannot be associated again 

      return true;
    }

    public bool DeleteItem(IStorable obj)
    {
      if (obj == null)
        throw new ArgumentException("obj cannot be null");

      return DeleteItem(obj.RegistrationNumber);
    }

    /// <summary>
    /// Every object must be InStore; the sorted RNs then go to the int[] overload.
    /// </summary>
    public bool Disassociate(IStorable[] storables)
    {
      if (storables == null)
        throw new ArgumentException("storable cannot be null");

      if (ObjectStore.AllInStore(storables) == false)
        throw new ArgumentException("All objects must be in store");

      int[] RNs = Collect.RNs(storables);
      return Disassociate(RNs);
    }

    public bool Disassociate(int RN)
    {
      bool distributed = true;
      if (!objTree.ContainsKey(RN))
        throw new ArgumentException("Object not in store");

      List<int[]> assoc;
      // Each stored entry lacks its owner, so the owner's number is added back to rebuild the full
      // set before dissolving it. If a member refuses, the entry stays and the loop moves on to
      // the next entry.
      assoc = GetAssociations(RN);
      // Iterates a copy, because each successful Disassociate removes entries from this same list.
      // Example: assocTree[2] = [[1,3]] gives target [1,3,2], which is sorted later to [1,2,3].
      foreach (int[] t in (assoc == null ? new int[0][] : assoc.ToArray()))
      {
        int[] target = new int[t.Length + 1];
        Array.Copy(t, target, t.Length);
        target[t.Length] = RN;
        distributed &= Disassociate(target);
      }
      //There shouldnt be any need to check validity, Since we are iterating through the Object Tree

      return distributed;
    }

    public bool Disassociate(IStorable Item)
    {
      return Disassociate(Item.RegistrationNumber);
    }

    /// <summary>
    /// Sorts the caller's array; a PreDissassociate veto returns false with nothing removed. RNs
    /// without entries are skipped.
    /// </summary>
    public bool Disassociate(int[] RNs)
    {
      if (RNs == null || RNs.Length < 2)
        throw new ArgumentException();

      Array.Sort(RNs);

      int[][] permutes = Generate.Permutations(RNs);

      bool result = DistributeNotification(new NotifyParams() { Event = NotifyEvent.PreDissassociate }, RNs);

      if (result == false)
        return result;

      for (int i = 0; i < RNs.Length; i++)
      {
        if (assocTree.ContainsKey(RNs[i]))
        {
          List<int[]> list = assocTree[RNs[i]];
          Remove.All(list, permutes[i]);
          if (list.Count == 0)
          {
            // An emptied key is dropped so GetAssociations returns null, though an object's
            // Associations may still point at the emptied list.
            assocTree.Remove(RNs[i]);
          }
        }
      }

      DistributeNotification(new NotifyParams() { Event = NotifyEvent.PostDissassociate }, RNs);

      return true;
    }

    /// <summary>
    /// Returns the live list, or null when rn has no entries.
    /// </summary>
    public List<int[]> GetAssociations(int rn)
    {
      if (!assocTree.ContainsKey(rn))
      {
        return null;
      }
      return assocTree[rn];
    }

    public List<int[]> GetAssociations(IStorable storable)
    {
      if (storable == null)
        throw new ArgumentException();

      if (storable.InStore() == false)
        throw new InvalidOperationException("Object mst be in store");

      int rn = storable.RegistrationNumber;

      if (!assocTree.ContainsKey(rn)) return null;

      return assocTree[rn];
    }

    public IStorable GetObject(int rn)
    {
      if (rn == StoreConstants.invalidRN || rn < 0)
        throw new ArgumentException("RN invalid");

      if (!objTree.ContainsKey(rn))
      {
        return null;
      }

      return objTree[rn];
    }

    public void Import(IStorable[] Objects)
    {
      if (Objects == null)
        throw new ArgumentNullException("Objects cannot be null");

      foreach (IStorable t in Objects)
        Import(t);
    }

    /// <summary>
    /// Enters an object under its own RN with its own Associations list, bypassing AddItem's checks
    /// and raising no notifications. Any exception, such as a duplicate key, is swallowed, and
    /// Store is set either way.
    /// </summary>
    public void Import(IStorable o)
    {
      try
      {
        if (o.Associations != null)
          assocTree.Add(o.RegistrationNumber, o.Associations);
        objTree.Add(o.RegistrationNumber, o);
      }
      catch (Exception) { }
      o.Store = this;
    }

    /// <summary>
    /// ContainsValue uses Equals while the key loop uses reference ==; returns fail (-1) when
    /// nothing is found.
    /// </summary>
    public int SearchForRN(IStorable obj)
    {
      if (obj == null)
        throw new ArgumentException("obj cannot be null");

      if (!objTree.ContainsValue(obj))
      {
        return StoreConstants.fail;
      }

      foreach (int key in objTree.Keys)
      {
        if (objTree[key] == obj)
        {
          return key;
        }
      }
      return StoreConstants.fail;
    }

  }

  /// <summary>
  /// fail, rnKey and invalidRN share -1, which is also the default RN of StorableBase.
  /// </summary>
  public class StoreConstants
  {
    public const int fail = -1;
    public const int rnKey = -1;
    public const int childKey = -2;
    public const int invalidRN = -1;//RN is set to -1 in an IStorable when it is NOT in an IStore
    public const int initRN = 0;//Object is fresh and has no RN or any references. Should not exist in TREE, and only according to some different methods
  }
}
