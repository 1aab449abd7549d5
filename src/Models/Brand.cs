/*
 * Holds one brand name with a list of product name strings.
 */
using System.Collections.Generic;

namespace Bratevik.WebApi.Models
{
    public class Brand
    {
        public string BrandName { get; set; }
        public List<string> Product { get; set; }
    }
}
