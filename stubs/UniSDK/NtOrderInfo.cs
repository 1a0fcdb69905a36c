// Stand-in for the mobile SDK's order record: what the game sends to ntCheckOrder and reads back from
// the OnOrderCheck callback's JSON (keys named as the fields).
using LitJson;

namespace BrivoRix.Unity3d
{
    public class NtOrderInfo
    {
        public string productId;
        public string orderId;
        public string orderEtc;
        public string orderChannel;
        public string orderDesc;
        public OrderStatus orderStatus = OrderStatus.OS_PREPARING;
        public int productCount = 1;
        public float productCurrentPrice;

        public static NtOrderInfo FromJsonData(JsonData json)
        {
            NtOrderInfo order = new NtOrderInfo();
            order.productId = Str(json, "productId");
            order.orderId = Str(json, "orderId");
            order.orderEtc = Str(json, "orderEtc");
            order.orderChannel = Str(json, "orderChannel");
            order.orderDesc = Str(json, "orderDesc");
            if (json.ContainsKey("orderStatus")) order.orderStatus = (OrderStatus)(int)Num(json["orderStatus"]);
            if (json.ContainsKey("productCount")) order.productCount = (int)Num(json["productCount"]);
            if (json.ContainsKey("productCurrentPrice")) order.productCurrentPrice = (float)Num(json["productCurrentPrice"]);
            return order;
        }

        /// <summary>
        /// The product registered with SdkU3d.regProduct under that id, or null.
        /// </summary>
        public static NtProduct getProduct(string productId)
        {
            NtProduct p;
            return (productId != null && SdkU3d.products.TryGetValue(productId, out p)) ? p : null;
        }

        static double Num(JsonData v)
        {
            if (v.IsDouble) return (double)v;
            if (v.IsInt) return (int)v;
            return 0;
        }

        static string Str(JsonData json, string key)
        {
            if (!json.ContainsKey(key) || json[key] == null) return null;
            return json[key].ToString();
        }
    }
}
