/*
 * Reuses the base address add/edit page with the same view model and styles, changing only two
 * presentation flags, both set to false here.
 */
using BraraRen.Mobile.Core.Controls;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Playground.Controls.Input;
using BraraRen.Mobile.Core.Style;
using ReactiveUI.XamForms;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BraraRen.Mobile.Core.Screens.More.Address
{
    public class AddOrEditMyAddressPageFromCheckout : AddOrEditMyAddressPage
    {
        protected override bool ExpectedPresentationIsTabbedHint => false;

        protected override bool IncludeBottomPadding => false;

        public AddOrEditMyAddressPageFromCheckout(AddOrEditMyAddressViewModel viewModel, IStyles styles)
            : base(viewModel, styles)
        {
        }
    }
}
