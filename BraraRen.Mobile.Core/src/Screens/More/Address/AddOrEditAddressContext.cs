namespace BraraRen.Mobile.Core.Screens.More.Address
{
    /// <summary>
    /// Where the address form was opened from; MyAccount when no context is passed.
    /// </summary>
    public enum AddOrEditAddressContext
    {
        MyAccount,
        Checkout
    }
}
