/*
 * Drives the spend controller's Post and GetSpendReportWithAdnlInfo actions over fixture spend
 * data. xUnit makes a new instance for each test and disposes it afterwards. The constructor
 * therefore inserts the licence's access definitions before every test, and Dispose deletes them
 * after it. Value asserts an OK status before casting, so a failed request stops at that assertion
 * rather than at the cast. The date test resolves ISpendDataService from the call's scope after
 * the action has run and reads the dates it settled on.
 */
using Bratevik.WebApi.Controllers;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Bratevik.WebApi.Tests
{
    public class SpendTests : IDisposable
    {
        /// <summary>
        /// The licence is read once per instance and shared by setup, the calls and cleanup.
        /// </summary>
        private readonly License _license = AppHost.License();

        public SpendTests()
        {
            // A definition of another action comes first: each action must find its own.
            AppHost.Execute("INSERT INTO license_access_definition (license_id, controller_name, method_name, portfolio_search_ref) VALUES (@p0, 'CreativeMetadata', 'Post', '9999'), (@p0, 'SpendData', 'Post', '7001'), (@p0, 'SpendData', 'GetSpendReportWithAdnlInfo', '7001')", _license.Id);
        }

        public void Dispose()
        {
            // Deletes every definition of the licence, including the one for the other controller.
            AppHost.Execute("DELETE FROM license_access_definition WHERE license_id = @p0", _license.Id);
        }

        private Call<SpendDataController> Controller(string action)
        {
            // Both actions share the api/spend URL. The action name picks the method.
            return AppHost.Controller<SpendDataController>(action, "http://localhost/api/spend", _license);
        }

        private static List<T> Value<T>(HttpResponseMessage response)
        {
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return (List<T>)((ObjectContent)response.Content).Value;
        }

        private static string Channels(SpendMetaData spend)
        {
            // Channels in list order as name=spend. The expected strings pin NetSpend's text form,
            // trailing zeros included.
            return string.Join(" ", spend.ChannelSpendList.Select(c => c.MediaChannel + "=" + c.NetSpend));
        }

        [Fact]
        public void Spend_is_given_per_advertiser_medium_and_day_with_its_channels()
        {
            using (var call = Controller("Post"))
            {
                // A two-day range gives rows grouped by advertiser, medium and day, with
                // day/month/year date strings.
                var spend = Value<SpendMetaData>(call.Controller.Post(new SpendParam { SpendStartDate = new DateTime(2026, 11, 2), SpendEndDate = new DateTime(2026, 11, 3) }));

                Assert.Equal(new[]
                {
                    "Nordic Dairy|Television|02/11/2026|NRK1=5200.46 TV2=3100.00",
                    "Havbris Travel|Television|02/11/2026|TVNorge=5900",
                    "Nordic Dairy|Press|03/11/2026|Aftenposten=2500.13"
                }, spend.Select(s => string.Join("|", s.Advertiser, s.Media, s.Date, Channels(s))));
            }
        }

        [Fact]
        public void Spend_v2_adds_sector_market_submarket_brand_and_product()
        {
            using (var call = Controller("GetSpendReportWithAdnlInfo"))
            {
                var spend = Value<SpendDetailedMetaData>(call.Controller.GetSpendReportWithAdnlInfo(new SpendParam { SpendStartDate = new DateTime(2026, 11, 2), SpendEndDate = new DateTime(2026, 11, 3) }));

                // The same two days give three rows, as many as the plain report.
                Assert.Equal(3, spend.Count);
                var yoghurt = spend[0];
                Assert.Equal("Food|Dairy|Yoghurt|Fjell|Fjell Yoghurt", string.Join("|", yoghurt.Sector, yoghurt.Market, yoghurt.Submarket, yoghurt.Brand, yoghurt.Product));
                Assert.Equal("NRK1=5200.46 TV2=3100.00", Channels(yoghurt));
                Assert.Equal("Travel|Holidays|Cruises|Havbris|Havbris Cruises", string.Join("|", spend[1].Sector, spend[1].Market, spend[1].Submarket, spend[1].Brand, spend[1].Product));
            }
        }

        [Fact]
        public void Days_without_spend_are_not_found()
        {
            using (var call = Controller("Post"))
            {
                // Two days with no spend give NotFound and this reason phrase instead of an empty
                // list.
                var response = call.Controller.Post(new SpendParam { SpendStartDate = new DateTime(2026, 11, 25), SpendEndDate = new DateTime(2026, 11, 26) });

                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
                Assert.Equal("No Spend Data found for the given Date", response.ReasonPhrase);
            }
        }

        [Fact]
        public void Without_a_start_date_the_day_is_today_and_a_long_range_is_cut_to_MaxSpendDays()
        {
            using (var call = Controller("Post"))
            {
                // The response is ignored, and only the dates the service kept are checked.
                call.Controller.Post(new SpendParam());
                var service = (ISpendDataService)call.Scope.GetService(typeof(ISpendDataService));
                // The default start is today's UTC date, and the end equals the start, giving a
                // single day.
                Assert.Equal(DateTime.UtcNow.Date, service.SpendStartDate.Date);
                Assert.Equal(service.SpendStartDate, service.SpendEndDate);
            }

            using (var call = Controller("GetSpendReportWithAdnlInfo"))
            {
                // A 38-day request: the end is cut back to 31 days after the start.
                var spend = Value<SpendDetailedMetaData>(call.Controller.GetSpendReportWithAdnlInfo(new SpendParam { SpendStartDate = new DateTime(2026, 11, 2), SpendEndDate = new DateTime(2026, 12, 10) }));

                var service = (ISpendDataService)call.Scope.GetService(typeof(ISpendDataService));
                Assert.Equal(new DateTime(2026, 12, 3), service.SpendEndDate);
                // A day inside the cut range stays, and a day after the cut end is gone.
                Assert.Contains(spend, s => s.Date == "20/11/2026");
                Assert.DoesNotContain(spend, s => s.Date == "05/12/2026");
            }
        }
    }
}
