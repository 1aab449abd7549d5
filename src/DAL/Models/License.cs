using System;
using System.Collections.Generic;

namespace Bratevik.WebApi.DAL.Models
{
    /// <summary>
    /// A client's licence to the web api, found by its web api key.
    /// </summary>
    public class License
    {
        public int Id { get; set; }
        public Guid WebApiKey { get; set; }
        public string MembershipId { get; set; }
        public int SiteId { get; set; }
        public int SearchMode { get; set; }
        public string PublicKey { get; set; }
        public int Encrypt { get; set; }
        public List<LicenseAccessDefinition> LicenseAccessDefintions { get; set; }
    }
}
