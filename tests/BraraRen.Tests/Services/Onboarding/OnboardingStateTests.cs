/*
 * Checks how the onboarding service turns an external sign-in outcome into an onboarding
 * checklist. Create wires the service to recording cache and secure-storage fakes. Outcome builds
 * a response for an existing mobile user with a named profile, an undecided generics preference
 * and one primary store. Tests vary the outcome kind and the preference, then read the returned
 * state's checklist, its status fields and the storage calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraraRen.DTO.Account;
using BraraRen.DTO.User;
using BraraRen.Mobile.Core.Services.Core.Cache;
using BraraRen.Mobile.Core.Services.Onboarding;
using BraraRen.Mobile.Core.Services.Onboarding.Models;
using Serilog;
using Xamarin.Essentials.Interfaces;

namespace BraraRen.Tests.Services.Onboarding;

/// <summary>
/// The sign-in continuation decides which onboarding steps a customer still has: a returning
/// customer (account exists) must not be sent through account creation again.
/// </summary>
public class OnboardingStateTests
{
    private static (OnboardingService Service, Fake<ICache> Cache, Fake<ISecureStorage> Storage) Create()
    {
        var cache = Fake<ICache>.Create();
        var storage = Fake<ISecureStorage>.Create();
        var service = new OnboardingService(
            new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<ICache>(() => cache.Object),
            new Lazy<ISecureStorage>(() => storage.Object));
        return (service, cache, storage);
    }

    /// <summary>
    /// The Stores initializer adds an entry to the profile's existing collection rather than
    /// assigning a new one.
    /// </summary>
    private static ContinueExternalAuthenticationResponseDTO Outcome(ContinueExternalAuthenticationOutcomeKind kind, string? amr = null) => new()
    {
        OutcomeKind = kind,
        MobileUserStatus = MobileUserStatus.Existing,
        AMR = amr,
        UserProfile = new UserProfileDTO
        {
            Email = "jo@mail.example",
            Metadata = new UserMetadataDTO { GivenName = "Jo", Surname = "Citizen" },
            Preferences = new UserPreferencesDTO { GenericMedicationPreference = GenericMedicationsPreference.Undecided },
            Stores = { new() { Primary = true } }
        }
    };

    [Fact]
    public async Task Returning_customer_skips_account_creation_and_is_greeted_by_name()
    {
        var (service, cache, storage) = Create();

        var state = await service.PrepareOnboardingStateForAuthenticationResponse(
            Outcome(ContinueExternalAuthenticationOutcomeKind.AccountExists, amr: "pwd"));

        // With an existing account and amr "pwd", the account creation, passkey and store steps
        // count as done, while the PIN is still to be set.
        Assert.Equal(OnboardingItemState.Completed, state.Checklist[OnboardingItem.CalledCreateAccount]);
        Assert.Equal(OnboardingItemState.Completed, state.Checklist[OnboardingItem.SetPasskey]);
        Assert.Equal(OnboardingItemState.Completed, state.Checklist[OnboardingItem.Store]);
        Assert.Equal(OnboardingItemState.Incomplete, state.Checklist[OnboardingItem.SetPin]);
        // No generics preference was chosen (Undecided): details and generics are still to confirm.
        Assert.Equal(OnboardingItemState.Incomplete, state.Checklist[OnboardingItem.PersonalDetails]);
        Assert.Equal(OnboardingItemState.Incomplete, state.Checklist[OnboardingItem.GenericsPreference]);
        Assert.Equal("Jo", state.RegistrationDetails.GivenName);
        // The returned state reports Authenticated and RegisteredWithMe, not the AccountExists and
        // Existing values from the response.
        Assert.Equal(ContinueExternalAuthenticationOutcomeKind.Authenticated, state.AccountStatus);
        Assert.Equal(MobileUserStatus.RegisteredWithMe, state.MobileStatus);
        // The state is expected to be written exactly once to the cache and once to secure
        // storage.
        Assert.Single(cache.CallsTo(nameof(ICache.Insert)));
        Assert.Single(storage.CallsTo(nameof(ISecureStorage.SetAsync)));
    }

    /// <summary>
    /// Any chosen preference, for or against generics, marks both the personal details step and the
    /// generics step complete.
    /// </summary>
    [Theory]
    [InlineData(GenericMedicationsPreference.DoPreferGenerics, OnboardingItemState.Completed)]
    [InlineData(GenericMedicationsPreference.DontPreferGenerics, OnboardingItemState.Completed)]
    public async Task Returning_customer_confirms_details_and_generics_only_when_no_preference_was_chosen(GenericMedicationsPreference preference, OnboardingItemState expected)
    {
        var (service, _, _) = Create();
        var outcome = Outcome(ContinueExternalAuthenticationOutcomeKind.AccountExists, amr: "pwd");
        outcome.UserProfile.Preferences.GenericMedicationPreference = preference;

        var state = await service.PrepareOnboardingStateForAuthenticationResponse(outcome);

        Assert.Equal(expected, state.Checklist[OnboardingItem.PersonalDetails]);
        Assert.Equal(expected, state.Checklist[OnboardingItem.GenericsPreference]);
    }

    [Fact]
    public async Task New_customer_goes_through_every_step_including_account_creation()
    {
        var (service, _, _) = Create();

        var state = await service.PrepareOnboardingStateForAuthenticationResponse(
            Outcome(ContinueExternalAuthenticationOutcomeKind.AccountDoesNotExist));

        // With no account yet, every step is incomplete and the flow starts at Welcome.
        Assert.All(state.Checklist.Values, x => Assert.Equal(OnboardingItemState.Incomplete, x));
        Assert.False(state.Complete);
        Assert.Equal(OnboardingItem.Welcome, state.NextItem);
    }

    [Fact]
    public async Task A_deactivated_account_gets_no_onboarding_state()
    {
        var (service, cache, _) = Create();

        await Assert.ThrowsAsync<ArgumentException>(() => service.PrepareOnboardingStateForAuthenticationResponse(
            Outcome(ContinueExternalAuthenticationOutcomeKind.AccountDeactivated)));
        // The exception comes before anything is cached, so the cache fake records no calls at
        // all.
        Assert.Empty(cache.Calls);
    }
}
