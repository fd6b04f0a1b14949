using System;

namespace BraraRen.DTO.Payment;

/// <summary>
/// A payment method - generally this will be a credit/debit card, contains details for an Ingenico card
/// </summary>
public class CustomerPaymentMethodDTO
{
    /// <summary>
    /// Identifier of this CustomerPaymentMethod
    /// </summary>
    public string CustomerPaymentMethodId { get; set; }

    /// <summary>
    /// Data structure containing details about this card
    /// </summary>
    public CustomerPaymentMethodDataDTO Data { get; set; }

    /// <summary>
    /// The date/time this PaymentMethod was disabled
    /// </summary>
    public DateTimeOffset? DisabledAt { get; set; }

    /// <summary>
    /// Type of payment gateway this object is related to, currently only Ingenico is supported - i.e. "Ingenico"
    /// </summary>
    public string PaymentGateway { get; set; }

    /// <summary>
    /// The id/token for this saved card on the gateway - for ingenico this is the "CardToken"
    /// </summary>
    public string PaymentGatewayIdentifier { get; set; }

    /// <summary>
    /// Is this card marked as "primary"
    /// </summary>
    public bool Primary { get; set; }
}
