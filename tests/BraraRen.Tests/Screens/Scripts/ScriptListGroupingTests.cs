/*
 * Builds a DynamicData pipeline shaped like the script list's. Scripts are grouped by patient, and
 * each group becomes an ObservableGroupedCollection filtered by the current view and sorted by
 * name. The groups are then sorted by patient and bound to a read-only collection. Pushing a new
 * view through the subject refilters every group, and adding to the source updates the matching
 * group in place.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BraraRen.Mobile.Core.Helpers;
using DynamicData;
using DynamicData.Binding;

namespace BraraRen.Tests.Screens.Scripts;

/// <summary>
/// The script list groups scripts per patient with ObservableGroupedCollection: each group
/// shows the scripts of the current mode that are not collapsed, sorted, and an empty group gets
/// no header (IGroupedCollection.Count 0).
/// </summary>
public class ScriptListGroupingTests
{
    private record Script(string Id, string Patient, string Name, bool Archived);

    [Fact]
    public void Scripts_are_grouped_per_patient_and_follow_mode_and_collapse()
    {
        var source = new SourceCache<Script, string>(x => x.Id);
        // Starts in the not-archived mode with no patient collapsed.
        var view = new BehaviorSubject<(bool Archived, string Collapsed)>((false, null));
        // Each view becomes a new predicate: a script shows only if it matches the mode and its
        // patient is not the collapsed one.
        var filter = view.Select(v => new Func<Script, bool>(s => s.Archived == v.Archived && s.Patient != v.Collapsed));

        // The using ends the subscription when the test finishes, and DisposeMany disposes each
        // group collection as it leaves the list.
        using var pipeline = source.Connect()
            .Group(x => x.Patient)
            .Transform(g => new ObservableGroupedCollection<string, Script, string>(g, filter,
                Observable.Return(SortExpressionComparer<Script>.Ascending(x => x.Name))))
            .Sort(SortExpressionComparer<ObservableGroupedCollection<string, Script, string>>.Ascending(x => x.Key))
            .Bind(out ReadOnlyObservableCollection<ObservableGroupedCollection<string, Script, string>> groups)
            .DisposeMany()
            .Subscribe();

        source.AddOrUpdate(new[]
        {
            new Script("1", "Ann", "Zyrtec", false), new Script("2", "Ann", "Asmol", false),
            new Script("3", "Bob", "Lipitor", false), new Script("4", "Bob", "Amoxil", true),
        });

        // Groups come from the source, not from the filter, so Bob's group exists even though only
        // Lipitor is shown in it.
        Assert.Equal(new[] { "Ann", "Bob" }, groups.Select(g => g.Key));
        Assert.Equal(new[] { "Asmol", "Zyrtec" }, groups[0].Select(s => s.Name));
        Assert.Equal(new[] { "Lipitor" }, groups[1].ExposedItems.Select(s => s.Name));

        view.OnNext((false, "Ann"));
        Assert.Equal(0, ((IGroupedCollection<string>)groups[0]).Count);

        view.OnNext((true, null));
        // Both groups stay in place after the mode switch; Ann has no archived script, so her
        // group is empty.
        Assert.Empty(groups[0]);
        Assert.Equal(new[] { "Amoxil" }, groups[1].Select(s => s.Name));

        source.AddOrUpdate(new Script("5", "Bob", "Aspirin", true));
        // Aspirin lands after Amoxil because items are sorted by name ascending.
        Assert.Equal(new[] { "Amoxil", "Aspirin" }, groups[1].Select(s => s.Name));
    }
}
