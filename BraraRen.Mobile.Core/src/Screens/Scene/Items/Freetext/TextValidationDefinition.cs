/*
 * Pairs a validation identifier and description with an optional text predicate.
 */
using System;

namespace BraraRen.Mobile.Core.Screens.Scene.Items.Freetext
{
    public record TextValidationDefinition(string Identifier, string Description = null, Func<string, bool> Satisfies = null);
}
