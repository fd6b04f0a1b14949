namespace BraraRen.Mobile.Core.Extensions;

public static class LabelExtensions
{
    /// <summary>
    /// Only labels whose text actually changes fade out and back in, about 200 ms each, and all of
    /// them run in parallel.
    /// </summary>
    public static async Task TransitionChangedLabels(params (Label label, string newText)[] labels)
    {     
        var labelAnimateTasks = new List<Func<Task>>();
        foreach (var (label, text) in labels)
        {
            if(label.Text == text) continue;

            labelAnimateTasks.Add(async () =>
            {
                await label.FadeTo(0, 100);
                label.Text = text;
                await label.FadeTo(1, 100);
            });
        }

        // With no changed labels this completes at once, but First below still throws when no
        // labels are passed in.
        await Task.WhenAll(labelAnimateTasks.Select(x => x()).ToArray());
            
        // bit hacky, but apparently for some reason not invalidating will cause the completion steps in the adjacent page
        // to be incomplete, initially displaying as though they still aren't completed.
        labels.First().label.InvalidateMeasureNonVirtual(Xamarin.Forms.Internals.InvalidationTrigger.SizeRequestChanged);
    }

    /// <summary>
    /// The same for a list of labels and their new texts.
    /// </summary>
    public static Task TransitionChangedLabels(this IEnumerable<(Label label, string newText)> labels) =>
        TransitionChangedLabels(labels.ToArray());
}
