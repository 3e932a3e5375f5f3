/*
 * Declares an empty, sealed, internal IsReadOnlyAttribute with no members.
 */
using System;

namespace System.Runtime.CompilerServices
{
    internal sealed class IsReadOnlyAttribute : Attribute { }
}
