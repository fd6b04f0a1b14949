/*
 * Groups content items under an identified, titled set placed by an integer day offset; the
 * content list starts empty.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.HealthProgram
{
	public record ProgramContentSet
	{
		public string Identifier { get; set; }
		public int DayOffset { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }

		public List<ProgramContent> Content { get; set; } = new List<ProgramContent>();
	}
}
