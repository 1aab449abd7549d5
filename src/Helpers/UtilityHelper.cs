/*
 * Exports creative occurrence records to CSV files and provides small JSON, XML-text and
 * HTTP-error helpers. The occurrence exporters flatten the CreativeOccurrences of every
 * CreativeMetaData, then filter or group them. CreateDataTable builds a DataTable from the results
 * by reflecting over the element type's public properties. ConvertDtToCsv then writes that table
 * as a quoted CSV file under a fixed directory. ToJSON and RemoveInvalidXmlChars are independent
 * string helpers.
 */
using Bratevik.WebApi.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using System.Xml;

namespace Bratevik.WebApi.Helpers
{
    /// <summary>
    /// Utility Helper
    /// </summary>
    public static class UtilityHelper
    {
        /// <summary>
        /// Serialize objects to JSON
        /// </summary>
        /// <param name="obj">object data to parse and convert to json</param>
        /// <returns>json data as string</returns>
        public static string ToJSON(this object obj)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                // Any exception thrown while serializing, for example from a circular reference,
                // is swallowed, and the caller receives an empty string instead.
                return serializer.Serialize(obj);
            }
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Removes Invalid xml characters
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveInvalidXmlChars(this string text)
        {
            if (text != null)
            {
                var validXmlChars = text.Where((ch, i) => XmlConvert.IsXmlChar(ch) || char.IsSurrogatePair(text, i) || (i > 0 && char.IsSurrogatePair(text, i - 1))).ToArray();
                // Removing "\n" and "\r" separately strips lone line feeds and carriage returns as
                // well as Environment.NewLine, so the result contains no line breaks at all.
                return new string(validXmlChars).Replace(Environment.NewLine, string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty);
            }

            // A null input comes back unchanged as null.
            return text;
        }

        /// <summary>
        /// Returns a custom response message containing an appropriate response code and reasonphrase.
        /// This method use to return errors in the api (499,503,403...)
        /// </summary>
        #region ExceptionMessage
        public static HttpResponseMessage ExceptionMessage(string message, HttpStatusCode httpCode)
        {
            var resp = new HttpResponseMessage(httpCode)
            {
                ReasonPhrase = message
            };
            return resp;
        }
        #endregion ExceptionMessage

        #region Occurrences
        public static void AllOccurrenceDataToExcel(List<CreativeMetaData> data, DateTime? date = null)
        {
            // With a date, only occurrences whose EventDate parses to the same calendar year are
            // exported; DateTime.Parse uses the current culture and throws on unparseable text.
            // Without a date, everything goes to occurrences_all.csv.
            var toExportData = date != null ? CreateDataTable(data.SelectMany(x => x.CreativeOccurrences).Where(x => DateTime.Parse(x.EventDate).Year == date.Value.Year)) : CreateDataTable(data.SelectMany(x => x.CreativeOccurrences));
            ConvertDtToCsv(toExportData, "occurrences_all");
        }

        public static void AllOccurrenceDataSplitByGroupToExcel(List<CreativeMetaData> data, string occurrenceFieldName)
        {
            if (!string.IsNullOrEmpty(occurrenceFieldName))
            {
                // GetProperty matches only public properties, case-sensitively. An unknown name
                // throws before any file is written, and a null or empty name exports nothing.
                var propInfo = typeof(CreativeOccurrenceMetaData).GetProperty(occurrenceFieldName) ?? throw new ArgumentException("Unknown occurrence field " + occurrenceFieldName, nameof(occurrenceFieldName));
                var countOccurrenceValues = data.SelectMany(x => x.CreativeOccurrences).GroupBy(c => propInfo.GetValue(c, null));
                foreach (var grp in countOccurrenceValues)
                {
                    // Each group re-filters the full flattened list; the static Equals also
                    // matches null keys.
                    var toExportData = data.SelectMany(x => x.CreativeOccurrences).Where(x => Equals(propInfo.GetValue(x, null), grp.Key));
                    var dataTable = CreateDataTable(toExportData);
                    // The key's string form becomes part of the file name: a value TV gives
                    // occResultTV.csv, and a null key gives occResult.csv.
                    var indFileName = "occResult" + grp.Key;
                    ConvertDtToCsv(dataTable, indFileName);
                }
            }
        }

        public static void AllDataOccurencePropertyValueAndByYearToExcel(List<CreativeMetaData> data, string occurrencePropertyName, string occurrenceValue, DateTime? date = null, bool isFuzzy = false)
        {
            // When no date is given, the current year is searched.
            int searchYear = date != null ? date.Value.Year : DateTime.Now.Year;
            // Both sides are lowercased before comparing. With isFuzzy, the match is a substring
            // test, so "os" matches "Oslo"; without it, only "oslo" in any case matches. A null
            // property value compares as an empty string.
            var toExportData = isFuzzy ? CreateDataTable(data.SelectMany(x => x.CreativeOccurrences).Where(x => Convert.ToString(x.GetType().GetProperty(occurrencePropertyName).GetValue(x, null)).ToLower().Contains(occurrenceValue.ToLower()) && DateTime.Parse(x.EventDate).Year == searchYear)) : CreateDataTable(data.SelectMany(x => x.CreativeOccurrences).Where(x => Convert.ToString(x.GetType().GetProperty(occurrencePropertyName).GetValue(x, null)).ToLower() == occurrenceValue.ToLower() && DateTime.Parse(x.EventDate).Year == searchYear));
            // The file name takes the form by_<property>_by_year_<year>.
            ConvertDtToCsv(toExportData, "by_" + occurrencePropertyName + "_by_year_" + searchYear);
        }
        /// <summary>
        /// Create a datatable from np Enumerable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list">list/array</param>
        /// <returns></returns>
        public static DataTable CreateDataTable<T>(IEnumerable<T> list)
        {
            Type type = typeof(T);
            // The properties come from the static type T, and their reflection order sets both the
            // column order and the order of each row's values.
            var properties = type.GetProperties();

            DataTable dataTable = new DataTable();
            foreach (PropertyInfo info in properties)
            {
                // A Nullable<X> property gets a column of type X, because DataColumn does not
                // accept nullable value types.
                dataTable.Columns.Add(new DataColumn(info.Name, Nullable.GetUnderlyingType(info.PropertyType) ?? info.PropertyType));
            }

            foreach (T entity in list)
            {
                object[] values = new object[properties.Length];
                for (int i = 0; i < properties.Length; i++)
                {
                    values[i] = properties[i].GetValue(entity);
                }

                // An empty list yields a table with columns but no rows.
                dataTable.Rows.Add(values);
            }

            return dataTable;
        }

        /// <summary>
        /// Converts datatable to a csv file
        /// </summary>
        /// <param name="dataTable">datatable to convert and export</param>
        /// <param name="filename">filename of exported file</param>
        public static void ConvertDtToCsv(DataTable dataTable, string filename = "")
        {

            var csvData = new List<string>();
            var columnNames = dataTable.Columns.Cast<DataColumn>().Select(column => column.ColumnName).ToArray();
            var headerRow = string.Join(",", columnNames.Select(name => $"\"{name}\""));
            csvData.Add(headerRow);
            var dataRows = from row in dataTable.AsEnumerable()
                           select string.Join(",",
                               row.ItemArray.Select(val => $"\"{Convert.ToString(val).Replace("\"", "\"\"")}\""));
            
            csvData.AddRange(dataRows);

            // File.WriteAllLines overwrites any existing file and throws if the directory does not
            // exist. An empty filename falls back to occurrenceResults.csv.
            if(filename != "")
            {
                var dirPath = @"c:\occurrence-results\";
                File.WriteAllLines(dirPath + filename + ".csv", csvData);
            }
            else
            {
                File.WriteAllLines(@"c:\occurrence-results\occurrenceResults.csv", csvData);
            }

        }

        #endregion
    }
}
