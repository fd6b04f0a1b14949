using System;

namespace BraraRen.Mobile.Core.Helpers.Operation
{
    /// <summary>
    /// How a user-driven operation ended.
    /// </summary>
    public enum Outcome
    {
        Success,
        Cancel,
        Failure,
    }

    /// <summary>
    /// The end of an operation the user can cancel: its outcome, the payload of a success, and the
    /// message and exception of a failure.
    /// </summary>
    public record OperationOutcome<T>(Outcome Outcome, T Payload, string Message = null, Exception Exception = null);

    public static class OperationOutcome
    {
        public static OperationOutcome<T> Success<T>(T payload) => new(Outcome.Success, payload);

        public static OperationOutcome<T> Cancel<T>() => new(Outcome.Cancel, default);

        public static OperationOutcome<T> Failure<T>(string message, Exception exception) =>
            new(Outcome.Failure, default, message, exception);
    }
}
