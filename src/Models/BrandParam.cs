/*
 * Holds a brand name and one nested ProductParam for its product.
 */
using System.Web;

namespace Bratevik.WebApi.Models
{
    public class BrandParam
    {
        public string Name { get; set; }
        public ProductParam Product { get; set; }
    }
}
