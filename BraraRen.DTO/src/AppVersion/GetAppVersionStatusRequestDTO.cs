namespace BraraRen.DTO.AppVersion
{
    /// <summary>
    /// Asks for the app's version status; it carries no field.
    /// </summary>
    public record GetAppVersionStatusRequestDTO
    {
    }
}
