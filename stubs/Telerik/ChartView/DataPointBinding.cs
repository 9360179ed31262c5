// Stand-in for the vendor's chart bindings (DataPointBinding, PropertyNameDataPointBinding): read a
// named (dotted) property of each item handed to a series.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls.ChartView
{
    /// <summary>
    /// Reads one value of a series item. XAML may give it as a property name.
    /// </summary>
    [TypeConverter(typeof(DataPointBindingConverter))]
    public abstract class DataPointBinding
    {
        public abstract object GetValue(object item);
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding()
        {
        }

        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override object GetValue(object item)
        {
            object value = item;
            foreach (var name in (PropertyName ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null) break;
                value = value.GetType().GetProperty(name)?.GetValue(value, null);
            }
            return value;
        }
    }

    /// <summary>
    /// Turns a property name written in XAML into a <see cref="PropertyNameDataPointBinding"/>.
    /// </summary>
    public class DataPointBindingConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var name = value as string;
            return name != null ? new PropertyNameDataPointBinding(name) : base.ConvertFrom(context, culture, value);
        }
    }
}
