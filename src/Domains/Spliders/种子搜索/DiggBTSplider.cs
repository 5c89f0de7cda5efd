/*
 * Declares a DiggBT source whose run formats the root address and then returns null rather than a
 * sequence; because it has no yield, run is a plain method.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace 羽搜.Domains.Spliders.种子搜索
{
    public class DiggBTSplider : Splider
    {
        public new string Name = "DiggBT";
        public new string Url = "http://diggbts.org";

        public DiggBTSplider(HttpClient client) : base(client)
        {
        }

        public override IEnumerable<SpliderResult> run(string word, int page)
        {
            string url = String.Format("{0}/", Url);
            return null;
        }
    }
}
