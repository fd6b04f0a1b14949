/*
 * Operation result with a boolean payload, built via the parameterless base constructor.
 */
namespace BraraRen.DTO.OperationResult
{
    public class OperationOutcomeDTO : OperationResult<bool>
    {
        public OperationOutcomeDTO() : base()
        {
        }
    }
}
