// Stand-in for Xamarin.CommunityToolkit.Behaviors: a horizontal shake animation and an input mask.
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    // Moves the view sideways by StartFactor, then by ever smaller amounts, and back to rest.
    public class ShakeAnimation
    {
        public double StartFactor { get; set; } = 15;

        public uint Length { get; set; } = 300;

        public async Task Animate(View view)
        {
            var steps = new[] { StartFactor, -StartFactor, StartFactor * 2 / 3, -StartFactor * 2 / 3, StartFactor / 3, -StartFactor / 3, 0 };
            var stepLength = (uint)(Length / steps.Length);
            foreach (var offset in steps)
                await view.TranslateTo(offset, view.TranslationY, stepLength);
        }
    }

    // Keeps an input view's text in the shape of Mask: each UnMaskedCharacter ('X') takes the next
    // typed character, other mask characters are inserted as typed characters reach them, and input
    // beyond the mask is dropped.
    public class MaskedBehavior : Behavior<InputView>
    {
        public string Mask { get; set; }

        public char UnMaskedCharacter { get; set; } = 'X';

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
            ApplyMask(bindable);
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e) => ApplyMask((InputView)sender);

        void ApplyMask(InputView view)
        {
            if (string.IsNullOrEmpty(Mask) || string.IsNullOrEmpty(view.Text))
                return;
            var masked = Apply(view.Text);
            if (masked != view.Text)
                view.Text = masked;
        }

        internal string Apply(string text)
        {
            var input = new StringBuilder();
            foreach (var c in text)
                if (c == UnMaskedCharacter || Mask.IndexOf(c) < 0)
                    input.Append(c);
            var result = new StringBuilder();
            var next = 0;
            foreach (var m in Mask)
            {
                if (next >= input.Length)
                    break;
                result.Append(m == UnMaskedCharacter ? input[next++] : m);
            }
            return result.ToString();
        }
    }
}
