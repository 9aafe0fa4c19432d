// Stand-in for the CMS's plug-in attributes and plug-in settings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace EPiServer.PlugIn
{
    /// <summary>Marks a class whose static Execute method the scheduler runs.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ScheduledPlugInAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string LanguagePath { get; set; }
    }

    /// <summary>Marks a property type that page types may use.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PageDefinitionTypePlugInAttribute : Attribute
    {
        public string DisplayName { get; set; }
    }

    public static class PlugInSettings
    {
        /// <summary>Sets each writable property of the settings object from the appSettings value of the same name.</summary>
        public static void AutoPopulate(object settings)
        {
            foreach (PropertyInfo property in settings.GetType().GetProperties())
            {
                string value = ConfigurationManager.AppSettings[property.Name];
                if (value != null && property.CanWrite)
                    property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value), null);
            }
        }
    }

    /// <summary>Finds the plug-in classes of the loaded assemblies.</summary>
    internal static class PlugInTypes
    {
        public static IEnumerable<Type> Find(Type attributeType)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => t.IsClass && t.IsDefined(attributeType, false));
        }
    }
}
