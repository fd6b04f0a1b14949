/*
 * Drives the launch routing service through each starting state within one container. A fresh
 * install must route to the first-launch page; the test then stores what the state needs and asks
 * for the destination again. Sign-in is stored auth data and onboarding a secure-storage flag. The
 * PIN lock is a set PIN with no recent authentication, and the mandatory update a version summary
 * handed to the service.
 */
using System;
using System.Threading.Tasks;
using BraraRen.DTO.AppVersion;
using BraraRen.Mobile.Core.Extensions;
using BraraRen.Mobile.Core.Services.Core.Authentication.AuthTokenManager;
using BraraRen.Mobile.Core.Services.Core.Authentication.Models;
using BraraRen.Mobile.Core.Services.Core.LaunchRouting;
using BraraRen.Mobile.Core.Services.Core.Pin;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Tests.Core;

[Collection("core")]
public class LaunchRoutingTests
{
    /// <summary>
    /// The order matters: the test compares with &gt;=, so Onboarded, PinLocked and MandatoryUpdate
    /// each also get sign-in and completed onboarding.
    /// </summary>
    public enum State { SignedOut, SignedIn, Onboarded, PinLocked, MandatoryUpdate }

    /// <summary>
    /// A fresh install routes to FirstLaunchPage; then, in the same session, the state is set up and
    /// the launch destination asked again.
    /// </summary>
    [Theory]
    [InlineData(State.SignedOut, "FirstLaunchPage")]
    [InlineData(State.SignedIn, "OnboardingPage")]
    [InlineData(State.PinLocked, "EnterPinPage")]
    [InlineData(State.MandatoryUpdate, "MandatoryUpdatePage")]
    [InlineData(State.Onboarded, "LaunchLandingPage")]
    public async Task Picks_the_first_page(State state, string page)
    {
        using var container = new CoreContainer();
        var routing = container.Resolve<ILaunchRoutingService>();
        // Before anything is stored, every case first sees the first-launch route.
        Assert.Equal("brararen:///BaseNavigationPage/FirstLaunchPage", (await routing.DetermineLaunchDestination()).LaunchRoute);

        if (state != State.SignedOut)
            await container.Resolve<IAuthTokenManager>().SetAuthData(new AuthData("kid-1", "public-key", "", "customer-1", "token"), default);
        if (state >= State.Onboarded)
            await container.Resolve<ISecureStorage>().Set("user.onboarding.completed", true);
        if (state == State.PinLocked)
        {
            await container.Resolve<IPinService>().SetPin("1357", false);
            // With no record of a recent PIN entry, the expected route is the PIN page rather than
            // the landing page.
            StaticPinService.LastAuthenticationTime = null;
        }
        if (state == State.MandatoryUpdate)
            await routing.SetMandatoryUpdate(new AppVersionStatusSummaryDTO { MandatoryUpdateAvailable = true, MandatoryAlert = new AlertDTO() });

        var destination = await routing.DetermineLaunchDestination();

        Assert.Equal($"brararen:///BaseNavigationPage/{page}", destination.LaunchRoute);
        if (state == State.MandatoryUpdate)
            Assert.Equal("Alert", Assert.Single(destination.PrismParameters!).Key);
    }
}
