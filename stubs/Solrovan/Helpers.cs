// Stand-in for Solrovan.Helpers (the host's helpers): localized enum descriptions.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Solrovan.Helpers
{
    /// <summary>A description whose text is the string <c>resourceKey</c> of the resource class <c>resourceType</c>.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly Type _resourceType;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resourceKey = resourceKey;
            _resourceType = resourceType;
        }

        public override string Description
        {
            get
            {
                var property = _resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                var manager = (ResourceManager)property?.GetValue(null);
                return manager?.GetString(_resourceKey) ?? _resourceKey;
            }
        }
    }

    public static class EnumDescription
    {
        public static string GetDescription(this Enum value)
        {
            var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var attribute = member?.GetCustomAttributes(typeof(DescriptionAttribute), false).OfType<DescriptionAttribute>().FirstOrDefault();
            return attribute?.Description ?? value.ToString();
        }
    }
}
