/*
 * Reads persisted settings from a registry key tree, treating each subkey as an element and each
 * registry value as an attribute or named value. The base class drives the reads: TransformObject
 * descends into a child subkey and returns the parent key, and EndObject closes that child and
 * restores the parent, so the two calls must come in pairs.
 */
using Microsoft.Win32;
using System.Collections;

namespace DravoTec.Designer
{
    internal sealed class RegistryPersistor : PersistenceBase
    {
        /// <summary>
        /// The key being read now; it is swapped for a child key while inside a nested object.
        /// </summary>
        private RegistryKey key;

        public RegistryPersistor(RegistryKey parent, string subKey)
        {
            // OpenSubKey returns null if the subkey is missing. Start then refuses to start.
            this.key = parent.OpenSubKey(subKey);
        }

        protected override object ReadElement(string name)
        {
            // Elements are passed around by name only; the subkey is opened later, in
            // TransformObject.
            return name;
        }

        protected override string ReadAttribute(string name)
        {
            object value = this.key.GetValue(name);
            if (value == null)
            {
                return null;
            }
            // Non-string values are converted with ToString, so a DWORD value 5 reads as "5".
            return value.ToString();
        }

        protected override object TransformObject(object item)
        {
            RegistryKey registryKey = this.key.OpenSubKey((string) item);
            // A missing subkey yields null and leaves the current key in place.
            if (registryKey == null)
            {
                return null;
            }
            RegistryKey previous = this.key;
            this.key = registryKey;
            // The parent is handed back so that EndObject can restore it.
            return previous;
        }

        protected override void EndObject(object item)
        {
            this.key.Close();
            this.key = (RegistryKey) item;
        }

        protected override string GetItemName(object item)
        {
            return (string) item;
        }

        protected override string ReadNamedValue(string name)
        {
            return this.ReadAttribute(name);
        }

        protected override IEnumerable EnumerateChildren()
        {
            return this.key.GetSubKeyNames();
        }

        protected override void ReleaseItem(object item)
        {
            RegistryKey registryKey = item as RegistryKey;
            if (registryKey != null)
            {
                registryKey.Close();
            }
        }

        public override void ReleaseAllItems()
        {
            base.ReleaseAllItems();
            // After the base releases its items, the key that is still current is closed as well.
            if (this.key != null)
                this.key.Close();
        }

        public override bool Start(object target, string name, PersFlags flags)
        {
            if (this.key == null)
            {
                return false;
            }
            return base.Start(target, name, flags);
        }
    }
}
