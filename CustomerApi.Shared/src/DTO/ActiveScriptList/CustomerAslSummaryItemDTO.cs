/*
 * Describes one active script list entry for a customer, covering its status, whose list it is,
 * its activation data and request, the patient, the activation time and the linked stores. Fields
 * serialise under snake_case names, while StableIdentifier is computed from ForCustomerId or
 * ActiveScriptListId rather than stored.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace CustomerApi.Shared.DTO.ActiveScriptList;

public record CustomerAslSummaryItemDTO
{
    [JsonPropertyName("patient_name")]
    public string? PatientName { get; set; }

    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("for_customer_id")]
    public string? ForCustomerId { get; set; }

    [JsonPropertyName("for_customer_id_kind")]
    public string? ForCustomerIdKind { get; set; }

    [JsonPropertyName("for_customer")]
    public RelatedCustomerDTO? ForCustomer { get; set; }

    [JsonPropertyName("is_user")]
    public bool IsUser { get; set; }

    [JsonPropertyName("active_script_list_id")]
    public string? ActiveScriptListId { get; set; }

    [JsonPropertyName("activation_request_store_id")]
    public string? ActivationRequestStoreId { get; set; }

    [JsonPropertyName("activation_data")]
    public ActiveScriptListActivationDataDTO? ActivationData { get; set; }

    [JsonPropertyName("activation_request")]
    public ActiveScriptListActivationRequestDTO? ActivationRequest { get; set; }

    [JsonPropertyName("patient")]
    public ActiveScriptListPatientDTO? Patient { get; set; }

    [JsonPropertyName("activated_at")]
    public DateTimeOffset? ActivatedAt { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null when nothing is assigned.
    /// </summary>
    [JsonPropertyName("linked_stores")]
    public List<StoreCustomerDTO> LinkedStores { get; set; } = new List<StoreCustomerDTO>();

    /// <summary>
    /// A stable identifier for the item
    /// </summary>
    [JsonPropertyName("stable_identifier")]
    public string StableIdentifier
    {
        // Has only a getter, so it is recomputed on every read and written out when serialising.
        get
        {
            // The c- and a- prefixes keep a customer id and a list id with the same text from
            // giving the same identifier.
            if (ForCustomerId is null)
            {
                // For example, list id 42 with no customer id gives a-42, and if the list id is
                // also null the result is just a-.
                return $"a-{ActiveScriptListId}";
            }

            // Do not include the personal identifier in the stable identifier
            return $"c-{ForCustomerId}";
        }
    }
}
