/*
 * Exercises the creative metadata controller end to end through AppHost. Each test builds a
 * controller call for one action and licence, invokes the action directly and reads the typed
 * value out of the returned ObjectContent. Search wraps GetCreatives with a page number and an
 * optional licence. Ids reduces a response to its creative references, and any non-OK status gives
 * an empty list, so refusals and empty results compare alike. Paging totals are read from the
 * X-Pagination header of HttpContext.Current straight after the call they belong to. Tests that
 * add rows to default_search or client_site_detail delete them again in finally blocks.
 */
using Bratevik.WebApi.Controllers;
using Bratevik.WebApi.CreativeMetadata;
using Bratevik.WebApi.DAL.Models;
using Bratevik.WebApi.Enums;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Services;
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using Xunit;

namespace Bratevik.WebApi.Tests
{
    /// <summary>
    /// Expected references, counts and occurrence times are tied to the fixture rows in the
    /// database and the media files under MediaFolder.
    /// </summary>
    public class CreativeTests
    {
        /// <summary>
        /// Resolved four folders up from the working directory, so the result depends on where the
        /// test runner starts. AssertHoldsMedia compares zip entries byte for byte with files here.
        /// </summary>
        private static readonly string MediaFolder = Path.GetFullPath("../../../../stubs/PortfolioService/media");

        /// <summary>
        /// The page goes both into the request URL the call is built from and into the action
        /// argument. A null licence falls back to AppHost.License(). The call is disposed when the
        /// action returns, but the response is still read afterwards.
        /// </summary>
        private static HttpResponseMessage Search(CreativeParam param, int page = 1, License license = null)
        {
            using (var call = AppHost.Controller<CreativeMetadataController>("GetCreatives", "http://localhost/api/creative?page=" + page, license ?? AppHost.License()))
                return call.Controller.GetCreatives(param, page);
        }

        private static List<string> Ids(HttpResponseMessage response)
        {
            // Any status other than OK yields an empty list, so a NotFound, a BadRequest and an
            // empty result all satisfy Assert.Empty alike.
            return response.StatusCode == HttpStatusCode.OK ? Value<List<CreativeMetaData>>(response).Select(c => c.CreativeReference).ToList() : new List<string>();
        }

        private static T Value<T>(HttpResponseMessage response)
        {
            // The cast only works on responses built from an object. A string or stream content
            // throws InvalidCastException, and so does a T that does not match the value.
            return (T)((ObjectContent)response.Content).Value;
        }

        private static Call<CreativeMetadataController> Controller(string action, License license = null)
        {
            // The URL is the action name under api/creative. The default licence is used unless
            // one is passed, and callers dispose the call with using.
            return AppHost.Controller<CreativeMetadataController>(action, "http://localhost/api/creative/" + action, license ?? AppHost.License());
        }

        [Fact]
        public void A_search_by_event_dates_and_medium_returns_the_creatives_with_their_occurrences_and_paging()
        {
            // Three event days with television only. The first creative's second occurrence lies
            // two days after the event range, so the occurrences returned are not cut to the event
            // dates.
            var response = Search(new CreativeParam { EventStartDate = new DateTime(2026, 11, 1), EventEndDate = new DateTime(2026, 11, 3), Medium = new List<SourceEnum> { SourceEnum.Television } });

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var creatives = Value<List<CreativeMetaData>>(response);
            Assert.Equal(new[] { "NV1001", "NV1004" }, creatives.Select(c => c.CreativeReference));
            Assert.Equal(3, creatives[0].CreativeOccurrences.Count);
            Assert.Equal(new DateTime(2026, 11, 5, 19, 40, 0), creatives[0].CreativeOccurrences.ElementAt(1).OccurenceDate);
            Assert.Equal("Fjell Yoghurt", creatives[0].Product);
            // The totals travel in a JSON header rather than in the body: two matches fit one
            // page.
            var paging = JObject.Parse(HttpContext.Current.Response.Headers["X-Pagination"]);
            Assert.Equal(2, (int)paging["totalCount"]);
            Assert.Equal(1, (int)paging["totalPages"]);
        }

        [Fact]
        public void The_creatives_come_out_under_the_response_names()
        {
            // The body is parsed as JSON text, so these asserts pin the serialized property names
            // rather than the model's.
            var response = Search(new CreativeParam { CreativeStartDate = new DateTime(2026, 11, 4), Medium = new List<SourceEnum> { SourceEnum.Internet } });

            var json = JArray.Parse(response.Content.ReadAsStringAsync().Result);
            var creative = (JObject)json.Single();
            Assert.Equal("NV1003", (string)creative["CreativeReference"]);
            Assert.Equal("png", (string)creative["FileType"]);
            // The JSON name here is FilePath. The media files test below reads the same relative
            // path through VirtualDirectoryPath.
            Assert.Equal("uk/NV1003/NV1003.png", (string)creative["MediaFiles"]["SourceFiles"][0]["FilePath"]);
            // The JObject indexer returns null only for a missing key, while a JSON null gives a
            // JValue. This therefore asserts that BannerFormat is left out of the output entirely.
            Assert.Null(creative["BannerFormat"]);
        }

        [Fact]
        public void The_filters_reach_the_search_and_the_dates_are_kept_in_bounds()
        {
            var november = new CreativeParam { EventStartDate = new DateTime(2026, 11, 1), EventEndDate = new DateTime(2026, 11, 30) };
            // The advertiser and brand pair filters over the whole month, and two creatives match.
            november.Advertisers = new List<AdvertiserBrandProdParam> { new AdvertiserBrandProdParam { Advertiser = "Nordic Dairy", Brand = "Fjell" } };
            Assert.Equal(new[] { "NV1001", "NV1002" }, Ids(Search(november)));

            // A sector filter over a creative range of one month.
            var travel = new CreativeParam { CreativeStartDate = new DateTime(2026, 10, 15), CreativeEndDate = new DateTime(2026, 11, 14), Sectors = new List<CategoryHeirarchy> { new CategoryHeirarchy { Sector = "Travel" } } };
            Assert.Equal(new[] { "NV1004" }, Ids(Search(travel)));

            // A creative date range longer than MaxLastCreativeDays (31) ends 31 days after its start.
            var autumn = new CreativeParam { CreativeStartDate = new DateTime(2026, 10, 1), CreativeEndDate = new DateTime(2026, 12, 31) };
            // A three-month request still gives the one creative found by the sector search above.
            Assert.Equal(new[] { "NV1004" }, Ids(Search(autumn)));

            // A start date in the future is today's.
            var future = Search(new CreativeParam { CreativeStartDate = DateTime.Now.AddYears(1) });
            // Nothing matches, and the answer is NotFound rather than an OK with an empty list.
            Assert.Equal(HttpStatusCode.NotFound, future.StatusCode);

            // An event start date alone is a day of its own.
            Assert.Equal(new[] { "NV1001", "NV1004" }, Ids(Search(new CreativeParam { EventStartDate = new DateTime(2026, 11, 2) })));

            // The event date range is cut by its own length, not the creative range's.
            Assert.Equal(new[] { "NV1006" }, Ids(Search(new CreativeParam { EventStartDate = new DateTime(2026, 9, 1), EventEndDate = new DateTime(2026, 12, 31) })));
            // Both ranges are set, the creative range three months long and the event range a
            // single day. No creative matches.
            Assert.Empty(Ids(Search(new CreativeParam { CreativeStartDate = new DateTime(2026, 10, 1), CreativeEndDate = new DateTime(2026, 12, 31), EventStartDate = new DateTime(2026, 11, 1), EventEndDate = new DateTime(2026, 11, 1) })));
        }

        [Fact]
        public void A_page_past_the_last_is_refused()
        {
            // Without a medium filter, page 2 lies beyond the last page. The controller answers
            // BadRequest with this reason phrase, not an empty page.
            var response = Search(new CreativeParam { EventStartDate = new DateTime(2026, 11, 1), EventEndDate = new DateTime(2026, 11, 3) }, 2);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal("Invalid Page Number", response.ReasonPhrase);
        }

        [Fact]
        public void The_ids_route_returns_every_matching_id()
        {
            // Each call builds a fresh GetCreativeRecordNums call with a Food sector filter and
            // reads the id list. The call is disposed before the paging header is read below, and
            // the header is still there.
            Func<DateTime, DateTime?, IEnumerable<string>> ids = (start, end) =>
            {
                using (var call = Controller("GetCreativeRecordNums"))
                    return Value<IEnumerable<string>>(call.Controller.GetCreativeRecordNums(new CreativeParam { EventStartDate = start, EventEndDate = end, Sectors = new List<CategoryHeirarchy> { new CategoryHeirarchy { Sector = "Food" } } }));
            };

            Assert.Equal(new[] { "NV1001", "NV1002" }, ids(new DateTime(2026, 11, 1), new DateTime(2026, 11, 30)));
            var paging = JObject.Parse(HttpContext.Current.Response.Headers["X-Pagination"]);
            Assert.Equal(2, (int)paging["totalCount"]);
            Assert.Equal(1, (int)paging["totalPages"]);
            // An event date range longer than MaxLastCreativeDays (31) ends 31 days after its start; a start alone is its own day.
            Assert.Equal(new[] { "NV1006" }, ids(new DateTime(2026, 9, 1), new DateTime(2026, 11, 30)));
            Assert.Equal(new[] { "NV1002" }, ids(new DateTime(2026, 11, 3), null));
        }

        [Fact]
        public void Details_return_the_creative()
        {
            using (var call = Controller("GetCreativeDetails"))
            {
                // A lower-case id gives back the upper-case reference, so the lookup ignores case.
                var creative = Value<CreativeMetaData>(call.Controller.GetCreativeDetails(new CreativeDetailsParam { CreativeID = "nv1002" }));

                Assert.Equal("NV1002", creative.CreativeReference);
                Assert.Equal("Nordic Dairy", creative.Advertiser);
                Assert.Equal(new DateTime(2026, 11, 10), creative.LastRecordedDate);
                // Without site details that turn on the agency column, the agency is an empty
                // string rather than null. The germany media test below fills it.
                Assert.Equal("", creative.MediaAgency);
                // Only the prefix is compared. The encrypted id that follows is not checked.
                Assert.StartsWith("http://127.0.0.1:5081/results/creativedetails?encryptedId=", creative.CreativeUrl);
            }
        }

        [Fact]
        public void Occurrences_are_those_of_the_creative_in_the_date_range()
        {
            // A non-OK response gives an empty list, so a refusal shows up as a count of zero.
            Func<DateTime?, DateTime?, List<DateTime>> occurrences = (start, end) =>
            {
                using (var call = Controller("GetOccurrences"))
                {
                    var response = call.Controller.GetOccurrences(new CreativeOccurrenceParam { CreativeID = "NV1001", OccurrenceStartDate = start, OccurrenceEndDate = end });
                    return response.StatusCode == HttpStatusCode.OK ? Value<List<CreativeOccurrenceMetaData>>(response).Select(o => o.OccurenceDate).ToList() : new List<DateTime>();
                }
            };

            // With no bounds, all three occurrences come back.
            Assert.Equal(3, occurrences(null, null).Count);
            // A closed range around one occurrence keeps only that one.
            Assert.Equal(new[] { new DateTime(2026, 11, 5, 19, 40, 0) }, occurrences(new DateTime(2026, 11, 4), new DateTime(2026, 11, 6)));
            // An open end through the controller still reaches the occurrence ten days after the
            // start.
            Assert.Equal(new[] { new DateTime(2026, 11, 20, 21, 0, 0) }, occurrences(new DateTime(2026, 11, 10), null));

            // The proxy itself takes an open end as today.
            var license = AppHost.License();
            // The proxy takes the licence's key and membership id, and the site id encrypted by
            // CryptographicService, the same service HelperTests round-trips.
            var proxy = new CreativeMetaDataProxy(license.WebApiKey.ToString(), license.MembershipId, new CryptographicService().Encrypt(license.SiteId.ToString()));
            // The plain site id is passed as well. The result is counted only, here two
            // occurrences from the start onward.
            Assert.Equal(2, proxy.GetOccurrences("NV1001", license.SiteId, new DateTime(2026, 11, 5), null, 0, false).Count);

            // The first page of several is the lowest by number.
            using (var call = Controller("GetOccurrences"))
                Assert.Equal("9 / 48", Value<List<CreativeOccurrenceMetaData>>(call.Controller.GetOccurrences(new CreativeOccurrenceParam { CreativeID = "NV1002" }))[0].PageNumber);
        }

        [Fact]
        public void Media_files_list_the_thumbnail_and_the_source_files()
        {
            using (var call = Controller("GetMediaFiles"))
            {
                // The media listing for a creative with one still-image source file.
                var files = Value<CreativeMediaFiles>(call.Controller.GetMediaFiles(new CreativeDetailsParam { CreativeID = "NV1003" }));

                // The thumbnail comes back as an absolute URL under the media base, while the
                // source files stay relative paths.
                Assert.Equal("http://127.0.0.1:5081/media/uk/NV1003/NV1003_thumb.jpg", files.Thumbnail);
                Assert.Equal(new[] { "uk/NV1003/NV1003.png" }, files.SourceFiles.Select(f => f.VirtualDirectoryPath));
            }
        }

        [Fact]
        public void Zipped_media_files_hold_the_creatives_files()
        {
            using (var call = Controller("GetMediaFilesZipped"))
            {
                // Result blocks on the async action. The attachment is named after the creative
                // id.
                var response = call.Controller.GetMediaFilesZipped(new CreativeDetailsParam { CreativeID = "NV1001" }).Result;

                Assert.Equal("NV1001.zip", response.Content.Headers.ContentDisposition.FileName);
                // The archive must hold one entry whose bytes equal the stored mp4.
                AssertHoldsMedia(response.Content.ReadAsByteArrayAsync().Result, "NV1001", "uk/NV1001/NV1001.mp4");
            }
        }

        [Fact]
        public void Zipped_media_files_are_encrypted_to_the_licence_key_where_it_asks()
        {
            // A throwaway GnuPG home named with a fresh GUID keeps the generated key out of any
            // existing keyring. The finally block deletes it even when an assertion fails.
            var home = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gpg-" + Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                // Unattended key generation from a parameter block on standard input: RSA 2048 key
                // and subkey, no expiry and no passphrase, so the later decrypt needs no prompt.
                Gpg(home, "--gen-key", "Key-Type: RSA\nKey-Length: 2048\nSubkey-Type: RSA\nSubkey-Length: 2048\nName-Real: Licensee\nExpire-Date: 0\n%no-protection\n%commit\n");
                // The ASCII-armored public key text is taken from gpg's standard output.
                var publicKey = Gpg(home, "--armor --export", "");
                // The licence carries the exported public key, and with it the zip action encrypts
                // its output.
                using (var call = Controller("GetMediaFilesZipped", AppHost.License(1, publicKey)))
                {
                    var response = call.Controller.GetMediaFilesZipped(new CreativeDetailsParam { CreativeID = "NV1005" }).Result;

                    // The .pgp suffix on the attachment name marks the encrypted form.
                    Assert.Equal("NV1005.zip.pgp", response.Content.Headers.ContentDisposition.FileName);
                    File.WriteAllBytes(Path.Combine(home, "media.pgp"), response.Content.ReadAsByteArrayAsync().Result);
                    // Decrypting in the same home needs the secret key generated there, so success
                    // shows the output was encrypted to that key.
                    Gpg(home, "--output " + Path.Combine(home, "media.zip") + " --decrypt " + Path.Combine(home, "media.pgp"), "");
                    AssertHoldsMedia(File.ReadAllBytes(Path.Combine(home, "media.zip")), "NV1005", "uk/NV1005/NV1005.mp3");
                }
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }

        /// <summary>
        /// Reads the archive from memory with DotNetZip. Single fails unless there is exactly one
        /// entry. The entry name only has to start with the creative id, and the extracted bytes
        /// must equal the media file under MediaFolder.
        /// </summary>
        private static void AssertHoldsMedia(byte[] zipBytes, string creativeId, string mediaFile)
        {
            using (var zip = ZipFile.Read(new MemoryStream(zipBytes)))
            {
                var entry = zip.Single();
                Assert.StartsWith(creativeId, entry.FileName);
                var content = new MemoryStream();
                entry.Extract(content);
                Assert.Equal(File.ReadAllBytes(Path.Combine(MediaFolder, mediaFile)), content.ToArray());
            }
        }

        private static string Gpg(string home, string arguments, string input)
        {
            // Runs gpg against the given home with --batch and --yes so it never prompts or stops
            // on existing files. Redirecting the streams requires UseShellExecute false.
            var start = new ProcessStartInfo("gpg", "--homedir " + home + " --batch --yes " + arguments) { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            using (var gpg = Process.Start(start))
            {
                gpg.StandardInput.Write(input);
                // Closing standard input marks the end of input. Without it gpg would keep waiting
                // and ReadToEnd would not return.
                gpg.StandardInput.Close();
                var output = gpg.StandardOutput.ReadToEnd();
                var errors = gpg.StandardError.ReadToEnd();
                gpg.WaitForExit();
                // A non-zero exit fails the test with gpg's error text as the message.
                Assert.True(gpg.ExitCode == 0, errors);
                return output;
            }
        }

        [Fact]
        public void A_request_without_a_creative_id_or_a_filter_is_refused()
        {
            // Every action must refuse alike. GetCreativeDetails gets an empty id, and the others
            // get a param left at its defaults.
            foreach (var action in new[] { "GetCreativeDetails", "GetOccurrences", "GetMediaFiles", "GetMediaFilesZipped" })
            {
                using (var call = Controller(action))
                {
                    var controller = call.Controller;
                    var response = action == "GetCreativeDetails" ? controller.GetCreativeDetails(new CreativeDetailsParam { CreativeID = "" })
                        : action == "GetOccurrences" ? controller.GetOccurrences(new CreativeOccurrenceParam())
                        : action == "GetMediaFiles" ? controller.GetMediaFiles(new CreativeDetailsParam())
                        : controller.GetMediaFilesZipped(new CreativeDetailsParam()).Result;
                    Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
                    Assert.Equal("Invalid Creative Id", response.ReasonPhrase);
                }
            }

            // Only an ApiKey is set. The key does not count as a search filter, so the search is
            // refused.
            var unfiltered = Search(new CreativeParam { ApiKey = "key" });
            Assert.Equal(HttpStatusCode.BadRequest, unfiltered.StatusCode);
            Assert.Equal("At least one search filter should be set.", unfiltered.ReasonPhrase);
        }

        [Fact]
        public void In_portfolio_germany_media_mode_the_sites_details_choose_the_columns()
        {
            var license = AppHost.License();
            // The germany media mode reads these rows: a default search allowing digital premium,
            // and site details turning the agency and area columns on and the postcode column off.
            AppHost.Execute("INSERT INTO default_search (site_id, criteria) VALUES (@p0, '<PortfolioSelectedFiltersModel><AllowDigitalPremium>true</AllowDigitalPremium></PortfolioSelectedFiltersModel>')", license.SiteId);
            AppHost.Execute("INSERT INTO client_site_detail (site_id, has_media_agency, has_nielsen_area, has_postcode) VALUES (@p0, true, true, false)", license.SiteId);
            try
            {
                // The mode override holds until the using block disposes it, and it covers both
                // the details call and the search.
                using (AppHost.Setting("ApplicationMode", "PortfolioGermanyMedia"))
                using (var call = Controller("GetCreativeDetails", license))
                {
                    var creative = Value<CreativeMetaData>(call.Controller.GetCreativeDetails(new CreativeDetailsParam { CreativeID = "NV1001" }));
                    Assert.Equal("Fjord Media", creative.MediaAgency);
                    Assert.Equal("N1", creative.NielsenCode);
                    // A column turned off comes back as an empty string, not null.
                    Assert.Equal("", creative.Postcode);

                    // The same licence is passed, so the search sees the same site rows as the
                    // details call.
                    var found = Value<List<CreativeMetaData>>(Search(new CreativeParam { CreativeStartDate = new DateTime(2026, 11, 2), Medium = new List<SourceEnum> { SourceEnum.Television } }, 1, license)).Single();
                    // The search path fills the agency group too, and keeps the postcode empty
                    // like the details call.
                    Assert.Equal("Fjord Group", found.MediaAgencyGroup);
                    Assert.Equal("", found.Postcode);
                }
            }
            finally
            {
                // The rows are keyed by the site id, so deleting by it removes only what this test
                // added.
                AppHost.Execute("DELETE FROM default_search WHERE site_id = @p0", license.SiteId);
                AppHost.Execute("DELETE FROM client_site_detail WHERE site_id = @p0", license.SiteId);
            }
        }
    }
}
