namespace Bratevik.WebApi.Services
{
    using System;
    using System.Collections.Generic;
    using DAL.Models;
    using Models;

    /// <summary>
    /// Responsible for getting the spend data for the requested period.
    /// </summary>
    public interface ISpendDataService
    {
        /// <summary>
        /// Gets or sets the spend start date.
        /// </summary>
        /// <value>
        /// The spend start date.
        /// </value>
        DateTime SpendStartDate { get; set; }

        /// <summary>
        /// Gets or sets the spend end date.
        /// </summary>
        /// <value>
        /// The spend end date.
        /// </value>
        DateTime SpendEndDate { get; set; }

        /// <summary>
        /// Gets the maximum spend days.
        /// </summary>
        /// <value>
        /// The maximum spend days.
        /// </value>
        int MaxSpendDays { get; }

        /// <summary>
        /// Gets the spend data.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns>
        /// The list of channels and their associated start and end dates
        /// </returns>
        List<SpendMetaData> GetSpendData(License license);

        /// <summary>
        /// Gets the spend data with additional information.
        /// </summary>
        /// <param name="license">The license.</param>
        /// <returns>
        /// The list of channels along with additional data
        /// </returns>
        List<SpendDetailedMetaData> GetSpendDataWithAddInfo(License license);
    }
}
