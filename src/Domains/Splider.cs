/*
 * Defines the contract for site scrapers: a subclass gets an HttpClient in its constructor and
 * turns a keyword and page number into SpliderResult records, setting the link fields its site
 * provides.
 */
using System.Collections.Generic;
using System.Net.Http;

namespace 羽搜.Domains
{
    public abstract class Splider
    {
        protected HttpClient Client;

        public Splider(HttpClient client)
        {
            Client = client;
        }

        public string Name { get; }
        public string Url { get; }

        public abstract IEnumerable<SpliderResult> run(string word, int page);
    }

    public class SpliderResult
    {
        public string Name { get; set; }
        public string Size { get; set; }
        public string Origin { get; set; }
        public string TorrentUrl { get; set; }
        public string ThunderUrl { get; set; }
    }

    public class SubHubAjaxResult
    {
        public bool success { get; set; }
        public string url { get; set; }
    }
}
