/*
 * Holds a program's content as an optional overview plus content sets; the set list starts empty
 * rather than null.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.HealthProgram;

public record ProgramContentDefinition
{
    public ProgramContentOverview? Overview { get; set; }
    public List<ProgramContentSet> ContentSets { get; set; } = new();
}
