/*
 * Offers code entry as an activation option, titled "Complete activation" once a code is provided,
 * otherwise by whether Name is set.
 */
namespace BraraRen.Mobile.Core.Screens.ActiveScriptList
{
    public record EnterCodeOption : AslActivationOption
    {
        public bool CodeProvided { get; init; }

        public override string Title => (CodeProvided) ? "Complete activation" : Name switch
        {
            null => "I have a code",
            _ => $"I have a code for *{Name}*"
        };

        public string? Name { get; set; }
    }
}
