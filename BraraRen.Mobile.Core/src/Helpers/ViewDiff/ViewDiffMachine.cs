using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace BraraRen.Mobile.Core.Helpers.ViewDiff
{
    /// <summary>
    /// Works out what a view looks like before and after a set of property changes without keeping
    /// the changes: GetDelta snapshots the view, applies the changes, snapshots it again and puts the
    /// old values back. The returned ViewDelta holds both snapshots and applies the changes for good
    /// when asked (e.g. once an animation between the two has run).
    /// </summary>
    public class ViewDiffMachine
    {
        public ViewDelta<TResult> GetDelta<TView, TSnapshot, TResult>(
            TView view,
            Func<TView, TSnapshot> snapshot,
            Func<TSnapshot, TSnapshot, TResult> combine,
            params (Expression<Func<TView, object>> property, object value)[] changes)
        {
            var setters = changes.Select(c => PropertySetter.For(view, c.property, c.value)).ToList();

            var before = snapshot(view);
            var previousValues = setters.Select(s => s.Apply()).ToList();
            var after = snapshot(view);

            // Undo in reverse order, so a property named twice ends at its first value.
            for (var i = setters.Count - 1; i >= 0; i--)
                setters[i].Restore(previousValues[i]);

            return new ViewDelta<TResult>(combine(before, after), () => setters.ForEach(s => s.Apply()));
        }

        /// <summary>
        /// A settable member (property or field) at the end of a member chain such as
        /// x => x.SomeLabel.IsVisible, with the value it is to take.
        /// </summary>
        private class PropertySetter
        {
            private readonly object _target;
            private readonly MemberInfo _member;
            private readonly object _value;

            private PropertySetter(object target, MemberInfo member, object value)
            {
                _target = target;
                _member = member;
                _value = value;
            }

            public static PropertySetter For<TView>(TView view, Expression<Func<TView, object>> property, object value)
            {
                var body = property.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert
                               ? convert.Operand
                               : property.Body;

                if (body is not MemberExpression member)
                    throw new ArgumentException($"{property} does not name a property or field", nameof(property));

                var owner = member.Expression is null
                                ? null
                                : Expression.Lambda<Func<TView, object>>(Expression.Convert(member.Expression, typeof(object)),
                                                                          property.Parameters)
                                            .Compile()(view);

                return new PropertySetter(owner, member.Member, value);
            }

            /// <summary>
            /// Sets the new value and returns the one it replaced.
            /// </summary>
            public object Apply()
            {
                var previous = Get();
                Set(_value);
                return previous;
            }

            public void Restore(object previous) => Set(previous);

            private object Get() => _member switch
            {
                PropertyInfo p => p.GetValue(_target),
                FieldInfo f => f.GetValue(_target),
                _ => null
            };

            private void Set(object value)
            {
                switch (_member)
                {
                    case PropertyInfo p:
                        p.SetValue(_target, value);
                        break;
                    case FieldInfo f:
                        f.SetValue(_target, value);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The before/after snapshots of a view (Delta) and the changes between them, applied by Apply.
    /// </summary>
    public class ViewDelta<TResult>
    {
        private readonly Action _apply;

        public ViewDelta(TResult delta, Action apply)
        {
            Delta = delta;
            _apply = apply;
        }

        public TResult Delta { get; }

        public void Apply() => _apply();
    }
}
