/*
 * Stores one string value per product name under a single key in the local machine registry hive,
 * reached through the lazily created shared instance from Current. Every operation goes through
 * GetBaseKey, which opens the key with read-write access on first use, creates it when it does not
 * exist, and keeps it for all later calls. Write failures from missing access rights are
 * swallowed, so Register can return without having stored anything.
 */
#region Using references

using System;
using System.Linq;
using Microsoft.Win32;

#endregion

namespace FenraNix.Interop
{
    public class InteropRegistration
    {
        // singleton design, static instance is here
        private static InteropRegistration instance;
        private const string RegBaseKey = "Software\\Fenranix";
        private RegistryKey key;

        // no one is allowed to instance this class
        private InteropRegistration()
        {
        }

        public static InteropRegistration Current
        {
            // instance is allowed only via this property
            // currently no multithreading support
            get { return instance ?? (instance = new InteropRegistration()); }
        }

        public void Register(string product, string value)
        {
            // The comparison ignores case: if "Tool" holds "C:\App", Register("Tool", "c:\app")
            // writes nothing; only a missing name or different text is written.
            if (!IsRegistered(product) || !GetValueContent(product).ToLowerInvariant().Equals(value.ToLowerInvariant()))
            {
                WriteValue(product, value);
            }
        }


        public bool IsRegistered(string product)
        {
            return ValueExists(product);
        }

        public string GetRegistered(string product)
        {
            return GetValueContent(product);
        }

        public void Unregister(string product)
        {
            DeleteValue(product);
        }

        public void UnregisterAll()
        {
            RegistryKey baseKey = GetBaseKey();
            // Only values directly under the key are deleted; its subkeys and the key itself stay.
            foreach (string name in baseKey.GetValueNames())
            {
                DeleteValue(name);
            }
        }

        private void WriteValue(string name, string value)
        {
            try
            {
                GetBaseKey().SetValue(name, value);
            }
                // ignore
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void DeleteValue(string name)
        {
            // Passing false turns a missing name into a no-op instead of an exception.
            GetBaseKey().DeleteValue(name, false);
        }

        private bool ValueExists(string name)
        {
            // Registry value names are case-insensitive, so the names are compared that way.
            return GetBaseKey().GetValueNames().Contains(name, StringComparer.OrdinalIgnoreCase);
        }

        private string GetValueContent(string name)
        {
            return GetBaseKey().GetValue(name) as string;
        }

        private RegistryKey GetBaseKey()
        {
            if (key == null)
            {
                key = Registry.LocalMachine.OpenSubKey(RegBaseKey, RegistryKeyPermissionCheck.ReadWriteSubTree) ??
                      Registry.LocalMachine.CreateSubKey(RegBaseKey);
            }
            return key;
        }
    }
}
