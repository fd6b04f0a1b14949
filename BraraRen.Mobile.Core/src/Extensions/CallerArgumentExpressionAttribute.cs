/*
 * Declares an attribute, allowed once per parameter and not inherited, that stores a parameter
 * name; ProfilerExtension puts it on the description parameters of two Profile overloads.
 */
using System;

namespace BraraRen.Mobile.Core.Extensions
{
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = false)]
    internal sealed class CallerArgumentExpressionAttribute : Attribute
    {
        public CallerArgumentExpressionAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; }
    }
}
