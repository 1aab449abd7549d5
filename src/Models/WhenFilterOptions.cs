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
        public WhenFilterType FilterType { get; set; }
        public WhenDateRange DateRange { get; set; }
        DateTime? _endDate { get; set; }
        DateTime _startDate{ get; set; }
        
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
        public bool IsRelative { get; set; }
        public DateTime CreationDate { get; set; }
        public int? OrderId { get; set; }
        public bool IsSpendOptionSelection { get; set; }

        public WhenFilterOptions()
        {
            CreationDate = DateTime.Today;
        }
    }
}
