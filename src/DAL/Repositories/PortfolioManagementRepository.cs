/*
 * Reads a site's default search and its client site details from the management database by site
 * id.
 */
using Bratevik.WebApi.DAL.Interfaces;
using Bratevik.WebApi.DAL.Models;
using Npgsql;
using System.Collections.Generic;
using System.Linq;

namespace Bratevik.WebApi.DAL.Repositories
{
    public class PortfolioManagementRepository : ManagementRepository, IPortfolioManagementRepository
    {
        /// <summary>
        /// Null when the site has no default_search row; if it has several, the first one returned
        /// wins.
        /// </summary>
        public DefaultSearch GetDefaultSearch(int siteId)
        {
            return Query("SELECT criteria FROM default_search WHERE site_id = @site",
                r => new DefaultSearch { Criteria = r["criteria"] as string },
                new NpgsqlParameter("site", siteId)).FirstOrDefault();
        }

        public IEnumerable<SiteDetail> GetClientSitedetails(int siteId)
        {
            // The flags go through NullableColumn, so a NULL stays null instead of failing a cast.
            return Query("SELECT has_media_agency, has_nielsen_area, has_postcode FROM client_site_detail WHERE site_id = @site",
                r => new SiteDetail
                {
                    HasMediaAgency = NullableColumn<bool>(r, "has_media_agency"),
                    HasNielsenArea = NullableColumn<bool>(r, "has_nielsen_area"),
                    HasPostcode = NullableColumn<bool>(r, "has_postcode")
                },
                new NpgsqlParameter("site", siteId));
        }
    }
}
