/*
 * Summarises a survey entry by public identifier, program name, start date and a free-text status.
 */
using System;

namespace CustomerApi.Shared.DTO;

public class SurveyResultDTO
{
    public string PublicIdentifier { get; set; }

    public string ProgramName { get; set; }

    public DateTime StartDate { get; set; }

    public string Status { get; set; }
}
