/*
 * Looks up localized message strings from an embedded string table. On first use it loads the
 * resource set for the current UI culture, then keeps it in a static field for later calls.
 */
using System;
using System.Globalization;
using System.Resources;

namespace DravoTec.WinForms.DataProviders
{
    internal static class ResourceStrings
    {
        private static ResourceSet resourceSet;

        private static string GetResourceName(string name)
        {
            string fullName = typeof(ResourceStrings).Namespace + "." + name;
            // Resources live under the Data namespace rather than DataProviders, so the lookup
            // name becomes DravoTec.WinForms.Data.StringTable.
            return fullName.Replace("DataProviders", "Data");
        }

        private static ResourceManager CreateResourceManager(string name, Type usingResourceSet)
        {
            return new ResourceManager(GetResourceName(name), typeof(ResourceStrings).Assembly, usingResourceSet);
        }

        private static ResourceSet LoadResourceSet(string name, Type usingResourceSet)
        {
            ResourceManager manager = CreateResourceManager(name, usingResourceSet);
            // The two true arguments let the manager create the set if it is not yet loaded and
            // fall back through parent cultures to the neutral resources.
            return manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
        }

        private static void EnsureLoaded()
        {
            if (resourceSet == null)
                resourceSet = LoadResourceSet("StringTable", null);
        }

        internal static string GetString(string name)
        {
            if (resourceSet == null)
                EnsureLoaded();
            // Returns null when the table has no entry for the given name.
            return resourceSet.GetString(name);
        }
    }
}
