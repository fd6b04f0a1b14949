/*
 * Holds an old and a new value of one type, set together by the constructor and taken apart again
 * by Deconstruct.
 */
using System.Text.Json.Serialization;

namespace BraraRen.Mobile.Core.Services.Order;

public record class Difference<T>
{
    [JsonInclude]
    public T Old { get; init; }

    [JsonInclude]
    public T New { get; init; }

    public Difference(T Old, T New) => (this.Old, this.New) = (Old, New);
    public void Deconstruct(out T Old, out T New) => (Old, New) = (this.Old, this.New);
}
