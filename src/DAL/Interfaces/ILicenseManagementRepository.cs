using Bratevik.WebApi.DAL.Models;
using System;
using System.Collections.Generic;

namespace Bratevik.WebApi.DAL.Interfaces
{
    /// <summary>
    /// Licences of the management database.
    /// </summary>
    public interface ILicenseManagementRepository
    {
        /// <summary>
        /// Gets the licence of a web api key, or null when there is none.
        /// </summary>
        License GetLicense(Guid webApiKey);

        /// <summary>
        /// Gets the access definitions of a licence.
        /// </summary>
        IEnumerable<LicenseAccessDefinition> GetLicenseAccessDefinitions(int licenseId);
    }
}
