/*
 * Wraps a count and a list of PortfolioCreative objects, serialized as Count and Results; Count is
 * set separately from the list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace Bratevik.WebApi.Models
{
    [DataContract]
    [Serializable]
    public class PortfolioResults
    {
        [DataMember(Name = "Count")]
        public int Count { get; set; }
        [DataMember(Name = "Results")]
        public List<PortfolioCreative> Creatives { get; set; }
    }
}
