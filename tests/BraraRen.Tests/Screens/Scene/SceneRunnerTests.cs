/*
 * Runs SceneRunnerViewModel in AheadOfTime mode over a fixed list of SceneItemBase items. Each
 * answer or direction is fed through the current item's SetResponse. Progress is checked by
 * polling CurrentItem until it is the expected item, and the tests cover how Back and Skip treat
 * item conditions and validation.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Scene;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;
using BraraRen.Mobile.Core.Screens.Scene.Models;
using Prism.Navigation;
using Serilog;

namespace BraraRen.Tests.Screens.Scene;

/// <summary>Back and Skip in a run over a fixed list of items.</summary>
public class SceneRunnerTests
{
    private static async Task<SceneRunnerViewModel> Run(params SceneItemBase[] items)
    {
        var runner = new SceneRunnerViewModel(
            new Lazy<ILogger>(() => Serilog.Core.Logger.None),
            new Lazy<INavigationService>(() => Fake<INavigationService>.Create().Object))
        { Mode = SceneRunnerMode.AheadOfTime, Items = items.ToList() };
        // Run is not awaited, so the run goes on in the background. The helper returns once the
        // first item is shown.
        _ = runner.Run();
        await Shown(runner, items[0]);
        return runner;
    }

    private static async Task Answer(SceneRunnerViewModel runner, SceneItemBase item, object answer, SceneItemBase next)
    {
        await item.SetResponse!(answer);
        await Shown(runner, next);
    }

    private static async Task Shown(SceneRunnerViewModel runner, SceneItemBase item)
    {
        await Until(() => runner.CurrentItem == item);
        Assert.Same(item, runner.CurrentItem);
    }

    /// <summary>
    /// Until polls every 10 ms for up to 2 seconds and never fails by itself. If the wait times
    /// out, the Assert.Same in Shown reports the wrong item.
    /// </summary>
    private static async Task Until(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed < TimeSpan.FromSeconds(2))
            await Task.Delay(10);
    }

    [Fact]
    public async Task Back_steps_over_an_earlier_item_whose_condition_no_longer_holds()
    {
        var asked = true;
        var first = new SceneItemBase { Identifier = "first" };
        var second = new SceneItemBase { Identifier = "second", Condition = () => Task.FromResult(asked) };
        var third = new SceneItemBase { Identifier = "third" };
        var runner = await Run(first, second, third);
        await Answer(runner, first, "a", second);
        await Answer(runner, second, "b", third);
        // The condition on second turns false only after it has been answered. Back from third is
        // then expected to land on first.
        asked = false;

        await third.SetResponse!(SceneRunnerDirectionInput.Back);

        await Shown(runner, first);
    }

    /// <summary>
    /// Back is expected to return to index 0, and Skip to move on to index 2.
    /// </summary>
    [Theory]
    [InlineData(SceneRunnerDirectionInput.Back, 0)]
    [InlineData(SceneRunnerDirectionInput.Skip, 2)]
    public async Task Back_and_skip_leave_an_item_whose_answer_does_not_validate(SceneRunnerDirectionInput direction, int shown)
    {
        var items = new[] { new SceneItemBase(), new SceneItemBase { Validate = () => Task.FromResult(false) }, new SceneItemBase() };
        var runner = await Run(items);
        await Answer(runner, items[0], "a", items[1]);
        var first = items[1].SetResponse!;
        await first("not valid");
        // The test takes a new SetResponse on the second item as the sign that the runner has
        // handled the rejected answer and is ready for the next input.
        await Until(() => items[1].SetResponse != first);

        await items[1].SetResponse!(direction);

        await Shown(runner, items[shown]);
    }
}
