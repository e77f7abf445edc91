namespace FENTETRO.Nevo.Views.Interfaces
{
	using FENTETRO.Nevo.Controls;

	/// <summary>
	/// The has mode.
	/// </summary>
	internal interface IHasMode
	{
		/// <summary>
		/// Gets or sets the mode.
		/// </summary>
		ButtonGroupMode Mode { get; set; }
	}
}
