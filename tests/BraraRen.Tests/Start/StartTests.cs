/*
 * Starts a fresh install on the device harness and checks that the first launch page shows Get
 * Started.
 */
using BraraRen.Tests.Jobs;

namespace BraraRen.Tests.Start;

[Collection("device")]
public class StartTests
{
    [Fact]
    public void A_new_install_opens_on_the_first_launch_page()
    {
        var screen = Device.Run("screen\n");

        Assert.Contains("== FirstLaunchPage", screen);
        Assert.Contains("[Get Started]", screen);
    }
}
