/*
 * Parameterless marker attribute that applies only to properties and carries no data.
 */
using System;

namespace DravoTec.Designer
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NoDocCollectionAttribute : Attribute
    {
        public NoDocCollectionAttribute()
        {}
    }
}
