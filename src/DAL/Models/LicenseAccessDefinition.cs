namespace Bratevik.WebApi.DAL.Models
{
    /// <summary>
    /// The Portfolio search that a licence runs for one controller action.
    /// </summary>
    public class LicenseAccessDefinition
    {
        public string ControllerName { get; set; }
        public string MethodName { get; set; }
        public string PortfolioSearchRef { get; set; }
    }
}
