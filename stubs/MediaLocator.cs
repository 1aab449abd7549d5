// Stand-in for the maker's Bratevik.Resources.MediaLocator library: where a media file of an installation
// is saved, as a URL relative to the installation's web root and a path under its location.
using System.Collections.Generic;
using System.IO;

namespace Bratevik.Resources.MediaLocator
{
    public class MediaLocator
    {
        private string _installationGroup;
        private string _webRoot;
        private string _location;

        public void Init(string installationCode, string installationGroup, string webRoot, string location, string settingsPath)
        {
            _installationGroup = installationGroup ?? installationCode;
            _webRoot = webRoot ?? "";
            _location = location;
        }

        public string GetSavePath(string sSystem, string sType, string sID, ref string path)
        {
            return GetSavePath(sSystem, sType, sID, "", "", null, null, ref path);
        }

        /// <summary>
        /// The file is "{prefix}{id}{suffix}[.extension]" in {group}/{system}/{type}/, each substitution
        /// "from=to" applied to the file name; path is set to the file under the location, the URL is returned.
        /// </summary>
        public string GetSavePath(string sSystem, string sType, string sID, string sUserPrefix, string sUserSuffix, string sOverrideExtension, List<string> sSubstitutions, ref string path)
        {
            var fileName = sUserPrefix + sID + sUserSuffix + (string.IsNullOrEmpty(sOverrideExtension) ? "" : "." + sOverrideExtension.TrimStart('.'));
            foreach (var substitution in sSubstitutions ?? new List<string>())
            {
                var parts = substitution.Split('=');
                fileName = fileName.Replace(parts[0], parts.Length > 1 ? parts[1] : "");
            }
            path = Path.Combine(_location, _installationGroup, sSystem, sType, fileName);
            return $"{_webRoot}/{_installationGroup}/{sSystem}/{sType}/{fileName}";
        }
    }
}
