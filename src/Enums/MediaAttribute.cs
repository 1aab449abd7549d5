/*
 * Defines an attribute for fields only that holds two display strings, Label and LabelAus, both
 * set through its constructor; a field can carry it once and subclasses do not inherit it.
 */
using System;
using System.Web;

namespace Bratevik.WebApi.Enums
{
    [AttributeUsage(AttributeTargets.Field,
                    Inherited = false,
                    AllowMultiple = false)]
    public class MediaAttribute : Attribute
    {
        public string Label { get; set; }
        public string LabelAus { get; set; }
        public MediaAttribute(string label,string labelAus)
        {
            Label = label;
            LabelAus = labelAus;
        }
    }
}
