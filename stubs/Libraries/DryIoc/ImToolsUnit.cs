// Stand-in for DryIoc (the IoC container, v4 API): the real DryIoc assembly carries the ImTools
// namespace with it. Its ImTools types come here from the ImTools 4.0.0 source package, which no
// longer has Unit; the app calls Unit.unit, so it is declared here.
using System;

namespace ImTools
{
    /// <summary>The type with a single value, for functions that return nothing.</summary>
    public struct Unit : IEquatable<Unit>
    {
        public static readonly Unit unit = new Unit();

        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "(unit)";
    }
}
