using Bratevik.WebApi.DAL.Models;
using System.Collections.Generic;

namespace Bratevik.WebApi.DAL.Interfaces
{
    /// <summary>
    /// Site settings of the management database.
    /// </summary>
    public interface IPortfolioManagementRepository
    {
        /// <summary>
        /// Gets the default search of a site, or null when it has none.
        /// </summary>
        DefaultSearch GetDefaultSearch(int siteId);

        /// <summary>
        /// Gets the details of a client site.
        /// </summary>
        IEnumerable<SiteDetail> GetClientSitedetails(int siteId);
    }
}
