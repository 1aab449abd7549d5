/*
 * Holds a date filter choice for data-contract serialization. The private _startDate and _endDate
 * back the public StartDate and EndDate and carry the wire names StartDate and EndDate. Both
 * setters reset DateTimeKind to Unspecified, so a value set as UTC or Local keeps the same clock
 * time but no zone marker.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Web;
using Bratevik.WebApi.Enums;

namespace Bratevik.WebApi.Models
{
    [Serializable]
    [DataContract]
    public class WhenFilterOptions
    {
        [DataMember]
        public WhenFilterType FilterType { get; set; }
        [DataMember]
        public WhenDateRange DateRange { get; set; }
        [DataMember(Name = "EndDate")]
        DateTime? _endDate { get; set; }
        [DataMember(Name = "StartDate")]
        DateTime _startDate{ get; set; }
        
        /// <summary>
        /// Ignored by the serializer, so the date is written only once, through the private backing
        /// member.
        /// </summary>
        [IgnoreDataMember]
        public DateTime StartDate 
        {
            get {return _startDate;}
            set { _startDate = DateTime.SpecifyKind(value, DateTimeKind.Unspecified); }
        }
        
        [IgnoreDataMember]
        public DateTime? EndDate 
        {
            get {return _endDate;}
            set 
            { 
                // A null end date is kept as null instead of being converted.
                if (value.HasValue)
                {
                    _endDate = DateTime.SpecifyKind(value.Value, DateTimeKind.Unspecified);
                }
                else
                {
                    _endDate = null;
                }
            }
        }
        [DataMember]
        public bool IsRelative { get; set; }
        [DataMember]
        public DateTime CreationDate { get; set; }
        [DataMember]
        public int? OrderId { get; set; }
        [DataMember]
        public bool IsSpendOptionSelection { get; set; }

        public WhenFilterOptions()
        {
            // Defaults to the local date at midnight; DataContractSerializer does not run
            // constructors when deserializing, so the incoming data supplies this value instead.
            CreationDate = DateTime.Today;
        }
    }
}
