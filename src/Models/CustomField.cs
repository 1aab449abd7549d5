/*
 * Holds one custom field as its name, its value and its display label.
 */
namespace Bratevik.WebApi.Models
{
    public class CustomField
    {
        public string FieldName { get; set; }
        public string Value { get; set; }
        public string DisplayName { get; set; }
    }
}
