/*
 * Shortcuts that forward to the OperationResult<T> factories.
 */
namespace BraraRen.DTO.OperationResult
{
    public static class OperationResultHelper
    {
        public static OperationResult<T> Success<T>(T result) => OperationResult<T>.ForSuccess(result);

        public static OperationResult<T> Failure<T>(params string[] messages) => OperationResult<T>.ForFailure(messages);

        /// <summary>
        /// Non-generic form for failures that have no payload type; it fixes T as object.
        /// </summary>
        public static OperationResult<object> Failure(params string[] messages) => OperationResult<object>.ForFailure(messages);
    }
}
