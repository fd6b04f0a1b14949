/*
 * Exercises the prescription features: the grouped script list, reminders, archiving, eScript
 * tokens typed in or opened from links, paper-script photos, My Script List activation and NDSS
 * items. Each test runs a command script after Device.SignUp, either directly or through Screen,
 * which keeps only the final screen. Tests that need two app starts give both runs one folder from
 * Device.NewDataFolder and delete it in finally. The MyMeds prefix opens the medications tab and
 * waits for its list before later taps.
 */
using System;
using System.IO;

namespace BraraRen.Tests.Jobs;

/// <summary>The prescription side, each run from a new sign-up.</summary>
[Collection("device")]
public class ScriptsTests
{
    // The script list fills half a second after the tab shows.
    private const string MyMeds = "tap myMeds\nwait 1\n";

    /// <summary>
    /// Keeps only the final screen, for tests whose checks are all on the end state.
    /// </summary>
    private static string Screen(string commands) => Device.LastScreen(Device.Run(Device.SignUp + commands));

    [Fact]
    public void The_tab_host_shows_each_of_its_five_tabs()
    {
        // The last tap returns to the first tab, which is the one marked with an asterisk in the
        // tab line.
        var output = Device.Run(Device.SignUp + "tap myMeds\ntap Shopping\ntap myOrder\ntap More\ntap braraRen\n");

        foreach (var page in new[] { "ScriptListPage: myMeds", "TopLevelProductSearchPage: Shopping", "MyOrderPage: myOrder", "MorePage: More" })
            Assert.Contains("== " + page, output);
        Assert.Contains("Tabs: braraRen* | myMeds | Shopping | myOrder | More", Device.LastScreen(output));
    }

    [Fact]
    public void A_reminder_set_on_a_script_shows_when_the_script_opens_again()
    {
        // The waits around the back let the reminder save and the list reload before the same
        // script opens again.
        var screen = Screen(MyMeds + "tap Metformin 500mg tablets\ntap Preferences\ntap When repeats are low\nwait 1\nback\nwait 1\ntap Metformin 500mg tablets\n");

        Assert.Contains("== ScriptGroupDetailPage", screen);
        Assert.Contains("Reminder\nUpdate\nWhen repeats are low", screen);
    }

    [Fact]
    public void The_list_groups_scripts_by_person_a_tap_collapses_a_person_and_archiving_moves_a_script_to_archived()
    {
        // Alex's header is tapped twice, collapsing and then expanding the group, before a script
        // is archived and the confirmation is answered with Yes.
        var output = Device.Run(Device.SignUp + MyMeds + "tap Alex Citizen\ntap Alex Citizen\n" +
                                "tap Atorvastatin 20mg tablets\ntap Archive script\nanswer Yes\nwait 1\ntap Archived\n");

        // A person's header line (ending in an icon glyph), then that person's scripts; tapping it collapses them.
        Assert.Matches(@"\* Alex Citizen ·.*\n\* 5 · rpts · Atorvastatin 20mg tablets.*\n\* 3 · rpts · Metformin", output);
        Assert.Matches(@"\* Sam Citizen ·.*\n\* 0 · rpts · Cetirizine oral liquid 1mg/mL", output);
        // The slice runs from the first header tap to the script tap; in it Alex's header is
        // followed directly by Sam's, which shows Alex's scripts were hidden.
        var collapsed = output[output.IndexOf("> tap Alex Citizen", StringComparison.Ordinal)..output.IndexOf("> tap Atorvastatin", StringComparison.Ordinal)];
        Assert.Matches(@"\* Alex Citizen ·.*\n\* Sam Citizen", collapsed);
        // The Archived view holds the archived Atorvastatin but not Metformin, which is still
        // active.
        var archived = Device.LastScreen(output);
        Assert.Contains("Atorvastatin 20mg tablets", archived);
        Assert.DoesNotContain("Metformin", archived);
    }

    [Fact]
    public void On_a_development_build_Quick_Actions_offers_the_debug_actions_with_the_gesture_and_a_server_action_reaches_the_app()
    {
        var data = Device.NewDataFolder();
        try
        {
            // The first run signs up; the second starts the same development build again from the
            // saved state.
            Device.Run(Device.SignUp, data, developmentBuild: true);
            // Reaches MedicationsListPage through the header logo's page list, and there Quick
            // Actions gives the debug sheet; wait 4 lets the chosen server message arrive before
            // Quick Actions is opened again, then a fresh unlock leads to More.
            var output = Device.Run("tap image logo-navheader-lg.png\ntap Go to\ntap MedicationsListPage\nwait 1\ntap Quick Actions...\nanswer Pharmacy sends a message\nwait 4\n" +
                                    "tap Quick Actions...\nback\nback\ntype Please authenticate to continue 1357\nwait 2\ntap More\n", data, developmentBuild: true);

            Assert.Contains("-- Action sheet: debug actions --\n[Pharmacy sends a message]", Device.After(output, "tap Quick Actions..."));
            // The second opening of Quick Actions shows the ordinary add-script choices, not the
            // debug sheet.
            Assert.Contains("What do you want to do?\nAdd ePrescription\nAdd all due at Pharmacy Newtown", Device.After(output, "tap Quick Actions...", 2));
            // After the server's message, More shows a count of 2 beside Messages.
            Assert.Contains("Messages · 2", Device.LastScreen(output));
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void A_typed_eScript_token_is_added_to_the_dependants_list()
    {
        // The first token is refused as already dispensed and chevron-left leaves it; the second
        // is added for SAM CITIZEN.
        var output = Device.Run(Device.SignUp + MyMeds + "tap Add scripts\ntap Add eScript\ntype Type or paste your 14-18 character token 4N9SK5T1ZA6RN0VB\ntap Lookup\ntap chevron-left\n" +
                                "tap Add scripts\ntap Add eScript\ntype Type or paste your 14-18 character token 3M8RJ4S0YZ5QM9UA\ntap Lookup\ntap Add to medication list\ntap SAM CITIZEN\ntap Continue\nwait 1\n");
        var screen = Device.LastScreen(output);

        Assert.Contains("This eScript has already been dispensed.", Device.After(output, "tap Lookup"));
        // The new script sits under Sam's header with 1 repeat and the eScript marker.
        Assert.Matches(@"\* Sam Citizen ·.*\n\* 1 · rpts · Amoxicillin 500mg capsules · qrcode · eScript", screen);
    }

    [Fact]
    public void An_eScript_link_opens_the_token_and_adds_it()
    {
        // Opens the token from a link, adds it for Alex, then shows myMeds so the final screen is
        // the list the script joined.
        var output = Device.Run(Device.SignUp + "link https://ausscripts.erx.com.au/scripts/5P0TL6U2AB7SO1WC\nwait 1\n" +
                                "tap Add to medication list\ntap ALEX CITIZEN\ntap Continue\n" + MyMeds);

        Assert.Contains("Perindopril 5mg tablets tablet 5 mg 30", output);
        Assert.Contains("* 2 · rpts · Perindopril 5mg tablets · qrcode · eScript", Device.LastScreen(output));
    }

    [Fact]
    public void A_link_opened_on_the_PIN_screen_shows_its_token_once_unlocked()
    {
        var data = Device.NewDataFolder();
        try
        {
            Device.Run(Device.SignUp, data);
            // The link is opened on the second start, while the PIN screen is up; wait 2 gives the
            // lookup page time to appear after unlock.
            var screen = Device.LastScreen(Device.Run("link https://ausscripts.erx.com.au/scripts/5P0TL6U2AB7SO1WC\nwait 1\n" +
                                                      "type Please authenticate to continue 1357\nwait 2\n", data));

            Assert.Contains("== LookupTokenPage ==", screen);
            Assert.Contains("Perindopril 5mg tablets tablet 5 mg 30", screen);
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    [Fact]
    public void A_photo_of_a_paper_script_goes_into_the_order()
    {
        // A uniquely named temp file holds fixed image bytes for the photo command; finally
        // deletes it.
        var photo = Path.Combine(Path.GetTempPath(), $"script-{Guid.NewGuid():N}.png");
        File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGM4ceIEAAS0AlkWLoFAAAAAAElFTkSuQmCC"));
        try
        {
            var screen = Screen(MyMeds + $"tap Add scripts\ntap Add paper script (image)\nphoto {photo}\ntap Take photo\nwait 1\n");

            // The photo ends up in the order as a single paper-script item.
            Assert.Contains("== MyOrderPage", screen);
            Assert.Contains("* Paper script", screen);
            Assert.Contains("1 item", screen);
        }
        finally
        {
            File.Delete(photo);
        }
    }

    [Fact]
    public void An_activation_code_links_My_Script_List_and_its_scripts_show_in_myMeds()
    {
        // Connect is tried twice: with date of birth 1985-04-13 it raises the alert checked below;
        // with 1985-04-12 it links the list, and myMeds then shows its script.
        var output = Device.Run(Device.SignUp + "tap More\ntap My Script List (MySL)\ntap Alex Citizen\nwait 1\ntap I have a code for Alex\ntap Next\n" +
                                "type Given Name Alex\ntype Surname Citizen\ntype ABC-123 or ABC-1234 ABC-1234\ntype Date of Birth -\ntype Date 1985-04-13\nanswer OK\nwait 1\ntap Connect\nwait 1\nanswer OK\n" +
                                "type Date of Birth -\ntype Date 1985-04-12\nanswer OK\nwait 1\ntap Connect\nwait 1\ntap OK\ntap myMeds\nwait 1\n");

        Assert.Contains("-- Alert: Unable to connect to My Script List --", Device.After(output, "tap Connect"));
        Assert.Contains("* Alex Citizen · Manage", output);
        Assert.Contains("* 2 · rpts · Perindopril 5mg tablets · qrcode · eScript", Device.LastScreen(output));
    }

    [Fact]
    public void A_wrong_activation_code_is_refused()
    {
        // Follows the same path as the linking test, but with code XYZ-9999 and no date of birth
        // entered; Connect must fail.
        var screen = Screen("tap More\ntap My Script List (MySL)\ntap Alex Citizen\nwait 1\ntap I have a code for Alex\ntap Next\n" +
                            "type Given Name Alex\ntype Surname Citizen\ntype ABC-123 or ABC-1234 XYZ-9999\nwait 1\ntap Connect\nwait 1\n");

        Assert.Contains("-- Alert: Unable to connect to My Script List --", screen);
    }

    [Fact]
    public void With_an_NDSS_number_a_product_is_added_to_the_NDSS_list()
    {
        // Opens NDSS Number and backs out once before entering the number; after consent, Continue
        // and Ok, the NDSS view in myMeds searches for test strips and adds a product to the list.
        var screen = Screen("tap More\ntap Profile\nwait 1\ntap NDSS Number\nback\ntap NDSS Number\ntype Alex Citizen 1234567\n" +
                            "tap I consent to my Pharmacy using my NDSS registration number to process orders containing NDSS subsidised products.\n" +
                            "tap Continue\nwait 1\nanswer Ok\n" + MyMeds + "tap NDSS\ntap plus\nwait 1\ntype Search in Diabetes care strips\nwait 1\n" +
                            "tap View\nwait 1\ntap Manage NDSS Items\ntap Add product to my list\nwait 1\nback\ntap close\nwait 1\n");

        // The list header is followed directly by the added product.
        Assert.Contains("* My NDSS items · [plus]\n* Blood glucose test strips 50", screen);
    }
}
