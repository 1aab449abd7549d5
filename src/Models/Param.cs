/*
 * Base request type that carries only an API key string.
 */
namespace Bratevik.WebApi.Models
{
    public class Param
    {
        public string ApiKey { get; set; }
    }
}
