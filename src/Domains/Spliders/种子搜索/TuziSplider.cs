/*
 * Scrapes a torrent search site. run loads one results page and, for each heading link, lazily
 * calls spliding_single, which fetches the detail page and reads the name, size, torrent link and
 * thunder link by fixed XPath. Every request blocks on .Result.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Net.Http;
using 羽搜.Extensions;

namespace 羽搜.Domains.Spliders.种子搜索
{
    public class TuziSplider : Splider
    {
        public new string Name = "兔子网";
        public new string Url = "http://www.btrabbit.net";
        public TuziSplider(HttpClient client) : base(client)
        {
        }

        public override IEnumerable<SpliderResult> run(string word, int page)
        {
            // The keyword goes into the path escaped, and page selects "default-{page}.html".
            string url = $"{Url}/search/{word.url_encode()}/default-{page}.html";
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync(url).Result);
            var results = document.DocumentNode.SelectNodes("//*[@id=\"wall\"]/div[2]/div/div/h3/a");

            // A page without matches leaves results null and yields nothing.
            if (results == null)
            {
                yield break;
            }
            foreach (var item in results)
            {
                yield return spliding_single(item.GetAttributeValue("href", ""));
            }
        }

        private SpliderResult spliding_single(string url)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync($"{Url}{url}").Result);

            // Size drops the literal &nbsp; entity and then every space, so 1.5&nbsp;GB becomes
            // 1.5GB. If any node is missing, SelectSingleNode returns null and the property read
            // throws.
            return new SpliderResult
            {
                Name = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/h2").InnerText,
                Origin = Name,
                Size = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/div[1]/div/table/tr[2]/td[5]").InnerText.Replace("&nbsp;", "").trim(),
                TorrentUrl = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/div[1]/div/div[1]/div[2]/a").GetAttributeValue("href", ""),
                ThunderUrl = document.DocumentNode.SelectSingleNode("//*[@id=\"wall\"]/div[1]/div/div[2]/div[2]/a").GetAttributeValue("href", "")
            };

        }
    }
}
