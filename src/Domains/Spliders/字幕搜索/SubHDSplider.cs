/*
 * Searches a subtitle site and turns each hit into a SpliderResult. run fetches one search page
 * and lazily walks its result links. For each link, spliding_single loads the detail page, reads
 * the subtitle id from the download element, posts it to the site's ajax endpoint and keeps the
 * returned url. Each enumerated item costs one GET and one POST, all blocking on .Result.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using 羽搜.Extensions;

namespace 羽搜.Domains.Spliders.字幕搜索
{
    public class SubHDSplider : Splider
    {
        public new string Name = "SubHD字幕组";
        public new string Url = "http://subhd.com";

        public SubHDSplider(HttpClient client) : base(client)
        {
        }

        /// <summary>
        /// This is an iterator, so no request is sent until the caller starts enumerating, and
        /// stopping early skips the remaining detail pages.
        /// </summary>
        public override IEnumerable<SpliderResult> run(string word, int page)
        {
            // The keyword is escaped into the path. Every result here describes a
            // subtitle, not a torrent.
            string url = $"{Url}/search0/{word.url_encode()}/all/page/{page}";
            HtmlDocument document = new HtmlDocument();
            string html = Client.GetStringAsync(url).Result;
            document.LoadHtml(html);
            // The absolute XPath depends on the exact page layout. A page with no matches gives
            // null and yields nothing.
            var results = document.DocumentNode.SelectNodes("/html[1]/body[1]/div[5]/div[1]/div[1]/div/div[2]/div[2]/a[1]");
            if (results == null)
            {
                yield break;
            }

            foreach (var result in results)
            {
                yield return spliding_single(result.GetAttributeValue("href", ""));
            }
        }

        private SpliderResult spliding_single(string url)
        {
            string real_url = $"{Url}{url}";

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync(real_url).Result);
            var properties = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("sub_id", document.DocumentNode.SelectSingleNode("//*[@id=\"down\"]").GetAttributeValue("sid", ""))
            };

            var ajax_result = JsonConvert.DeserializeObject<SubHubAjaxResult>
                (Client.PostAsync($"{Url}/ajax/down_ajax", new FormUrlEncodedContent(properties))
                    .Result.Content.ReadAsStringAsync()
                    .Result);

            // Size and TorrentUrl stay null, and the download link from the JSON goes into
            // ThunderUrl.
            return new SpliderResult
            {
                Name = document.DocumentNode.SelectSingleNode("/html/body/div[6]/div/div/div[2]/div[1]/div[1]/h1/a").InnerText,
                Origin = Name,
                ThunderUrl = ajax_result.url
            };
        }
    }
}
