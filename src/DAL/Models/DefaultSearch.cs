namespace Bratevik.WebApi.DAL.Models
{
    /// <summary>
    /// A site's default search: its criteria are the PortfolioSelectedFiltersModel XML.
    /// </summary>
    public class DefaultSearch
    {
        public string Criteria { get; set; }
    }
}
