namespace FENTETRO.Nevo.Controls.Shortcuts
{
    /// <summary>
    /// Modes of a shortcut action editor.
    /// </summary>
    public enum ActionMode
    {
        AddOnlyMode = 0,
        Edit = 1,
        Recording = 2,
        EditRecorded = 3,

        // The wizard's spelling of the add mode.
        Add = AddOnlyMode
    }
}
