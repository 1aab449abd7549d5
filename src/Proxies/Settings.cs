/*
 * Reads application settings from the web.config appSettings section through static read-only
 * properties. Each property looks its key up again on every access, so nothing is cached. When a
 * key is absent, most properties fall back to a default: an empty string, 120,
 * ApplicationMode.Default, en-GB or false. ManagementDatabase, PortfolioWebUrl and
 * ThumbnailWebRoot throw ArgumentOutOfRangeException instead.
 */
using System;
using Bratevik.WebApi.Enums;
using System.Web.Configuration;

namespace Bratevik.WebApi.Proxies
{
    public class Settings
    {
        // application

        public static string BaseUrl
        {
            get
            {
                // Only a missing key gives an empty string; a key that is present with an empty
                // value is returned as that empty value.
                return WebConfigurationManager.AppSettings["ServiceBaseUrl"] != null ? WebConfigurationManager.AppSettings["ServiceBaseUrl"].ToString() : string.Empty;
            }
        }

        public static string ServiceArea
        {
            get
            {
                return WebConfigurationManager.AppSettings["ServiceArea"] != null ? WebConfigurationManager.AppSettings["ServiceArea"].ToString() : string.Empty;
            }
        }
       

        public static string SystemEmailAddress
        {
            get
            {
                return WebConfigurationManager.AppSettings["SystemEmailAddress"] != null ? WebConfigurationManager.AppSettings["SystemEmailAddress"].ToString() : string.Empty;
            }
        }

        // timeouts

        public static int ServiceTimeout
        {
            get
            {
                // The default of 120 applies only when the key is missing; int.Parse throws for a
                // value that is present but not numeric, such as an empty string.
                return WebConfigurationManager.AppSettings["ServiceTimeout"] != null ? int.Parse(WebConfigurationManager.AppSettings["ServiceTimeout"]) : 120;
            }
        }

        public static string ManagementDatabase
        {
            get
            {

                // Required setting: a missing key throws at first read rather than handing callers
                // an empty value.
                if(WebConfigurationManager.AppSettings["ManagementDatabase"] != null)                 
                    return WebConfigurationManager.AppSettings["ManagementDatabase"];                
                else
                    throw new ArgumentOutOfRangeException("ManagementDatabase", "ManagementDatabase is missing from web.config");
            }           
        }

        public static ApplicationMode ApplicationMode
        {
            get
            {
                // Enum.Parse here is case-sensitive and throws ArgumentException for an empty
                // value or a name that ApplicationMode does not define.
                return WebConfigurationManager.AppSettings["ApplicationMode"] != null ? (ApplicationMode) Enum.Parse(typeof(ApplicationMode), WebConfigurationManager.AppSettings["ApplicationMode"]) : ApplicationMode.Default;
            }
        }

        public static System.Globalization.CultureInfo CurrentCulture
        {
            get
            {
                // A new CultureInfo is built on each read, and an unrecognised culture name throws
                // CultureNotFoundException.
                var ret = WebConfigurationManager.AppSettings["CurrentCulture"] != null ? new System.Globalization.CultureInfo(WebConfigurationManager.AppSettings["CurrentCulture"].ToString()) : new System.Globalization.CultureInfo("en-GB");
                return ret;
            }

        }

        public static string PortfolioWebUrl
        {
            get
            {
                if(WebConfigurationManager.AppSettings["PortfolioWebUrl"] != null)
                    return WebConfigurationManager.AppSettings["PortfolioWebUrl"];
                else
                    throw new ArgumentOutOfRangeException("PortfolioWebUrl", "PortfolioWebUrl is missing from web.config");
            }

        }

        public static string ThumbnailWebRoot
        {
            get
            {
                // The key read is MediaFormatThumbnailWebRoot; the property name appears only in
                // the exception.
                if(WebConfigurationManager.AppSettings["MediaFormatThumbnailWebRoot"] != null)
                    return WebConfigurationManager.AppSettings["MediaFormatThumbnailWebRoot"];
                else
                    throw new ArgumentOutOfRangeException("ThumbnailWebRoot", "ThumbnailWebRoot is missing from web.config");
            }
        }

        public static bool ByPassValidMediaCheck
        {
            get 
            {
                // A blank or whitespace-only value counts as false. Convert.ToBoolean accepts
                // "true" or "false" in any case but throws FormatException for values such as "1"
                // or "yes".
                return !string.IsNullOrWhiteSpace(WebConfigurationManager.AppSettings["ByPassValidMediaCheck"]) ? Convert.ToBoolean(WebConfigurationManager.AppSettings["ByPassValidMediaCheck"]) : false;
            }
        }

        
    }
}
