// Stand-in for ReactiveUI.Fody (not served): the [Reactive] attribute. No Fody weaver runs here, so
// the attribute marks a property and does nothing by itself; a property that must notify raises
// change notification in its own setter (this.RaiseAndSetIfChanged).
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
