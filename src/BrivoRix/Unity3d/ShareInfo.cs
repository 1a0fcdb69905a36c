/*
 * Holds the fields of one share request, and ToJsonData copies them into a LitJson object with one
 * key per field.
 */
using System;

namespace BrivoRix.Unity3d
{
    public class ShareInfo
    {
        public String toUser;
        public String title;
        public String desc;
        public String image;
        public String text;
        public String link;

        public ShareInfo()
        {
        }

        public LitJson.JsonData ToJsonData()
        {
            LitJson.JsonData jsonData = new LitJson.JsonData();
            // The key strings, not the field names, decide what a reader of this JSON sees.
            jsonData["toUser"] = toUser;
            jsonData["title"] = title;
            jsonData["desc"] = desc;
            jsonData["image"] = image;
            jsonData["text"] = text;
            jsonData["link"] = link;
            return jsonData;
        }
    }
}
