/*
 * Checks the More screen's menu rows and logout. The authentication, dialog, messaging, feature
 * and navigation fakes are fields, so tests can set answers and read calls, and the launch-routing
 * fake always answers with an absolute route to "FirstLaunchPage". Menu rows are found by title
 * across all sections. Tests re-run the view model's refresh methods after changing a fake's
 * answer to see the rows follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.More;
using BraraRen.Mobile.Core.Screens.More.MenuSupport;
using BraraRen.Mobile.Core.Services.Core.Authentication;
using BraraRen.Mobile.Core.Services.Core.Dialog;
using BraraRen.Mobile.Core.Services.Core.Feature.FeatureFetcher;
using BraraRen.Mobile.Core.Services.Core.Feature.FeatureService;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting.Models;
using BraraRen.Mobile.Core.Services.Messaging;
using CustomerApi.Shared.DTO.Messaging;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Tests.Screens.More;

public class MoreViewModelTests
{
    private readonly Fake<IAuthenticationService> _auth = Fake<IAuthenticationService>.Create();
    private readonly Fake<IMobileDialogService> _dialogs = Fake<IMobileDialogService>.Create();
    private readonly Fake<IMessagingService> _messaging = Fake<IMessagingService>.Create();
    private readonly Fake<IFeatureService> _features = Fake<IFeatureService>.Create();
    private readonly Fake<IPlatformNavigationService> _navigation = Fake<IPlatformNavigationService>.Create();
    private readonly Fake<ILaunchRoutingService> _launch = Fake<ILaunchRoutingService>.Create()
        .On(nameof(ILaunchRoutingService.DetermineLaunchDestination), _ => LaunchDestination.ForAbsoluteRoute("FirstLaunchPage"));

    private MoreViewModel Create() => new(
        new Lazy<ILogger>(() => Serilog.Core.Logger.None),
        new Lazy<INavigationService>(() => _navigation.Object),
        new Lazy<IAuthenticationService>(() => _auth.Object),
        new Lazy<ILaunchRoutingService>(() => _launch.Object),
        new Lazy<IMobileDialogService>(() => _dialogs.Object),
        new Lazy<IMessagingService>(() => _messaging.Object),
        new Lazy<IFeatureFetcher>(() => Fake<IFeatureFetcher>.Create().Object),
        new Lazy<IFeatureService>(() => _features.Object));

    /// <summary>
    /// Flattens the menu sections and finds a row by title; it returns null when the row is missing
    /// and fails the test if the title appears twice.
    /// </summary>
    private static MenuItemModel Item(MoreViewModel vm, string title) =>
        vm.MenuItems.SelectMany(x => x).SingleOrDefault(x => x.Title == title);

    [Fact]
    public async Task Messages_row_counts_unread_pharmacy_messages_and_opens_only_when_there_are_conversations()
    {
        // A null ViewedAt marks a message as unread.
        var message = (string origin, bool viewed) => new CustomerMessageDTO { Origin = origin, ViewedAt = viewed ? DateTimeOffset.Now : null };
        _messaging.On(nameof(IMessagingService.GetCustomerMessageList), _ => new BraraRen.DTO.Messaging.GetCustomerMessageListResponseDTO
        {
            Results = new List<CustomerMessageListDTO>
            {
                new() { Messages = new() { message("pharmacy", false), message("customer", false), message("pharmacy", true) } },
                new() { Messages = new() { message("pharmacy", false) } }
            }
        });
        var vm = Create();

        await vm.RefreshMyMessagesMenuItem();

        // Only unread pharmacy messages count. The first conversation gives one (the customer
        // message and the viewed one are skipped) and the second gives one, so the subtitle is
        // "2".
        Assert.Equal("2", Item(vm, "Messages").Subtitle);
        Assert.NotNull(Item(vm, "Messages").Command);

        // Registering again under the same method name replaces the earlier answer, so this
        // refresh sees a response with no results set.
        _messaging.On(nameof(IMessagingService.GetCustomerMessageList), _ => new BraraRen.DTO.Messaging.GetCustomerMessageListResponseDTO());
        await vm.RefreshMyMessagesMenuItem();

        Assert.Null(Item(vm, "Messages").Subtitle);
        Assert.Null(Item(vm, "Messages").Command);
    }

    [Fact]
    public async Task My_script_list_row_follows_the_asl_feature_flag()
    {
        var enabled = true;
        // The handler reads the captured variable on every call, so changing enabled later changes
        // its answer; any flag other than UserAsl is always off.
        _features.On(nameof(IFeatureService.HasFeature), args => (string)args[0]! == KnownFlag.UserAsl && enabled);
        var vm = Create();
        Assert.Null(Item(vm, "My Script List (MySL)"));

        await vm.GetFeatureFlaggedMenuItems();
        // The refresh runs twice to show the row is not added twice, since Item fails on a
        // duplicate title.
        await vm.GetFeatureFlaggedMenuItems();
        Assert.NotNull(Item(vm, "My Script List (MySL)"));

        enabled = false;
        await vm.GetFeatureFlaggedMenuItems();
        Assert.Null(Item(vm, "My Script List (MySL)"));
    }

    [Fact]
    public async Task Log_out_signs_out_and_routes_to_the_launch_page()
    {
        var vm = Create();

        await vm.LogoutCommand.Execute().ToTask();

        Assert.Single(_auth.CallsTo(nameof(IAuthenticationService.Logout)));
        Assert.True(vm.LoggingOut);
        // Every string argument of every navigation call is gathered, so the assert holds
        // whichever navigation method carried the route built from the launch destination.
        var routes = _navigation.Calls.SelectMany(c => c.Args).OfType<string>();
        Assert.Contains("brararen:///BaseNavigationPage/FirstLaunchPage", routes);
    }
}
