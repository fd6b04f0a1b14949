// Stand-in for XamarinFastEntry.Behaviors (not served): XamarinFastEntryBehaviour, attached to an
// Entry, rewrites the entry's text as it grows: laid into the Mask ('#' takes the next typed
// character, any other mask character is written in, and skipped in the typed text when typed too;
// text beyond the mask is dropped), then cut to MaxLength. Like the package, it sits in the
// XamarinFastEntrySample.FastEntry namespace (the app's copies of the package's helper classes sit
// there too); the package's XamarinFastEntry.Behaviors namespace is imported but nothing in it used.
using System.Text;
using Xamarin.Forms;

namespace XamarinFastEntrySample.FastEntry
{
    public class XamarinFastEntryBehaviour : Behavior<Entry>
    {
        /// <summary>The longest text allowed; null for no limit.</summary>
        public int? MaxLength { get; set; }

        /// <summary>A pattern such as "##/##"; null or empty for none.</summary>
        public string Mask { get; set; }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var text = e.NewTextValue ?? "";
            // Deleting is left alone, so a trailing mask character can be deleted.
            if (text.Length <= (e.OldTextValue ?? "").Length) return;

            var result = Apply(text);
            if (result != text) ((Entry)sender).Text = result;
        }

        private string Apply(string text)
        {
            if (!string.IsNullOrEmpty(Mask)) text = ApplyMask(text, Mask);
            if (MaxLength is int max && text.Length > max) text = text.Substring(0, max);
            return text;
        }

        private static string ApplyMask(string text, string mask)
        {
            var result = new StringBuilder(mask.Length);
            var next = 0;
            foreach (var m in mask)
            {
                if (next >= text.Length) break;
                if (m == '#')
                {
                    result.Append(text[next++]);
                }
                else
                {
                    result.Append(m);
                    if (text[next] == m) next++;
                }
            }

            return result.ToString();
        }
    }
}

namespace XamarinFastEntry.Behaviors
{
    /// <summary>Keeps this imported namespace in existence; nothing in it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
