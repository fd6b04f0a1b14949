/*
 * End-to-end checks of the account pages under the More tab. Each test drives the console phone
 * with a script of commands after a fresh sign-up and reads its printed screens. Device.After
 * picks the screen printed after a given command, or after its nth use, and Device.LastScreen the
 * one before quit, tying each assertion to a point in the script. Most tests let Device.Run use a
 * throwaway data folder. The push-notification test passes its own, so it can read the server's
 * saved state afterwards, then removes it.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace BraraRen.Tests.Jobs;

/// <summary>The account side of the More tab and its menu, each run from a new sign-up.</summary>
[Collection("device")]
public class AccountTests
{
    /// <summary>
    /// Prefixes every script with the shared sign-up and a tap on More, so each test starts on the
    /// More page.
    /// </summary>
    private static string More(string commands) => Device.Run(Device.SignUp + "tap More\n" + commands);

    [Fact]
    public void More_menu_rows_open_their_pages_and_show_messages_and_My_Script_List()
    {
        var rows = new[]
        {
            ("Profile", "MyProfilePage"), ("Pharmacy", "MyPharmacyPage"), ("Messages", "MyMessagesPage (modal)"), ("Family Mode", "MyDependantsPage"),
            ("Addresses", "MyAddressPage"), ("Payments", "MyPaymentPage"), ("My Script List (MySL)", "ActiveScriptListHomePage"),
            ("Health Programs", "HealthProgramsHomePage"), ("Bookings", "MyBookingsPage"), ("Purchase History", "MyPurchaseHistoryPage"),
            ("Security", "MySecurityPage"), ("Communications", "MyCommunicationsPage"), ("Notification Centre", "MyNotificationHistoryPage"),
            ("Support", "MySupportPage"),
        };
        // Each row is tapped and then left with back, returning to More before the next tap;
        // Select builds that pair for all fourteen rows.
        var output = More(string.Concat(rows.Select(r => $"tap {r.Item1}\nback\n")));

        // The More screen lists Messages with a count of 1 before any page is opened.
        Assert.Contains("* comments · Messages · 1 · chevron-right", Device.After(output, "tap More"));
        // "== " marks the page heading in the device output; Messages is expected to open as a
        // modal.
        foreach (var (row, page) in rows) Assert.Contains("== " + page, Device.After(output, "tap " + row));
        // After the last back the phone is on the More page again.
        Assert.Contains("== MorePage", Device.LastScreen(output));
    }

    [Fact]
    public void Profile_edits_are_saved_and_shown_when_the_profile_opens_again()
    {
        // A one-second wait comes before Update; opening Profile again shows what was saved.
        var output = More("tap Profile\ntype Given Name Alexis\ntype Mobile Number 0400 111 222\nwait 1\ntap Update\ntap Profile\n");

        // A successful Update returns to the More page.
        Assert.Contains("== MorePage", Device.After(output, "tap Update"));
        Assert.Contains("Entry \"Given Name*\": Alexis", Device.LastScreen(output));
        Assert.Contains("Entry \"Mobile Number*\": 0400 111 222", Device.LastScreen(output));
    }

    [Fact]
    public void An_invalid_mobile_or_name_keeps_the_profile_from_saving()
    {
        // "12" is not a valid mobile and "A" is a one-letter given name, so Update is refused and
        // the page stays open.
        var output = More("tap Profile\ntype Mobile Number 12\ntype Given Name A\nwait 1\ntap Update\ntap chevron-left\ntap Profile\n");

        var refused = Device.After(output, "tap Update");
        Assert.Contains("== MyProfilePage", refused);
        Assert.Contains("Mobile should be an Australian mobile number", refused);
        Assert.Contains("Given name should contain at least two characters", refused);
        // After leaving with chevron-left and reopening, the given name ends at the earlier value,
        // so the one-letter name was not saved.
        Assert.Contains("Entry \"Given Name*\": Alex\n", Device.LastScreen(output));
    }

    [Theory]
    [InlineData("Change Sign-in Email", "Change Email Address")]
    [InlineData("Change Password", "Change Password")]
    public void A_change_of_sign_in_email_or_password_is_requested_after_confirming(string link, string title)
    {
        // Each link raises a confirmation alert; answer Ok accepts it.
        var output = More($"tap Profile\ntap {link}\nanswer Ok\n");

        // The alert title comes from the InlineData, and the body names the account's sign-in
        // email.
        Assert.Contains($"-- Alert: {title} --\nA message will be sent to alex.citizen@example.com", Device.After(output, "tap " + link));
        Assert.Contains("-- Alert: Success! --\nCheck your email for instructions", Device.LastScreen(output));
    }

    [Fact]
    public void An_address_found_by_search_is_added_then_edited_and_removed()
    {
        // Searches an address, picks a suggestion and adds it as Work with a unit. It then makes
        // Work primary and removes Home after a Yes confirmation.
        var output = More("tap Addresses\ntap Add address\ntype Address Illawarra\ntap 8 Illawarra Road\ntype Location Name Work\n" +
                          "type Unit/Apartment # 3\ntap Add address\ntap Work\ntap Set as Primary Address\ntap Update address\n" +
                          "tap Home\ntap Remove address\nanswer Yes\n");

        Assert.Contains("* 8 Illawarra Road, Marrickville NSW 2204", Device.After(output, "type Address Illawarra"));
        // Right after typing the search, before a suggestion is chosen, no Save Address is shown.
        Assert.DoesNotContain("Save Address", Device.After(output, "type Address Illawarra"));
        // The second Add address tap is the one that saves, so nth 2 selects the list printed
        // after it.
        Assert.Contains("* Work · 3 8 Illawarra Road", Device.After(output, "tap Add address", 2));
        Assert.Contains("[Remove address]", Device.After(output, "tap Work"));
        Assert.Contains("* Home · 12 Wilson Street", Device.After(output, "tap Update address"));
        Assert.Contains("* Work · PRIMARY · 3 8 Illawarra Road", Device.After(output, "tap Update address"));
        // Once the removal is confirmed, Home is gone and Work stays primary.
        Assert.DoesNotContain("Home", Device.LastScreen(output));
        Assert.Contains("* Work · PRIMARY", Device.LastScreen(output));
    }

    [Fact]
    public void A_dependant_is_renamed_then_removed()
    {
        // Renames the dependant, selects it again under the new name, removes it after confirming,
        // then reopens Family Mode.
        var output = More("tap Family Mode\ntap Sam Citizen\ntype Given Name Samuel\nwait 1\ntap Update\ntap Samuel Citizen\ntap Remove\nanswer Remove\nback\ntap Family Mode\n");

        Assert.Contains("* Samuel Citizen · chevron-right", Device.After(output, "tap Update"));
        Assert.Contains("== MyDependantsPage", Device.LastScreen(output));
        // The family name no longer appears on the reopened list, so the dependant is gone.
        Assert.DoesNotContain("Citizen", Device.LastScreen(output));
    }

    [Fact]
    public void A_card_is_made_primary_and_another_removed()
    {
        // The 4444 card is opened and left once, then opened again and made primary; then the 4242
        // card is opened and removed.
        var output = More("tap Payments\ntap 4444\nback\ntap 4444\ntap Set this as your primary payment method\ntap 4242\ntap Remove this payment method\nback\ntap Payments\n");

        // At first the 4242 visa is the primary card.
        Assert.Contains("* cc-visa · **** **** **** 4242 · PRIMARY · cog · 08/29", Device.After(output, "tap Payments"));
        // Primary moves to the 4444 card after the set action.
        Assert.Contains("* cc-mastercard · **** **** **** 4444 · PRIMARY · cog · 11/27", Device.After(output, "tap Set this as your primary payment method"));
        Assert.DoesNotContain("4242", Device.LastScreen(output));
        Assert.Contains("4444 · PRIMARY", Device.LastScreen(output));
    }

    [Fact]
    public void Push_notifications_turn_off_after_confirming_and_on_again_registering_the_token()
    {
        // A data folder of its own outlives Run, so the server state file can be read after the
        // phone quits; finally deletes it.
        var data = Device.NewDataFolder();
        try
        {
            var output = Device.Run(Device.SignUp + "tap More\ntap Communications\ntap Push Notifications\nanswer Yes\nback\ntap Communications\ntap Push Notifications\n", data);

            // Push notifications start on after sign-up.
            Assert.Contains("Switch \"Push Notifications\": on", Device.After(output, "tap Communications"));
            Assert.Contains("-- Alert: Disable Push Notifications? --", Device.After(output, "tap Push Notifications"));
            Assert.Contains("Switch \"Push Notifications\": off", Device.After(output, "answer Yes"));
            // The second visit to Communications still shows off, so the setting outlived the
            // page; the final tap turns it back on.
            Assert.Contains("Switch \"Push Notifications\": off", Device.After(output, "tap Communications", 2));
            Assert.Contains("Switch \"Push Notifications\": on", Device.LastScreen(output));
            var state = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "server-state.json")))!;
            // The first customer in the saved server state has exactly one push token after the
            // switch comes back on.
            Assert.Single(state["customers"]![0]!["pushTokens"]!.AsObject());
        }
        finally
        {
            if (Directory.Exists(data)) Directory.Delete(data, true);
        }
    }

    [Fact]
    public void The_notification_centre_lists_past_notifications()
    {
        var output = More("tap Notification Centre\n");

        // The notification centre lists the welcome message from the chosen pharmacy.
        Assert.Contains("MelveNor Zalretor Pharmacy Newtown · Welcome! Message us here any time.", Device.LastScreen(output));
    }

    [Fact]
    public void Support_calls_mails_and_opens_the_legal_pages()
    {
        var output = More("tap Support\ntap Call Us\ntap Email\ntap FAQs\ntap Terms of Use\ntap Collection Statement\n");

        // The support page shows the app's version line.
        Assert.Contains("\nbraraRen v", Device.After(output, "tap Support"));
        // Phone, mail and browser actions print as "[phone opened]" lines, so each is checked
        // anywhere in the output.
        Assert.Contains("[phone opened] phone: 1800000000", output);
        Assert.Contains("[phone opened] email: customersupport@pharmacy.example (subject: braraRen Mobile Support Request", output);
        Assert.Contains("[phone opened] browser: https://pharmacy.example/help#faqs", output);
        Assert.Contains("[phone opened] browser: https://pharmacy.example/legal/terms", output);
        Assert.Contains("[phone opened] browser: https://pharmacy.example/legal/privacy", output);
    }
}
