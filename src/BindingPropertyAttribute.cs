using System;

namespace WelneLio
{
    /// <summary>
    /// Only properties can carry it, at most once each, and overriding properties still report it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class BindingPropertyAttribute : Attribute
    {
        public string Name { get; }
        public BindingPropertyAttribute(string name)
        {
            // Stored as given, so null or empty names are accepted.
            Name = name;
        }
    }
}
