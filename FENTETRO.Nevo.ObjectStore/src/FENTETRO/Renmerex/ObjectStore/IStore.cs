using System;
using System.Collections.Generic;

namespace FENTETRO.Nevo.ObjectStore
{
  /// <summary>
  /// An IStore is essentially the global ObjectStore between different objects.  On construction it
  /// takes no parameters, but after an IStorable calls store.AddItem(), the IStorable will be hooked
  /// into the IStore and allowed to use its services.  At time of API construction the IStore is an
  /// object that any non-extension developer won't have to interact with at all.
  /// </summary>
  public interface IStore
  {
    /// <summary>
    /// The number of IStorables in the IStore.
    /// </summary>
    /// <value>The count.</value>
    int Count
    { get; }

    /// <summary>
    /// Tells the underlying subobjects how to save (serialize) themselves - only useful for imports/exports
    /// </summary>
    /// <value>The type of the save.</value>
    SaveType SaveTypeInProgress
    { get; set; }

    /// <summary>
    /// Same as AddItem(), but doesnt throw exception if the object is already in the store.
    /// </summary>
    /// <param name="storable">Storable.</param>
    void AddIfNeeded(IStorable storable);
    /// <summary>
    /// Same as AddItem(), but doesnt throw exception if the objects are already in the store.
    /// </summary>
    /// <param name="storables">Storables.</param>
    void AddIfNeeded(IStorable[] storables);
    /// <summary>
    /// Registers an IStorable object into the IStore for usage in IStore services.
    /// </summary>
    /// <returns>The item.</returns>
    /// <param name="obj">Object.</param>
    int AddItem(IStorable obj);

    /// <summary>
    /// Associate the specified RNs. Theyre associated to eachother and their permutations.
    /// </summary>
    /// <returns><c>true</c>, if associate was ed, <c>false</c> otherwise.</returns>
    /// <param name="RNs">Rns this is asking for</param>
    bool Associate(int[] RNs);

    /// <summary>
    /// Relates (associates) multiple objects together by passing in the global registration numbers to be associated.
    /// As a bi-product of this association, we can retrieve a list of IStorables by their associations (which will be referencing RNs)
    /// </summary>
    /// <returns><c>true</c>, if associate was ed, <c>false</c> otherwise.</returns>
    /// <param name="storable">Array of registration numbers to associat4e.</param>
    bool Associate(IStorable[] storable);

    /// <summary>
    /// Finds out if an RN is present in the store.
    /// </summary>
    /// <returns><c>true</c>, if item was contained, <c>false</c> otherwise.</returns>
    /// <param name="rn">the RN to search for.</param>
    bool ContainsItem(int rn);
    /// <summary>
    /// Finds out if an IStorable is present in the store.
    /// </summary>
    /// <returns><c>true</c>, if item was contained, <c>false</c> otherwise.</returns>
    /// <param name="obj">the IStorable to search for.</param>
    bool ContainsItem(IStorable obj);

    /// <summary>
    /// Remove the specified Object. This effectively DISASSOCIATES IT, and destroys the RN. There are ways around this but shouldnt be used in practice.
    /// </summary>
    /// <returns><c>true</c>, if item was deleted, <c>false</c> otherwise.</returns>
    bool DeleteItem(int rn);

    /// <summary>
    /// Remove the specified Object. This effectively DISASSOCIATES IT, and destroys the RN. There are ways around this but shouldnt be used in practice.
    /// </summary>
    /// <returns><c>true</c>, if item was deleted, <c>false</c> otherwise.</returns>
    bool DeleteItem(IStorable obj);

    /// <summary>
    /// Disassociate the specified IStorable array. Extensions are suggested to use a higher encapsulation function for this (Filter.SimpleFilter)
    /// </summary>
    /// <returns><c>true</c>, if disassociate was ed, <c>false</c> otherwise.</returns>
    bool Disassociate(int[] RNs);
    /// <summary>
    /// Disassociate all references of a specified RN.
    /// </summary>
    /// <returns><c>true</c>, if disassociate was ed, <c>false</c> otherwise.</returns>
    /// <param name="RN">the Registration Number</param>
    bool Disassociate(int RN);
    /// <summary>
    /// Disassociate all references of a specified IStorable.
    /// </summary>
    /// <returns><c>true</c>, if disassociate was ed, <c>false</c> otherwise.</returns>
    /// <param name="Item">IStorable to disassociate.</param>
    bool Disassociate(IStorable Item);
    /// <summary>
    /// Disassociate the specified IStorable array. Extensions are suggested to use a higher encapsulation function for this (Filter.SimpleFilter)
    /// </summary>
    /// <returns><c>true</c>, if disassociate was ed, <c>false</c> otherwise.</returns>
    /// <param name="storables">Storables.</param>
    bool Disassociate(IStorable[] storables);

    /// <summary>
    /// Gets all associations for a given Registration. For those who have a correct level to see this (extension developers wil likely utilize some higher
    /// encapsulation)
    /// </summary>
    /// <returns>The associations.</returns>
    /// <param name="storable">The indented storable</param>
    List<int[]> GetAssociations(IStorable storable);

    /// <summary>
    /// Gets all the associated IStorables that are associated to this RN.
    /// </summary>
    /// <returns>The associations.</returns>
    /// <param name="rn">our Registration Num</param>
    List<int[]> GetAssociations(int rn);

    /// <summary>
    /// Gets an object by its RN
    /// </summary>
    /// <returns>The object.</returns>
    /// <param name="rn">RN of object we want.</param>
    IStorable GetObject(int rn);

    /// <summary>
    /// Searchs for RN via IStorable object.
    /// </summary>
    /// <returns>registration number if found, else StoreConstants.fail (-1)</returns>
    /// <param name="obj">Object className to look for.</param>
    int SearchForRN(IStorable obj); //ONLY searches the TREE not assoc.
  }


}
