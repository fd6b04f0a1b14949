namespace CustomerApi.Shared.DTO
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;

    /// <summary>
    /// Defines a customer
    /// </summary>
    public class CustomerProfileDTO
    {
        /// <summary>
        /// Unlike the snake_case contracts elsewhere in this file, no property of this class
        /// carries a JsonPropertyName attribute, so its JSON names come from the serializer options
        /// in use. With default System.Text.Json options the C# name is written unchanged, so
        /// renaming any property here changes the wire field and breaks clients that still send the
        /// old name.
        /// </summary>
        public string? CustomerId { get; set; }

        /// <summary>
        /// Free text; this type enforces no set of allowed values, so null and unexpected strings
        /// both reach consumers.
        /// </summary>
        public string? Gender { get; set; }

        /// <summary>
        /// All name parts are optional and independent; a profile may carry any combination of
        /// them, including none.
        /// </summary>
        public string? GivenName { get; set; }

        /// <summary>
        /// Held as a string, so any leading zeros or formatting in the value survive a round trip
        /// unchanged.
        /// </summary>
        public string? NdssNumber { get; set; }

        public string? OtherName { get; set; }

        /// <summary>
        /// Separate from GivenName; both can be set at once, and either can be null without the
        /// other.
        /// </summary>
        public string? PreferredGivenName { get; set; }

        public string? Surname { get; set; }

        /// <summary>
        /// Gets or sets the associated user account identifier.
        /// </summary>
        /// <value>
        /// The associated user account identifier.
        /// </value>
        public string? UserAccountIdentifier { get; set; }

        /// <summary>
        /// Gets the associated customer attributes.
        /// </summary>
        /// <value>
        /// The attributes.
        /// </value>
        public ICollection<CustomerAttributeDTO> Attributes { get; set; } = new List<CustomerAttributeDTO>();

        /// <summary>
        /// Gets the associated customer addresses.
        /// </summary>
        /// <value>
        /// The addresses.
        /// </value>
        public ICollection<CustomerAddressDTO> Addresses { get; set; } = new List<CustomerAddressDTO>();

        /// <summary>
        /// Gets the associated customer contacts.
        /// </summary>
        /// <value>
        /// The contacts.
        /// </value>
        public ICollection<CustomerContactDTO> Contacts { get; set; } = new List<CustomerContactDTO>();

        /// <summary>
        /// Gets or sets the loyalty program.
        /// </summary>
        /// <value>
        /// The loyalty program.
        /// </value>
        public CustomerLoyaltyProgramDTO LoyaltyProgram { get; set; } = new CustomerLoyaltyProgramDTO();

        /// <summary>
        /// Gets or sets the customer medication settings.
        /// </summary>
        /// <value>
        /// The medication settings.
        /// </value>
        public CustomerMedicationSettingsDTO? MedicationSettings { get; set; }

        /// <summary>
        /// Gets or sets the consent settings.
        /// </summary>
        /// <value>
        /// The consent settings.
        /// </value>
        public CustomerConsentSettingsDTO? ConsentSettings { get; set; }

        /// <summary>
        /// Gets or sets the related customers.
        /// </summary>
        /// <value>
        /// The related customers.
        /// </value>
        public ICollection<RelatedCustomerDTO>? RelatedCustomers { get; set; }

        /// <summary>
        /// Gets and sets the stores.
        /// </summary>
        /// <value>
        /// The stores.
        /// </value>
        public ICollection<StoreCustomerDTO>? Stores { get; set; } = new List<StoreCustomerDTO>();
    }

    /// <summary>
    /// Defines a customer address
    /// </summary>
    public class CustomerAddressDTO
    {
        /// <summary>
        /// Every address field is nullable or has a default, so a partly filled address
        /// deserializes without error and consumers must handle any missing part.
        /// </summary>
        public string? Country { get; set; }

        /// <summary>
        /// Null when the sender omitted it; nothing here guarantees the identifier is unique within
        /// a profile's Addresses collection.
        /// </summary>
        public string? CustomerAddressId { get; set; }

        /// <summary>
        /// An address marked deleted is not removed: it stays in the collection and is serialized
        /// with it, so readers must check this value. A payload that omits it reads as false,
        /// meaning not deleted.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Nothing in this type limits how many addresses in one profile are primary; zero, one or
        /// several may be flagged, and an omitted field reads as false.
        /// </summary>
        public bool Primary { get; set; }

        public string? Label { get; set; }

        /// <summary>
        /// Lat and Lng are set independently, so one can be null while the other has a value; treat
        /// a position as known only when both are present. Because the type is decimal, a value
        /// such as 12.3456 round-trips with its exact digits rather than a binary floating-point
        /// approximation.
        /// </summary>
        public decimal? Lat { get; set; }

        /// <summary>
        /// The three street lines are independent nullable strings; no rule here requires Line1 to
        /// be filled before Line2 or Line3.
        /// </summary>
        public string? Line1 { get; set; }

        public string? Line2 { get; set; }

        public string? Line3 { get; set; }

        public decimal? Lng { get; set; }

        /// <summary>
        /// Kept as a string so a postcode like "0800" keeps its leading zero; as a number it would
        /// become 800.
        /// </summary>
        public string? Postcode { get; set; }

        public string? StateOrProvince { get; set; }

        /// <summary>
        /// Free text like StateOrProvince; this type does not check either against Country.
        /// </summary>
        public string? Suburb { get; set; }
    }

    /// <summary>
    /// Defines a customer contact details
    /// </summary>
    public class CustomerContactDTO
    {
        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        /// <value>
        /// The kind.
        /// </value>
        public string? Kind { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string? Label { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string? Value { get; set; }
    }

    /// <summary>
    /// Represents a list of products for a customer split a customer into groups/segments
    /// </summary>
    public class CustomerProductDTO
    {
        /// <summary>
        /// Gets or sets the customer identifier.
        /// </summary>
        /// <value>
        /// The customer identifier.
        /// </value>
        [JsonPropertyName("customer_id")]
        public string CustomerId { get; set; } = null!;

        /// <summary>
        /// Gets or sets the group identifier.
        /// </summary>
        /// <value>
        /// The group identifier.
        /// </value>
        [JsonPropertyName("group_identifier")]
        public string GroupIdentifier { get; set; } = null!;

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        /// <value>
        /// The name of the group.
        /// </value>
        [JsonPropertyName("group_name")]
        public string GroupName { get; set; } = null!;

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        [JsonPropertyName("identifier")]
        public string Identifier { get; set; } = null!;

        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        /// <value>
        /// The kind.
        /// </value>
        [JsonPropertyName("kind")]
        public string Kind { get; set; } = null!;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [JsonPropertyName("name")]
        public string Name { get; set; } = null!;

        /// <summary>
        /// Gets or sets the updated at.
        /// </summary>
        /// <value>
        /// The updated at.
        /// </value>
        [JsonPropertyName("updated_at")]
        public DateTimeOffset UpdatedAt { get; set; }
    }

    /// <summary>
    /// Represents a purchase summary
    /// </summary>
    public class CustomerPurchaseSummaryDTO
    {
        /// <summary>
        /// Gets or sets the delivery provider.
        /// </summary>
        /// <value>
        /// The delivery provider.
        /// </value>
        [JsonPropertyName("delivery_provider")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? DeliveryProvider { get; set; }

        /// <summary>
        /// Gets or sets the order number.
        /// </summary>
        /// <value>
        /// The order number.
        /// </value>
        [JsonPropertyName("order_number")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? OrderNumber{ get; set; }

        /// <summary>
        /// Gets or sets the purchase identifier.
        /// </summary>
        /// <value>
        /// The purchase identifier.
        /// </value>
        [JsonPropertyName("purchase_id")]
        public string PurchaseId { get; set; } = null!;

        /// <summary>
        /// Gets or sets the order source identifier. e.g the shopping cart identifier
        /// </summary>
        /// <value>
        /// The order source identifier.
        /// </value>
        [JsonPropertyName("order_source_identifier")]
        public string? OrderSourceIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the purchase kind.
        /// </summary>
        /// <value>
        /// The purchase kind.
        /// </value>
        [JsonPropertyName("purchase_kind")]
        public string? PurchaseKind { get; set; }

        /// <summary>
        /// Gets or sets the purchase status.
        /// </summary>
        /// <value>
        /// The purchase status.
        /// </value>
        [JsonPropertyName("purchase_status")]
        public string? PurchaseStatus { get; set; }

        /// <summary>
        /// Gets or sets the purchased at.
        /// </summary>
        /// <value>
        /// The purchased at.
        /// </value>
        [JsonPropertyName("purchased_at")]
        public DateTimeOffset PurchasedAt { get; set; }

        /// <summary>
        /// Gets or sets the location where the purchase took place.
        /// </summary>
        /// <value>
        /// The store name.
        /// </value>
        [JsonPropertyName("store_name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? StoreName { get; set; }

        /// <summary>
        /// Gets or sets the store identifier.
        /// </summary>
        /// <value>
        /// The store identifier.
        /// </value>
        [JsonPropertyName("store_id")]
        public string StoreId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the total.
        /// </summary>
        /// <value>
        /// The total.
        /// </value>
        [JsonPropertyName("total")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public decimal? Total { get; set; }

        /// <summary>
        /// Gets or sets the payment method.
        /// </summary>
        /// <value>
        /// The payment method.
        /// </value>
        [JsonPropertyName("payment_method")]
        public string? PaymentMethod { get; set; }
    }

    /// <summary>
    ///  Represents a relationship request
    /// </summary>
    public class CustomerRelationshipRequestDTO
    {
        /// <summary>
        /// Gets or sets the customer identifier.
        /// </summary>
        /// <value>
        /// The customer identifier.
        /// </value>
        [JsonPropertyName("customerId")]
        public string? CustomerId { get; set; }

        /// <summary>
        /// Gets the related customer ids.
        /// </summary>
        /// <value>
        /// The related customer ids.
        /// </value>
        [JsonPropertyName("relatedCustomerIds")]
        public ICollection<string> RelatedCustomerIds { get; set; } = new HashSet<string>();
    }

    /// <summary>
    ///  Represents a customer identifier from an external verification service.
    /// </summary>
    public class CustomerScriptIdentifierDTO
    {
        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        /// <value>
        /// The kind.
        /// </value>
        public string? Kind { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string? Value { get; set; }
    }

    /// <summary>
    /// Represents all messages between a customer and a store
    /// </summary>
    public class CustomerStoreCommunicationDTO
    {
        /// <summary>
        /// Gets or sets the store identifier.
        /// </summary>
        /// <value>
        /// The store identifier.
        /// </value>
        public string? StoreId { get; set; }

        /// <summary>
        /// Gets or sets the name of the store.
        /// </summary>
        /// <value>
        /// The name of the store.
        /// </value>
        public string? StoreName { get; set; }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <value>
        /// The messages.
        /// </value>
        public System.Collections.Generic.IEnumerable<CustomerCommunicationDTO> Messages { get; set; } = new System.Collections.Generic.List<CustomerCommunicationDTO>();
    }

    /// <summary>
    /// Represents a summary of a conversation between a store and customer
    /// </summary>
    public class CustomerStoreCommunicationSummaryDTO
    {
        /// <summary>
        /// Gets or sets the store identifier.
        /// </summary>
        /// <value>
        /// The store identifier.
        /// </value>
        public string? StoreId { get; set; }

        /// <summary>
        /// Gets or sets the name of the store.
        /// </summary>
        /// <value>
        /// The name of the store.
        /// </value>
        public string? StoreName { get; set; }

        /// <summary>
        /// Last message in current store and customer thread
        /// </summary>
        /// <value>
        /// The last message.
        /// </value>
        public CustomerCommunicationDTO? LastMessageInThread { get; set; }
    }

    /// <summary>
    /// Represents a request to delete customer attribute
    /// </summary>
    public class DeleteCustomerAttributeRequestDTO
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string? Name { get; set; }
    }

    /// <summary>
    /// Represents a request to delete customer messages...and the associated thread for the store
    /// </summary>
    public class DeleteCustomerMessagesRequestDTO
    {
        /// <summary>
        /// Gets or sets the store identifier.
        /// </summary>
        /// <value>
        /// The store identifier.
        /// </value>
        public string? StoreId { get; set; }
    }

    /// <summary>
    /// Represents a request to delete a payment method for a customer
    /// </summary>
    public class DeleteCustomerPaymentMethodRequestDTO
    {
        /// <summary>
        /// Gets or sets the customer payment method identifier.
        /// </summary>
        /// <value>
        /// The customer payment method identifier.
        /// </value>
        public string? CustomerPaymentMethodId { get; set; }
    }

    /// <summary>
    /// Defines a request Cross Order endpoint
    /// </summary>
    public record GetCrossOrderRequestDTO
    {
        /// <summary>
        /// Gets or sets the order identifier.
        /// </summary>
        /// <value>
        /// The order identifier.
        /// </value>
        [JsonPropertyName("order_id")]
        public string? OrderId { get; set; } = null;
    }

    /// <summary>
    /// Defines a response to the Cross Order request
    /// </summary>
    public record GetCrossOrderResponseDTO
    {
        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>
        /// The order.
        /// </value>
        [JsonPropertyName("order")]
        public CrossOrderDTO? Order { get; set; } = null;
    }
}
