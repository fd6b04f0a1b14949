namespace BraraRen.Mobile.Core.Screens.Abstractions.Dialog
{
    /// <summary>
    /// Marks a dialog view: the container builder registers it under its type name, as it does pages,
    /// so it can be opened by name.
    /// </summary>
    public interface IDialog
    {
    }
}
