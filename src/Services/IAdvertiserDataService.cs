namespace Bratevik.WebApi.Services
{
    using System.Collections.Generic;
    using DAL.Models;
    using Models;

    /// <summary>
    /// Interface for Advertiser data service
    /// </summary>
    public interface IAdvertiserDataService
    {
        /// <summary>
        /// Gets or sets the search term.
        /// </summary>
        /// <value>
        /// The search term.
        /// </value>
        string SearchTerm { get; set; }

        /// <summary>
        /// Gets the advertisers.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns>
        /// An enumeration of the advertiser data for the user's sites.
        /// </returns>
        IEnumerable<AdvertiserBrandProduct> GetAdvertisers(License license);

        /// <summary>
        /// Gets the brands.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns>
        /// An enumeration of the list of brand data for the user's sites.
        /// </returns>
        IEnumerable<Brand> GetBrands(License license);

        /// <summary>
        /// Gets the products.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns>
        /// An enumeration of the product names for the user's sites.
        /// </returns>
        IEnumerable<string> GetProducts(License license);
    }
}
