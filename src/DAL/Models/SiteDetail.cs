namespace Bratevik.WebApi.DAL.Models
{
    /// <summary>
    /// The optional columns a client site may see.
    /// </summary>
    public class SiteDetail
    {
        public bool? HasMediaAgency { get; set; }
        public bool? HasNielsenArea { get; set; }
        public bool? HasPostcode { get; set; }
    }
}
