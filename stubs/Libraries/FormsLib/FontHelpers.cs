// Stand-in for FormsLib (not served): the one member the app reads, FontHelpers.Family.Solid
// .FontAwesomeName, the font family that draws solid FontAwesome icon glyphs. Its value is the
// alias under which the app registers that font ("fa6-solid", as its own labels name it).
namespace FormsLib.Converters
{
    public static class FontHelpers
    {
        public static class Family
        {
            public static class Solid
            {
                public const string FontAwesomeName = "fa6-solid";
            }
        }
    }
}
