/*
 * Record for one piece of program content, holding free-form string key-value data alongside its
 * kind, title and description.
 */
using System.Collections.Generic;
using NodaTime;

namespace BraraRen.DTO.HealthProgram.HealthProgram
{
	public record ProgramContent
	{
		public string Identifier { get; set; }
		public string ContentKind { get; set; }

		public string Title { get; set; }
		public string Description { get; set; }
		public Dictionary<string, string> ContentData { get; set; } = new Dictionary<string, string>();
	}
}
