/*
 * Appends views to a StackLayout and puts an optional spacer from a factory between groups. Each
 * argument is either one view or a sequence of views, and null entries in a sequence are skipped.
 * A spacer goes in front of a group only when the layout already has children, including ones
 * added before this call. It is removed again when the group adds nothing.
 */
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using OneOf;
using System.Linq;
using System.Collections.Generic;
using System;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class StackLayoutExtensions
    {
        public static StackLayout WithChildren(this StackLayout sl, Func<View> getSpacer, params OneOf<View, IEnumerable<View>>[] children)
        {
            // Becomes true once the layout holds any child; from then on every group gets a spacer
            // in front of it.
            var first = false;
            
            foreach (var oneOf in children)
            {
                View spacer = null;

                // Example: with an empty layout and arguments (a, empty list, b), a is added with
                // no spacer; the empty list gets a spacer that is then removed; b gets a spacer
                // bound to a's visibility, giving a, spacer, b.
                if (first)
                {
                    var create = getSpacer?.Invoke();
                    if (create != null)
                    {
                        spacer = create;
                        // The spacer is visible only while the element before it is visible
                        sl.Children.Add(create.Bind(VisualElement.IsVisibleProperty, nameof(VisualElement.IsVisible), BindingMode.OneWay, source: sl.Children.Last()));
                    }
                }

                var hasChildren = false;
                
                if (oneOf.Value is View view)
                {
                    sl.Children.Add(view);
                    hasChildren = true;
                }

                // A null argument matches neither case, so hasChildren stays false and any spacer
                // added for it is removed.
                if (oneOf.Value is IEnumerable<View> views)
                {
                    foreach (var vv in views)
                    {
                        if (vv != null)
                        {
                            sl.Children.Add(vv);
                            hasChildren = true;
                        }
                    }
                }

                if (spacer != null && !hasChildren)
                {
                    // We need to remove the spacer (we added it above)
                    sl.Children.Remove(spacer);
                }

                if (sl.Children.Any())
                {
                    first = true;
                }
            }

            return sl;
        }
    }
}
