// Stand-in for the Portfolio search service and its media web, outside servers that cannot be had here.
// It answers the API paths that the web app's Web.config names under ServiceBaseUrl, computing every answer
// from the request and the creatives and spend rows of portfolio-data.json, and serves media/ under BaseWebMediaUrl.
// Usage: mono PortfolioService.exe <path of the web app's Web.config>
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace PortfolioService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = XDocument.Load(args[0]).Descendants("appSettings").Elements("add")
                .ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var portfolio = new Portfolio(settings, JObject.Parse(File.ReadAllText(Path.Combine(folder, "portfolio-data.json"))), Path.Combine(folder, "media"));

            var listener = new HttpListener();
            listener.Prefixes.Add(settings["ServiceBaseUrl"]);
            listener.Start();
            Console.WriteLine("Portfolio stand-in listening on " + settings["ServiceBaseUrl"]);
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => portfolio.Handle(context));
            }
        }
    }

    public class Portfolio
    {
        private const int CreativeIdKeyword = 4, CompanyKeyword = 11, BrandKeyword = 12, ProductKeyword = 13;
        private const int CreativeDateFilter = 1;

        private readonly Dictionary<string, string> _settings;
        private readonly List<JObject> _creatives;
        private readonly List<JObject> _spend;
        private readonly string _mediaFolder;
        private readonly string _mediaPath;

        public Portfolio(Dictionary<string, string> settings, JObject data, string mediaFolder)
        {
            _settings = settings;
            _creatives = data["creatives"].Cast<JObject>().ToList();
            _spend = data["spend"].Cast<JObject>().ToList();
            _mediaFolder = mediaFolder;
            _mediaPath = new Uri(settings["BaseWebMediaUrl"]).AbsolutePath;
        }

        public void Handle(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath;
                if (path.StartsWith(_mediaPath))
                {
                    ServeMedia(context, Uri.UnescapeDataString(path.Substring(_mediaPath.Length)));
                    return;
                }

                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var search = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : null;
                object answer;
                if (path == Api("CreativeMeatadataApi"))
                    answer = Page(search, Find(search).ToList());
                else if (path == Api("CreativeIdApi"))
                    answer = Page(search, Find(search).Select(c => (string)c["RecordNumber"]).ToList());
                else if (path == Api("CreativeDetailsApi"))
                    answer = Details(context.Request.QueryString);
                else if (path == Api("MediaFilesZippedApi"))
                    answer = Find(search).SelectMany(c => c["AvaliableFileTypes"].Select(f => new { Key = (string)c["RecordNumber"], Value = (string)f["VirtualDirectoryPath"] })).ToList();
                else if (path == Api("AdvertiserSearchApi"))
                    answer = Advertisers(search);
                else if (path == Api("SpendDataApi"))
                    answer = Spend(search);
                else
                    answer = null;

                if (answer == null)
                    Write(context, 404, new { Message = "Nothing found for " + context.Request.Url.PathAndQuery });
                else
                    Write(context, 200, answer);
            }
            catch (Exception e)
            {
                Write(context, 500, new { Message = "An error has occurred.", ExceptionMessage = e.Message, ExceptionType = e.GetType().FullName, StackTrace = e.StackTrace });
            }
        }

        private string Api(string setting)
        {
            return new Uri(new Uri(_settings["ServiceBaseUrl"]), _settings[setting]).AbsolutePath;
        }

        // The Search's filters are written with their backing-field names ([Serializable] SearchFilters).
        private static JToken Filter(JObject search, string name)
        {
            var filters = search["Filters"];
            return filters?[name] ?? filters?["<" + name + ">k__BackingField"];
        }

        private static List<string> Strings(JToken token)
        {
            return token is JArray array ? array.Select(t => (string)t).ToList() : new List<string>();
        }

        /// <summary>
        /// The creatives that every filter of the search lets through, by creative id.
        /// </summary>
        private IEnumerable<JObject> Find(JObject search)
        {
            IEnumerable<JObject> found = _creatives;
            foreach (var when in Filter(search, "WhenFilterOptions") as JArray ?? new JArray())
            {
                var from = ((DateTime)when["StartDate"]).Date;
                var to = when["EndDate"] == null || when["EndDate"].Type == JTokenType.Null ? DateTime.MaxValue : ((DateTime)when["EndDate"]).Date.AddDays(1);
                if ((int)when["FilterType"] == CreativeDateFilter)
                    found = found.Where(c => (DateTime)c["FirstRunDate"] >= from && (DateTime)c["FirstRunDate"] < to);
                else
                    found = found.Where(c => c["PortfolioOccurrences"].Any(o => (DateTime)o["OccurenceDate"] >= from && (DateTime)o["OccurenceDate"] < to));
            }

            var advertisers = Strings(Filter(search, "AdvertiserHierarchies"));
            if (advertisers.Any())
                found = found.Where(c => advertisers.Any(h => InHierarchy(h, c, "Company", "Brand", "Product")));

            var sectors = Strings(Filter(search, "CategoryHierarchies"));
            if (sectors.Any())
                found = found.Where(c => sectors.Any(h => InHierarchy(h, c, "Category1", "Category2", "Category3")));

            var media = (Filter(search, "MediaTypes") as JArray ?? new JArray()).Select(m => (string)m["Media"]).ToList();
            if (media.Any())
                found = found.Where(c => media.Contains(((int)c["SourceRef"]).ToString()));

            var keywords = Filter(search, "KeyWordCategories") as JArray;
            if (keywords != null && keywords.Any(k => (int)k == CreativeIdKeyword))
            {
                var id = (string)Filter(search, "KeywordSearchTerm");
                found = found.Where(c => string.Equals((string)c["RecordNumber"], id, StringComparison.OrdinalIgnoreCase));
            }
            return found.OrderBy(c => (string)c["RecordNumber"]);
        }

        // "A;B;C": each level given must equal the creative's field at that level.
        private static bool InHierarchy(string hierarchy, JObject creative, params string[] fields)
        {
            var levels = hierarchy.Split(';');
            return levels.Select((level, i) => level == "" || string.Equals(level, (string)creative[fields[i]], StringComparison.OrdinalIgnoreCase)).All(ok => ok);
        }

        private static object Page<T>(JObject search, List<T> found)
        {
            return new { Count = found.Count, Results = found.Skip((int)search["Skip"]).Take((int)search["Take"]) };
        }

        private JObject Details(NameValueCollection query)
        {
            var creative = _creatives.FirstOrDefault(c => string.Equals((string)c["RecordNumber"], query["id"], StringComparison.OrdinalIgnoreCase));
            if (creative == null)
                return null;
            var details = (JObject)creative.DeepClone();
            if (!bool.Parse(query["includeOccurrences"] ?? "false"))
                details["PortfolioOccurrences"] = new JArray();
            return details;
        }

        /// <summary>
        /// Advertiser, brand or product paths whose field matches the keyword: every "AND" term must match,
        /// a term ending in * as a word prefix, any other as a part of the name.
        /// </summary>
        private object Advertisers(JObject search)
        {
            var category = (int)((JArray)Filter(search, "KeyWordCategories")).First();
            var field = category == CompanyKeyword ? "Company" : category == BrandKeyword ? "Brand" : category == ProductKeyword ? "Product" : null;
            var terms = ((string)Filter(search, "KeywordSearchTerm")).Split(new[] { " AND " }, StringSplitOptions.None).Select(t => t.Trim().Trim('"')).ToList();

            var results = new List<string>();
            foreach (var c in _creatives.Where(c => field != null && terms.All(t => Matches((string)c[field], t))))
            {
                string sector = (string)c["Category1"], company = (string)c["Company"], brand = (string)c["Brand"], product = (string)c["Product"];
                switch ((string)Filter(search, "GroupBy"))
                {
                    case "advertiserPath":
                        results.AddRange(new[] { $"{sector};{company}", $"{sector};{company};{brand}", $"{sector};{company};{brand};{product}" });
                        break;
                    case "brandPath":
                        results.AddRange(new[] { $"{company};{brand}", $"{company};{brand};{product}" });
                        break;
                    default:
                        results.Add(product);
                        break;
                }
            }
            results = results.Distinct().OrderBy(r => r).ToList();
            return new JObject { ["<Count>k__BackingField"] = results.Count, ["<Results>k__BackingField"] = new JArray(results) };
        }

        private static bool Matches(string value, string term)
        {
            if (value == null)
                return false;
            if (!term.EndsWith("*"))
                return value.IndexOf(term, StringComparison.OrdinalIgnoreCase) >= 0;
            var prefix = term.TrimEnd('*');
            return value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || value.IndexOf(" " + prefix, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The spend rows of the search's SearchID on the days of its event date range, keyed as a cube's members.
        /// </summary>
        private object Spend(JObject search)
        {
            var when = ((JArray)Filter(search, "WhenFilterOptions")).First();
            var from = ((DateTime)when["StartDate"]).Date;
            var to = ((DateTime)when["EndDate"]).Date;
            var rows = _spend
                .Where(r => (int)r["SearchID"] == (int)search["SearchID"] && (DateTime)r["Date"] >= from && (DateTime)r["Date"] <= to)
                .Select(r => new JObject
                {
                    ["Products.Company Name.Company Name.MEMBER_CAPTION"] = r["Company"],
                    ["Products.Brand Name.Brand Name.MEMBER_CAPTION"] = r["Brand"],
                    ["Products.Product Name.Product Name.MEMBER_CAPTION"] = r["Product"],
                    ["Category Hierarchies.Category1 Name.Category1 Name.MEMBER_CAPTION"] = r["Sector"],
                    ["Category Hierarchies.Category2 Name.Category2 Name.MEMBER_CAPTION"] = r["Market"],
                    ["Category Hierarchies.Category3 Name.Category3 Name.MEMBER_CAPTION"] = r["Submarket"],
                    ["Medias.Media.Media.MEMBER_CAPTION"] = r["Media"],
                    ["Media Channels.Media Channel.Media Channel.MEMBER_CAPTION"] = r["MediaChannel"],
                    ["Event Dates.Date.Date.MEMBER_CAPTION"] = ((DateTime)r["Date"]).ToString("dd/MM/yyyy"),
                    [_settings["SpendMeasure"]] = r["NetSpend"]
                });
            return new JObject { ["<Data>k__BackingField"] = new JArray(rows) };
        }

        private void ServeMedia(HttpListenerContext context, string relativePath)
        {
            var file = Path.GetFullPath(Path.Combine(_mediaFolder, relativePath));
            if (!file.StartsWith(Path.GetFullPath(_mediaFolder)) || !File.Exists(file))
            {
                Write(context, 404, new { Message = "No media file " + relativePath });
                return;
            }
            var bytes = File.ReadAllBytes(file);
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = bytes.Length;
            if (context.Request.HttpMethod != "HEAD")
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static void Write(HttpListenerContext context, int status, object answer)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
