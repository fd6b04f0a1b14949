/*
 * Checks app starts, PIN unlocking, signing in again, account changes, and links and pushes that
 * arrive before unlock. InstalledPhone signs up once into a temp folder. Each test works on Copy,
 * a separate folder with the same files, so no test's changes reach another test's starting state.
 * Dispose removes the original and every copy by name prefix. Tests that need a server condition
 * change server-state.json through EditServerState before the run that must see it.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace BraraRen.Tests.Jobs;

/// <summary>A phone with the app installed and a customer signed up (PIN 1357); each test starts a copy of it again.</summary>
public sealed class InstalledPhone : IDisposable
{
    /// <summary>
    /// A new GUID makes the folder unique to this fixture, and its name is also the prefix Dispose
    /// uses to find the copies.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "brararen-installed-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// xUnit builds the class fixture before the class's tests run, so the sign-up happens once for
    /// all of them.
    /// </summary>
    public InstalledPhone() => Device.Run(Device.SignUp, _folder);

    public string Copy()
    {
        // Appends "-" and six hex characters of a new GUID, so the copy sits beside the original
        // and shares its name prefix.
        var copy = _folder + "-" + Guid.NewGuid().ToString("N")[..6];
        // Recreates each file's relative path under the copy; only folders that contain files are
        // recreated.
        foreach (var file in Directory.GetFiles(_folder, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(copy, Path.GetRelativePath(_folder, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
        return copy;
    }

    public void Dispose()
    {
        // Matches every temp directory whose name starts with the fixture folder's name, which
        // removes the original and all copies made by Copy.
        foreach (var folder in Directory.GetDirectories(Path.GetTempPath(), Path.GetFileName(_folder) + "*")) Directory.Delete(folder, true);
    }
}

[Collection("device")]
public class SignInTests : IClassFixture<InstalledPhone>
{
    /// <summary>
    /// Prefix of the PIN-entry command; tests append the PIN and a newline.
    /// </summary>
    private const string Unlock = "type Please authenticate to continue ";
    private readonly InstalledPhone _phone;

    public SignInTests(InstalledPhone phone) => _phone = phone;

    /// <summary>Changes the server's state file of a phone's data folder (read when the device starts the server).</summary>
    private static void EditServerState(string data, Action<JsonObject> edit)
    {
        var file = Path.Combine(data, "server-state.json");
        // Starts from an empty object when no state file exists yet, as when no run has used the
        // folder.
        var state = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsObject() : new JsonObject();
        edit(state);
        // Creates the folder so the state can be written before any run has made it.
        Directory.CreateDirectory(data);
        File.WriteAllText(file, state.ToJsonString());
    }

    [Fact]
    public void A_second_start_asks_for_the_PIN_refusing_a_wrong_one()
    {
        // 1111 must leave the PIN page showing; 1357 then opens the dashboard.
        var output = Device.Run(Unlock + "1111\n" + Unlock + "1357\n", _phone.Copy());

        Assert.Contains("> " + Unlock + "1111\n== EnterPinPage", output);
        Assert.Contains("== DashboardPage", Device.LastScreen(output));
    }

    [Fact]
    public void J2_log_out_then_a_returning_customer_signs_in_without_onboarding_again()
    {
        // After logging out, the returning customer only sets a new PIN, 2468, and passes the
        // notifications step.
        var output = Device.Run(Unlock + "1357\ntap More\ntap Log out\ntap Get Started\ntap Continue\n" +
                                "type Please select a PIN to secure your app 2468\ntap Set PIN\ntap Continue\n", _phone.Copy());

        Assert.Contains("> tap Log out\n== FirstLaunchPage", output);
        Assert.Contains("Welcome back", output);
        // Account, details, preference and pharmacy are known: only this phone's PIN and notifications are asked.
        Assert.DoesNotContain("Confirm details", output);
        Assert.DoesNotContain("Creating your account", output);
        Assert.Contains("== DashboardPage", Device.LastScreen(output));
    }

    [Fact]
    public void A_customer_who_signed_in_without_a_password_is_offered_a_passkey()
    {
        var data = Device.NewDataFolder();
        try
        {
            Device.Run("screen\n", data);
            // The first run only captures the screen, so the folder holds server state to edit;
            // the first customer's amr is then set to otp.
            EditServerState(data, s => s["customers"]![0]!["amr"] = "otp");

            var output = Device.Run("tap Get Started\ntap Continue\nwait 1\ntap Continue\n", data);

            Assert.Contains("Use a passkey", output);
            Assert.Contains("Confirm details", Device.LastScreen(output));
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void The_server_demanding_a_newer_version_stops_the_app_at_the_update_page()
    {
        var data = Device.NewDataFolder();
        try
        {
            // No run has used this folder yet, so the mandatory Android version 2.0.0 applies from
            // the very first start.
            EditServerState(data, s => s["appVersions"] = JsonNode.Parse("""{"Android":{"mandatoryVersion":"2.0.0","storeUrl":"https://play.example/app"}}"""));

            // Update now opens the store address in the browser; after back, the app must still be
            // on the update page.
            var output = Device.Run("tap Get Started\nwait 1\ntap Update now\nback\n", data);

            Assert.Contains("[phone opened] browser: https://play.example/app", output);
            Assert.Contains("== MandatoryUpdatePage", Device.LastScreen(output));
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void A_changed_PIN_unlocks_the_next_start_and_the_old_one_does_not()
    {
        var data = _phone.Copy();
        // Changing the PIN asks for the current PIN 1357 again before the new one, 2580.
        var change = Device.Run(Unlock + "1357\ntap More\ntap Security\ntap Change PIN\n" + Unlock + "1357\ntype Pin 2580\ntap Set PIN\n", data);
        Assert.Contains("Your PIN has been updated", Device.LastScreen(change));

        // On the next start the old PIN is refused and the new one unlocks.
        var output = Device.Run(Unlock + "1357\n" + Unlock + "2580\n", data);

        Assert.Contains("> " + Unlock + "1357\n== EnterPinPage", output);
        Assert.Contains("== DashboardPage", Device.LastScreen(output));
    }

    [Fact]
    public void A_cancelled_account_is_gone_when_the_customer_signs_in_again()
    {
        // Cancelling asks for the surname to be typed in; after Ok, Get Started must show
        // onboarding with no returning-customer greeting.
        var output = Device.Run(Unlock + "1357\ntap More\ntap Profile\ntap Cancel Account\ntype \"Once cancelled\" Citizen\ntap Confirm\nwait 2\n" +
                                "answer Ok\ntap Get Started\n", _phone.Copy());

        Assert.Contains("Your account has been cancelled", output);
        var screen = Device.LastScreen(output);
        Assert.Contains("== OnboardingPage", screen);
        Assert.DoesNotContain("Welcome back", screen);
    }

    [Fact]
    public void Links_an_eScript_link_waits_for_the_PIN_and_store_go_codes_link_the_store_directly_and_through_Branch()
    {
        var data = _phone.Copy();
        // The eScript link arrives before unlock; the lookup page must be the first screen after
        // the PIN.
        var output = Device.Run("link https://ausscripts.erx.com.au/2K7QH3R9WX4PL8TZ\n" + Unlock + "1357\n", data);
        Assert.Contains("> " + Unlock + "1357\n== LookupTokenPage", output);
        Assert.Contains("atorvastatin", Device.LastScreen(output));

        // The second start on the same copy opens the store go-code link, confirms with Ok, then
        // opens the promo form of the same code as a query parameter.
        output = Device.Run(Unlock + "1357\nlink https://app-links.example/go/C-SURRY1\nanswer Ok\nlink https://app-links.example/promo?code=C-SURRY1\n", data);
        Assert.Contains("> link https://app-links.example/go/C-SURRY1", output);
        Assert.Contains("You're linked with MelveNor Zalretor Pharmacy Surry Hills.", Device.LastScreen(output));
    }

    [Fact]
    public void Links_a_store_go_code_opened_before_sign_up_skips_choosing_a_pharmacy()
    {
        // On a folder with no sign-up, the go-code link is held through onboarding, which reaches
        // account creation without a pharmacy step.
        var output = Device.Run("link https://app-links.example/go/C-SURRY1\ntap Get Started\ntap Continue\ntype Mobile Number 0412345678\n" +
            "tap I consent to the collection and use of my transactions (including medicines purchased and other health information) as detailed in the Privacy Policy.\n" +
            "tap Continue\ntap No, thanks\ntap Continue\n");

        Assert.Contains("Sign up or sign in to braraRen to access your medications", output);
        Assert.Contains("Creating your account", Device.LastScreen(output));
    }

    [Fact]
    public void Push_a_tap_on_the_PIN_screen_is_followed_after_unlocking_and_a_shown_store_handles_its_own_messages()
    {
        // The medication push is tapped while the PIN screen shows and must open the script list
        // right after unlock; then a message push is tapped, and a second message for the same
        // store arrives while that store's page is open.
        var output = Device.Run("push {\"title\":\"Scripts\",\"body\":\"A script is due\",\"ext.category\":\"medication\"}\ntap A script is due\n" + Unlock + "1357\n" +
                                "push {\"title\":\"New\",\"body\":\"Your pharmacist replied\",\"ext.category\":\"message\",\"ext.store_id\":\"store-newtown\"}\n" +
                                "tap Your pharmacist replied\npush {\"title\":\"Again\",\"body\":\"Second reply\",\"ext.category\":\"message\",\"ext.store_id\":\"store-newtown\"}\n",
            _phone.Copy());

        Assert.Contains("> " + Unlock + "1357\n== ScriptListPage", output);
        var screen = Device.LastScreen(output);
        Assert.Contains("== StoreMessagesPage", screen);
        // With that store's messages page showing, the second push brings up no notification
        // banner.
        Assert.DoesNotContain("[notification]", screen);
    }
}
