/*
 * Reads licences and their access definitions from the management database through the base
 * class's Query, binding the key or the licence id as a parameter.
 */
using Bratevik.WebApi.DAL.Interfaces;
using Bratevik.WebApi.DAL.Models;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bratevik.WebApi.DAL.Repositories
{
    public class LicenseManagementRepository : ManagementRepository, ILicenseManagementRepository
    {
        /// <summary>
        /// Null when no row has this key. Access definitions are not read here: the list starts
        /// empty, and GetLicenseAccessDefinitions reads them by licence id.
        /// </summary>
        public License GetLicense(Guid webApiKey)
        {
            // The int and Guid columns are cast directly, so a NULL in any of them throws, while a
            // NULL membership_id or public_key gives null.
            return Query("SELECT id, web_api_key, membership_id, site_id, search_mode, public_key, encrypt FROM license WHERE web_api_key = @key",
                r => new License
                {
                    Id = (int)r["id"],
                    WebApiKey = (Guid)r["web_api_key"],
                    MembershipId = r["membership_id"] as string,
                    SiteId = (int)r["site_id"],
                    SearchMode = (int)r["search_mode"],
                    PublicKey = r["public_key"] as string,
                    Encrypt = (int)r["encrypt"],
                    LicenseAccessDefintions = new List<LicenseAccessDefinition>()
                },
                new NpgsqlParameter("key", webApiKey)).FirstOrDefault();
        }

        /// <summary>
        /// An id with no rows gives an empty list, never null.
        /// </summary>
        public IEnumerable<LicenseAccessDefinition> GetLicenseAccessDefinitions(int licenseId)
        {
            return Query("SELECT controller_name, method_name, portfolio_search_ref FROM license_access_definition WHERE license_id = @id",
                r => new LicenseAccessDefinition
                {
                    ControllerName = r["controller_name"] as string,
                    MethodName = r["method_name"] as string,
                    PortfolioSearchRef = r["portfolio_search_ref"] as string
                },
                new NpgsqlParameter("id", licenseId));
        }
    }
}
