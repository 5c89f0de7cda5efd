/*
 * Scrapes a torrent search site. run fetches one results page and lazily hands each link to
 * spliding_single, which reads the title, the size and two links from the first two entries of the
 * file list.
 */
using HtmlAgilityPack;
using System.Collections.Generic;
using 羽搜.Extensions;
using System.Net.Http;

namespace 羽搜.Domains.Spliders.种子搜索
{
    public class ZhizhuSplider : Splider
    {
        public new string Name = "蜘蛛网";
        public new string Url = "http://www.zhizhu88.com/";

        public ZhizhuSplider(HttpClient client) : base(client)
        {
        }

        public override IEnumerable<SpliderResult> run(string word, int page)
        {
            var url = $"{Url}so/{word.url_encode()}-first-asc-{page}";

            var html = Client.GetStringAsync(url).Result;
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);

            var results = document.DocumentNode.SelectNodes("/html/body/div[3]/div/div/div[1]/dl[1]/dt/a");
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
            // Hrefs are appended right after the trailing slash of Url.
            string real_url = $"{Url}{url}";
            var html = Client.GetStringAsync(real_url)
                             .Result;

            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);

            // Size uses trim, which strips every space; the torrent link comes from the first file
            // entry and the thunder link from the second.
            return new SpliderResult
            {
                Name = document.DocumentNode.SelectSingleNode("/html/body/div[3]/div/div/div[1]/h3/small/text()").InnerText,
                Origin = Name,
                Size = document.DocumentNode.SelectSingleNode("//*[@id=\"files\"]/li[1]/small").InnerText.trim(),
                TorrentUrl = document.DocumentNode.SelectSingleNode("//*[@id=\"files\"]/li[1]/a").GetAttributeValue("href", ""),
                ThunderUrl = document.DocumentNode.SelectSingleNode("//*[@id=\"files\"]/li[2]/a").GetAttributeValue("href", "")
            };
        }
    }
}
