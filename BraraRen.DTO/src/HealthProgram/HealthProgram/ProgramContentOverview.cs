/*
 * Pairs an overview image URL and introduction text with a list of content items that starts
 * empty.
 */
using System.Collections.Generic;

namespace BraraRen.DTO.HealthProgram.HealthProgram
{
	public record ProgramContentOverview
	{
		public string ContentOverviewImageUrl { get; set; }
		public string ContentIntroduction { get; set; }
		public List<ProgramContent> Content { get; set; } = new List<ProgramContent>();
	}
}
