/*
 * Two kinds of test user: brand new, or an existing web user.
 */
namespace BraraRen.DTO.Debug
{
    public enum TestUserKind
    {
        BrandNew,
        ExistingWebUser
    }
}
