/*
 * Models one occurrence of a creative, with costs, audience and placement fields, and derives
 * display strings from them. Position joins the OEG, TB and LRPage parts. PageNumber picks the
 * first page of a comma-separated list after sorting and can append the total page count.
 * EventDate and EventTime format OccurenceDate with the culture passed to the only constructor, so
 * each caller must supply a culture when creating an instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;

namespace Bratevik.WebApi.Models
{
    [Serializable]
    public class CreativeOccurrenceMetaData
    {
        /// <summary>
        /// A public field rather than a property; when it is null, the ToString calls below fall
        /// back to the current thread culture.
        /// </summary>
        public CultureInfo CurrentCulture;
        public CreativeOccurrenceMetaData(CultureInfo currentCulture)
        {
            CurrentCulture = currentCulture;
        }

        public string PublicationChannel { get; set; }

        /// <summary>
        /// Required only affects validation: DateTime is a value type, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        [Required]
        public DateTime OccurenceDate { get; set; }

        public Nullable<double> Cost1 { get; set; }

        public Nullable<double> Cost2 { get; set; }

        public Nullable<double> Cost3 { get; set; }

        public string PreviousProgramme { get; set; }

        public string NextProgramme { get; set; }

        public string BannerSize { get; set; }

        public string BannerType { get; set; }

        public Nullable<double> Impressions { get; set; }

        public Nullable<double> PercentageFound { get; set; }

        public string WebCategory { get; set; }

        public string Section { get; set; }

        public string Colourbw { get; set; }

        public string Publisher { get; set; }

        public string PublicationType { get; set; }

        public string PublicationHalf { get; set; }

        public string PublicationGroup { get; set; }

        public string PublicationQuarter { get; set; }

        public string OEG { get; set; }

        public string TB { get; set; }

        public string LRPage { get; set; }

        public string Position
        {
            get
            {
                // Only OEG decides whether a position exists: OEG "E", TB "T" and LRPage "L" give
                // "E : T : L", and a null TB gives "E :  : L".
                if (!string.IsNullOrEmpty(OEG))
                    return OEG + " : " + TB + " : " + LRPage;
                return string.Empty;
            }
        }

        public string PageNo { get; set; }
        /// <summary>
        /// When null, PageNumber returns the first page without a " / total" suffix.
        /// </summary>
        public Nullable<int> Totpages { get; set; }
        public string PageNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(PageNo))
                {
                    // Pages that parse as integers sort numerically ahead of all others, and ties
                    // and non-numeric entries then sort as strings: "12,3,A" becomes
                    // ["3","12","A"], so "3" comes first.
                    string[] pageNos = PageNo.Split(',').OrderBy(p => int.TryParse(p, out int n) ? n : int.MaxValue).ThenBy(p => p).ToArray();
                    if (Totpages.HasValue)
                    {
                        int cpgNo = 0;
                        // The total is appended only when the first page parses and is below
                        // Totpages: pages "3,12" with Totpages 20 give "3 / 20", while Totpages 3
                        // gives just "3".
                        if (int.TryParse(pageNos.First(), out cpgNo)&&cpgNo<Totpages.Value)
                            return pageNos.First() + " / " + Totpages.ToString();
                        else {
                            return pageNos.First();
                        }
                    }
                    else
                    {
                        return pageNos.First();
                    }
                }
                else
                    return string.Empty;
            }
        }

        public string Space { get; set; }

        /// <summary> Equiv Page
        public Nullable<double> ComputedVolume
        {
            get;
            set;
        }

        public string positionblock { get; set; }

        public string numberblock { get; set; }

        public string DayPart { get; set; }

        public string blockcode { get; set; }

        public string EventDate
        {
            get
            {
                // The "d" standard format uses the short date pattern of CurrentCulture, so the
                // same date reads day-first in some cultures and month-first in others.
                return OccurenceDate.ToString("d", CurrentCulture);
            }
        }
        public string EventTime
        {
            get
            {
                // The "t" standard format gives the culture's short time pattern, without seconds.
                return OccurenceDate.ToString("t", CurrentCulture);
            }
        }
        public string pageEquiv { get; set; }
    }
}
