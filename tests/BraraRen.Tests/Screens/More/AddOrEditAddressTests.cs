/*
 * Checks the my-account address editor. A shared users fake records UpdateAddress calls, and every
 * other service is a fake with no handlers. The edit test starts from an existing address passed
 * in the navigation parameters, changes some fields and saves; the add test starts with no
 * parameters and must refuse to save.
 */
using System;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using BraraRen.DTO.Address;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Screens.More.Address;
using BraraRen.Mobile.Core.Services.Address;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Order;
using BraraRen.Mobile.Core.Services.User;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Tests.Screens.More;

public class AddOrEditAddressTests
{
    private readonly Fake<IUserService> _users = Fake<IUserService>.Create();

    private AddOrEditMyAddressViewModel Create() => new(
        new Lazy<ILogger>(() => Serilog.Core.Logger.None),
        new Lazy<INavigationService>(() => Fake<IPlatformNavigationService>.Create().Object),
        new Lazy<IAddressService>(() => Fake<IAddressService>.Create().Object),
        new Lazy<IUserService>(() => _users.Object),
        new Lazy<IMobileDialogService>(() => Fake<IMobileDialogService>.Create().Object),
        new Lazy<IOrderService>(() => Fake<IOrderService>.Create().Object));

    [Fact]
    public async Task Editing_keeps_the_address_id_and_the_customer_s_own_fields()
    {
        var vm = Create();
        // Passing an "Address" parameter is what selects Edit mode; the test expects the MyAccount
        // context and a form that can be saved straight away.
        await vm.InitializeAsync(new NavigationParameters
        {
            { "Address", new CustomerAddressDTO { CustomerAddressId = "a1", Label = "Home", Line1 = "1 Main St", Line2 = "Unit 2", Suburb = "Town", Postcode = "2000" } }
        });
        Assert.Equal(AddOrEdit.Edit, vm.Mode);
        Assert.Equal(AddOrEditAddressContext.MyAccount, vm.Context);
        Assert.True(vm.CanSave);

        vm.Label = "Work";
        vm.UnitApartment = "Unit 5";
        vm.SetAsPrimary = true;
        await vm.SaveCommand.Execute().ToTask();

        // The saved address keeps id "a1" and the untouched Line1 and Postcode. Label becomes
        // "Work", Line2 takes the UnitApartment value "Unit 5" in place of "Unit 2", and Primary
        // follows SetAsPrimary.
        var sent = ((UpdateAddressRequestDTO)_users.CallsTo(nameof(IUserService.UpdateAddress)).Single()[0]!).Address;
        Assert.Equal(("a1", "Work", "Unit 5", "1 Main St", "2000", true),
            (sent.CustomerAddressId, sent.Label, sent.Line2, sent.Line1, sent.Postcode, sent.Primary));
    }

    [Fact]
    public async Task A_new_address_cannot_be_saved_before_a_place_is_chosen()
    {
        var vm = Create();
        await vm.InitializeAsync(new NavigationParameters());

        // Save is run anyway, so the assertions show that executing the command before a place is
        // chosen sends no UpdateAddress call.
        await vm.SaveCommand.Execute().ToTask();

        Assert.Equal(AddOrEdit.Add, vm.Mode);
        Assert.False(vm.CanSave);
        Assert.Empty(_users.CallsTo(nameof(IUserService.UpdateAddress)));
    }
}
