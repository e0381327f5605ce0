/*
 * Plain data holder for an in-app product's text, identifier and price fields, with no behaviour
 * of its own.
 */
namespace ZalvoTec.Models
{
    public class BlockAdsProduct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long MicrosPrice { get; set; }
    }
}
