/*
 * Represents a chosen media with its selected publications, and bases equality and hashing on one
 * pipe-joined string of both, so two filters match when their media and their publication order
 * agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Bratevik.WebApi.Models
{
    [Serializable]
    [DataContract]
    public class MediaSelectedFilter
    {
        public MediaSelectedFilter()
        {
            Publications = new List<string>();
        }

        [DataMember]
        public string Media { get; set; }

        [DataMember]
        public List<string> Publications { get; set; }

        public override string ToString()
        {
            // Media "TV" with publications ["A","B"] gives "TV|A|B"; with no publications it gives
            // "TV|".
            var result=Media + "|" + string.Join("|", Publications);
            return result;
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Returns false for null and for any other type; otherwise it compares the joined
            // strings.
            return obj is MediaSelectedFilter && ToString().Equals(obj.ToString());
        }
    }
}
