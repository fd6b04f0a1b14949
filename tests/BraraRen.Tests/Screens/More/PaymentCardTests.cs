/*
 * Checks the card extension methods: picking the issuer from a masked number's leading digits, and
 * showing a saved card's last four digits and its expiry as MM/YY.
 */
using BraraRen.DTO.Payment;
using BraraRen.Mobile.Core.Screens.More.Payment;

namespace BraraRen.Tests.Screens.More;

public class PaymentCardTests
{
    /// <summary>
    /// Inputs that are too short, not digits or blank, and the 601111 prefix, are all expected to
    /// fall back to "UNK".
    /// </summary>
    [Theory]
    [InlineData("424242******4242", "Visa")]
    [InlineData("555555******4444", "MasterCard")]
    [InlineData("222300******0010", "MasterCard")]
    [InlineData("378282*****0005", "Amex")]
    [InlineData("341111*****1111", "Amex")]
    [InlineData("305693****5904", "DC")]
    [InlineData("601111******1117", "UNK")]
    [InlineData("3", "UNK")]
    [InlineData("••••", "UNK")]
    [InlineData(" ", "UNK")]
    public void The_issuer_follows_the_card_number_s_leading_digits(string number, string issuer) =>
        Assert.Equal(issuer, number.CardIssuer());

    [Fact]
    public void A_saved_card_shows_its_last_four_digits_and_its_expiry_as_MM_YY()
    {
        var card = new CustomerPaymentMethodDTO { Data = new CustomerPaymentMethodDataDTO { CardNumber = "555555******4444", CardExpiry = "1127" } };

        // "1127" splits into month "11" and year "27"; a payment method with no data shows empty
        // strings for both.
        Assert.Equal(("**** **** **** 4444", "11/27"), (card.CardNumberDisplay(), card.ExpiryDisplay()));
        Assert.Equal(("", ""), (new CustomerPaymentMethodDTO().CardNumberDisplay(), new CustomerPaymentMethodDTO().ExpiryDisplay()));
    }
}
