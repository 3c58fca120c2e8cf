using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters
{
    /// <summary>
    /// Offers the names of the machines in the plant structure for a machine-name property. The
    /// plant structure is the edited object's own (<see cref="IMachineTypeConverterUser"/>), else
    /// RobView's.
    /// </summary>
    public class IMachineTypeConverter : StringConverter
    {
        internal static IPlantStructure GetPlantStructure(ITypeDescriptorContext context)
        {
            var user = context != null ? context.Instance as IMachineTypeConverterUser : null;
            if (user != null && user.PlantStructure != null)
            {
                return user.PlantStructure;
            }
            return RobView.API != null ? RobView.API.PlantStructure : null;
        }

        internal static IList<IMachine> GetMachines(ITypeDescriptorContext context)
        {
            IPlantStructure plantStructure = GetPlantStructure(context);
            return plantStructure != null ? plantStructure.GetAllElements<IMachine>() : new List<IMachine>();
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return new StandardValuesCollection(GetMachines(context).Select(m => m.Name).OrderBy(n => n).ToArray());
        }
    }

    /// <summary>
    /// Shows and saves a list of machines as their names, separated by commas.
    /// </summary>
    public class IMachineListTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var machines = value as IEnumerable<IMachine>;
            if (destinationType == typeof(string))
            {
                return machines == null ? string.Empty : string.Join(", ", machines.Select(m => m.Name));
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Names that are not machines of the plant structure are left out.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            var names = text.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0).ToList();
            return IMachineTypeConverter.GetMachines(context)
                .Where(m => names.Any(n => n.Equals(m.Name, StringComparison.OrdinalIgnoreCase)))
                .ToList();
        }
    }
}
