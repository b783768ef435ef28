using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>
    /// Wrapper whose single products list matches a JSON body with a top-level "products" array.
    /// </summary>
    public class Products
    {
        public List<shopify_product> products { get; set; }
    }

    /// <summary>
    /// A shop product as kept in the shopify_product table.
    /// </summary>
    public class shopify_product
    {
        public double id { get; set; }
        public string title { get; set; }
        public string body_html { get; set; }
        public string vendor { get; set; }
        public string product_type { get; set; }
        public string handle { get; set; }
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }
        public string template_suffix { get; set; }
        public string status { get; set; }
        public string published_scope { get; set; }
        public string tags { get; set; }
        public string admin_graphql_api_id { get; set; }
    }
}
