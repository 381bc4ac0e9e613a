using System.ComponentModel;
using System.Reflection;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// Reads the text of an enum value's [Description].
    /// </summary>
    public static class DescriptionCom
    {
        /// <summary>
        /// The [Description] text of the enum value, or its name when it has none.
        /// </summary>
        public static string GetDescription(object value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)field.GetCustomAttribute(typeof(DescriptionAttribute), false);
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
