namespace BraraRen.Mobile.Core.Screens.More.Address
{
    /// <summary>
    /// What the address form does: add a new address, edit one (and offer to delete it), or edit
    /// one without offering delete.
    /// </summary>
    public enum AddOrEdit
    {
        Add,
        Edit,
        EditNotDelete
    }
}
