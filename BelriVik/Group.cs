/*
 * Keeps a list of group names and secrets under a key in the current user's registry, as the
 * values Count, GroupName_i and Secret_i, with each secret encrypted by Encryption. Add, GetSecret
 * and Exists each read the whole list with Read and match names ignoring case. Add then rewrites
 * the whole list with Write. Registry and decryption errors are logged and swallowed, so callers
 * get an empty or partial list, a null secret or false instead of an exception.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;

public class RegistryManager
{
    private const string RegistryPath = @"SOFTWARE\YourCompany\YourApp\Groups";

    public static void WriteGroupsToRegistry(List<BelriVik.Groups> groups)
    {
        
    }
}


namespace BelriVik
{
    public static class Group
    {
        private const string RegistryPath = @"SOFTWARE\TALTANOR\Groups";

        /// <summary>
        /// Works as insert-or-update: the first group whose name matches, ignoring case, gets the
        /// new secret and keeps its stored spelling. So with "Alpha" stored, Add("ALPHA", s)
        /// changes only the secret.
        /// </summary>
        public static void Add(string Groupname, string Secret)
        {
            var gruppen = Read();
            bool exists = false;

            // Gruppe aktualisieren, falls sie bereits vorhanden ist
            for (int i = 0; i < gruppen.Count; i++)
            {
                if (gruppen[i].GroupName.Equals(Groupname, StringComparison.OrdinalIgnoreCase))
                {
                    gruppen[i].Secret = Secret;
                    exists = true;
                    break;
                }
            }

            // Neue Gruppe hinzufügen, falls nicht vorhanden
            if (!exists)
            {
                gruppen.Add(new Groups { GroupName = Groupname, Secret = Secret });
            }

            Write(gruppen);
        }

        public static string GetSecret(string Groupname)
        {
            var gruppen = Read();
            foreach (var group in gruppen)
            {
                if (group.GroupName.Equals(Groupname, StringComparison.OrdinalIgnoreCase))
                {
                    return group.Secret;
                }
            }
            // null means no such group; a group whose secret could not be decrypted returns ""
            // instead.
            return null; // Gruppe nicht gefunden
        }

        internal static void Write(List<Groups> groups)
        {
            try
            {
                // CreateSubKey opens the key, or creates it when absent. It lies under
                // HKEY_CURRENT_USER, so each Windows user has their own groups.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryPath))
                {
                    if (key != null)
                    {
                        // Anzahl der Gruppen speichern
                        key.SetValue("Count", groups.Count);

                        // Indexes run from 0 to Count-1, the same range that Read loops over.
                        for (int i = 0; i < groups.Count; i++)
                        {
                            key.SetValue($"GroupName_{i}", groups[i].GroupName);
                            key.SetValue($"Secret_{i}", Encryption.Encrypt(groups[i].Secret));
                        }

                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.AddError("Error writing to registry: " + ex.Message);
            }
        }

        // Liest die gespeicherten Gruppen aus der Registry
        internal static List<Groups> Read()
        {
            List<Groups> groups = new List<Groups>();

            try
            {
                // OpenSubKey opens the key read-only and returns null when it was never written,
                // which leaves the list empty.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath))
                {
                    // The int cast of Count below works because Write stores an int as a DWORD. A
                    // value of another type throws InvalidCastException, which the outer catch
                    // logs.
                    if (key != null)
                    {
                        // Lade die Anzahl der Gruppen
                        int count = (int)key.GetValue("Count", 0);

                        for (int i = 0; i < count; i++)
                        {
                            // A missing name value reads as an empty string.
                            string groupName = key.GetValue($"GroupName_{i}", "").ToString();
                            // A secret that cannot be decrypted is read as empty, so the groups after it
                            // are still read and a later Write keeps them.
                            string secret = "";
                            try { secret = Encryption.Decrypt(key.GetValue($"Secret_{i}", "").ToString()); }
                            catch (Exception ex) { Log.AddError("Error reading from registry: " + ex.Message); }

                            groups.Add(new Groups { GroupName = groupName, Secret = secret });
                        }

                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Groups read before the failure are still returned.
                Log.AddError("Error reading from registry: " + ex.Message);
            }

            return groups;
        }

        // Überprüft, ob eine bestimmte Gruppe in der Registry vorhanden ist
        public static bool Exists(string Groupname)
        {
            var gruppen = Read();

            foreach (var group in gruppen)
            {
                if (group.GroupName.Equals(Groupname, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false; // Gruppe nicht gefunden
        }
    }

    public class Groups
    {
        /// <summary>
        /// Both properties are internal, so only code in this assembly can read or set them.
        /// </summary>
        internal string GroupName { get; set; }
        internal string Secret { get; set; }
    }
}
