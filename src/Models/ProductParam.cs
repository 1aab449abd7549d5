/*
 * Holds a single product name, nested inside BrandParam.
 */
namespace Bratevik.WebApi.Models
{
    public class ProductParam
    {
        public string Name { get; set; }
    }
}
