/*
 * Scrapes a torrent site that needs a search token. get_real_word posts the keyword to the home
 * page and takes the token from the address the response ends at. run then puts that token in the
 * search path and lazily loads each result's detail page through spliding_single. The Referer set
 * in the constructor goes on every later request through that client.
 */
using HtmlAgilityPack;
using 羽搜.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace 羽搜.Domains.Spliders.种子搜索
{
    public class BTKittySplidr : Splider
    {
        public new string Name = "BTKitty";
        public new string Url = "http://cnbtkitty.org";

        public BTKittySplidr(HttpClient client) : base(client)
        {
            client.DefaultRequestHeaders.Add("Referer", "http://cnbtkitty.org/");
        }

        public override IEnumerable<SpliderResult> run(string word, int page)
        {
            string real_word = get_real_word(word);

            // Without a token the sequence is a single null element, not an empty one.
            if (real_word == null)
            {
                yield return null;
                yield break;
            }

            string url = $"{Url}/search/{real_word}/{page}/0/0.html";
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync(url).Result);
            var titles = document.DocumentNode.SelectNodes("/html/body/div[1]/div[3]/div/dl/dt/a");

            if (titles == null)
            {
                yield break;
            }

            foreach (var title in titles)
            {
                yield return spliding_single(title.GetAttributeValue("href", ""));
            }
        }

        /// <summary>
        /// Result hrefs are requested as they stand, with no Url prefix.
        /// </summary>
        private SpliderResult spliding_single(string url)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(Client.GetStringAsync(url).Result);

            return new SpliderResult
            {
                Name = document.DocumentNode.SelectSingleNode("//*[@class=\"torrent\"]/h2").InnerText,
                Origin = Name,
                Size = document.DocumentNode.SelectSingleNode("//*[@class=\"torrent\"]/dl/dd[3]").InnerText.trim(),
                TorrentUrl = document.DocumentNode.SelectSingleNode("//*[@class=\"torrent\"]/dl/dd[10]/a").GetAttributeValue("href", ""),
                ThunderUrl = ""
            };
        }

        private string get_real_word(string word)
        {
            try
            {
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                list.Add(new KeyValuePair<string, string>("keyword", word));
                list.Add(new KeyValuePair<string, string>("hidden", "true"));
                var post_request = Client.PostAsync(Url, new FormUrlEncodedContent(list)).Result;
                // RequestUri is the address finally reached after any redirect. For a path like
                // /search/abc/1/0/0.html, Split('/') gives "", "search", "abc", so index 2 is abc.
                return post_request.RequestMessage.RequestUri.AbsolutePath.Split('/')[2];

            }
            catch (Exception)
            {
                // Any failure, whether from the network or from a path with fewer than three
                // segments, becomes null.
                return null;

            }
        }
    }
}
