/*
 * Searches one keyword across a fixed list of torrent and subtitle scrapers and prints their hits
 * as tab-separated lines. Main hooks assembly resolution, checks the arguments and hands the
 * keyword and page to search. search runs each scraper in turn. An exception from one scraper is
 * reported on standard error and does not stop the others.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reflection;
using 羽搜.Domains;
using 羽搜.Domains.Spliders.种子搜索;
using 羽搜.Domains.Spliders.字幕搜索;

namespace 羽搜
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // HtmlAgilityPack and Newtonsoft.Json are not beside the program: they load from its resources.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                // The match is on the simple name only, so any requested version of these two gets
                // the embedded copy; null lets other loads fail as usual.
                switch (new AssemblyName(e.Name).Name)
                {
                    case "HtmlAgilityPack": return Assembly.Load(Properties.Resources.HtmlAgilityPack);
                    case "Newtonsoft.Json": return Assembly.Load(Properties.Resources.Newtonsoft_Json);
                    default: return null;
                }
            };

            int page = 1;
            // The && binds tighter than ||, so page stays 1 without a second argument, while a
            // second argument that is not an integer, such as "abc", gives usage and exit code 1;
            // further arguments are ignored.
            if (args.Length == 0 || args.Length > 1 && !int.TryParse(args[1], out page))
            {
                Console.Error.WriteLine("usage: 羽搜 <keyword> [page]");
                return 1;
            }
            search(args[0], page);
            return 0;
        }

        private static void search(string word, int page)
        {
            // Each scraper gets its own client, so the headers that one adds reach no other site.
            Splider[] spliders =
            {
                new BTAntSplider(new HttpClient()),
                new BTKittySplidr(new HttpClient()),
                new DiggBTSplider(new HttpClient()),
                new TuziSplider(new HttpClient()),
                new YingTaoSplider(new HttpClient()),
                new ZhizhuSplider(new HttpClient()),
                new SubHDSplider(new HttpClient())
            };

            foreach (Splider splider in spliders)
            {
                try
                {
                    IEnumerable<SpliderResult> results = splider.run(word, page);
                    // A null sequence is skipped silently, as are null items at 62.
                    if (results == null)
                    {
                        continue;
                    }
                    // Enumerating inside the try means errors raised while results are produced
                    // are caught too.
                    foreach (SpliderResult result in results)
                    {
                        if (result != null)
                        {
                            Console.WriteLine(string.Join("\t", result.Origin, result.Name, result.Size, result.TorrentUrl, result.ThunderUrl));
                        }
                    }
                }
                catch (Exception e)
                {
                    // GetBaseException gives the innermost exception, so the line shows its
                    // message after the scraper's class name.
                    Console.Error.WriteLine($"{splider.GetType().Name}: {e.GetBaseException().Message}");
                }
            }
        }
    }
}
