// Handlers of the account side: app version, sign-in continuation and keys, account, profile,
// devices, stores chosen, addresses, payment methods, dependants, settings and feature flags.
// Each method is named as the Refit interface method it serves (see Wire.Map).
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRen.DTO.Account;
using BraraRen.DTO.Address;
using BraraRen.DTO.AppVersion;
using BraraRen.DTO.Auth;
using BraraRen.DTO.Device;
using BraraRen.DTO.DynamicValue;
using BraraRen.DTO.Feature;
using BraraRen.DTO.NewFeatures;
using BraraRen.DTO.NotificationHistory;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Rewards;
using BraraRen.DTO.Shared;
using BraraRen.DTO.User;
using CustomerApi.Shared.DTO;
using Microsoft.AspNetCore.Http;
using CustomerAddressDTO = BraraRen.DTO.User.CustomerAddressDTO;
using CustomerStubDTO = BraraRen.DTO.Shared.CustomerStubDTO;
using RedeemTokenRequestDTO = BraraRen.DTO.User.RedeemTokenRequestDTO;

namespace BraraRen.Backend.Api;

public sealed class AppVersionApi(State state)
{
    /// <summary>The platform and version come from the App-* headers, else from the caller's last device details.</summary>
    public GetAppVersionStatusResponseDTO GetAppVersionStatus(GetAppVersionStatusRequestDTO request, Caller caller, HttpContext ctx)
    {
        var device = caller?.Customer.Devices.Values.LastOrDefault();
        var platform = ctx.Request.Headers[BraraRen.DTO.Http.HttpHeaders.DevicePlatform].FirstOrDefault() ?? device?.DevicePlatform ?? "Android";
        var version = ctx.Request.Headers[BraraRen.DTO.Http.HttpHeaders.AppVersion].FirstOrDefault() ?? device?.AppVersion;
        var platformState = state.Seed.AppVersions.FirstOrDefault(x => string.Equals(x.Key, platform, StringComparison.OrdinalIgnoreCase)).Value;
        var known = Version.TryParse(version, out var v);
        var mandatory = known && platformState?.MandatoryVersion != null && v < platformState.MandatoryVersion;
        var optional = known && platformState?.OptionalVersion != null && v < platformState.OptionalVersion;
        AlertDTO Alert(string title, string message, bool must) => new()
        {
            Title = title, Message = message,
            Options = new List<AlertOptionDTO> { new() { Text = "Update now", Kind = AlertOptionKind.Primary, Url = platformState?.StoreUrl } }
                .Concat(must ? Array.Empty<AlertOptionDTO>() : new[] { new AlertOptionDTO { Text = "Later", Kind = AlertOptionKind.Secondary } }).ToList(),
        };
        return new GetAppVersionStatusResponseDTO
        {
            Status = new AppVersionStatusSummaryDTO
            {
                Platform = platform, Version = version, PlatformState = platformState,
                MandatoryUpdateAvailable = mandatory, OptionalUpdateAvailable = optional,
                MandatoryAlert = mandatory ? Alert("Update required", $"Version {platformState.MandatoryVersion} or later is needed to keep using the app.", true) : null,
                OptionalAlert = optional && !mandatory ? Alert("Update available", $"Version {platformState.OptionalVersion} is available.", false) : null,
            }
        };
    }
}

public sealed class AuthApi(State state)
{
    /// <summary>First call (no key): names the subject. Second call: adds the new key to the caller's session.</summary>
    public RotateKeyResponseDTO RotateKey(RotateKeyRequestDTO request, Customer c, Caller caller)
    {
        if (!string.IsNullOrEmpty(request.PublicKey)) state.Auth.AddKey(caller.Session, request.PublicKeyId, request.PublicKey);
        return new RotateKeyResponseDTO { Sub = c.Id };
    }

    public GetPasskeysResponseDTO GetPasskeys(GetPasskeysRequestDTO request, Customer c, HttpContext ctx) => new()
    {
        Challenge = Convert.ToBase64String(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32)),
        Credentials = c.Passkeys.Select(id => new PublicKeyCredentialDescriptorDTO { Id = id }).ToList(),
        // Required while the customer has no passkey and signed in with neither a password nor Apple (e.g. an emailed code).
        Origin = State.Self(ctx, "{self}"), Required = c.Passkeys.Count == 0 && c.Amr is not ("pwd" or "siwa"), UserId = c.Id,
    };

    public VerifyPasskeysResponseDTO VerfiyPasskey(VerifyPasskeyRequestDTO request, Customer c)
    {
        if (string.IsNullOrEmpty(request.Payload?.Id)) return new VerifyPasskeysResponseDTO { Outcome = "failed" };
        c.Passkeys.Add(request.Payload.Id);
        return new VerifyPasskeysResponseDTO { Outcome = "verified" };
    }
}

public sealed class LoginApi(State state)
{
    /// <summary>After the browser sign-in: says whether the account exists (else the app onboards and creates it).</summary>
    public ContinueExternalAuthenticationResponseDTO ContinueExternalAuthentication(ContinueExternalAuthenticationRequestDTO request, Caller caller, HttpContext ctx)
    {
        var c = caller?.Customer ?? throw new ApiError(401, "Sign in first");
        if (request.DeviceDetails?.DeviceIdentifier is { } device) c.Devices[device] = request.DeviceDetails;
        return new ContinueExternalAuthenticationResponseDTO
        {
            // A deactivated account still exists: the app reads the Deactivated flag after preparing its onboarding state.
            OutcomeKind = c.AccountCreated ? ContinueExternalAuthenticationOutcomeKind.AccountExists : ContinueExternalAuthenticationOutcomeKind.AccountDoesNotExist,
            MobileUserStatus = c.AccountCreated ? MobileUserStatus.Existing : MobileUserStatus.New,
            UserProfile = Profiles.Of(c, state), AMR = c.Amr, Deactivated = c.Deactivated,
            DynamicValues = state.Seed.DynamicValues.ToDictionary(x => x.Key, x => State.Self(ctx, x.Value)),
        };
    }
}

public sealed class AccountApi(State state)
{
    public CreateAccountResponseDTO CreateAccount(CreateAccountRequestDTO request, Customer c)
    {
        var d = request.RegistrationDetails;
        if (d == null || string.IsNullOrWhiteSpace(d.GivenName) || string.IsNullOrWhiteSpace(d.Surname))
            return new CreateAccountResponseDTO { Outcome = CreateAccountOutcome.Errored, Error = new BraraRen.DTO.Base.ErrorDTO("Given name and surname are required") };
        if (!d.AcceptsTerms)
            return new CreateAccountResponseDTO { Outcome = CreateAccountOutcome.Errored, Error = new BraraRen.DTO.Base.ErrorDTO("The terms must be accepted") };
        c.Metadata.GivenName = d.GivenName.Trim();
        c.Metadata.Surname = d.Surname.Trim();
        c.Metadata.Gender = d.Gender;
        c.Metadata.DateOfBirth = d.DateOfBirth ?? c.Metadata.DateOfBirth;
        c.Metadata.MobileNumber = d.MobileNumber ?? c.Metadata.MobileNumber;
        c.Metadata.ContactEmail = d.ContactEmail ?? c.Email;
        c.MarketingConsent = d.ConsentsToRewardsPlusMarketing;
        c.Generics = request.Preferences?.GenericsPreference ?? c.Generics;
        if (!string.IsNullOrWhiteSpace(d.LoyaltyMemberNumber)) RewardsApi.Link(c, d.LoyaltyMemberNumber.Trim());
        if (state.Store(d.PrimaryStoreIdentifier) != null) Profiles.SetPrimaryStore(c, d.PrimaryStoreIdentifier);
        // A store's go-code the customer came by ("C-CODE?origin=..."): its store, when none was chosen.
        else if (d.EnrolmentToken?.Split('?')[0].Trim().ToUpperInvariant() is { } code && state.Seed.GoCodes.TryGetValue(code, out var enrolled) && state.Store(enrolled) != null)
            Profiles.SetPrimaryStore(c, enrolled);
        if (request.DeviceDetails?.DeviceIdentifier is { } device) c.Devices[device] = request.DeviceDetails;
        c.AccountCreated = true;
        return new CreateAccountResponseDTO { Outcome = CreateAccountOutcome.Created, UserProfile = Profiles.Of(c, state) };
    }

    /// <summary>
    /// Deactivating keeps the account (sign-in then says so); deleting drops the app account, the
    /// pharmacy's records stay. Deleted says it was done (both screens read it as their success).
    /// </summary>
    public DeactivateAccountResponseDTO DeactivateAccount(DeactivateAccountRequestDTO request, Customer c)
    {
        state.Auth.EndAll(c.Id);
        if (request.DeactivateOnly) { c.Deactivated = true; return new DeactivateAccountResponseDTO { Deleted = true }; }
        c.AccountCreated = false;
        c.StoreIds.Clear();
        c.PrimaryStoreId = null;
        c.Generics = null;
        c.Passkeys.Clear();
        c.PushTokens.Clear();
        c.Devices.Clear();
        return new DeactivateAccountResponseDTO { Deleted = true };
    }
}

/// <summary>The profile as the app reads it, and the store choice it holds.</summary>
public static class Profiles
{
    public static UserProfileDTO Of(Customer c, State state) => new()
    {
        Email = c.Email,
        Metadata = c.Metadata,
        Preferences = new UserPreferencesDTO
        {
            GenericMedicationPreference = c.Generics, PreferredMedicationNameKind = c.PreferredMedicationNameKind,
            StoreIdentifiers = c.StoreIds.ToList(), ConsentsToRewardsPlusMarketing = c.MarketingConsent,
        },
        Customers = c.Everyone().ToList(),
        Stores = c.StoreIds.Select(state.Store).Where(s => s != null).Select(s => new UserStoreDTO
        {
            StoreId = s.StoreId, Name = s.StoreName, Email = s.Email, Phone = s.Phone, Enabled = true, Primary = s.StoreId == c.PrimaryStoreId,
        }).ToList(),
        RewardsSummary = RewardsApi.Summary(c),
        Addresses = c.Addresses.ToList(),
        NdssNumber = c.NdssNumber,
        AMR = c.Amr,
        Account = new AccountInformationDTO { EmailAddress = c.Email, CanChangeEmailAddress = c.Amr == "pwd", CanChangePassword = c.Amr == "pwd" },
    };

    public static void SetPrimaryStore(Customer c, string storeId)
    {
        c.PrimaryStoreId = storeId;
        if (!c.StoreIds.Contains(storeId)) c.StoreIds.Insert(0, storeId);
    }
}

public sealed class UserApi(State state, Dashboards dashboards)
{
    public GetUserProfileResponseDTO GetUserProfile(GetUserProfileRequestDTO request, Customer c) => new() { Profile = Profiles.Of(c, state) };

    public UpdateDeviceDetailsResponseDTO UpdateDeviceDetails(UpdateDeviceDetailsRequestDTO request, Customer c)
    {
        if (request.DeviceDetails?.DeviceIdentifier is { } device) c.Devices[device] = request.DeviceDetails;
        return new UpdateDeviceDetailsResponseDTO();
    }

    public UnregisterDeviceResponseDTO UnregisterDeviceDetails(UnregisterDeviceRequestDTO request, Customer c)
    {
        if (request.DeviceIdentifier != null) { c.Devices.Remove(request.DeviceIdentifier); c.PushTokens.Remove(request.DeviceIdentifier); }
        return new UnregisterDeviceResponseDTO();
    }

    public RegisterPushTokenResponseDTO RegisterPushToken(RegisterPushTokenRequestDTO request, Customer c)
    {
        if (string.IsNullOrEmpty(request.PushToken) || string.IsNullOrEmpty(request.DeviceIdentifier)) return new RegisterPushTokenResponseDTO { Success = false };
        c.PushTokens[request.DeviceIdentifier] = request.PushToken;
        return new RegisterPushTokenResponseDTO { Success = true };
    }

    /// <summary>Also sent signed out (at start): the device or token names what to drop.</summary>
    public UnregisterPushTokenResponseDTO UnregisterPushToken(UnregisterPushTokenRequestDTO request, Caller caller)
    {
        foreach (var c in caller != null ? new[] { caller.Customer } : state.Customers.ToArray())
            foreach (var device in c.PushTokens.Where(x => x.Key == request.DeviceIdentifier || x.Value == request.PushToken).Select(x => x.Key).ToList())
                c.PushTokens.Remove(device);
        return new UnregisterPushTokenResponseDTO();
    }

    public SetPrimaryStoreResponseDTO SetPrimaryStore(SetPrimaryStoreRequestDTO request, Customer c)
    {
        if (state.Store(request.StoreIdentifier) == null)
            return new SetPrimaryStoreResponseDTO { StoreIdentifier = request.StoreIdentifier, Success = false, Error = new BraraRen.DTO.Base.ErrorDTO("Unknown store") };
        Profiles.SetPrimaryStore(c, request.StoreIdentifier);
        return new SetPrimaryStoreResponseDTO { StoreIdentifier = request.StoreIdentifier, Success = true };
    }

    public UpdateAddressResponseDTO UpdateAddress(UpdateAddressRequestDTO request, Customer c)
    {
        var a = request.Address ?? throw new ApiError(400, "Address is required");
        c.Addresses.RemoveAll(x => x.CustomerAddressId == a.CustomerAddressId && a.CustomerAddressId != null);
        if (a.Deleted) return new UpdateAddressResponseDTO();
        var saved = a with { CustomerAddressId = a.CustomerAddressId ?? state.NewId("addr") };
        if (saved.Primary || c.Addresses.Count == 0)
        {
            c.Addresses = c.Addresses.Select(x => x with { Primary = false }).ToList();
            saved = saved with { Primary = true };
        }
        c.Addresses.Add(saved);
        return new UpdateAddressResponseDTO();
    }

    public GetPaymentMethodsResponseDTO GetPaymentMethods(GetPaymentMethodsRequestDTO request, Customer c) =>
        new() { PaymentMethods = c.PaymentMethods.Where(p => p.DisabledAt == null).ToList() };

    public UpdatePaymentMethodResponseDTO UpdatePaymentMethod(UpdatePaymentMethodRequestDTO request, Customer c)
    {
        var method = c.PaymentMethods.FirstOrDefault(p => p.CustomerPaymentMethodId == request.CustomerPaymentMethodId && p.DisabledAt == null) ?? throw new ApiError(404, "No such payment method");
        if (request.Deleted) (method.DisabledAt, method.Primary) = (DateTimeOffset.UtcNow, false);
        else if (request.Primary) c.PaymentMethods.ForEach(p => p.Primary = p == method);
        else method.Primary = false;
        return new UpdatePaymentMethodResponseDTO();
    }

    public UpdateAccountResponseDTO UpdateAccount(UpdateAccountRequestDTO request, Customer c)
    {
        var a = request.Account ?? throw new ApiError(400, "Account is required");
        c.Metadata.GivenName = a.GivenName ?? c.Metadata.GivenName;
        c.Metadata.Surname = a.Surname ?? c.Metadata.Surname;
        c.Metadata.MobileNumber = a.Mobile ?? c.Metadata.MobileNumber;
        c.Metadata.ContactEmail = a.Email ?? c.Metadata.ContactEmail;
        c.Metadata.DateOfBirth = a.DateOfBirth ?? c.Metadata.DateOfBirth;
        c.Metadata.Gender = a.Gender ?? c.Metadata.Gender;
        c.Generics = a.GenericBrandPreferred ? GenericMedicationsPreference.DoPreferGenerics : GenericMedicationsPreference.DontPreferGenerics;
        c.PreferredMedicationNameKind = a.PreferredMedicationNameKind ?? c.PreferredMedicationNameKind;
        if (a.ConsentSettings != null) c.MarketingConsent = a.ConsentSettings.ConsentsToRewardsPlusMarketing;
        return new UpdateAccountResponseDTO();
    }

    public BraraRen.DTO.Dashboard.GetAppDashboardResponse GetDashboard(GetDashboardRequestDTO request, Customer c, HttpContext ctx) => dashboards.For(c, request.CurrentStoreId, ctx);

    public RemoveDependantResponseDTO RemoveDependant(BraraRen.DTO.User.RemoveDependantRequestDTO request, Customer c)
    {
        if (c.Dependants.RemoveAll(d => d.CustomerId == request.DependantId) == 0) throw new ApiError(404, "No such dependant");
        return new RemoveDependantResponseDTO();
    }

    /// <summary>Updates a dependant, or adds one when the id is new.</summary>
    public UpdateDependantResponseDTO UpdateDependant(UpdateDependantRequestDTO request, Customer c)
    {
        var d = c.Dependants.FirstOrDefault(x => x.CustomerId == request.DependantId);
        if (d == null)
        {
            d = new CustomerStubDTO { CustomerId = request.DependantId ?? state.NewId("cus"), RelationshipKind = CustomerRelationshipKind.Dependant };
            c.Dependants.Add(d);
        }
        var i = c.Dependants.IndexOf(d);
        c.Dependants[i] = d with
        {
            GivenName = request.GivenName ?? d.GivenName, Surname = request.Surname ?? d.Surname, Email = request.Email ?? d.Email,
            Phone = request.Phone ?? d.Phone, Gender = request.Gender ?? d.Gender, PrefersGenerics = request.PreferGenericSubstitution,
        };
        return new UpdateDependantResponseDTO();
    }

    /// <summary>A "C-" go-code links the customer with the store the code belongs to.</summary>
    public RedeemTokenResponseDTO RedeemToken(RedeemTokenRequestDTO request, Customer c)
    {
        var code = request.Code?.Trim().ToUpperInvariant();
        var store = code != null && state.Seed.GoCodes.TryGetValue(code, out var storeId) ? state.Store(storeId) : null;
        if (store != null && code.StartsWith("C-"))
        {
            if (!c.StoreIds.Contains(store.StoreId)) c.StoreIds.Add(store.StoreId);
            c.PrimaryStoreId ??= store.StoreId;
        }
        return new RedeemTokenResponseDTO
        {
            Success = store != null,
            Extensions = store == null ? null : new Dictionary<string, System.Text.Json.JsonElement> { ["store_name"] = System.Text.Json.JsonSerializer.SerializeToElement(store.StoreName) },
        };
    }

    public UpdateGenericsPreferenceResponseDTO UpdateGenericsPreference(UpdateGenericsPreferenceRequestDTO request, Customer c)
    {
        c.Generics = request.Preferred ? GenericMedicationsPreference.DoPreferGenerics : GenericMedicationsPreference.DontPreferGenerics;
        return new UpdateGenericsPreferenceResponseDTO();
    }

    /// <summary>Feedback is asked for once the customer has placed an order online, until they answer.</summary>
    public GetFeedbackRequestResponseDTO GetFeedbackRequest(GetFeedbackRequestRequestDTO request, Customer c) => new()
    {
        FeedbackRequestKind = KnownFeedbackRequestKind.Default,
        ShouldRequestFeedback = !c.FeedbackGiven && state.Orders.Values.Any(o => o.CustomerId == c.Id && o.Status == Orders.Submitted),
    };

    public SetFeedbackResponseDTO SetFeedback(SetFeedbackRequestDTO request, Customer c)
    {
        c.FeedbackGiven = true;
        if (request.Action == FeedbackAction.Submitted && request.Feedback != null) c.Feedback.Add(request.Feedback);
        return new SetFeedbackResponseDTO();
    }

    public GetNotificationHistoryResponseDTO GetNotificationHistory(GetNotificationHistoryRequestDTO request, Customer c) =>
        new() { Notifications = c.Notifications.OrderByDescending(n => n.SubmittedAt).ToList() };
}

public sealed class DynamicValueApi(State state)
{
    public GetDynamicValuesResponseDTO GetDynamicValues(GetDynamicValuesRequestDTO request, Caller caller, HttpContext ctx) =>
        new() { Values = state.Seed.DynamicValues.ToDictionary(x => x.Key, x => State.Self(ctx, x.Value)) };
}

public sealed class FeatureApi(State state)
{
    public GetFeatureFlagsResponseDTO GetFeatureFlags(GetFeatureFlagsRequestDTO request, Customer c) =>
        new() { FeatureFlags = state.Seed.FeatureFlags.ToDictionary(x => x.Key, x => x.Value ? FeatureInfo.On() : FeatureInfo.Off()) };
}

public sealed class NewFeaturesApi(State state)
{
    /// <summary>The sets not yet seen, newest first; PresentLatest while there is one.</summary>
    public GetNewFeatureSetsResponseDTO GetNewFeatureSets(GetNewFeatureSetsRequestDTO request, Customer c)
    {
        var unseen = state.Seed.FeatureSets.Where(f => !c.SeenFeatureSets.Contains(f.Identifier)).OrderByDescending(f => f.Timestamp).ToList();
        return new GetNewFeatureSetsResponseDTO { PresentLatest = unseen.Count > 0, FeatureSets = unseen };
    }

    public GetNewFeatureSetsResponseDTO SetSeenFeatureSet(SetSeenFeatureSetRequestDTO request, Customer c)
    {
        c.SeenFeatureSets.Add(request.FeatureSetIdentifier);
        return GetNewFeatureSets(new GetNewFeatureSetsRequestDTO(), c);
    }
}

/// <summary>Address search over the seed's places (the stand-in for a places service).</summary>
public sealed class AddressApi(State state)
{
    public GetAddressSuggestionResponseDTO GetAddressSuggestion(GetAddressSuggestionRequestDTO request, Customer c)
    {
        var q = (request.Query ?? "").Trim();
        return new GetAddressSuggestionResponseDTO
        {
            Query = request.Query, ReferenceCoordinate = request.ReferenceCoordinate,
            Suggestions = q.Length == 0 ? new() : state.Seed.Places
                .Select(p => (Place: p, Text: $"{p.Line1}, {p.Suburb} {p.StateOrProvince} {p.Postcode}"))
                .Where(x => x.Text.Contains(q, StringComparison.OrdinalIgnoreCase))
                .Select(x => new AddressSuggestionDTO
                {
                    PlaceId = x.Place.Id,
                    MainText = new AddressSuggestionComponent { Text = x.Text, Matches = { new AddressSuggestionMatchDTO(x.Text.IndexOf(q, StringComparison.OrdinalIgnoreCase), q.Length) } },
                    RawPrediction = new RawPrediction { Description = x.Text },
                }).ToList(),
        };
    }

    public GetPlaceDetailsResponseDTO GetPlaceDetails(GetPlaceDetailsRequestDTO request, Customer c) =>
        new() { PlaceId = request.PlaceId, Address = state.Seed.Places.FirstOrDefault(p => p.Id == request.PlaceId) ?? throw new ApiError(404, "No such place") };
}

public sealed class ConsentSettingsApi
{
    public CustomerConsentSettingsDTO GetCustomerConsentSettings(GetCustomerConsentSettingsRequestDTO request, Customer c) =>
        new() { ConsentsToRewardsPlusMarketing = c.MarketingConsent };
}

public sealed class PreferenceApi
{
    public GetCustomerPreferenceListResponseDTO GetCustomerPreferenceList(GetCustomerPreferenceListRequestDTO request, Customer c) => new() { Preferences = c.Preferences.ToList() };

    public SetCustomerPreferenceListResponseDTO SetCustomerPreferenceList(SetCustomerPreferenceListRequestDTO request, Customer c)
    {
        foreach (var p in request.Preferences)
        {
            var i = c.Preferences.FindIndex(x => x.Name == p.Name);
            if (i >= 0) c.Preferences[i] = c.Preferences[i] with { Value = p.Value };
        }
        return new SetCustomerPreferenceListResponseDTO { Preferences = c.Preferences.ToList() };
    }
}
