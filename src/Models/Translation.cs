/*
 * Holds one translation's title, description and end line strings.
 */
using System.Runtime.Serialization;
using System.Web;

namespace Bratevik.WebApi.Models
{
    public class Translation
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string EndLine { get; set; }
    }
}
