/*
 * Declares an internal marker attribute with no members or behavior.
 */
#pragma warning disable
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute { }
}
