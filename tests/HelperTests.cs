/*
 * Checks helpers around the web API: the help page's route ids, the CSV export of occurrences, the
 * CryptographicService round trip and the tracer's callback. Only the route and tracing tests use
 * AppHost.Configuration, and the others call the helpers directly. The CSV tests write real files,
 * read them back and delete them.
 */
using Bratevik.WebApi.CreativeMetadata.Areas.HelpPage;
using Bratevik.WebApi.CreativeMetadata.Helpers;
using Bratevik.WebApi.Helpers;
using Bratevik.WebApi.Models;
using Bratevik.WebApi.Services;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Web.Http;
using System.Web.Http.Tracing;
using Xunit;

namespace Bratevik.WebApi.Tests
{
    public class HelperTests
    {
        [Fact]
        public void The_help_page_ids_of_the_routes_are_uri_friendly()
        {
            // GetFriendlyId runs over every API description. The expected ids keep the HTTP method
            // in front and use hyphens where the route had slashes.
            var ids = AppHost.Configuration.Services.GetApiExplorer().ApiDescriptions.Select(d => d.GetFriendlyId()).ToList();

            Assert.Contains("POST-api-creative_page", ids);
            Assert.Contains("POST-api-spend-v2", ids);
        }

        [Fact]
        public void All_occurrences_are_exported_as_csv_and_a_year_keeps_its_own()
        {
            // en-GB puts the day before the month in the date column, as the row assert below
            // expects.
            var culture = new CultureInfo("en-GB");
            var data = new List<CreativeMetaData>
            {
                new CreativeMetaData { CreativeOccurrences = new List<CreativeOccurrenceMetaData>
                {
                    new CreativeOccurrenceMetaData(culture) { PublicationChannel = "NRK1", OccurenceDate = new DateTime(2026, 11, 2, 20, 15, 0), Cost1 = 5200.5 },
                    new CreativeOccurrenceMetaData(culture) { PublicationChannel = "TV2", OccurenceDate = new DateTime(2025, 3, 1, 19, 0, 0) }
                } }
            };
            // The export writes to the Windows folder c:\occurrence-results\, on Linux a file name of the working folder.
            var file = Path.Combine(Environment.CurrentDirectory, @"c:\occurrence-results\occurrences_all.csv");

            // Without a year every occurrence is written, a header plus two rows.
            UtilityHelper.AllOccurrenceDataToExcel(data);
            var all = File.ReadAllLines(file);
            // With a year only that year's occurrences stay. The older one drops, leaving a header
            // plus one row, and the same file name is overwritten.
            UtilityHelper.AllOccurrenceDataToExcel(data, new DateTime(2026, 1, 1));
            var year = File.ReadAllLines(file);
            // The export writes to a fixed path, so the file is removed to keep runs independent.
            File.Delete(file);

            var header = all[0].Split(',').ToList();
            Assert.Equal("\"PublicationChannel\"", header[0]);
            Assert.Contains("\"EventDate\"", header);
            Assert.Equal(3, all.Length);
            Assert.StartsWith("\"NRK1\",", all[1]);
            Assert.Contains("\"02/11/2026\"", all[1]);
            Assert.Equal(2, year.Length);
            Assert.StartsWith("\"NRK1\",", year[1]);

            // An occurrence without the chosen value is no match; no occurrences, nothing to export; no such field, no export.
            data[0].CreativeOccurrences.First().Publisher = "Schibsted";
            // The lower-case value still matches the capitalized one set above, so matching
            // ignores case. The occurrence with no value drops, leaving a header plus one row.
            UtilityHelper.AllDataOccurencePropertyValueAndByYearToExcel(data, "Publisher", "schibsted", new DateTime(2026, 1, 1));
            file = Path.Combine(Environment.CurrentDirectory, @"c:\occurrence-results\by_Publisher_by_year_2026.csv");
            var publisher = File.ReadAllLines(file);
            File.Delete(file);
            Assert.Equal(2, publisher.Length);
            Assert.StartsWith("\"NRK1\",", publisher[1]);
            // With empty occurrence lists the call must simply not throw.
            UtilityHelper.AllOccurrenceDataSplitByGroupToExcel(new List<CreativeMetaData> { new CreativeMetaData { CreativeOccurrences = new List<CreativeOccurrenceMetaData>() } }, "Publisher");
            // A property name the occurrence type lacks raises ArgumentException.
            Assert.Throws<ArgumentException>(() => UtilityHelper.AllOccurrenceDataSplitByGroupToExcel(data, "Channel"));
        }

        [Fact]
        public void The_site_id_cipher_text_reads_back_and_a_broken_one_is_refused()
        {
            var crypto = new CryptographicService();

            Assert.Equal("4711", crypto.Decrypt(crypto.Encrypt("4711")));
            // Text that is not a cipher text raises CryptographicException rather than decrypting
            // to some other string.
            Assert.Throws<CryptographicException>(() => crypto.Decrypt("not a cipher text"));
        }

        [Fact]
        public void A_trace_whose_action_holds_the_request_is_written()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "http://localhost/api/spend");
            // Attaching the app's configuration makes the bare request look like one routed
            // through the app.
            request.SetConfiguration(AppHost.Configuration);
            string message = null;

            // The callback only runs if the tracer writes the record. Otherwise message stays null
            // and the assert fails.
            new CustomTracer().Trace(request, "System.Web.Http.Controllers", TraceLevel.Info, record => message = record.Request.Method + " " + request.RequestUri);

            Assert.Equal("POST http://localhost/api/spend", message);
        }
    }
}
