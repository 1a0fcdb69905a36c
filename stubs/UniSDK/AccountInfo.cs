// Stand-in for the mobile SDK's account record (friend lists, rank lists, own account): it keeps the
// account's JSON as given.
using System.Collections.Generic;
using LitJson;

namespace BrivoRix.Unity3d
{
    public class AccountInfo
    {
        JsonData data;

        public static AccountInfo fromJsonData(JsonData json)
        {
            AccountInfo info = new AccountInfo();
            info.data = json;
            return info;
        }

        public static List<AccountInfo> ListFromJsonData(JsonData json)
        {
            List<AccountInfo> list = new List<AccountInfo>();
            if (json != null && json.IsArray)
            {
                for (int i = 0; i < json.Count; i++) list.Add(fromJsonData(json[i]));
            }
            return list;
        }

        public JsonData toJsonData()
        {
            return (data != null) ? data : JsonMapper.ToObject("{}");
        }
    }
}
