/*
 * Lists the three kinds an alert option can take: primary, secondary or destructive.
 */
namespace BraraRen.DTO.AppVersion
{
    public enum AlertOptionKind
    {
        Primary,
        Secondary,
        Destructive
    }
}
