using System;
using System.Threading.Tasks;
using BraraRen.Mobile.Core.Screens.Scene.Items.Abstractions;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.RunActivity;

public class RunActivityConfiguration
{
    /// <summary>
    /// ie. if 2sec is configured, then the task MUST return independent of the timer after at least 2 seconds.
    ///     even if completes earlier than that
    /// </summary>
    public TimeSpan MinimumWaitTime { get; set; }

    public Func<Task<object>> Task { get; set; }
}

/// <summary>
/// Never a Back target; ahead-of-time Back steps over it.
/// </summary>
public class RunActivitySceneItem : SceneItem<RunActivityConfiguration>, IHaveCustomResponseTask
{
    public RunActivitySceneItem()
    {
        CanGoBack = false;
        IncludeInBackStack = false;
    }

    /// <summary>
    /// Started before the delay, so the answer arrives after the longer of the two: a 0.5s task
    /// with a 2s minimum answers at 2s. A failure also surfaces only then.
    /// </summary>
    public Func<Task<object>> CustomResponseTask => async () =>
    {
        var t = Config.Task();
        await Task.WhenAll(t, Task.Delay(Config.MinimumWaitTime));

        return await t;
    };
}
