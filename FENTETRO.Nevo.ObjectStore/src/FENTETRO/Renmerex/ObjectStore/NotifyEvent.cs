namespace FENTETRO.Nevo.ObjectStore
{
	/// <summary>
	/// Helper enum for knowing the NotifyEvent, so that the IStorables can understand where in the ObjectStore execution we are.
	/// </summary>
	public enum NotifyEvent
	{
		/// <summary>
		/// Pre events are sent to every member, and any false answer cancels the change. Post
		/// events are sent only once the change is done.
		/// </summary>
		PreAssociate,
		PostAssociate,
		PreDissassociate,
		PostDissassociate,
		/// <summary>
		/// The answers to add and delete events are ignored by the store.
		/// </summary>
		PreAdd,
		PostAdd,
		PreDelete,
		PostDelete,
		PostUpdate,
		/// <summary>
		/// Not sent by the store: Remove is sent by the app to a parent whose collection lost an
		/// item (From is the item); the rest name store states that Blaster lists.
		/// </summary>
		Remove,
		CLOSING,
		CLOSED,
		REFRESH,
		LOADED,
		OPENED,

		// Other spellings, as the config entities write them. A blaster only learns that a
		// device or room was deleted from the disassociation, so DELETED is PostDissassociate.
		Associate = PreAssociate,
		Associated = PostAssociate,
		Disassociate = PreDissassociate,
		Dissasociating = PreDissassociate,
		Disassociated = PostDissassociate,
		Dissasociated = PostDissassociate,
		DissasociatedComplete = PostDissassociate,
		DELETED = PostDissassociate,
		ADDED = PostAdd,
		// The shortcut wizard tells its room of a new shortcut with ENTITY_ADDED (From is the
		// shortcut); the room passes shortcut updates on to the shortcut list.
		ENTITY_ADDED = PostUpdate,
		MODIFIED = PostUpdate,
		Update = PostUpdate,
		COLLECTION_ITEM_DELETE = Remove,
	}//end NotifyEvent
}
