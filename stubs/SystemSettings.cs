// Stand-in for the maker's Bratevik.Resources.Settings library (SystemSettings): an installation's settings,
// read from the appSettings keys "<installation code>.InstallationGroup" and "<installation code>.Location".
using System.Configuration;
using System.Text;

namespace Bratevik.Resources.Settings
{
    public class SystemSettings
    {
        private readonly StringBuilder _loadHistory = new StringBuilder();

        public SystemSettings(string settingsPath, string installationCode)
        {
            SettingsPath = settingsPath;
            InstallationCode = installationCode;
            InstallationGroup = Read("InstallationGroup");
            Location = Read("Location");
            Loaded = Location != null;
        }

        public string SettingsPath { get; }
        public string InstallationCode { get; }
        public string InstallationGroup { get; }
        public string Location { get; }
        public bool Loaded { get; }
        public string LoadHistory => _loadHistory.ToString();

        private string Read(string name)
        {
            var key = InstallationCode + "." + name;
            var value = ConfigurationManager.AppSettings[key];
            _loadHistory.Append(value == null ? $"{key} missing; " : $"{key} read; ");
            return value;
        }
    }
}
