// Stand-in for the WeChat bridge SDK's share parameters (com.fendevo.unity3d ShareContent and
// WeShareType): the setters fill fields, GetShareParamsStr hands the set ones on as a JSON object.
using System.Collections.Generic;
using LitJson;

namespace com.fendevo.unity3d
{
    public enum WeShareType
    {
        Web = 0,
        Image = 1,
    }

    public class ShareContent
    {
        readonly Dictionary<string, object> fields = new Dictionary<string, object>();

        public void SetText(string text) { fields["text"] = text; }
        public void SetTitle(string title) { fields["title"] = title; }
        public void SetUrl(string url) { fields["url"] = url; }
        public void SetImageUrl(string imageUrl) { fields["imageUrl"] = imageUrl; }
        public void SetImagePath(string imagePath) { fields["imagePath"] = imagePath; }
        public void SetShareType(WeShareType type) { fields["shareType"] = (int)type; }

        /// <summary>For example {"text":"...","title":"...","url":"...","shareType":0}.</summary>
        public string GetShareParamsStr()
        {
            return JsonMapper.ToJson(fields);
        }
    }
}
