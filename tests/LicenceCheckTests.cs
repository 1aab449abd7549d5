/*
 * Covers the licence layer: the authorization filter on each licensed controller, and the
 * repositories that read licence access definitions, default searches and site details.
 * AssertRefused finds the CustomAuthorizationAttribute in an action's filter pipeline and runs
 * OnAuthorization by hand, so no HTTP pipeline is involved. The repository test inserts rows for
 * the default licence's id and site, resolves the repositories from the call's dependency scope,
 * and deletes the rows in a finally block.
 */
using Bratevik.WebApi.App_Start;
using Bratevik.WebApi.Controllers;
using Bratevik.WebApi.CreativeMetadata.Controllers;
using Bratevik.WebApi.DAL.Interfaces;
using System;
using System.Linq;
using System.Net;
using Xunit;

namespace Bratevik.WebApi.Tests
{
    public class LicenceCheckTests
    {
        [Fact]
        public void Every_job_is_refused_without_the_key_of_a_stored_licence()
        {
            // Three tokens: none, a random GUID, and text that does not parse as a GUID.
            foreach (var token in new[] { null, Guid.NewGuid().ToString(), "not-a-key" })
            {
                // Calls are built with a null licence, so the filter alone decides.
                AssertRefused(AppHost.Controller<CreativeMetadataController>("GetCreatives", "http://localhost/api/creative", null), token);
                AssertRefused(AppHost.Controller<SpendDataController>("Post", "http://localhost/api/spend", null), token);
                AssertRefused(AppHost.Controller<AdvertiserController>("Post", "http://localhost/api/advertiser", null), token);
            }
        }

        /// <summary>
        /// Takes ownership of the call and disposes it. The token goes into the Token header only
        /// when one is given, which covers the missing-header case. Single demands exactly one such
        /// attribute in the pipeline. After the check, the context must hold a 401 and the
        /// controller's License must still be null.
        /// </summary>
        private static void AssertRefused<T>(Call<T> call, string token) where T : BaseLicenseController
        {
            using (call)
            {
                if (token != null)
                    call.Request.Headers.Add("Token", token);
                var context = call.Controller.ActionContext;
                var check = context.ActionDescriptor.GetFilterPipeline().Select(f => f.Instance).OfType<CustomAuthorizationAttribute>().Single();

                check.OnAuthorization(context);

                Assert.Equal(HttpStatusCode.Unauthorized, context.Response.StatusCode);
                Assert.Null(call.Controller.License);
            }
        }

        [Fact]
        public void The_repositories_read_access_definitions_default_search_and_site_details()
        {
            var license = AppHost.License();
            // Two definitions for the SpendData controller. Ordering by search reference gives
            // 7001 before 7002.
            AppHost.Execute("INSERT INTO license_access_definition (license_id, controller_name, method_name, portfolio_search_ref) VALUES (@p0, 'SpendData', 'Post', '7001'), (@p0, 'SpendData', 'GetSpendReportWithAdnlInfo', '7002')", license.Id);
            AppHost.Execute("INSERT INTO default_search (site_id, criteria) VALUES (@p0, '<PortfolioSelectedFiltersModel><AllowDigitalPremium>true</AllowDigitalPremium></PortfolioSelectedFiltersModel>')", license.SiteId);
            // A NULL area flag checks that a nullable column reads back as null, not false.
            AppHost.Execute("INSERT INTO client_site_detail (site_id, has_media_agency, has_nielsen_area, has_postcode) VALUES (@p0, true, NULL, false)", license.SiteId);
            try
            {
                using (var call = AppHost.Controller<SpendDataController>("Post", "http://localhost/api/spend", license))
                {
                    // Both repositories come from the call's own dependency scope.
                    var licenses = (ILicenseManagementRepository)call.Scope.GetService(typeof(ILicenseManagementRepository));
                    var portfolio = (IPortfolioManagementRepository)call.Scope.GetService(typeof(IPortfolioManagementRepository));

                    var definitions = licenses.GetLicenseAccessDefinitions(license.Id).OrderBy(d => d.PortfolioSearchRef).ToList();
                    Assert.Equal(new[] { "Post:7001", "GetSpendReportWithAdnlInfo:7002" }, definitions.Select(d => d.MethodName + ":" + d.PortfolioSearchRef));
                    Assert.All(definitions, d => Assert.Equal("SpendData", d.ControllerName));
                    // GetLicense gives null for this licence's key.
                    Assert.Null(licenses.GetLicense(license.WebApiKey));

                    Assert.Contains("<AllowDigitalPremium>true</AllowDigitalPremium>", portfolio.GetDefaultSearch(license.SiteId).Criteria);
                    // A site id with no row gives null rather than an empty object.
                    Assert.Null(portfolio.GetDefaultSearch(license.SiteId + 1));
                    var site = portfolio.GetClientSitedetails(license.SiteId).Single();
                    Assert.True(site.HasMediaAgency);
                    Assert.Null(site.HasNielsenArea);
                    Assert.False(site.HasPostcode);
                }
            }
            finally
            {
                AppHost.Execute("DELETE FROM license_access_definition WHERE license_id = @p0", license.Id);
                AppHost.Execute("DELETE FROM default_search WHERE site_id = @p0", license.SiteId);
                AppHost.Execute("DELETE FROM client_site_detail WHERE site_id = @p0", license.SiteId);
            }
        }
    }
}
