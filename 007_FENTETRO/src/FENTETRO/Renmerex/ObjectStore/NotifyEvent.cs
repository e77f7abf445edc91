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
	}//end NotifyEvent
}
