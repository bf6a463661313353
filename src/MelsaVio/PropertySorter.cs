namespace MelsaVio
{
    /// <summary>
    /// Position of a property in a property grid whose type uses PropertySorter. Lower values come
    /// first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public int Order { get; }

        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }
    }

    /// <summary>
    /// Lists the properties in PropertyOrder order instead of alphabetically. Properties without
    /// the attribute come after the ordered ones, sorted by name.
    /// </summary>
    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext? context, object value, Attribute[]? attributes)
        {
            var properties = TypeDescriptor.GetProperties(value, attributes);
            var ordered = properties.Cast<PropertyDescriptor>()
                .OrderBy(p => p.Attributes[typeof(PropertyOrderAttribute)] is PropertyOrderAttribute order ? order.Order : int.MaxValue)
                .ThenBy(p => p.Name)
                .Select(p => p.Name)
                .ToArray();

            // Sort with the name list, which keeps that order in the returned collection.
            return properties.Sort(ordered);
        }
    }
}
