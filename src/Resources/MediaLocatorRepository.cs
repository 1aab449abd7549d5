/*
 * Keeps one SystemSettings and one MediaLocator per installation code for the life of the process,
 * building each lazily on first request. Both caches use double-checked locking on one shared
 * lock. A locator and its settings are therefore created by a single thread, while later lookups
 * read the concurrent dictionaries without locking.
 */
using Bratevik.Resources.MediaLocator;
using Bratevik.Resources.Settings;
using System;
using System.Collections.Concurrent;

namespace Bratevik.WebApi.Resources
{
    public static class MediaLocatorRepository
    {
        private static readonly object _lock = new object();
        private static readonly ConcurrentDictionary<string, SystemSettings> _systemSettingsCache = new ConcurrentDictionary<string, SystemSettings>();
        private static readonly ConcurrentDictionary<string, MediaLocator> _mediaLocatorCache = new ConcurrentDictionary<string, MediaLocator>();

        public static MediaLocator GetMediaLocator(string installationCode) 
        {
            // A null installation code makes ContainsKey throw ArgumentNullException.
            if (!_mediaLocatorCache.ContainsKey(installationCode))
            {
                lock (_lock)
                {
                   if (!_mediaLocatorCache.ContainsKey(installationCode)) 
                   {
                        // This runs while holding _lock, and GetSystemSettings takes the same lock
                        // again; that is allowed because a C# lock is re-entrant for the thread
                        // that owns it.
                        var currentSettings = GetSystemSettings(installationCode);

                        var mediaLocator = new MediaLocator();

                        mediaLocator.Init(
                            currentSettings.InstallationCode,
                            currentSettings.InstallationGroup,                      
                            "",
                            currentSettings.Location,
                            currentSettings.SettingsPath);

                        _mediaLocatorCache.TryAdd(installationCode, mediaLocator);
                   }
                }
            }
            return _mediaLocatorCache[installationCode];
        }
        internal static SystemSettings GetSystemSettings(string installationCode) 
        {
            if (!_systemSettingsCache.ContainsKey(installationCode))
            {
                lock (_lock)
                {
                   if (!_systemSettingsCache.ContainsKey(installationCode))
                   {
                        SystemSettings newSettings;

                        // Nothing is cached when construction throws or the settings report not
                        // loaded, so the next call for the same code tries again.
                        try
                        {
                           newSettings = new SystemSettings("", installationCode);
                        }
                        catch (Exception ex)
                        {
                          throw new Exception($"Unable to create new SystemSettings instance for {installationCode}.", ex);
                        }

                        if (!newSettings.Loaded)
                         throw new Exception($"Load SystemSettings Failed: {newSettings.LoadHistory}");

                        _systemSettingsCache.TryAdd(installationCode, newSettings);
                   }
                }
            }
            return _systemSettingsCache[installationCode];
        }

        internal static short TryParse(string input)
        {
            short parsedValue;
            // Any input that is not a whole number from -32768 to 32767 returns 0, so "40000" and
            // "0" give the same result.
            return Int16.TryParse(input, out parsedValue) ? parsedValue : (short)0;
        }
    }
}
