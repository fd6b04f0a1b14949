// Stand-in for Particle.Forms (not served): ParticleView, a View that on a phone draws confetti in
// the given colours, falling while HasFallingParticles is set. It holds those values as bindable
// properties; there is no canvas here to draw on.
using Xamarin.Forms;

namespace Particle.Forms
{
    public class ParticleView : View
    {
        public static readonly BindableProperty HasFallingParticlesProperty = BindableProperty.Create(
            nameof(HasFallingParticles), typeof(bool), typeof(ParticleView), false);

        public static readonly BindableProperty ParticleColorsProperty = BindableProperty.Create(
            nameof(ParticleColors), typeof(Color[]), typeof(ParticleView), System.Array.Empty<Color>());

        public bool HasFallingParticles
        {
            get => (bool)GetValue(HasFallingParticlesProperty);
            set => SetValue(HasFallingParticlesProperty, value);
        }

        public Color[] ParticleColors
        {
            get => (Color[])GetValue(ParticleColorsProperty);
            set => SetValue(ParticleColorsProperty, value);
        }
    }
}
