/*
 * Splits a dash-separated code into uppercased kind and value parts.
 */
namespace BraraRen.Mobile.Core.Services.Core.DeepLink;
public record GoCode(string Code)
{
    public string Kind => Code.Split('-')[0].ToUpper();
    public string Value => Code.Split('-')[1].ToUpper();
}
