/*
 * Maps a crosstab field name to a FieldUsage once, in the constructor. Later, when a consumer asks
 * for that field's value on the current row, it reads the matching member of a
 * CrosstabDataProvider.
 */
using System;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.DataProviders
{
    internal class CrosstabFieldDescriptor : TypedDescriptor
    {
        string name;
        FieldUsage fieldUsage;

        public CrosstabFieldDescriptor(string name, Type type)
            : base(name, type)
        {
            this.name = name;
            // Matching is exact and case-sensitive. A name outside the listed cases leaves
            // fieldUsage at its default enum value.
            switch (this.name)
            {
                case "Series":
                    fieldUsage = FieldUsage.Series;
                    break;
                case "Point":
                    fieldUsage = FieldUsage.Point;
                    break;
                case "Value":
                    fieldUsage = FieldUsage.Value;
                    break;
                case "FromValue":
                    fieldUsage = FieldUsage.FromValue;
                    break;
                case "Label":
                    fieldUsage = FieldUsage.Label;
                    break;
                case "XValue":
                    fieldUsage = FieldUsage.Label;
                    break;
            }
        }

        public override object GetValue(object component)
        {
            // The component must be the CrosstabDataProvider itself, because any other object
            // makes the cast throw InvalidCastException.
            CrosstabDataProvider p = (CrosstabDataProvider)component;

            switch (fieldUsage)
            {
                case FieldUsage.Label:
                    return p.currentRowKey;
                case FieldUsage.Value:
                    {
                        // Each numeric case returns null when its provider flag is set, so what a
                        // row yields depends on the provider's current state.
                        if (p.isEmpty)
                            return null;
                        else
                            return p.fromValue;
                    }
                case FieldUsage.FromValue:
                    {
                        if (p.hasNullValues)
                            return null;
                        else
                            return p.valueNumber;
                    }
                case FieldUsage.Series:
                    return p.seriesIndex;
                case FieldUsage.Point:
                    return p.pointIndex;
                // Reached for any usage not handled above. The message template comes from the
                // resource table, with the usage inserted at {0}.
                default:
                    throw new Exception(String.Format(ResourceStrings.GetString("InvalidCrossTabField"), fieldUsage));
            }
        }
    }
}
