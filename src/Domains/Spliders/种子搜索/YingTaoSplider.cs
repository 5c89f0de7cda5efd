/*
 * Scrapes a torrent site that searches through a query string. The constructor adjusts the
 * client's default headers, and run loads one results page and lazily passes each link to
 * spliding_single. spliding_single reads the name, size and torrent link from the detail page; no
 * thunder link is taken.
 */
using HtmlAgilityPack;
using System.Collections.Generic;
using System.Net.Http;
using 羽搜.Extensions;

namespace 羽搜.Domains.Spliders.种子搜索
{
    public class YingTaoSplider : Splider
    {
        public new string Name = "樱桃BT";
        public new string Url = "http://www.btcerise.com";

        public YingTaoSplider(HttpClient client) : base(client)
        {
            // The home-page GET is started without waiting, and its task and response are not
            // used.
            client.GetStringAsync(Url);
            // Default headers apply to every later request through this client instance, including
            // the search and detail pages.
            client.DefaultRequestHeaders.Add("Host", "www.btcerises.com");
            client.DefaultRequestHeaders.Add("Upgrade-Insecure-Requests", "1");
        }

        public override IEnumerable<SpliderResult> run(string word, int page)
        {
            // The keyword is escaped, so "&", "#" or "+" do not break the query string.
            string url = $"{Url}/search?keyword={word.url_encode()}&p={page}";
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync(url).Result);
            var results = document.DocumentNode.SelectNodes("//*[@id=\"content\"]/div/div/a");

            // A page without matches leaves results null and yields nothing.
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

            // Size is the raw text node, left untrimmed, and ThunderUrl is empty; hrefs are
            // appended to Url.
            return new SpliderResult
            {
                Name = document.DocumentNode.SelectSingleNode("//*[@id=\"content\"]/div/h1").InnerText,
                Origin = Name,
                Size = document.DocumentNode.SelectSingleNode("//*[@id=\"content\"]/div/ul/li[3]/span/text()").InnerText,
                ThunderUrl = "",
                TorrentUrl = document.DocumentNode.SelectSingleNode("//*[@id=\"content\"]/div/ul/li[1]/span/a").GetAttributeValue("href", "'")
            };
        }
    }
}
