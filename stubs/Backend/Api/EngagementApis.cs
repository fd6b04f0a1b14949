// Handlers of the engagement side: the dashboard (built from the customer's state), messages with
// the pharmacy, offers, rewards, health programs, bookings, and the server's debug actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BraraRen.DTO.Bookings;
using BraraRen.DTO.Dashboard;
using BraraRen.DTO.HealthProgram.HealthProgram;
using BraraRen.DTO.HealthProgram.Measurement;
using BraraRen.DTO.Messaging;
using BraraRen.DTO.Offers;
using BraraRen.DTO.Rewards;
using CustomerApi.Shared.Dashboard;
using CustomerApi.Shared.DTO;
using CustomerApi.Shared.DTO.ActiveScriptList;
using CustomerApi.Shared.DTO.Messaging;
using DebugActions.DTO.Debug;
using Microsoft.AspNetCore.Http;
using NodaTime;
using AddCustomerMessageRequestDTO = BraraRen.DTO.Messaging.AddCustomerMessageRequestDTO;
using AddCustomerMessageResponseDTO = BraraRen.DTO.Messaging.AddCustomerMessageResponseDTO;
using GetCustomerMessageListResponseDTO = BraraRen.DTO.Messaging.GetCustomerMessageListResponseDTO;
using SetCustomerMessageListAsViewedResponseDTO = BraraRen.DTO.Messaging.SetCustomerMessageListAsViewedResponseDTO;
using LinkLoyaltyAccountRequestDTO = BraraRen.DTO.Rewards.LinkLoyaltyAccountRequestDTO;
using RequestLoyaltyAccountConfirmationResponseDTO = BraraRen.DTO.Rewards.RequestLoyaltyAccountConfirmationResponseDTO;
using ConfirmLoyaltyAccountResponseDTO = BraraRen.DTO.Rewards.ConfirmLoyaltyAccountResponseDTO;
using ConfirmLoyaltyAccountRequestDTO = BraraRen.DTO.Rewards.ConfirmLoyaltyAccountRequestDTO;

namespace BraraRen.Backend.Api;

public sealed class Dashboards(State state, Catalogue catalogue, AppVersionApi versions, HealthProgramApi health)
{
    public GetAppDashboardResponse For(Customer c, string currentStoreId, HttpContext ctx)
    {
        var sections = new List<DashboardSection>();
        // The app reads medication cards as plain elements and shows none in this section (only its
        // paper-script and eScript buttons), so the section comes without cards.
        sections.Add(new DashboardSection { SectionKind = KnownSectionKind.MedicationActionSummary, SectionIdentifier = "medications" });
        var orders = state.Orders.Values.Where(o => o.CustomerId == c.Id && o.Status is Orders.Submitted or Orders.Ready).OrderByDescending(o => o.CreatedAt).ToList();
        if (orders.Count > 0)
            sections.Add(new DashboardSection
            {
                SectionKind = KnownSectionKind.OrderSummary, SectionIdentifier = "orders", SectionTitle = "Your orders",
                Content = orders.Select(o => (DashboardElement)new OrderSummaryElement
                {
                    ElementIdentifier = o.OrderId, ElementTitle = $"Order #{o.OrderNumber}", OrderId = o.OrderId, OrderStatus = o.Status,
                    OrderStatusLabel = o.Status == Orders.Ready ? (o.DeliveryProvider is "none" or "click" ? "Ready to collect" : "On its way") : "Order received",
                    ElementSubtitle = $"{o.OrderItems.Sum(i => i.Quantity)} item{(o.OrderItems.Sum(i => i.Quantity) == 1 ? "" : "s")} · ${Orders.Total(o):0.00}", StoreId = o.StoreId, StoreName = state.Store(o.StoreId)?.StoreName,
                }).ToList(),
            });
        var bookings = c.Bookings.Where(b => b.BookingAppointmentAt > DateTimeOffset.UtcNow && b.Status == "scheduled").ToList();
        if (bookings.Count > 0)
            sections.Add(new DashboardSection
            {
                SectionKind = KnownSectionKind.BookingSummary, SectionIdentifier = "bookings", SectionTitle = "Upcoming bookings",
                Content = bookings.Select(b => (DashboardElement)new BookingSummaryElement
                {
                    ElementIdentifier = b.BookingId, BookingId = b.BookingId, ElementTitle = b.BookingAppointmentName, BookingAt = b.BookingAppointmentAt.Value,
                    BookingFor = b.BookingFor, StoreName = b.StoreName, ActionKind = KnownElementActionKind.LaunchUrl, ActionParameter = State.Self(ctx, b.BookingManagementUrl),
                }).ToList(),
            });
        var asls = c.Asls.Where(a => a.Status is KnownActiveScriptListStatus.CodeRequested or KnownActiveScriptListStatus.CodeProvided).ToList();
        if (asls.Count > 0)
            sections.Add(new DashboardSection
            {
                SectionKind = KnownSectionKind.AslSummary, SectionIdentifier = "asl",
                Content = asls.Select(a => (DashboardElement)new AslSummaryElement
                {
                    ElementIdentifier = a.Id, StableIdentifier = $"c-{a.For}", Status = a.Status, PatientName = c.NameOf(a.For), StoreId = a.RequestStoreId,
                    StoreName = state.Store(a.RequestStoreId)?.StoreName,
                    ElementTitle = a.Status == KnownActiveScriptListStatus.CodeProvided ? "Your activation code is ready" : "My Script List requested",
                    ElementSubtitle = a.Status == KnownActiveScriptListStatus.CodeProvided ? "Enter it to see your scripts" : "Waiting for your pharmacy",
                }).ToList(),
            });
        var summary = health.Summary(c);
        foreach (var (kind, items) in new[] { (KnownSectionKind.ActiveInstancesSummary, summary.ActiveInstances), (KnownSectionKind.ActiveInvitationsSummary, summary.ActiveInvitations) })
            if (items.Count > 0)
                sections.Add(new DashboardSection
                {
                    SectionKind = kind, SectionIdentifier = kind,
                    Content = items.Select(i => (DashboardElement)new HealthProgramSummaryElement
                    {
                        ElementIdentifier = i.InstanceId ?? i.InvitationId, ElementTitle = i.Title, ElementSubtitle = i.Headline?.Title, InstanceId = i.InstanceId,
                        InvitationId = i.InvitationId, SummaryItem = JsonSerializer.SerializeToElement(i, BraraRen.DTO.HealthProgram.HealthProgramApiJsonOptions.ProjectDefaults),
                    }).ToList(),
                });
        if (c.PrimaryStoreId != null)
            sections.Add(new DashboardSection
            {
                SectionKind = KnownSectionKind.ProductSuggestion, SectionIdentifier = "suggestions",
                SectionData = new() { ["suggestions"] = catalogue.Suggestions(null, currentStoreId ?? c.PrimaryStoreId, "dashboard") },
            });
        sections.AddRange(state.Seed.Dashboard.Select(section => section with
        {
            Content = section.Content.Select(e => e is MarketingContentImageOnlyElement m ? m with { ActionParameter = State.Self(ctx, m.ActionParameter) }
                : e is BlankSlateElement b ? b with { ActionParameter = State.Self(ctx, b.ActionParameter) } : e).ToList(),
        }));
        return new GetAppDashboardResponse { Sections = sections, Version = versions.GetAppVersionStatus(null, new Caller(c, null), ctx).Status };
    }
}

public sealed class MessagingApi(State state)
{
    public GetCustomerMessageListResponseDTO GetCustomerMessageList(GetCustomerMessageListRequestDTO request, Customer c)
    {
        var storeIds = request.StoreId != null ? new[] { request.StoreId } : c.Messages.Keys.ToArray();
        return new GetCustomerMessageListResponseDTO
        {
            Results = storeIds.Select(id => new CustomerMessageListDTO
            {
                StoreId = id, StoreName = state.Store(id)?.StoreName,
                Messages = c.Messages.GetValueOrDefault(id, new()).OrderBy(m => m.CreatedAt).ToList(),
            }).OrderByDescending(l => l.Messages.LastOrDefault()?.CreatedAt).ToList(),
        };
    }

    public AddCustomerMessageResponseDTO AddCustomerMessage(AddCustomerMessageRequestDTO request, Customer c)
    {
        if (string.IsNullOrWhiteSpace(request.Content)) throw new ApiError(400, "The message is empty");
        state.StoreOrThrow(request.StoreId);
        Add(c, request.StoreId, KnownMessageOrigin.Customer, request.Content.Trim());
        return new AddCustomerMessageResponseDTO();
    }

    public SetCustomerMessageListAsViewedResponseDTO SetCustomerMessageListAsViewed(SetCustomerMessageListAsViewedRequestDTO request, Customer c)
    {
        foreach (var m in c.Messages.GetValueOrDefault(request.StoreId ?? "", new()).Where(m => m.ViewedAt == null)) m.ViewedAt = DateTimeOffset.UtcNow;
        return new SetCustomerMessageListAsViewedResponseDTO();
    }

    /// <summary>Adds a message to a thread; the pharmacy's ones also go in the notification history.</summary>
    public static void Add(Customer c, string storeId, string origin, string content, string storeName = null)
    {
        if (!c.Messages.TryGetValue(storeId, out var thread)) c.Messages[storeId] = thread = new();
        var now = DateTimeOffset.UtcNow;
        thread.Add(new CustomerMessageDTO { Origin = origin, Content = content, CreatedAt = now, ViewedAt = origin == KnownMessageOrigin.Customer ? now : null });
        if (origin == KnownMessageOrigin.Pharmacy)
            c.Notifications.Add(new NotificationDTO
            {
                NotificationId = Guid.NewGuid().ToString("N"), Title = storeName ?? "Your pharmacy", Body = content, SubmittedAt = now,
                ExtraData = new Dictionary<string, object> { ["category"] = "message", ["store_id"] = storeId },
            });
    }
}

public sealed class OfferApi(State state)
{
    private string StateOf(Customer c, CustomerOfferDTO o) => c.OfferStates.GetValueOrDefault(o.Identifier) ?? o.State ?? KnownOfferState.Unset;

    public GetOffersResponseDTO GetOffers(GetOffersRequestDTO request, Customer c) => new()
    {
        Offers = state.Seed.Offers
            .Where(o => StateOf(c, o) != "removed" && (o.ValidUntil == null || o.ValidUntil > DateTimeOffset.UtcNow) && (o.ValidAfter == null || o.ValidAfter <= DateTimeOffset.UtcNow))
            .Select(o => o with { State = StateOf(c, o) }).ToList(),
    };

    private bool Move(Customer c, string id, string from, string to)
    {
        var offer = state.Seed.Offers.FirstOrDefault(o => o.Identifier == id);
        if (offer == null || (from != null && StateOf(c, offer) != from)) return false;
        c.OfferStates[id] = to;
        return true;
    }

    public ActivateOfferResponseDTO ActivateOffer(ActivateOfferRequestDTO r, Customer c) => new() { Data = Move(c, r.OfferIdentifier, KnownOfferState.Unset, KnownOfferState.Activated) };
    public FinaliseOfferResponseDTO FinaliseOffer(FinaliseOfferRequestDTO r, Customer c) => new() { Data = Move(c, r.OfferIdentifier, null, KnownOfferState.Finalised) };
    public RemoveOfferResponseDTO RemoveOffer(RemoveOfferRequestDTO r, Customer c) => new() { Data = Move(c, r.OfferIdentifier, null, "removed") };
}

/// <summary>
/// Rewards card: linking a number makes it pending; the code sent (the seed's, else a new one)
/// verifies it; the seed's card holds the points and transactions.
/// </summary>
public sealed class RewardsApi
{
    public static CustomerLoyaltyProgramDTO Summary(Customer c) => c.LinkedRewards == null ? new CustomerLoyaltyProgramDTO { Verified = false } : new CustomerLoyaltyProgramDTO
    {
        MembershipNumber = c.LinkedRewards, SourceIdentifier = c.LinkedRewards, Source = "rewards", Verified = c.LoyaltyVerified, VerifiedAt = c.LoyaltyVerifiedAt,
        MembershipName = c.LoyaltyVerified ? c.Name : null,
        PointsAmount = c.LoyaltyVerified ? Balance(c).Points : null, DollarAmount = c.LoyaltyVerified ? Balance(c).Dollars : null,
    };

    private static (decimal Points, decimal Dollars) Balance(Customer c) => c.LinkedRewards == c.Loyalty.Number ? (c.Loyalty.Points, c.Loyalty.Dollars) : (0, 0);

    public static void Link(Customer c, string number)
    {
        c.LinkedRewards = number.ToUpperInvariant();
        c.LoyaltyVerified = false;
        c.LoyaltyVerifiedAt = null;
        c.PendingRewardsCode = c.Loyalty.VerificationCode ?? Random.Shared.Next(100000, 999999).ToString();
    }

    public GetRewardsSummaryResponseDTO GetRewardsSummary(GetRewardsSummaryRequestDTO r, Customer c) => new() { RewardsSummary = Summary(c) };

    public GetRewardsTransactionHistoryResponseDTO GetRewardsTransactionHistory(GetRewardsTransactionHistoryRequestDTO r, Customer c) =>
        new() { Transactions = c.LoyaltyVerified && c.LinkedRewards == c.Loyalty.Number ? c.Loyalty.Transactions.ToList() : new() };

    public LinkLoyaltyAccountResponseDTO LinkLoyaltyAccount(LinkLoyaltyAccountRequestDTO r, Customer c)
    {
        var number = (r.RewardsNumber ?? "").Trim().ToUpperInvariant();
        if (!System.Text.RegularExpressions.Regex.IsMatch(number, "^[A-Z][0-9]{8}$")) throw new ApiError(400, "A rewards number is a letter and 8 digits");
        Link(c, number);
        return new LinkLoyaltyAccountResponseDTO { RewardsNumber = number, Summary = Summary(c) };
    }

    public RequestLoyaltyAccountConfirmationResponseDTO RequestLoyaltyAccountConfirmation(RequestLoyaltyAccountConfirmationRequestDTO r, Customer c)
    {
        if (c.LinkedRewards == null) return new RequestLoyaltyAccountConfirmationResponseDTO { Success = false, Message = "Link a rewards card first" };
        c.PendingRewardsCode = c.Loyalty.VerificationCode ?? Random.Shared.Next(100000, 999999).ToString();
        return new RequestLoyaltyAccountConfirmationResponseDTO { Success = true, Message = $"We've sent a code to {Contact(c)}" };
    }

    public ConfirmLoyaltyAccountResponseDTO ConfirmLoyaltyAccount(ConfirmLoyaltyAccountRequestDTO r, Customer c)
    {
        if (c.LinkedRewards == null || c.PendingRewardsCode == null || r.Token?.Trim() != c.PendingRewardsCode)
            return new ConfirmLoyaltyAccountResponseDTO { Success = false, Message = "That code isn't right" };
        (c.LoyaltyVerified, c.LoyaltyVerifiedAt, c.PendingRewardsCode) = (true, DateTimeOffset.UtcNow, null);
        return new ConfirmLoyaltyAccountResponseDTO { Success = true, Message = "Your rewards card is verified" };
    }

    public GetRewardsVerificationContactResponseDTO GetRewardsVerificationContact(GetRewardsVerificationContactRequestDTO r, Customer c) =>
        new() { Success = c.LinkedRewards != null, Result = c.LinkedRewards == null ? null : Contact(c) };

    private static string Contact(Customer c)
    {
        var email = c.Metadata.ContactEmail ?? c.Email ?? "";
        var at = email.IndexOf('@');
        return at <= 1 ? email : email[0] + new string('*', at - 1) + email[at..];
    }
}

/// <summary>
/// Health programs of the seed's definition: an invitation, accepted into an instance whose day
/// (from its start, plus any time travel) makes content available; measurements and completed
/// content are the customer's.
/// </summary>
public sealed class HealthProgramApi(State state)
{
    private HealthProgramSeed Program => state.Seed.HealthProgram ?? throw new ApiError(404, "No health program");

    private static int Day(HealthInstance i) => Period.Between(i.Start, Scripts.Today, PeriodUnits.Days).Days + i.TimeTravelDays;

    private HealthInstance Instance(Customer c, string id) => Refreshed(c.Instances.FirstOrDefault(x => x.Id == id) ?? throw new ApiError(404, $"No program {id}"));

    /// <summary>Marks an active instance completed once past the program's duration.</summary>
    private HealthInstance Refreshed(HealthInstance i)
    {
        if (i.Status == KnownHealthProgramInstanceStatus.Active && Day(i) >= Program.Definition.Metadata.DurationInDays)
            (i.Status, i.UpdatedAt) = (KnownHealthProgramInstanceStatus.Completed, DateTimeOffset.UtcNow);
        return i;
    }

    private ProgramTiming Timing(HealthInstance i) => new()
    {
        TimeTravel = new HealthProgramTimeTravel { OffsetDays = i.TimeTravelDays }, StartOffset = 0,
        RawDayIndex = Day(i) - i.TimeTravelDays, OffsettedDayIndex = Day(i),
    };

    private List<ProgramContentSetWithCustomerStatus> Sets(HealthInstance i) => Program.Definition.Content.ContentSets.Select(set =>
    {
        var open = i != null && set.DayOffset <= Day(i);
        var content = set.Content.Select(x => new ProgramContentWithCustomerStatus(x,
            i?.Completed.ContainsKey(x.Identifier) == true ? KnownProgramContentCustomerStatus.Completed : open ? KnownProgramContentCustomerStatus.Pending : KnownProgramContentCustomerStatus.NotYetAvailable,
            i?.Completed.TryGetValue(x.Identifier, out var at) == true ? at : null)).ToList();
        var done = content.Count(x => x.Status == KnownProgramContentCustomerStatus.Completed);
        return new ProgramContentSetWithCustomerStatus
        {
            Identifier = set.Identifier, DayOffset = set.DayOffset, Title = set.Title, Description = set.Description, Content = content,
            PercentComplete = content.Count == 0 ? 1 : (double)done / content.Count,
            Status = !open ? KnownProgramContentCustomerStatus.NotYetAvailable : done == content.Count ? KnownProgramContentCustomerStatus.Completed
                : done > 0 ? KnownProgramContentCustomerStatus.InProgress : KnownProgramContentCustomerStatus.Pending,
        };
    }).ToList();

    private HealthProgramSummaryItem Item(HealthInvitation inv, HealthInstance i)
    {
        var m = Program.Definition.Metadata;
        var day = i == null ? 0 : Math.Min(Day(i), m.DurationInDays);
        return new HealthProgramSummaryItem
        {
            InvitationId = inv?.Id, InstanceId = i?.Id, InvitationStatus = inv?.Status, InstanceStatus = i?.Status, ProgramKind = Program.Kind, ProgramIdentifier = Program.Identifier,
            Kind = i == null ? (inv.Status == KnownHealthProgramInvitationStatus.Active ? KnownHealthProgramSummaryItemKind.ActiveInvitation : KnownHealthProgramSummaryItemKind.HistoricInvitation)
                : i.Status == KnownHealthProgramInstanceStatus.Active ? KnownHealthProgramSummaryItemKind.ActiveInstance : KnownHealthProgramSummaryItemKind.HistoricInstance,
            Title = m.Title, Subtitle = m.Subtitle, ImageUri = m.ThumbnailUri,
            Headline = new HealthProgramSummaryItemHeadline { Title = i == null ? (inv.Status == KnownHealthProgramInvitationStatus.Active ? "You're invited" : Capital(inv.Status)) : i.Status == KnownHealthProgramInstanceStatus.Active ? $"Day {day + 1} of {m.DurationInDays}" : Capital(i.Status) },
            CTA = new HealthProgramSummaryItemCTA { Title = i == null ? "View invitation" : "View program", ActionKind = i == null ? "view_invitation" : "view_instance" },
            Progress = i == null ? null : new HealthProgramProgressSummary { Progress = (double)day / Math.Max(1, m.DurationInDays), ProgressText = $"{day} of {m.DurationInDays} days" },
            InvitedAt = inv?.InvitedAt ?? i.AcceptedAt, ExpiresAt = inv?.ExpiresAt, AcceptedAt = i?.AcceptedAt ?? inv?.AcceptedAt, StateUpdatedAt = i?.UpdatedAt ?? inv.UpdatedAt,
        };
    }

    private static string Capital(string status) => status.Substring(0, 1).ToUpper() + status[1..];

    public GetCustomerHealthProgramSummaryResponse Summary(Customer c)
    {
        foreach (var inv in c.Invitations.Where(x => x.Status == KnownHealthProgramInvitationStatus.Active && x.ExpiresAt < DateTimeOffset.UtcNow)) inv.Status = KnownHealthProgramInvitationStatus.Expired;
        var instances = c.Instances.Select(Refreshed).ToList();
        HealthInvitation InvitationOf(HealthInstance i) => c.Invitations.FirstOrDefault(x => x.Id == i.InvitationId);
        return new GetCustomerHealthProgramSummaryResponse
        {
            AsAt = DateTimeOffset.UtcNow, CustomerId = c.Id,
            ActiveInstances = instances.Where(i => i.Status == KnownHealthProgramInstanceStatus.Active).Select(i => Item(InvitationOf(i), i)).ToList(),
            ActiveInvitations = c.Invitations.Where(x => x.Status == KnownHealthProgramInvitationStatus.Active).Select(x => Item(x, null)).ToList(),
            History = instances.Where(i => i.Status != KnownHealthProgramInstanceStatus.Active).Select(i => Item(InvitationOf(i), i))
                .Concat(c.Invitations.Where(x => x.Status is KnownHealthProgramInvitationStatus.Declined or KnownHealthProgramInvitationStatus.Expired).Select(x => Item(x, null))).ToList(),
        };
    }

    public GetCustomerHealthProgramSummaryResponse GetCustomerHealthProgramsSummary(GetCustomerHealthProgramSummaryRequest r, Customer c) => Summary(c);

    public GetCustomerHealthProgramInvitationResponse GetCustomerHealthProgramInvitation(GetCustomerHealthProgramInvitationRequest r, Customer c)
    {
        var inv = c.Invitations.FirstOrDefault(x => x.Id == r.InvitationId) ?? throw new ApiError(404, "No such invitation");
        return new GetCustomerHealthProgramInvitationResponse { CustomerId = c.Id, InvitationId = inv.Id, ProgramMetadata = Program.Definition.Metadata, Treatment = Program.Definition.Treatment };
    }

    public SetCustomerInvitationResponseResponse SetCustomerInvitationResponse(SetCustomerInvitationResponseRequest r, Customer c)
    {
        // A declined invitation can still be taken up (the app offers it again from the history).
        var inv = c.Invitations.FirstOrDefault(x => x.Id == r.InvitationId);
        if (inv == null || inv.Status is not (KnownHealthProgramInvitationStatus.Active or KnownHealthProgramInvitationStatus.Declined) || inv.ExpiresAt < DateTimeOffset.UtcNow)
            return new SetCustomerInvitationResponseResponse { Success = false, InvitationId = r.InvitationId, Message = "This invitation is no longer open" };
        inv.UpdatedAt = DateTimeOffset.UtcNow;
        if (r.Response is "declined" or "decline") { inv.Status = KnownHealthProgramInvitationStatus.Declined; return new SetCustomerInvitationResponseResponse { Success = true, InvitationId = inv.Id }; }
        (inv.Status, inv.AcceptedAt) = (KnownHealthProgramInvitationStatus.Accepted, DateTimeOffset.UtcNow);
        var instance = new HealthInstance { Id = state.NewId("hp"), InvitationId = inv.Id, Start = Scripts.Today.PlusDays(r.Offset ?? 0), AcceptedAt = DateTimeOffset.UtcNow, UpdatedAt = DateTimeOffset.UtcNow };
        c.Instances.Add(instance);
        return new SetCustomerInvitationResponseResponse { Success = true, InvitationId = inv.Id, InstanceId = instance.Id };
    }

    public GetCustomerHealthProgramDashboardResponse GetCustomerHealthProgramDashboard(GetCustomerHealthProgramDashboardRequest r, Customer c)
    {
        var i = Instance(c, r.InstanceId);
        var sets = Sets(i);
        var open = sets.Where(s => s.Status != KnownProgramContentCustomerStatus.NotYetAvailable).ToList();
        var items = open.SelectMany(s => s.Content).ToList();
        var percent = items.Count == 0 ? 0 : (double)items.Count(x => x.Status == KnownProgramContentCustomerStatus.Completed) / items.Count;
        return new GetCustomerHealthProgramDashboardResponse
        {
            CustomerId = c.Id, InstanceId = i.Id,
            Dashboard = new ProgramDashboard
            {
                ProgramMetadata = Program.Definition.Metadata, Timing = Timing(i), TreatmentPlanSummary = Program.Definition.Treatment,
                MeasurementsSnapshot = new ProgramDashboardProgressSnapshot { LatestMeasurements = EarliestAndLatest(c, Program.Definition.AllMeasurementKinds), MeasurementsDefinition = Program.Definition.Measurements },
                CurrentContentSummary = new ProgramDashboardCurrentContentSummary
                {
                    PercentComplete = percent, CurrentContentSet = open.LastOrDefault(), AvailableContentExceedsProgress = percent < 1 && items.Count > 0,
                    ProgressSummary = new HealthProgramProgressSummary { Progress = percent, ProgressText = $"{items.Count(x => x.Status == KnownProgramContentCustomerStatus.Completed)} of {items.Count} done" },
                },
                Features = new HashSet<string> { "measurements", "content" },
            },
        };
    }

    private static List<EarliestAndLatestMeasurementDTO> EarliestAndLatest(Customer c, IEnumerable<string> kinds) => kinds
        .Select(k => (Kind: k, List: c.Measurements.Where(m => m.MeasurementKind == k).OrderBy(m => m.ForDate).ThenBy(m => m.Timestamp).ToList()))
        .Where(x => x.List.Count > 0)
        .Select(x => new EarliestAndLatestMeasurementDTO { MeasurementKind = x.Kind, Earliest = x.List[0], Latest = x.List[^1] }).ToList();

    public GetCustomerMeasurementsResponse GetCustomerMeasurements(GetCustomerMeasurementsRequest r, Customer c) => new()
    {
        CustomerId = c.Id, MeasurementKind = r.MeasurementKind, FromDate = r.FromDate, ToDate = r.ToDate, AverageKind = r.AverageKind,
        Measurements = c.Measurements.Where(m => (r.MeasurementKind == null || m.MeasurementKind == r.MeasurementKind)
            && (r.FromDate == null || m.ForDate >= r.FromDate) && (r.ToDate == null || m.ForDate <= r.ToDate)).OrderBy(m => m.ForDate).ToList(),
    };

    public GetEarliestAndLatestCustomerMeasurementsResponse GetEarliestAndLatestCustomerMeasurements(GetEarliestAndLatestCustomerMeasurementsRequest r, Customer c) =>
        new() { CustomerId = c.Id, EarliestAndLatestMeasurements = EarliestAndLatest(c, r.MeasurementKinds ?? Program.Definition.AllMeasurementKinds) };

    /// <summary>One measurement per kind and day: a second one for the same day replaces the first.</summary>
    public AddCustomerMeasurementsResponse AddMeasurements(AddCustomerMeasurementsRequest r, Customer c)
    {
        var response = new AddCustomerMeasurementsResponse();
        foreach (var m in r.Measurements ?? new())
        {
            if (string.IsNullOrEmpty(m.MeasurementKind)) throw new ApiError(400, "A measurement needs a kind");
            var removed = c.Measurements.RemoveAll(x => x.MeasurementKind == m.MeasurementKind && x.ForDate == m.ForDate);
            m.Id ??= state.NewId("m");
            m.Source ??= "app";
            if (m.Timestamp == default) m.Timestamp = DateTimeOffset.UtcNow;
            c.Measurements.Add(m);
            if (removed > 0) response.Updated++; else response.Added++;
        }
        return response;
    }

    public GetUserProgramContentResponse GetUserProgramContent(GetUserProgramContentRequest r, Customer c)
    {
        var i = r.ProgramInstanceId == null ? null : Instance(c, r.ProgramInstanceId);
        var d = Program.Definition;
        return new GetUserProgramContentResponse
        {
            Timing = i == null ? null : Timing(i),
            Definition = new HealthProgramDefinitionWithCustomerStatus
            {
                Metadata = d.Metadata, Treatment = d.Treatment, Measurements = d.Measurements,
                Content = new ProgramContentDefinitionWithCustomerStatus { Overview = d.Content.Overview, ContentSets = Sets(i) },
            },
        };
    }

    public RecordContentCompletionResponse RecordContentCompletion(RecordContentCompletionRequest r, Customer c)
    {
        var i = Instance(c, r.ProgramInstanceId);
        if (Program.Definition.Content.ContentSets.SelectMany(s => s.Content).All(x => x.Identifier != r.ContentIdentifier)) throw new ApiError(404, "No such content");
        i.Completed.TryAdd(r.ContentIdentifier, DateTimeOffset.UtcNow);
        return new RecordContentCompletionResponse();
    }

    public SetCustomerHealthProgramTimeTravelResponse SetTimeTravel(SetCustomerHealthProgramTimeTravelRequest r, Customer c)
    {
        Instance(c, r.InstanceId).TimeTravelDays = r.TimeTravel?.OffsetDays ?? 0;
        return new SetCustomerHealthProgramTimeTravelResponse();
    }

    /// <summary>Leave (abandoned), pause, or rejoin (active again) a program.</summary>
    public SetCustomerHealthProgramStatusResponse SetCustomerHealthProgramStatus(SetCustomerHealthProgramStatusRequest r, Customer c)
    {
        var i = Instance(c, r.InstanceId);
        if (r.Status is not (KnownHealthProgramInstanceStatus.Active or KnownHealthProgramInstanceStatus.Abandoned or KnownHealthProgramInstanceStatus.Paused)) throw new ApiError(400, $"Can't set status {r.Status}");
        if (i.Status is KnownHealthProgramInstanceStatus.Completed or KnownHealthProgramInstanceStatus.Swapped) throw new ApiError(409, $"The program is {i.Status}");
        (i.Status, i.UpdatedAt) = (r.Status, DateTimeOffset.UtcNow);
        return new SetCustomerHealthProgramStatusResponse();
    }

    public MigrateConflictedWeightProgramResponse MigrateConflictedWeightProgram(MigrateConflictedWeightProgramRequest r, Customer c)
    {
        var from = Instance(c, r.FromInstanceId);
        var accepted = SetCustomerInvitationResponse(new SetCustomerInvitationResponseRequest { InvitationId = r.ToInvitationId, Response = "accepted" }, c);
        if (!accepted.Success) throw new ApiError(409, accepted.Message);
        var to = Instance(c, accepted.InstanceId);
        (to.Start, to.Completed) = (from.Start, new Dictionary<string, DateTimeOffset>(from.Completed));
        (from.Status, from.UpdatedAt) = (KnownHealthProgramInstanceStatus.Swapped, DateTimeOffset.UtcNow);
        return new MigrateConflictedWeightProgramResponse { NewInstanceId = to.Id };
    }
}

public sealed class BookingsApi
{
    public GetBookingsResponseDTO GetBookings(GetBookingsRequestDTO r, Customer c, HttpContext ctx) => new()
    {
        Bookings = c.Bookings.OrderBy(b => b.BookingAppointmentAt).Select(b => b with { BookingManagementUrl = State.Self(ctx, b.BookingManagementUrl) }).ToList(),
    };
}

/// <summary>
/// The server's debug actions: what the pharmacy's side would do (reply to a message, give a My
/// Script List activation code, move an order on). IDebugActionsApi names no Authorization header,
/// so they act on the customer named by the "customer_id" parameter, else the seed's customer.
/// </summary>
public sealed class DebugActionsApi(State state)
{
    private static readonly List<DebugActionDTO> Actions = new()
    {
        new() { ProviderIdentifier = "backend", ActionIdentifier = "pharmacy-message", Title = "Pharmacy sends a message", Description = "A message from the store to the customer",
            Parameters = { new() { Name = "store_id", Type = KnownDebugParameterType.String }, new() { Name = "content", Type = KnownDebugParameterType.String, Value = "Your order is ready." } } },
        new() { ProviderIdentifier = "backend", ActionIdentifier = "provide-asl-code", Title = "Pharmacy gives the My Script List code", Description = "Answers a pending activation request",
            Parameters = { new() { Name = "for_customer_id", Type = KnownDebugParameterType.String } } },
        new() { ProviderIdentifier = "backend", ActionIdentifier = "advance-order", Title = "Move the latest order on", Description = "submitted → ready → completed",
            Parameters = { new() { Name = "order_id", Type = KnownDebugParameterType.String } } },
    };

    public GetDebugActionsResponseDTO GetDebugActions(GetDebugActionsRequestDTO r, Caller caller) => new() { Actions = Actions.ToList() };

    public InvokeDebugActionResponseDTO InvokeDebugAction(InvokeDebugActionRequestDTO r, Caller caller)
    {
        string P(string name) => r.Parameters?.FirstOrDefault(p => p.Name == name)?.Value is { Length: > 0 } v ? v : null;
        var c = caller?.Customer ?? state.Customers.FirstOrDefault(x => x.Id == (P("customer_id") ?? state.Seed.Customer.Id)) ?? throw new ApiError(404, "No such customer");
        DebugActionOutcomeDTO Done(bool ok, string message) => new() { Success = ok, Message = message };
        var outcome = r.ActionIdentifier switch
        {
            "pharmacy-message" => Message(c, P("store_id") ?? c.PrimaryStoreId ?? c.Messages.Keys.FirstOrDefault(), P("content") ?? "Hello from your pharmacy.") is { } store
                ? Done(true, $"Sent from {store}") : Done(false, "No store to send from"),
            "provide-asl-code" => c.Asls.FirstOrDefault(a => a.Status == KnownActiveScriptListStatus.CodeRequested && (P("for_customer_id") == null || a.For == P("for_customer_id"))) is { } asl
                ? Provide(c, asl) : Done(false, "No activation request is waiting"),
            "advance-order" => state.Orders.Values.Where(o => o.CustomerId == c.Id && (P("order_id") == null || o.OrderId == P("order_id")) && o.Status is Orders.Submitted or Orders.Ready)
                .OrderByDescending(o => o.CreatedAt).FirstOrDefault() is { } order ? Advance(order) : Done(false, "No order to move on"),
            _ => throw new ApiError(404, $"No debug action {r.ActionIdentifier}"),
        };
        return new InvokeDebugActionResponseDTO { Outcome = outcome };

        DebugActionOutcomeDTO Provide(Customer customer, Asl asl)
        {
            asl.ActivationCode ??= $"{(char)('A' + Random.Shared.Next(26))}{(char)('A' + Random.Shared.Next(26))}{(char)('A' + Random.Shared.Next(26))}-{Random.Shared.Next(1000, 9999)}";
            (asl.Status, asl.CodeProvidedAt) = (KnownActiveScriptListStatus.CodeProvided, DateTimeOffset.UtcNow);
            Message(customer, asl.RequestStoreId, $"Your My Script List activation code for {customer.NameOf(asl.For)} is {asl.ActivationCode}");
            return Done(true, asl.ActivationCode);
        }

        DebugActionOutcomeDTO Advance(ShoppingApi.Shared.DTO.Order.Order order)
        {
            order.Status = order.Status == Orders.Submitted ? Orders.Ready : Orders.Completed;
            return Done(true, $"Order {order.OrderNumber} is {order.Status}");
        }
    }

    private string Message(Customer c, string storeId, string content)
    {
        var store = state.Store(storeId);
        if (store == null) return null;
        MessagingApi.Add(c, store.StoreId, KnownMessageOrigin.Pharmacy, content, store.StoreName);
        return store.StoreName;
    }
}
