/*
 * Wraps a single version status summary in a response record.
 */
namespace BraraRen.DTO.AppVersion
{
    public record GetAppVersionStatusResponseDTO
    {
        public AppVersionStatusSummaryDTO Status { get; set; }
    }
}
