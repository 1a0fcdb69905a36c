/*
 * Plain data holder for a product: an id, a display name, a price in yuan (per the field comment),
 * an integer eRatio, a string-to-string map sdkPids and a payChannel string.
 */
using System.Collections.Generic;

namespace BrivoRix.Unity3d
{
    public class NtProduct
    {
        public string id;
        public string name;
        public float price; //单位：元
        public int eRatio;

        public Dictionary<string, string> sdkPids;

        public string payChannel;

        /// <summary>
        /// Leaves sdkPids null, and neither constructor sets payChannel.
        /// </summary>
        public NtProduct(string pId, string pName, float pPrice, int _eRatio)
        {
            id = pId;
            name = pName;
            price = pPrice;
            eRatio = _eRatio;
        }

        public NtProduct(string pId, string pName, float pPrice, int _eRatio, Dictionary<string, string> _sdkPids)
        {
            id = pId;
            name = pName;
            price = pPrice;
            eRatio = _eRatio;

            sdkPids = _sdkPids;
        }
    }

}
