/*
 * Checks the OperationResult helpers: successes and failures carry their result and messages, and
 * Error joins messages with the platform newline and adds one when set. ToServiceOperationResult
 * picks success or failure from a predicate.
 */
using System.Collections.Generic;
using BraraRen.DTO.OperationResult;

namespace BraraRen.Tests.Dto;

public class OperationResultTests
{
    [Fact]
    public void Success_and_failure_carry_their_result_and_messages()
    {
        var success = OperationResultHelper.Success(7).WithMessages("noted");
        var failure = OperationResultHelper.Failure("a", "b");

        Assert.Equal((true, 7), (success.Success, success.Result));
        Assert.Equal(new List<string> { "noted" }, success.Messages);
        Assert.Equal((false, null), (failure.Success, failure.Result));
        // Error is the messages joined by Environment.NewLine, so "a" and "b" read as two lines on
        // any platform.
        Assert.Equal("a\nb".Replace("\n", System.Environment.NewLine), failure.Error);
    }

    [Fact]
    public void Assigning_Error_adds_a_message()
    {
        var result = OperationResult<int>.ForFailure("first");

        // Setting Error appends to Messages rather than replacing the first one.
        result.Error = "second";

        Assert.Equal(new List<string> { "first", "second" }, result.Messages);
    }

    [Theory]
    [InlineData(200, true, "ok:200")]
    [InlineData(500, false, null)]
    public void ToServiceOperationResult_follows_the_success_test(int status, bool succeeded, string? result)
    {
        // 200 passes x < 400 and maps to "ok:200" with no messages; 500 fails, gets a null result
        // and the one message from the callback.
        var outcome = status.ToServiceOperationResult(x => x < 400, x => $"ok:{x}", x => new List<string> { $"failed:{x}" });

        Assert.Equal((succeeded, result), (outcome.Success, outcome.Result));
        Assert.Equal(succeeded ? new List<string>() : new List<string> { "failed:500" }, outcome.Messages);
    }

    [Fact]
    public void A_failure_without_a_messages_callback_has_no_messages() =>
        Assert.Empty(3.ToServiceOperationResult<string, int>(_ => false).Messages);
}
