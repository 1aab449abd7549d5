/*
 * Groups a thumbnail string, a collection of source file listings and a storyboard list; Json.NET
 * leaves the storyboard out of its output when it is null.
 */
using System.Collections.Generic;
using System.Web.Http;
using Newtonsoft.Json;

namespace Bratevik.WebApi.Models
{
    public class CreativeMediaFiles
    {
        public string Thumbnail { get; set; }

        public ICollection<SourceFileListing> SourceFiles { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<MediaFileListing> Storyboard { get; set; }
    }
}
