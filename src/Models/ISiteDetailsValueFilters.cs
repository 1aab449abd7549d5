namespace Bratevik.WebApi.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Site Details Value Filters from ISanWeb Open API
    /// </summary>
    public interface ISiteDetailsValueFilters
    {
        /// <summary>
        /// Site and value based filter status flag
        /// </summary>
        bool SiteFilterIsEnabled { get; }

        /// <summary>
        /// Url and value
        /// </summary>
        SiteDetailValueType SiteDetailValueType { get; }

        /// <summary>
        /// List of Site and value based list
        /// </summary>
        List<SerializableKeyValuePair<int, int>> SiteDetailValues { get; set; }
    }
}
