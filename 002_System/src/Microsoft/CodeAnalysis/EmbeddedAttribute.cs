/*
 * Declares an empty, sealed, internal attribute class that carries no data and only marks what it
 * is applied to.
 */
using System;


namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {

    }
}
