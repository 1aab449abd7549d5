/*
 * Fetches spend rows for a license over a clamped date window through a SpendDataProxy taken from
 * SpendDataProxyFactory. Callers set SpendStartDate and SpendEndDate and then call either get
 * method. Each method encrypts the site id, gets a proxy, clamps the dates in place and queries
 * with the portfolio search reference of the license's first access definition. The clamped dates
 * overwrite the properties, so they stay changed after the call.
 */
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Handlers;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.SpendData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;

namespace Bratevik.WebApi.Services
{
    public class SpendDataService : ISpendDataService
    {
        public DateTime SpendStartDate { get; set; }
        public DateTime SpendEndDate { get; set; }

        /// <summary>
        /// Read once from the MaxSpendDays setting; a missing setting converts to 0, which limits
        /// every range to its start date, and a non-numeric value makes type initialization fail.
        /// </summary>
        static int _maxSpendDays;

        static SpendDataService()
        {
            _maxSpendDays = Convert.ToInt32(WebConfigurationManager.AppSettings["MaxSpendDays"]);
        }

        public SpendDataService()
        {
            // Each new service resets the factory's proxy before this instance asks it for one.
            SpendDataProxyFactory.ResetSpendProxy();
        }

        public List<SpendMetaData> GetSpendData(License license)
        {
            ICryptographicService cryptoService = new CryptographicService();
            string siteId = license.SiteId.ToString();
            siteId = cryptoService.Encrypt(siteId);
            var membershipId = license.MembershipId;
            SpendDataProxy proxy = SpendDataProxyFactory.GetSpendProxy(license.WebApiKey.ToString(), membershipId, siteId);
            
            // Ensure from date less than or equal to current date
            DateTime nowdate = DateTime.Now;
            // A future start becomes now; the end then becomes the start when it is unset
            // (MinValue) or earlier than the start, so a start five days ahead with no end gives
            // both as now.
            SpendStartDate = SpendStartDate > nowdate ? nowdate : SpendStartDate;
            SpendEndDate = SpendEndDate <= DateTime.MinValue ? SpendStartDate : SpendStartDate > SpendEndDate ? SpendStartDate : SpendEndDate;

            // Ensure from & to date range is within max Spend date range
            var spandays = Math.Floor((SpendEndDate - SpendStartDate).TotalDays);
            // Counts whole days only: with a cap of 30, a 39-day range ends at start plus 30 days,
            // while a 30.9-day range floors to 30 and is kept.
            SpendEndDate = spandays > _maxSpendDays ? SpendStartDate.AddDays(_maxSpendDays) : SpendEndDate;
			
            // First() throws InvalidOperationException when the license has no access definitions,
            // and PortfolioSearchRef must convert to an int.
            var spend = proxy.GetSpendData(SpendStartDate, SpendEndDate, Convert.ToInt32(license.LicenseAccessDefintions.First().PortfolioSearchRef));
            return spend;
        }

        public List<SpendDetailedMetaData> GetSpendDataWithAddInfo(License license)
        {
            ICryptographicService cryptoService = new CryptographicService();
            string siteId = license.SiteId.ToString();
            siteId = cryptoService.Encrypt(siteId);
            var membershipId = license.MembershipId;
            SpendDataProxy proxy = SpendDataProxyFactory.GetSpendProxy(license.WebApiKey.ToString(), membershipId, siteId);
            
            // Ensure from date less than or equal to current date
            DateTime nowdate = DateTime.Now;
            // The same clamping as GetSpendData; keep the two methods in step when changing either
            // one.
            SpendStartDate = SpendStartDate > nowdate ? nowdate : SpendStartDate;
            SpendEndDate = SpendEndDate <= DateTime.MinValue ? SpendStartDate : SpendStartDate > SpendEndDate ? SpendStartDate : SpendEndDate;

            // Ensure from & to date range is within max Spend date range
            var spandays = Math.Floor((SpendEndDate - SpendStartDate).TotalDays);
            // The day cap applies after the start and end have been ordered, just as in
            // GetSpendData.
            SpendEndDate = spandays > _maxSpendDays ? SpendStartDate.AddDays(_maxSpendDays) : SpendEndDate;
            
            // Calls the detailed proxy query, which returns SpendDetailedMetaData rows rather than
            // SpendMetaData.
            var spend = proxy.GetSpendDataWithAddInfo(SpendStartDate, SpendEndDate, Convert.ToInt32(license.LicenseAccessDefintions.First().PortfolioSearchRef));
            return spend;
        }
        /// <summary>
        /// Exposes the configured cap so callers can see the day limit applied to date ranges.
        /// </summary>
        public int MaxSpendDays
        {
            get { return _maxSpendDays; }
        }
    }
}
