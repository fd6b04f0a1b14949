/*
 * Gender options; Unset is the zero value and so the default.
 */
namespace BraraRen.DTO.User
{
    public enum Gender
    {
        Unset,
        Male,
        Female,
        NonBinary,
        SelfDescribed,
        Undisclosed
    }
}
