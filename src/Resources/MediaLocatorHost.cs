/*
 * Exposes a cached MediaLocator through IMediaLocator, turning its ref path argument into a tuple
 * return value.
 */
using Bratevik.Resources.MediaLocator;
using System;

namespace Bratevik.WebApi.Resources
{
    public class MediaLocatorHost : IMediaLocator
    {
        readonly MediaLocator _locator;

        public MediaLocatorHost(string installationCode)
        {
            _locator = MediaLocatorRepository.GetMediaLocator(installationCode);
        }

        public Tuple<string, string> GetSavePath(string sSystem, string sType, string sID)
        {
            string path = "";
            // Item1 of the result is the URL the locator returns, and Item2 is the path it writes
            // into the ref argument, which starts as an empty string.
            string url = _locator.GetSavePath(sSystem, sType, sID, ref path);

            return new Tuple<string, string>(url, path);
        }

        public Tuple<string, string> GetSavePath(string sSystem, string sType, string sID, string sUserPrefix, string sUserSuffix, string sOverrideExtension, System.Collections.Generic.List<string> sSubstitutions)
        {
            string path = "";
            string url = _locator.GetSavePath(sSystem, sType, sID, sUserPrefix, sUserSuffix, sOverrideExtension, sSubstitutions, ref path);

            return new Tuple<string, string>(url, path);
        }
    }
}
