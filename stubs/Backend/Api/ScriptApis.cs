// Handlers of the medicines side: the customer's prescriptions, eScript token look-up, the older
// medication list view of the same scripts, NDSS, and My Script List (ASL) activation.
using System;
using System.Collections.Generic;
using System.Linq;
using BraraRen.DTO.ActiveScriptList;
using BraraRen.DTO.Medication;
using BraraRen.DTO.Ndss;
using BraraRen.DTO.Prescription;
using BraraRen.DTO.TokenLookup;
using CustomerApi.Shared.DTO;
using CustomerApi.Shared.DTO.ActiveScriptList;
using CustomerApi.Shared.DTO.Prescriptions;
using NodaTime;
using ArchiveCustomerPrescriptionRequestDTO = BraraRen.DTO.Prescription.ArchiveCustomerPrescriptionRequestDTO;
using ArchiveCustomerPrescriptionResponseDTO = BraraRen.DTO.Prescription.ArchiveCustomerPrescriptionResponseDTO;
using RestoreCustomerPrescriptionRequestDTO = BraraRen.DTO.Prescription.RestoreCustomerPrescriptionRequestDTO;
using RestoreCustomerPrescriptionResponseDTO = BraraRen.DTO.Prescription.RestoreCustomerPrescriptionResponseDTO;
using RemoveCustomerPrescriptionRequestDTO = BraraRen.DTO.Prescription.RemoveCustomerPrescriptionRequestDTO;
using RemoveCustomerPrescriptionResponseDTO = BraraRen.DTO.Prescription.RemoveCustomerPrescriptionResponseDTO;
using SetCustomerPrescriptionAslVisibilityRequestDTO = BraraRen.DTO.Prescription.SetCustomerPrescriptionAslVisibilityRequestDTO;
using SetCustomerPrescriptionAslVisibilityResponseDTO = BraraRen.DTO.Prescription.SetCustomerPrescriptionAslVisibilityResponseDTO;
using SetCustomerPrescriptionGroupOptionsRequestDTO = BraraRen.DTO.Prescription.SetCustomerPrescriptionGroupOptionsRequestDTO;
using SetCustomerPrescriptionGroupOptionsResponseDTO = BraraRen.DTO.Prescription.SetCustomerPrescriptionGroupOptionsResponseDTO;
using SetMedicationSupplyRequestDTO = BraraRen.DTO.Medication.SetMedicationSupplyRequestDTO;
using ProcurableState = BraraRen.DTO.Medication.ProcurableState;
using StoreDTO = BraraRen.DTO.Medication.StoreDTO;
using AslPatientStubDTO = CustomerApi.Shared.DTO.ActiveScriptList.PatientStubDTO;
using TokenPatientStubDTO = BraraRen.DTO.TokenLookup.PatientStubDTO;

namespace BraraRen.Backend.Api;

public static class Scripts
{
    public static LocalDate Today => LocalDate.FromDateTime(DateTime.Today);

    public static bool Orderable(Script s) => s.State == KnownPrescriptionState.Active && !s.Archived && s.Repeats > 0;

    public static Script Find(Customer c, string id) => c.Scripts.FirstOrDefault(s => s.Id == id) ?? throw new ApiError(404, $"No prescription {id}");

    public static AppPrescriptionGroupDTO Group(Script s, Customer c)
    {
        IPrescriptionSource source = s.AslId != null ? new AslPrescriptionSource(KnownPrescriptionSource.Asl, s.Id, s.AslId)
            : s.StoreId == null ? new PdsPrescriptionSource(KnownPrescriptionSource.Pds, s.Token ?? s.Id)
            : new PharmacyPrescriptionSource(KnownPrescriptionSource.Pharmacy, s.Id, s.StoreId);
        var prescription = new Prescription
        {
            CustomerId = c.Id, PrescriptionId = s.Id, Description = s.Description, Instruction = s.Instruction, Kind = s.Kind, Source = source,
            Availability = Orderable(s) ? KnownPrescriptionAvailability.Available : KnownPrescriptionAvailability.Unavailable,
            State = s.State, AuthoredOn = s.Prescribed, ProvidedOn = s.Supplied, SuppliesRemaining = s.Repeats, ValidUntil = s.ValidUntil,
            IsArchived = s.Archived, PrescribedToId = s.For, PrescribedToName = c.NameOf(s.For),
        };
        if (s.Token != null)
        {
            prescription.Identifiers.Add(new PrescriptionIdentifier(KnownPrescriptionIdentifier.Pbs, s.Token));
            prescription.Identifiers.Add(new PrescriptionIdentifier(KnownPrescriptionIdentifier.Pds, s.Token));
        }
        if (s.CmiKey != null) prescription.Extensions["cmi_key"] = s.CmiKey;
        if (s.AslId != null) prescription.Extensions["is_hidden"] = s.AslHidden.ToString().ToLowerInvariant();
        return new AppPrescriptionGroupDTO
        {
            PrescriptionGroupId = s.Id, Chains = new List<PrescriptionChain> { new(new[] { prescription }) }, CanSubstitute = s.CanSubstitute,
            Description = s.Description, IsPacked = s.IsPacked, MinimumSupplyInterval = s.MinimumSupplyInterval, Note = s.Note,
            QuantityPerSupply = s.QuantityPerSupply, QuantityRemaining = s.QuantityRemaining, QuantityRemainingOn = s.QuantityRemainingOn,
            Reminder = new PrescriptionGroupReminder { ForLowQuantity = s.RemindLowQuantity, ForLowSupplies = s.RemindLowSupplies, ForLowValidity = s.RemindLowValidity },
            TotalSuppliesRemaining = s.Repeats, IsArchiveGroup = s.Archived, IsAppUser = s.For == c.Id, Patient = Patient(c, s.For),
        };
    }

    public static PatientDTO Patient(Customer c, string customerId) => new()
    {
        Id = new PrescriptionSubject(customerId, c.NameOf(customerId)), DisplayName = c.NameOf(customerId),
        HasAsl = c.Asls.Any(a => a.For == customerId && a.Status == KnownActiveScriptListStatus.Activated),
    };

    /// <summary>Strips an eScript link down to its token (the last path segment or a "token" query value).</summary>
    public static string TokenOf(string tokenOrUri)
    {
        var text = (tokenOrUri ?? "").Trim();
        if (Uri.TryCreate(text, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http"))
        {
            var query = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(uri.Query);
            text = query.TryGetValue("token", out var t) ? t.ToString() : uri.Segments.LastOrDefault()?.Trim('/') ?? "";
        }
        return text.ToUpperInvariant();
    }
}

public sealed class PrescriptionApi
{
    public GetCustomerPrescriptionsResponseDTO GetCustomerPrescriptions(GetCustomerPrescriptionsRequestDTO request, Customer c)
    {
        var sources = request.PrescriptionSources is { Count: > 0 } s ? s : null;
        var groups = c.Scripts.Select(x => (Script: x, Group: Scripts.Group(x, c))).Where(g => sources == null || sources.Contains(g.Group.Current.Source.Name)).ToList();
        return new GetCustomerPrescriptionsResponseDTO
        {
            Customers = c.Everyone().ToList(),
            NdssProducts = c.NdssProducts.ToList(),
            Patients = c.Everyone().Select(p => new PatientScriptsDTO
            {
                Patient = Scripts.Patient(c, p.CustomerId),
                Prescriptions = groups.Where(g => g.Script.For == p.CustomerId && !g.Script.Archived).Select(g => g.Group).ToList(),
                ArchivedPrescriptions = groups.Where(g => g.Script.For == p.CustomerId && g.Script.Archived).Select(g => g.Group).ToList(),
            }).ToList(),
        };
    }

    public SetCustomerPrescriptionGroupOptionsResponseDTO SetCustomerPrescriptionGroupOptions(SetCustomerPrescriptionGroupOptionsRequestDTO r, Customer c)
    {
        var s = Scripts.Find(c, r.CustomerPrescriptionGroupId);
        s.CanSubstitute = r.CanSubstitute;
        s.Description = r.Description ?? s.Description;
        s.IsPacked = r.IsPacked ?? s.IsPacked;
        s.MinimumSupplyInterval = r.MinimumSupplyInterval ?? s.MinimumSupplyInterval;
        s.Note = r.Note ?? s.Note;
        s.QuantityPerSupply = r.QuantityPerSupply ?? s.QuantityPerSupply;
        s.QuantityRemaining = r.QuantityRemaining ?? s.QuantityRemaining;
        s.QuantityRemainingOn = r.QuantityRemainingOn ?? s.QuantityRemainingOn;
        (s.RemindLowQuantity, s.RemindLowSupplies, s.RemindLowValidity) = (r.ReminderForLowQuantity, r.ReminderForLowSupplies, r.ReminderForLowValidity);
        return new SetCustomerPrescriptionGroupOptionsResponseDTO
        {
            CustomerPrescriptionGroupId = s.Id, CanSubstitute = s.CanSubstitute, Description = s.Description, IsPacked = s.IsPacked,
            MinimumSupplyInterval = s.MinimumSupplyInterval, Note = s.Note, QuantityPerSupply = s.QuantityPerSupply,
            QuantityRemaining = s.QuantityRemaining, QuantityRemainingOn = s.QuantityRemainingOn,
            ReminderForLowQuantity = s.RemindLowQuantity, ReminderForLowSupplies = s.RemindLowSupplies, ReminderForLowValidity = s.RemindLowValidity,
        };
    }

    public ArchiveCustomerPrescriptionResponseDTO ArchiveCustomerPrescription(ArchiveCustomerPrescriptionRequestDTO r, Customer c)
    {
        Scripts.Find(c, r.CustomerPrescriptionId).Archived = true;
        return new ArchiveCustomerPrescriptionResponseDTO();
    }

    public RestoreCustomerPrescriptionResponseDTO RestoreCustomerPrescription(RestoreCustomerPrescriptionRequestDTO r, Customer c)
    {
        Scripts.Find(c, r.CustomerPrescriptionId).Archived = false;
        return new RestoreCustomerPrescriptionResponseDTO { CustomerPrescriptionId = r.CustomerPrescriptionId };
    }

    public RemoveCustomerPrescriptionResponseDTO RemoveCustomerPrescription(RemoveCustomerPrescriptionRequestDTO r, Customer c)
    {
        c.Scripts.Remove(Scripts.Find(c, r.CustomerPrescriptionId));
        return new RemoveCustomerPrescriptionResponseDTO();
    }

    public SetCustomerPrescriptionAslVisibilityResponseDTO SetCustomerPrescriptionAslVisibility(SetCustomerPrescriptionAslVisibilityRequestDTO r, Customer c)
    {
        var s = Scripts.Find(c, r.CustomerPrescriptionId);
        if (s.AslId == null) return new SetCustomerPrescriptionAslVisibilityResponseDTO { Success = false };
        s.AslHidden = !r.IsVisible;
        return new SetCustomerPrescriptionAslVisibilityResponseDTO { Success = true };
    }
}

/// <summary>Look-ups go to the eScript exchange of the seed; adding a token makes it one of the customer's prescriptions.</summary>
public sealed class TokenLookupApi(State state)
{
    public LookupTokenResponseDTO LookupToken(LookupTokenRequestDTO request, Customer c)
    {
        var token = Scripts.TokenOf(request.TokenOrUri);
        var t = state.Seed.Tokens.FirstOrDefault(x => string.Equals(x.Token, token, StringComparison.OrdinalIgnoreCase));
        var response = new PerformTokenLookupResponseDTO { Uri = request.TokenOrUri, Token = token, ProviderIdentifier = "erx", PayloadFormat = "json" };
        if (token.Length is < 14 or > 18) { response.Outcome = PerformTokenLookupOutcome.InvalidRequest; response.ErrorInfo = new ElectronicPrescriptionErrorInfoDTO { Message = "That doesn't look like an eScript token." }; }
        else if (t == null) { response.Outcome = PerformTokenLookupOutcome.NotFound; response.ErrorInfo = new ElectronicPrescriptionErrorInfoDTO { Message = "No eScript was found for that token." }; }
        else
        {
            response.Outcome = t.Status switch
            {
                "dispensed" => PerformTokenLookupOutcome.Dispensed, "expired" => PerformTokenLookupOutcome.Expired,
                "cancelled" => PerformTokenLookupOutcome.Cancelled, "ceased" => PerformTokenLookupOutcome.Ceased, _ => PerformTokenLookupOutcome.Found,
            };
            if (response.Outcome != PerformTokenLookupOutcome.Found)
                response.ErrorInfo = new ElectronicPrescriptionErrorInfoDTO { Message = $"This eScript has {(t.Status == "ceased" ? "been ceased by your prescriber" : "already been " + t.Status)}." };
            response.Payload = new PrescriptionDTO
            {
                Patient = new TokenPatientStubDTO { GivenName = t.GivenName, FamilyName = t.FamilyName, DateOfBirth = t.DateOfBirth },
                BrandName = t.BrandName, GenericName = t.GenericName, DatePrescribed = t.Prescribed, NumberOfRepeats = t.Repeats,
                SuppliesRemaining = t.Status == "active" ? t.Repeats : 0, Status = char.ToUpperInvariant(t.Status[0]) + t.Status[1..], Intent = "order", MedicationForm = t.Form,
                MedicationStrength = t.Strength, Quantity = t.Quantity, DoseInstruction = t.Dose, SubstitutionAllowed = true,
            };
        }
        return new LookupTokenResponseDTO
        {
            Response = response,
            MedicationListStatus = c.Scripts.Any(s => s.Token == token) ? TokenMedicationListStatus.InMedicationList : TokenMedicationListStatus.NotInMedicationList,
        };
    }

    public AddTokenToListResponseDTO AddTokenToList(AddTokenToListRequestDTO request, Customer c)
    {
        var token = Scripts.TokenOf(request.Token);
        var t = state.Seed.Tokens.FirstOrDefault(x => string.Equals(x.Token, token, StringComparison.OrdinalIgnoreCase) && x.Status == "active")
            ?? throw new ApiError(404, "No active eScript for that token");
        var forWho = c.Everyone().Any(p => p.CustomerId == request.ForWho) ? request.ForWho : c.Id;
        var existing = c.Scripts.FirstOrDefault(s => s.Token == token);
        if (existing != null) return new AddTokenToListResponseDTO { PrescriptionId = existing.Id };
        var script = new Script
        {
            Id = state.NewId("rx"), For = forWho, Description = t.BrandName ?? t.GenericName, Instruction = t.Dose, Kind = KnownPrescriptionKind.Electronic,
            Token = token, Repeats = t.Repeats, Prescribed = t.Prescribed, ValidUntil = t.Prescribed.PlusYears(1),
        };
        c.Scripts.Add(script);
        return new AddTokenToListResponseDTO { PrescriptionId = script.Id };
    }

    /// <summary>Brings the customer's eScripts in line with the exchange (dispensed or cancelled elsewhere).</summary>
    public RefreshTokensResponseDTO RefreshTokens(RefreshTokensRequestDTO request, Customer c)
    {
        foreach (var s in c.Scripts.Where(s => s.Token != null))
            if (state.Seed.Tokens.FirstOrDefault(t => t.Token == s.Token) is { Status: not "active" } t)
            {
                s.State = t.Status is "dispensed" ? KnownPrescriptionState.Supplied : t.Status is "expired" ? KnownPrescriptionState.Expired : KnownPrescriptionState.Ceased;
                s.Repeats = 0;
            }
        return new RefreshTokensResponseDTO();
    }
}

/// <summary>The older medication list: the same scripts, one medication each; plus NDSS (also INdssApi's routes).</summary>
public sealed class MedicationApi(State state)
{
    public GetMedicationListResponseDTO GetMedicationList(GetMedicationListRequestDTO request, Customer c) => new()
    {
        Customers = c.Everyone().Select(p => new BraraRen.DTO.Medication.CustomerStubDTO
        {
            RelationshipKind = (BraraRen.DTO.Medication.CustomerRelationshipKind)(int)p.RelationshipKind, CustomerId = p.CustomerId, GivenName = p.GivenName, Surname = p.Surname, DateOfBirth = p.DateOfBirth,
            Gender = p.Gender, PrefersGenerics = p.PrefersGenerics, Email = p.Email, Phone = p.Phone, NdssNumber = p.NdssNumber,
        }).ToList(),
        Medications = c.Scripts.Where(s => !s.Archived).Select(s => Medication(s, c)).ToList(),
        NdssProducts = c.NdssProducts.ToList(),
    };

    private MedicationDTO Medication(Script s, Customer c)
    {
        var store = state.Store(s.StoreId ?? c.PrimaryStoreId);
        var supply = new CustomerMedicationSupplyDTO { CustomerMedicationId = s.Id, Enabled = s.SupplyEnabled, Increment = s.SupplyIncrement, Remaining = s.SupplyRemaining, RemainingAt = s.SupplyRemainingAt };
        return new MedicationDTO
        {
            CustomerId = s.For, CustomerMedicationId = s.Id, BrandName = s.Description, Source = "pharmacy", SourceIdentifier = s.Id,
            RepeatsRemaining = s.Repeats, Directions = s.Instruction, Substitutable = s.CanSubstitute, HasEscriptAvailable = s.Token != null,
            DueForOrder = Scripts.Orderable(s) && (!s.SupplyEnabled || supply.CurrentSupplyRemaining() <= 7),
            ProcurableState = Scripts.Orderable(s) ? ProcurableState.Available : ProcurableState.NoAvailableScript,
            ProcurableStateDescription = Scripts.Orderable(s) ? "Available to order" : "No repeats left", ProcurementCode = s.Id, Note = s.Note,
            Supply = supply,
            Scripts = new List<CustomerMedicationScriptDTO>
            {
                new()
                {
                    Id = s.Id, CustomerMedicationId = s.Id, DosageInstruction = s.Instruction, ExpiredOn = s.ValidUntil?.ToDateTimeUnspecified(), Kind = s.Kind, Name = s.Description,
                    PrescribedOn = s.Prescribed.ToDateTimeUnspecified(), PrescribedTo = c.NameOf(s.For), RepeatsRemaining = s.Repeats, State = s.State, StoreId = s.StoreId,
                    SuppliedOn = s.Supplied?.ToDateTimeUnspecified(),
                },
            },
            AvailableToOrderAt = store == null ? new List<StoreDTO>() : new List<StoreDTO> { new() { StoreId = store.StoreId, Name = store.StoreName, Email = store.Email, Phone = store.Phone, Enabled = true } },
        };
    }

    public SetMedicationSupplyResponseDTO SetMedicationSupply(SetMedicationSupplyRequestDTO request, Customer c)
    {
        var s = Scripts.Find(c, request.CustomerMedicationId);
        (s.SupplyEnabled, s.SupplyRemaining, s.SupplyIncrement, s.SupplyRemainingAt) = (request.Supply.Enabled, request.Supply.Remaining, request.Supply.Increment, request.Supply.RemainingAt);
        return new SetMedicationSupplyResponseDTO { Medication = Medication(s, c) };
    }

    public SetNdssNumberResponseDTO SetNdssNumber(SetNdssNumberRequestDTO request, Customer c)
    {
        var number = string.IsNullOrWhiteSpace(request.NdssNumber) ? null : request.NdssNumber.Trim();
        if (number != null && !number.All(char.IsLetterOrDigit)) return new SetNdssNumberResponseDTO { Success = false };
        if (request.CustomerId == null || request.CustomerId == c.Id) c.NdssNumber = number;
        else
        {
            var i = c.Dependants.FindIndex(d => d.CustomerId == request.CustomerId);
            if (i < 0) return new SetNdssNumberResponseDTO { Success = false };
            c.Dependants[i] = c.Dependants[i] with { NdssNumber = number };
        }
        return new SetNdssNumberResponseDTO { Success = true };
    }

    /// <summary>An NDSS product goes on the list of a customer who has an NDSS number.</summary>
    public AddNdssProductToListResponseDTO AddNdssProductToList(AddNdssProductToListRequestDTO request, Customer c)
    {
        var who = c.Everyone().FirstOrDefault(p => p.CustomerId == (request.CustomerId ?? c.Id));
        if (who == null || string.IsNullOrEmpty(who.NdssNumber) || string.IsNullOrEmpty(request.Identifier)) return new AddNdssProductToListResponseDTO { Success = false };
        var product = c.NdssProducts.FirstOrDefault(p => p.CustomerId == who.CustomerId && p.Identifier == request.Identifier);
        if (product == null)
        {
            product = new CustomerProductDTO
            {
                CustomerId = who.CustomerId, GroupIdentifier = "ndss", GroupName = "NDSS products", Identifier = request.Identifier, Kind = "ndss",
                Name = request.Name ?? state.Seed.Products.FirstOrDefault(p => p.Id == request.Identifier || p.Sku == request.Identifier)?.Name ?? request.Identifier,
                UpdatedAt = DateTimeOffset.UtcNow,
            };
            c.NdssProducts.Add(product);
        }
        return new AddNdssProductToListResponseDTO { Success = true, Product = product };
    }

    public RemoveNdssProductFromListResponseDTO RemoveNdssProductFromList(RemoveNdssProductFromListRequestDTO request, Customer c) =>
        new() { Success = c.NdssProducts.RemoveAll(p => p.CustomerId == (request.CustomerId ?? c.Id) && p.Identifier == request.Identifier) > 0 };
}

/// <summary>
/// My Script List: a patient asks a store for an activation code (the pharmacy gives it, see the
/// debug action), then enters it with their name and birth date; the list's scripts then show.
/// </summary>
public sealed class ActiveScriptListApi(State state)
{
    private Asl For(Customer c, string customerId, bool create)
    {
        var asl = c.Asls.FirstOrDefault(a => a.For == customerId);
        if (asl == null && create)
        {
            if (c.Everyone().All(p => p.CustomerId != customerId)) throw new ApiError(404, "No such patient");
            c.Asls.Add(asl = new Asl { Id = state.NewId("asl"), For = customerId });
        }
        return asl;
    }

    public GetAslsSummaryResponseDTO GetAslsSummary(GetAslsSummaryRequestDTO request, Customer c) => Summary(c);

    private GetAslsSummaryResponseDTO Summary(Customer c) => new()
    {
        Items = c.Everyone().Select(p => (Person: p, Asl: For(c, p.CustomerId, false))).Select(x => new CustomerAslSummaryItemDTO
        {
            PatientName = $"{x.Person.GivenName} {x.Person.Surname}".Trim(), Status = x.Asl?.Status ?? KnownActiveScriptListStatus.None,
            ForCustomerId = x.Person.CustomerId, ForCustomerIdKind = KnownForCustomerIdKind.BraraRen, IsUser = x.Person.CustomerId == c.Id,
            ForCustomer = new RelatedCustomerDTO { CustomerId = x.Person.CustomerId, GivenName = x.Person.GivenName, Surname = x.Person.Surname, RelationshipKind = x.Person.RelationshipKind.ToString().ToLowerInvariant() },
            ActiveScriptListId = x.Asl?.Status == KnownActiveScriptListStatus.Activated ? x.Asl.Id : null,
            ActivationRequestStoreId = x.Asl?.RequestStoreId,
            ActivationRequest = x.Asl?.RequestedAt == null ? null : new ActiveScriptListActivationRequestDTO
            {
                RequestedAt = x.Asl.RequestedAt, ActivationCodeProvidedAt = x.Asl.CodeProvidedAt, ActivationCodeProvidedBy = x.Asl.CodeProvidedAt == null ? null : state.Store(x.Asl.RequestStoreId)?.StoreName,
            },
            Patient = new ActiveScriptListPatientDTO { GivenName = x.Person.GivenName, Surname = x.Person.Surname },
            ActivatedAt = x.Asl?.ActivatedAt,
            // The customer's pharmacies (a code can be asked of the primary one), and the one asked if another.
            LinkedStores = c.StoreIds.Append(x.Asl?.RequestStoreId).Where(id => id != null).Distinct().Select(state.Store).Where(s => s != null)
                .Select(s => new StoreCustomerDTO { StoreId = s.StoreId, StoreName = s.StoreName, CustomerId = x.Person.CustomerId, Enabled = true, Primary = s.StoreId == c.PrimaryStoreId })
                .ToList(),
        }).ToList(),
    };

    public RequestAslActivationResponseDTO RequestAslActivation(RequestAslActivationRequestDTO request, Customer c)
    {
        state.StoreOrThrow(request.FromStoreId);
        var asl = For(c, request.ForCustomerId ?? c.Id, true);
        if (asl.Status == KnownActiveScriptListStatus.Activated) return new RequestAslActivationResponseDTO { Success = false, Error = "My Script List is already active", Summary = Summary(c) };
        (asl.Status, asl.RequestStoreId, asl.RequestedAt, asl.CodeProvidedAt) = (KnownActiveScriptListStatus.CodeRequested, request.FromStoreId, DateTimeOffset.UtcNow, null);
        return new RequestAslActivationResponseDTO { Success = true, Summary = Summary(c) };
    }

    public CancelAslActivationRequestResponseDTO CancelAslActivationRequest(CancelAslActivationRequestRequestDTO request, Customer c)
    {
        var asl = For(c, request.ForCustomerId ?? c.Id, false);
        if (asl == null || asl.Status is not (KnownActiveScriptListStatus.CodeRequested or KnownActiveScriptListStatus.CodeProvided))
            return new CancelAslActivationRequestResponseDTO { Success = false, Error = "There is no request to cancel", Summary = Summary(c) };
        (asl.Status, asl.RequestStoreId, asl.RequestedAt, asl.CodeProvidedAt) = (KnownActiveScriptListStatus.None, null, null, null);
        return new CancelAslActivationRequestResponseDTO { Success = true, Summary = Summary(c) };
    }

    public ActivateAslResponseDTO ActivateAsl(ActivateAslRequestDTO request, Customer c)
    {
        var who = c.Everyone().FirstOrDefault(p => p.CustomerId == (request.ForCustomerId ?? c.Id)) ?? throw new ApiError(404, "No such patient");
        var asl = For(c, who.CustomerId, false);
        var d = request.ActivationData;
        static string Norm(string s) => new string((s ?? "").Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        var matches = asl?.ActivationCode != null && d != null && Norm(d.ActivationCode) == Norm(asl.ActivationCode)
            && string.Equals(d.GivenName?.Trim(), who.GivenName, StringComparison.OrdinalIgnoreCase)
            && string.Equals(d.Surname?.Trim(), who.Surname, StringComparison.OrdinalIgnoreCase)
            && (d.DateOfBirth == null || who.DateOfBirth == null || d.DateOfBirth.Value.ToDateTimeUnspecified().Date == who.DateOfBirth.Value.Date);
        if (!matches) return new ActivateAslResponseDTO { Success = false, Error = "Those details don't match a My Script List.", Summary = Summary(c) };
        (asl.Status, asl.ActivatedAt) = (KnownActiveScriptListStatus.Activated, DateTimeOffset.UtcNow);
        foreach (var s in asl.Scripts.Where(s => c.Scripts.All(x => x.Id != s.Id)))
        {
            var script = Script.From(s, c);
            (script.For, script.AslId, script.StoreId) = (asl.For, asl.Id, null);
            c.Scripts.Add(script);
        }
        return new ActivateAslResponseDTO { Success = true, Summary = Summary(c) };
    }

    public GetAslResponseDTO GetAsl(GetAslRequestDTO request, Customer c)
    {
        var asl = c.Asls.FirstOrDefault(a => a.Id == request.AslId && a.Status == KnownActiveScriptListStatus.Activated) ?? throw new ApiError(404, "No such My Script List");
        var item = Summary(c).Items.First(i => i.ForCustomerId == asl.For);
        var scripts = c.Scripts.Where(s => s.AslId == asl.Id).ToList();
        return new GetAslResponseDTO
        {
            Detail = new AslDetailItemDTO(item)
            {
                ScriptsCount = scripts.Count, HiddenScriptsCount = scripts.Count(s => s.AslHidden),
                Consents = new List<AslConsentDTO>
                {
                    new() { Id = asl.Id + "-consent", Status = KnownConsentStatus.Active, Description = "View and manage My Script List", IsActive = true, Timestamp = asl.ActivatedAt ?? DateTimeOffset.UtcNow },
                },
                Scripts = scripts.Select(s => new ASLPrescriptionDTO
                {
                    Id = s.Id, Token = s.Token, Kind = s.Kind, Source = KnownPrescriptionSource.Asl, IsHidden = s.AslHidden, BrandName = s.Description,
                    GenericName = s.Description, DatePrescribed = s.Prescribed, SuppliesRemaining = s.Repeats, NumberOfRepeats = s.Repeats,
                    Status = s.State, DoseInstruction = s.Instruction, Patient = new AslPatientStubDTO { GivenName = item.Patient.GivenName, FamilyName = item.Patient.Surname },
                }).ToList(),
            },
        };
    }

    public DeactivateAslResponseDTO DeactivateAsl(DeactivateAslRequestDTO request, Customer c)
    {
        var asl = c.Asls.FirstOrDefault(a => a.Id == request.AslId);
        if (asl == null) return new DeactivateAslResponseDTO { Success = false, Error = "No such My Script List", Summary = Summary(c) };
        (asl.Status, asl.ActivatedAt, asl.RequestedAt, asl.CodeProvidedAt, asl.RequestStoreId) = (KnownActiveScriptListStatus.None, null, null, null, null);
        c.Scripts.RemoveAll(s => s.AslId == asl.Id);
        return new DeactivateAslResponseDTO { Success = true, Summary = Summary(c) };
    }
}
