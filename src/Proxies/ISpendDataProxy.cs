namespace Bratevik.WebApi.Proxies
{
    using System;
    using System.Collections.Generic;

    using Bratevik.WebApi.Models;

    /// <summary>
    /// Proxy Interface for to the get Spend data Service.
    /// </summary>
    public interface ISpendDataProxy
    {
        /// <summary>
        /// Gets the spend data.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns>List of SpendMetaData</returns>
        List<SpendMetaData> GetSpendData(DateTime startDate, DateTime endDate);
    }
}
