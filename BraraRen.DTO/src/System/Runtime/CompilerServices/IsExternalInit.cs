/*
 * Lets the compiler emit init accessors and records on frameworks that lack this type.
 */
namespace System.Runtime.CompilerServices;

public class IsExternalInit
{

}
