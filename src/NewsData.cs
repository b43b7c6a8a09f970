/*
 * Holds a news entry's banner image URL and the URL it redirects to, both taken straight from JSON
 * strings.
 */
using SimpleJSON;

[System.Serializable]
public class NewsData : BaseData
{
    public string bannerUrl;
    public string redirectUrl;

    public NewsData(JSONNode jsonNode) : base(jsonNode) {
        this.bannerUrl = jsonNode["banner_url"];
        this.redirectUrl = jsonNode["redirect_url"];
    }
}
