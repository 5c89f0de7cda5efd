/*
 * Scrapes a torrent search site. run requests one results page, and for each title link it lazily
 * calls spliding_single, which fetches that detail page and reads the name, size, torrent link and
 * thunder link by fixed XPath. Requests block on .Result and happen one per enumerated item.
 */
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Net.Http;
using 羽搜.Extensions;

namespace 羽搜.Domains.Spliders.种子搜索
{
    public class BTAntSplider : Splider
    {
        public new string Name = "BT蚂蚁";
        public new string Url = "http://www.btantt.com";

        public BTAntSplider(HttpClient client) : base(client)
        {
        }

        public override IEnumerable<SpliderResult> run(string word, int page)
        {
            // The keyword is escaped into the path, so "#", "?" or "/" stay in the search.
            string url = $"{Url}/search/{word.url_encode()}-first-asc-{page}";
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync(url).Result);

            // SelectNodes gives null when nothing matches, so a page with no hits yields nothing.
            HtmlNodeCollection titles = document.DocumentNode.SelectNodes("//*[@id=\"wall\"]/div/div[1]/a");

            if (titles == null)
            {
                yield break;
            }
            foreach (var title in titles)
            {
                yield return spliding_single(title.GetAttributeValue("href", ""));
            }
        }

        private SpliderResult spliding_single(string url)
        {
            string real_url = $"{Url}{url}";
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync(real_url).Result);

            // Size has its label prefix removed and its ends trimmed. If a node is missing,
            // SelectSingleNode returns null and the property read throws, which ends the
            // enumeration.
            return new SpliderResult
            {
                Name = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/h1").InnerText,
                Origin = Name,
                Size = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/div[1]/p[2]").InnerText.Replace("文件大小： ", "").Trim(),
                TorrentUrl = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/div[1]/p[6]/a").GetAttributeValue("href", ""),
                ThunderUrl = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/div[1]/p[7]/a").GetAttributeValue("href", "")
            };
        }
    }
}
