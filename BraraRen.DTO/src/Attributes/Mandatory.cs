using System;

namespace BraraRen.DTO.Attributes;

/// <summary>
/// Marks a request property the caller must fill.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class MandatoryAttribute : Attribute
{
}
