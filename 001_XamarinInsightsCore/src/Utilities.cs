/*
 * Provides sleeping through the platform services and pairs timer keys in track data. A key
 * timer_expr$<guid>, optionally with one more $-part, starts a timer the first time its GUID is
 * seen, and that key stays. The next key with the same GUID ends the timer, and that key is
 * removed. The set of open GUIDs is shared by all callers and guarded by its lock.
 */
using System;
using System.Collections.Generic;

namespace Xamarin.InsightsCore
{
    static partial class Utilities
    {
        public static void Sleep(int milliseconds)
        {
            Device.platformServices.ThreadSleep(milliseconds);
        }

        static readonly HashSet<object> TimersHashSet = new HashSet<object>();
        static readonly object TimersHashSetLock = new object();

        #region Data Sanitization ------------------------------------------------------------------------------------------------
        public static void SanitizeTrackData(ref IDictionary<string, string> data)
        {
            lock (TimersHashSetLock)
            {
                var to_delete = new List<string>();

                foreach (var key in data.Keys)
                {
                    var parts = key.Split(new char[] { '$' });
                    // Only keys with two or three $-separated parts and timer_expr first are
                    // handled; other keys are left alone.
                    if (parts.Length > 1 && parts.Length <= 3 && parts[0] == "timer_expr")
                    {
                        CoreLog("Found " + key);

                        try
                        {
                            var id = new Guid(parts[1]);

                            if (TimersHashSet.Contains(id))
                            {
                                CoreLog("HashSet contains key, ending");

                                to_delete.Add(key);
                                TimersHashSet.Remove(id);
                            }
                            else
                            {
                                CoreLog("HashSet does not contain key, beginning");

                                TimersHashSet.Add(id);
                            }
                        }
                        catch (Exception e)
                        {
                            // A part that is not a GUID removes the key; any other exception
                            // leaves the key in place.
                            if (e is FormatException) // invalid guid
                            {
                                to_delete.Add(key);
                            }
                        }
                    }
                }

                // Keys are removed after the loop because changing a Dictionary while enumerating
                // its Keys would make the enumeration throw.
                foreach (string key in to_delete)
                    data.Remove(key);
            }
        }
        #endregion
    }
}
