// The server stand-in's memory: what seed.json holds, and the customers' state built from it.
// Every answer is computed from here; handlers change it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using BraraRen.DTO.Account;
using BraraRen.DTO.AppVersion;
using BraraRen.DTO.Device;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.DTO.NewFeatures;
using BraraRen.DTO.Payment;
using BraraRen.DTO.Rewards;
using BraraRen.DTO.Shared;
using BraraRen.DTO.StoreLookup;
using BraraRen.DTO.User;
using CustomerApi.Shared.Dashboard;
using CustomerApi.Shared.DTO;
using CustomerApi.Shared.DTO.Messaging;
using NodaTime;
using ShoppingApi.Shared.DTO.Order;
using AddressDTO = BraraRen.DTO.Address.AddressDTO;
using CustomerAddressDTO = BraraRen.DTO.User.CustomerAddressDTO;
using CustomerPurchaseSummaryDTO = BraraRen.DTO.Order.CustomerPurchaseSummaryDTO;
using CustomerStubDTO = BraraRen.DTO.Shared.CustomerStubDTO;

namespace BraraRen.Backend;

public sealed class Seed
{
    public Dictionary<string, AppPlatformVersionState> AppVersions { get; set; } = new();
    public Dictionary<string, string> DynamicValues { get; set; } = new();
    public Dictionary<string, bool> FeatureFlags { get; set; } = new();
    public List<StoreStubDTO> Stores { get; set; } = new();
    public List<SuburbDTO> Suburbs { get; set; } = new();
    public Dictionary<string, string> GoCodes { get; set; } = new();
    public List<AddressDTO> Places { get; set; } = new();
    public List<CategorySeed> Categories { get; set; } = new();
    public List<ProductSeed> Products { get; set; } = new();
    public DeliverySeed Delivery { get; set; } = new();
    public List<TokenSeed> Tokens { get; set; } = new();
    public List<DashboardSection> Dashboard { get; set; } = new();
    public List<CustomerOfferDTO> Offers { get; set; } = new();
    public List<NewFeatureSetDTO> FeatureSets { get; set; } = new();
    public List<CustomerPreferenceDTO> Preferences { get; set; } = new();
    public HealthProgramSeed HealthProgram { get; set; }
    public CustomerSeed Customer { get; set; }
}

public sealed class CategorySeed
{
    public string Slug { get; set; }
    public string Name { get; set; }
    public string Icon { get; set; }
    public List<CategorySeed> Children { get; set; } = new();
}

public sealed class ProductSeed
{
    public string Id { get; set; }
    public string Sku { get; set; }
    public string Name { get; set; }
    public string Brand { get; set; }
    public List<string> Categories { get; set; } = new();
    public decimal Price { get; set; }
    public decimal? SalePrice { get; set; }
    public string Image { get; set; }
    public string Description { get; set; }
    public string NdssCode { get; set; }
    public bool PharmacistOnly { get; set; }
    public int? MaxQuantity { get; set; }
    public List<string> UnavailableAt { get; set; } = new();
    public List<ProductReviewSeed> Reviews { get; set; } = new();
}

public sealed class ProductReviewSeed
{
    public string Author { get; set; }
    public int Rating { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public LocalDate Date { get; set; }
}

public sealed class DeliverySeed
{
    public decimal StandardFee { get; set; }
    public decimal FreeThreshold { get; set; }
    public decimal ExpressFee { get; set; }
    public double ExpressRangeKm { get; set; }
}

/// <summary>An eScript as the national exchange knows it: what a token lookup finds.</summary>
public sealed class TokenSeed
{
    public string Token { get; set; }
    public string BrandName { get; set; }
    public string GenericName { get; set; }
    public string GivenName { get; set; }
    public string FamilyName { get; set; }
    public LocalDate? DateOfBirth { get; set; }
    public LocalDate Prescribed { get; set; }
    public int Repeats { get; set; }
    public string Form { get; set; }
    public string Strength { get; set; }
    public string Quantity { get; set; }
    public string Dose { get; set; }
    public string Status { get; set; } = "active";
}

public sealed class ScriptSeed
{
    public string Id { get; set; }
    public string For { get; set; }
    public string Description { get; set; }
    public string Instruction { get; set; }
    public string Kind { get; set; } = "paper";
    public string Token { get; set; }
    public string StoreId { get; set; }
    public int Repeats { get; set; }
    public LocalDate Prescribed { get; set; }
    public LocalDate? Supplied { get; set; }
    public LocalDate? ValidUntil { get; set; }
    public string CmiKey { get; set; }
}

public sealed class AslSeed
{
    public string For { get; set; }
    public string ActivationCode { get; set; }
    public List<ScriptSeed> Scripts { get; set; } = new();
}

public sealed class LoyaltySeed
{
    public string Number { get; set; }
    public decimal Points { get; set; }
    public decimal Dollars { get; set; }
    public string VerificationCode { get; set; }
    public List<LoyaltyOneApiTransactionDTO> Transactions { get; set; } = new();
}

public sealed class HealthProgramSeed
{
    public string Identifier { get; set; }
    public string Kind { get; set; }
    public HealthProgramDefinition Definition { get; set; }
    public string InvitationFor { get; set; }
}

public sealed class CustomerSeed
{
    public string Id { get; set; }
    public string Email { get; set; }
    public string Amr { get; set; }
    public bool AccountCreated { get; set; }
    public UserMetadataDTO Metadata { get; set; }
    public List<CustomerStubDTO> Dependants { get; set; } = new();
    public List<CustomerAddressDTO> Addresses { get; set; } = new();
    public List<CustomerPaymentMethodDTO> PaymentMethods { get; set; } = new();
    public List<ScriptSeed> Scripts { get; set; } = new();
    public List<AslSeed> Asls { get; set; } = new();
    public Dictionary<string, List<CustomerMessageDTO>> Messages { get; set; } = new();
    public List<NotificationDTO> Notifications { get; set; } = new();
    public List<CustomerBookingDTO> Bookings { get; set; } = new();
    public List<CustomerPurchaseSummaryDTO> Purchases { get; set; } = new();
    public LoyaltySeed Loyalty { get; set; } = new();
}

/// <summary>A prescription of the customer or a dependant: one group of one prescription.</summary>
public sealed class Script
{
    public string Id, For, Description, Instruction, Kind, Token, StoreId, CmiKey, AslId;
    public string State = "active";
    public int Repeats;
    public LocalDate Prescribed;
    public LocalDate? Supplied, ValidUntil;
    public bool Archived, CanSubstitute = true, AslHidden;
    public string Note;
    public bool? IsPacked;
    public int? MinimumSupplyInterval, QuantityPerSupply, QuantityRemaining;
    public LocalDate? QuantityRemainingOn;
    public bool RemindLowQuantity, RemindLowSupplies, RemindLowValidity;
    public bool SupplyEnabled;
    public int SupplyIncrement, SupplyRemaining;
    public DateTimeOffset? SupplyRemainingAt;

    public static Script From(ScriptSeed s, Customer c) => new()
    {
        Id = s.Id, For = s.For ?? c.Id, Description = s.Description, Instruction = s.Instruction, Kind = s.Kind, Token = s.Token,
        StoreId = s.StoreId, Repeats = s.Repeats, Prescribed = s.Prescribed, Supplied = s.Supplied, ValidUntil = s.ValidUntil, CmiKey = s.CmiKey,
    };
}

public sealed class Asl
{
    public string Id, For, ActivationCode, RequestStoreId, Status = "none";
    public DateTimeOffset? RequestedAt, CodeProvidedAt, ActivatedAt;
    public List<ScriptSeed> Scripts = new();
}

public sealed class HealthInstance
{
    public string Id, InvitationId, Status = KnownHealthProgramInstanceStatus.Active;
    public LocalDate Start;
    public int TimeTravelDays;
    public DateTimeOffset AcceptedAt, UpdatedAt;
    public Dictionary<string, DateTimeOffset> Completed = new();
}

public sealed class HealthInvitation
{
    public string Id, Status = KnownHealthProgramInvitationStatus.Active;
    public DateTimeOffset InvitedAt, UpdatedAt;
    public DateTimeOffset? ExpiresAt, AcceptedAt;
}

public sealed class Customer
{
    public string Id, Email, Amr, PrimaryStoreId, NdssNumber, PreferredMedicationNameKind = "tpp_name";
    public bool AccountCreated, Deactivated, MarketingConsent, FeedbackGiven;
    public GenericMedicationsPreference? Generics;
    public UserMetadataDTO Metadata = new();
    public List<string> StoreIds = new();
    public List<CustomerStubDTO> Dependants = new();
    public List<CustomerAddressDTO> Addresses = new();
    public List<CustomerPaymentMethodDTO> PaymentMethods = new();
    public List<Script> Scripts = new();
    public List<CustomerProductDTO> NdssProducts = new();
    public List<Asl> Asls = new();
    public Dictionary<string, List<CustomerMessageDTO>> Messages = new();
    public List<NotificationDTO> Notifications = new();
    public List<CustomerBookingDTO> Bookings = new();
    public List<CustomerPurchaseSummaryDTO> Purchases = new();
    public LoyaltySeed Loyalty = new();
    public string LinkedRewards, PendingRewardsCode;
    public bool LoyaltyVerified;
    public DateTimeOffset? LoyaltyVerifiedAt;
    public Dictionary<string, string> OfferStates = new();
    public HashSet<string> SeenFeatureSets = new();
    public HashSet<string> Passkeys = new();
    public List<CustomerPreferenceDTO> Preferences = new();
    public List<HealthInvitation> Invitations = new();
    public List<HealthInstance> Instances = new();
    public List<MeasurementDTO> Measurements = new();
    public Dictionary<string, DeviceDetailsDTO> Devices = new();
    public Dictionary<string, string> PushTokens = new();
    public List<FeedbackDTO> Feedback = new();

    public string Name => $"{Metadata.GivenName} {Metadata.Surname}".Trim();

    /// <summary>The customer and dependants, as the prescriptions and ASL answers name them.</summary>
    public IEnumerable<CustomerStubDTO> Everyone() => Dependants.Prepend(new CustomerStubDTO
    {
        RelationshipKind = CustomerRelationshipKind.Self, CustomerId = Id, GivenName = Metadata.GivenName, Surname = Metadata.Surname,
        DateOfBirth = Metadata.DateOfBirth?.ToDateTimeUnspecified(), Gender = Metadata.Gender?.ToString(), Email = Email,
        Phone = Metadata.MobileNumber, NdssNumber = NdssNumber, PrefersGenerics = Generics == GenericMedicationsPreference.DoPreferGenerics,
    });

    public string NameOf(string customerId) => Everyone().FirstOrDefault(x => x.CustomerId == customerId) is { } p ? $"{p.GivenName} {p.Surname}".Trim() : null;
}

public sealed class State
{
    public Seed Seed;
    public readonly Auth Auth = new();
    public readonly List<Customer> Customers = new();
    public readonly Dictionary<string, Order> Orders = new();
    public readonly Dictionary<string, List<(string Name, long Bytes)>> OrderImages = new();
    public readonly List<string> Analytics = new();
    private int _counter = 1000;
    private string _file, _saved;

    public string NewId(string prefix) => $"{prefix}-{++_counter}";

    /// <summary>
    /// What the state file keeps, so that a restarted server knows its customers: all but the rest of
    /// the seed and the analytics. A part the file leaves out keeps its seeded value (e.g. a file of
    /// only appVersions makes the server demand an update).
    /// </summary>
    private sealed class Saved
    {
        public int Counter { get; set; }
        public Dictionary<string, AppPlatformVersionState> AppVersions { get; set; }
        public List<Customer> Customers { get; set; }
        public Dictionary<string, Order> Orders { get; set; }
        public Dictionary<string, List<(string Name, long Bytes)>> OrderImages { get; set; }
        public List<Auth.SavedSession> Sessions { get; set; }
    }

    private static readonly JsonSerializerOptions SavedJson = new(Wire.Json) { IncludeFields = true };

    /// <summary>Keeps the state in the file from now on, first taking what it holds if it exists.</summary>
    public void KeepIn(string file)
    {
        _file = file;
        if (!File.Exists(file)) return;
        var saved = JsonSerializer.Deserialize<Saved>(_saved = File.ReadAllText(file), SavedJson);
        _counter = Math.Max(_counter, saved.Counter);
        Seed.AppVersions = saved.AppVersions ?? Seed.AppVersions;
        if (saved.Customers != null) { Customers.Clear(); Customers.AddRange(saved.Customers); }
        foreach (var (id, order) in saved.Orders ?? new()) Orders[id] = order;
        foreach (var (id, images) in saved.OrderImages ?? new()) OrderImages[id] = images;
        Auth.Restore(saved.Sessions ?? new());
    }

    /// <summary>Writes the state file if the state changed (called under the state's lock after each handler).</summary>
    public void Save()
    {
        if (_file == null) return;
        var text = JsonSerializer.Serialize(new Saved { Counter = _counter, AppVersions = Seed.AppVersions, Customers = Customers, Orders = Orders, OrderImages = OrderImages, Sessions = Auth.Save() }, SavedJson);
        if (text == _saved) return;
        File.WriteAllText(_file + ".new", text);
        File.Move(_file + ".new", _file, true);
        _saved = text;
    }

    public static State Load(string path)
    {
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), Wire.Json);
        var state = new State { Seed = seed };
        var s = seed.Customer;
        var c = new Customer
        {
            Id = s.Id, Email = s.Email, Amr = s.Amr, AccountCreated = s.AccountCreated, Metadata = s.Metadata ?? new(),
            Dependants = s.Dependants, Addresses = s.Addresses, PaymentMethods = s.PaymentMethods, Messages = s.Messages,
            Notifications = s.Notifications, Bookings = s.Bookings, Purchases = s.Purchases, Loyalty = s.Loyalty ?? new(),
            Preferences = seed.Preferences.Select(p => p with { }).ToList(),
        };
        c.Scripts = s.Scripts.Select(x => Script.From(x, c)).ToList();
        c.Asls = s.Asls.Select(a => new Asl { Id = state.NewId("asl"), For = a.For ?? c.Id, ActivationCode = a.ActivationCode, Scripts = a.Scripts }).ToList();
        if (seed.HealthProgram?.InvitationFor == c.Id)
            c.Invitations.Add(new HealthInvitation
            {
                Id = state.NewId("inv"), InvitedAt = DateTimeOffset.UtcNow.AddDays(-2), UpdatedAt = DateTimeOffset.UtcNow.AddDays(-2),
                ExpiresAt = DateTimeOffset.UtcNow.AddDays(28),
            });
        state.Customers.Add(c);
        return state;
    }

    public StoreStubDTO Store(string id) => Seed.Stores.FirstOrDefault(s => s.StoreId == id);

    public StoreStubDTO StoreOrThrow(string id) => Store(id) ?? throw new ApiError(404, $"No store {id}");

    /// <summary>Replaces "{self}" in a seeded URL by this server's own address.</summary>
    public static string Self(Microsoft.AspNetCore.Http.HttpContext ctx, string text) =>
        text?.Replace("{self}", $"{ctx.Request.Scheme}://{ctx.Request.Host}");
}
