/*
 * Card record whose string fields default to empty, so they are never null unless set so; the two
 * DateTimes stay default(DateTime) until assigned, and their kind is not fixed here.
 */
using System;

namespace CustomerApi.Shared.DTO;

public class CardDTO
{
    public string Events { get; set; } = string.Empty;

    public string Extensions { get; set; } = string.Empty;

    public string Id { get; set; } = string.Empty;

    public string Kind { get; set; } = string.Empty;

    public string Source { get; set; } = string.Empty;

    public string SourceIdentifier { get; set; } = string.Empty;

    public DateTime CreatedAt { get; set; }

    public DateTime ExpiredAt { get; set; }
}
