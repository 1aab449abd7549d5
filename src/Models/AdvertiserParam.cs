/*
 * Adds a search term string to the ApiKey inherited from Param.
 */
namespace Bratevik.WebApi.Models
{
    public class AdvertiserParam : Param
    {
        public string SearchTerm { get; set; }
    } 
}
