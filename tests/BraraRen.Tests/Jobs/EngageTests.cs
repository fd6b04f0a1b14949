/*
 * Drives the engagement features through scripted device runs, each beginning with Device.SignUp,
 * and checks the text that Device returns. Most tests send one command script to Device.Run. They
 * then cut the transcript at a chosen command with Device.After, or take the final screen with
 * Device.LastScreen. The two rewards tests share the LinkRewards prefix. The message test posts a
 * server action from the onLine callback while the run is going. The what's-new test starts the
 * app twice on one data folder, so the second start sees the state the first one left.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace BraraRen.Tests.Jobs;

/// <summary>The engagement side on the device: dashboard, messages, rewards and offers, health programs, bookings, what's new.</summary>
[Collection("device")]
public class EngageTests
{
    /// <summary>
    /// Links card R12345678 and enters code 246810; the rewards assertions below rely on that card
    /// number.
    /// </summary>
    private const string LinkRewards = "tap Link Rewards\ntype \"Please enter your card number\" R12345678\ntap Link my Rewards\n" +
                                       "type \"For your security\" 246810\ntap Verify Code\n";

    [Fact]
    public void The_dashboard_shows_its_sections_and_runs_their_actions()
    {
        // A back follows each tap that opens an app page, returning to the dashboard before the
        // next tap; the flu image opens the phone's browser instead, so the next tap comes
        // straight after it.
        var output = Device.Run(Device.SignUp + "tap image flu-vaccination.png\ntap image healthy-weight.png\nback\ntap \uF4B6\nback\ntap Are 300 BONUS points\n");

        // The screen after the onboarding arrow is the dashboard, checked for every section at
        // once.
        var dashboard = Device.After(output, "tap arrow-right");
        foreach (var shown in new[] { "Hi Alex", "Link Rewards", "Are 300 BONUS points waiting for you?", "Order new scripts", "My upcoming bookings",
                     "Medication review", "My health programs", "Healthy weight program", "On sale now", "[image flu-vaccination.png]" })
            Assert.Contains(shown, dashboard);
        // The booking address is built from Device.ServerUrl because the link points at the test
        // server's bookings path.
        Assert.Contains("[phone opened] browser: " + Device.ServerUrl + "/bookings", Device.After(output, "tap image flu-vaccination.png"));
        Assert.Contains("== HealthProgramsHomePage ==", Device.After(output, "tap image healthy-weight.png"));
        Assert.Contains("== MyMessagesPage (modal) ==", Device.After(output, "tap \uF4B6"));
        // The unverified-rewards offer leads to the rewards page.
        Assert.Contains("== MyRewardsPage ==", Device.LastScreen(output));
    }

    [Fact]
    public void After_an_order_the_feedback_request_shows_once_and_ends_when_sent()
    {
        // Places a one-item order with the default checkout choices; wait 2 gives the feedback
        // request time to appear, then Not Really leads to the written-feedback prompt that Submit
        // sends.
        var output = Device.Run(Device.SignUp + "tap Add to order\ntap myOrder\ntap Checkout\ntap Continue\ntap Continue\ntap Continue\ntap Place Order\n" +
                                "answer Done\ntap Done\nwait 2\ntap Not Really\ntap Yes sure\ntype \"Tell us about your experience\" Collect was slow\ntap Submit\n");

        var asked = Device.After(output, "wait 2");
        Assert.Contains("Did we manage your last order well?", asked);
        // Splitting on the dialog marker and dropping the first piece leaves one piece per dialog:
        // text with one marker splits into two pieces and keeps one, while a repeated request
        // would keep two and fail Assert.Single.
        Assert.Single(asked.Split("-- dialog --")[1..]);
        // The request recaps the order: one item at $4.99.
        Assert.Contains("1 item · $4.99", asked);
        // Once the feedback is submitted, no dialog remains on the final screen.
        Assert.DoesNotContain("-- dialog --", Device.LastScreen(output));
    }

    [Fact]
    public void A_message_to_the_pharmacy_is_sent_and_its_reply_shows()
    {
        const string reply = "Yes, it is ready to collect.";
        var output = Device.Run(Device.SignUp + "tap More\ntap Messages\ntap MelveNor Zalretor Pharmacy Newtown\n" +
                                "type Type your message... Is my order ready?\ntap Send\nwait 3\n" +
                                "push {\"title\":\"Pharmacy Newtown\",\"body\":\"" + reply + "\",\"ext.category\":\"message\",\"ext.store_id\":\"store-newtown\"}\nwait 1\n",
            onLine: line =>
            {
                // The pharmacy answers while the phone waits; its push arrives next.
                if (line != "> wait 3") return;
                // Acts only when the echoed wait 3 line arrives, asking the server's debug
                // endpoint for a store message with the same text the push carries; .Result blocks
                // until the server answers, and EnsureSuccessStatusCode turns a failed status into
                // an exception that fails the test.
                var body = "{\"actionIdentifier\":\"pharmacy-message\",\"parameters\":[{\"name\":\"store_id\",\"value\":\"store-newtown\"},{\"name\":\"content\",\"value\":\"" + reply + "\"}]}";
                using var http = new HttpClient();
                http.PostAsync(Device.ServerUrl + "/invoke-debug-action", new StringContent(body, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
            });

        var thread = Device.LastScreen(output);
        Assert.Contains("== StoreMessagesPage (modal) ==", thread);
        Assert.Contains("Welcome! Message us here any time.", thread);
        Assert.Contains("You · ", thread);
        Assert.Contains("Is my order ready?", thread);
        // Slicing from the customer's question checks that the store's sender line comes after it;
        // the Contains just above guarantees IndexOf finds the question, so the slice never starts
        // at -1.
        Assert.Contains("MelveNor Zalretor Pharmacy Newtown · ", thread[thread.IndexOf("Is my order ready?", StringComparison.Ordinal)..]);
        Assert.Contains(reply, thread);
    }

    [Fact]
    public void A_rewards_number_is_linked_verified_and_an_offer_activated()
    {
        // Opens the offer and activates it, then two backs return to the dashboard.
        var output = Device.Run(Device.SignUp + LinkRewards + "tap Double points on vitamins\ntap Activate\nback\nback\n");

        Assert.Contains("Verify your Rewards account\nR12345678", Device.After(output, "tap Link my Rewards"));
        var verified = Device.After(output, "tap Verify Code");
        Assert.Contains("1,250.00 pts", verified);
        // The activated-offers counter reads 0 right after verification and 1 after Activate.
        Assert.Contains("[Activated (0)]", verified);
        Assert.Contains("[Activated (1)]", Device.After(output, "tap Activate"));
        // Back on the dashboard: the balance and the activated offer.
        var dashboard = Device.LastScreen(output);
        // The dashboard shows the balance without the decimals the rewards page uses (1,250.00).
        Assert.Contains("1,250 pts", dashboard);
        Assert.Contains("Double points on vitamins", dashboard);
    }

    [Fact]
    public void The_rewards_card_leads_to_settings_and_to_a_change_of_number()
    {
        var output = Device.Run(Device.SignUp + LinkRewards + "tap image card.png\ntap Rewards Settings\nback\ntap image card.png\ntap Change Rewards Card\n" +
                                "type \"Please enter your card number\" S87654321\ntap Change Rewards Number\n");

        Assert.Contains("*R12345678*", Device.After(output, "tap image card.png"));
        Assert.Contains("Add to Stocard", Device.After(output, "tap Rewards Settings"));
        var changed = Device.LastScreen(output);
        Assert.Contains("[toast] Your rewards number has been changed successfully!", changed);
        Assert.Contains("Verify your Rewards account\nS87654321", changed);
    }

    [Fact]
    public void Joining_the_weight_program_records_measurements_and_opens_its_dashboard()
    {
        // The invitation is tapped twice before joining; the two type commands with an empty label
        // enter weight 92.5 and waist 98 in turn, and wait 5 lets the program dashboard open
        // before a new weight of 91 is logged.
        var output = Device.Run(Device.SignUp + "tap View invitation\ntap View invitation\ntap Join program\ntap Next\ntap Next\n" +
                                "type \"\" 92.5\ntap Next\ntype \"\" 98\ntap Next\nwait 5\ntap Log measurement\ntype Weight (kg) 91\ntap Log measurements\n" +
                                "tap My measurements\ntap Waist\nback\ntap Continue\n");

        Assert.Contains("== WeightHealthProgramInvitationPage (modal) ==", output);
        var program = Device.After(output, "wait 5");
        Assert.Contains("== FadingHealthProgramDashboardPage ==", program);
        Assert.Contains("92.5 kg", program);
        Assert.Contains("98 cm", program);
        Assert.Contains("91 kg", Device.After(output, "tap Log measurements"));
        Assert.Contains("My Waist", Device.After(output, "tap Waist"));
        Assert.Contains("How the program works", Device.LastScreen(output));
    }

    [Fact]
    public void Bookings_list_the_upcoming_one_and_a_new_booking_opens_the_booking_site()
    {
        var output = Device.Run(Device.SignUp + "tap More\ntap Bookings\ntap Make a new booking\n");

        Assert.Contains("Medication review", Device.After(output, "tap Bookings"));
        Assert.Contains("[phone opened] browser: " + Device.ServerUrl + "/bookings", Device.LastScreen(output));
    }

    [Fact]
    public void Whats_new_shows_once_after_onboarding()
    {
        // Both runs use this one folder so the second start finds the first run's state; finally
        // removes it whether or not an assert fails.
        var data = Device.NewDataFolder();
        try
        {
            var first = Device.Run(Device.SignUp, data);
            Assert.Contains("== WhatsNewPage (modal) ==\n[close]\nWhat's New\nMy Script List\nSee all your eScripts in one place.", first);
            Assert.Contains("== DashboardPage", Device.After(first, "tap arrow-right"));

            // The second start only unlocks with the sign-up PIN and must reach the dashboard
            // without the what's-new modal.
            var second = Device.Run("type Please authenticate to continue 1357\n", data);
            Assert.DoesNotContain("WhatsNewPage", second);
            Assert.Contains("== DashboardPage", Device.LastScreen(second));
        }
        finally
        {
            if (Directory.Exists(data)) Directory.Delete(data, true);
        }
    }
}
