// A stand-in for the sites that the scrapers read (BT蚂蚁, BTKitty, 兔子网, 樱桃BT, 蜘蛛网 and SubHD), which
// cannot be reached from here: an HTTP proxy on 127.0.0.1 that answers for each site's address from
// catalogue.txt, with pages laid out so that each scraper's XPaths find what they select.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace 羽搜.Stubs
{
    /// <summary>
    /// One catalogue entry; its links are computed from its name.
    /// </summary>
    public record Entry(int Id, string Name, string Size)
    {
        /// <summary>
        /// The info-hash here is the SHA-1 of the entry's name, unlike a real magnet link, whose
        /// btih is the SHA-1 of the torrent's info dictionary.
        /// </summary>
        public string Magnet => "magnet:?xt=urn:btih:" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Name))).ToLowerInvariant();
        public string Thunder => "thunder://" + Convert.ToBase64String(Encoding.UTF8.GetBytes("AA" + Magnet + "ZZ"));
        public string Download => $"http://subhd.com/down/{Id}.zip";
    }

    public static class Sites
    {
        public static readonly Entry[] Catalogue = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "catalogue.txt"))
            .Select(line => line.Split('\t'))
            .Select((fields, i) => new Entry(i + 1, fields[0], fields[1]))
            .ToArray();

        // For each host: its search address, its list page of hits, and an entry's page, at /item/{id}.html.
        private static readonly Dictionary<string, (Regex search, Func<IEnumerable<Entry>, string> list, Func<Entry, string> detail)> sites = new()
        {
            ["www.btantt.com"] = (new Regex(@"^/search/(?<word>.*)-first-asc-(?<page>\d+)$"),
                hits => $"<div id=\"wall\">{each(hits, e => $"<div><div><a href=\"/item/{e.Id}.html\">{e.Name}</a></div></div>")}</div>",
                e => $"<div id=\"wall\"><h1>{e.Name}</h1><div><p></p><p>文件大小： {e.Size}</p>{empty("p", 3)}<p><a href=\"{e.Magnet}\">种子</a></p><p><a href=\"{e.Thunder}\">迅雷</a></p></div></div>"),
            ["cnbtkitty.org"] = (new Regex(@"^/search/(?<token>[0-9A-F]+)/(?<page>\d+)/0/0\.html$"),
                hits => $"<div>{empty("div", 2)}<div>{each(hits, e => $"<div><dl><dt><a href=\"http://cnbtkitty.org/item/{e.Id}.html\">{e.Name}</a></dt></dl></div>")}</div></div>",
                e => $"<div class=\"torrent\"><h2>{e.Name}</h2><dl>{empty("dd", 2)}<dd>{e.Size}</dd>{empty("dd", 6)}<dd><a href=\"{e.Magnet}\">种子</a></dd></dl></div>"),
            ["www.btrabbit.net"] = (new Regex(@"^/search/(?<word>.*)/default-(?<page>\d+)\.html$"),
                hits => $"<div id=\"wall\"><div></div><div>{each(hits, e => $"<div><div><h3><a href=\"/item/{e.Id}.html\">{e.Name}</a></h3></div></div>")}</div></div>",
                e => $"<div id=\"wall\"><h2>{e.Name}</h2>" + nest(2, $"<table><tr></tr><tr>{empty("td", 4)}<td>{e.Size.Replace(" ", "&nbsp;")}</td></tr></table>"
                    + $"<div><div></div><div><a href=\"{e.Magnet}\">种子</a></div></div><div><div></div><div><a href=\"{e.Thunder}\">迅雷</a></div></div>") + "</div>"),
            ["www.btcerise.com"] = (new Regex(@"^/search\?keyword=(?<word>[^&]*)&p=(?<page>\d+)$"),
                hits => $"<div id=\"content\"><div>{each(hits, e => $"<div><a href=\"/item/{e.Id}.html\">{e.Name}</a></div>")}</div></div>",
                e => $"<div id=\"content\"><div><h1>{e.Name}</h1><ul><li><span><a href=\"{e.Magnet}\">种子</a></span></li><li></li><li><span>{e.Size}</span></li></ul></div></div>"),
            ["www.zhizhu88.com"] = (new Regex(@"^/so/(?<word>.*)-first-asc-(?<page>\d+)$"),
                hits => empty("div", 2) + nest(4, $"<dl>{each(hits, e => $"<dt><a href=\"item/{e.Id}.html\">{e.Name}</a></dt>")}</dl>"),
                e => empty("div", 2) + nest(4, $"<h3><small>{e.Name}</small></h3><ul id=\"files\"><li><a href=\"{e.Magnet}\">种子</a><small>{e.Size}</small></li><li><a href=\"{e.Thunder}\">迅雷</a></li></ul>")),
            ["subhd.com"] = (new Regex(@"^/search0/(?<word>.*)/all/page/(?<page>\d+)$"),
                hits => empty("div", 4) + nest(3, each(hits, e => $"<div><div></div><div><div></div><div><a href=\"/item/{e.Id}.html\">{e.Name}</a></div></div></div>")),
                e => empty("div", 5) + nest(3, "<div></div>" + nest(3, $"<h1><a href=\"/item/{e.Id}.html\">{e.Name}</a></h1>")) + $"<a id=\"down\" sid=\"{e.Id}\">下载</a>")
        };

        public static void Main(string[] args)
        {
            Console.WriteLine(start(int.Parse(args[0])));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on 127.0.0.1 (port 0 picks a free one) and answers in the background; gives the port.
        /// </summary>
        public static int start(int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => serve(client));
                }
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream);
                string[] request = reader.ReadLine().Split(' ');
                int length = 0;
                for (string line; (line = reader.ReadLine()) != "";)
                {
                    if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    {
                        length = int.Parse(line.Substring(15));
                    }
                }
                char[] body = new char[length];
                reader.ReadBlock(body, 0, length);
                var form = new string(body).Split('&', StringSplitOptions.RemoveEmptyEntries).Select(pair => pair.Split('='))
                    .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')));

                // A proxy receives the absolute address, so the site is told by it, not by the Host header.
                var (status, location, content) = answer(request[0], new Uri(request[1]), form);
                byte[] bytes = Encoding.UTF8.GetBytes(content);
                // Each reply closes the connection after one request, unlike a usual HTTP proxy
                // that can keep a connection open for further requests.
                stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\n" + (location == null ? "" : $"Location: {location}\r\n")
                    + $"Content-Type: text/html; charset=utf-8\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n"));
                stream.Write(bytes);
            }
        }

        private static (string status, string location, string content) answer(string method, Uri uri, Dictionary<string, string> form)
        {
            var not_found = ("404 Not Found", (string)null, "");
            if (!sites.TryGetValue(uri.Host, out var site))
            {
                return not_found;
            }
            string path = uri.PathAndQuery;
            if (method == "POST" && uri.Host == "cnbtkitty.org" && path == "/")
            {
                // The keyword comes back as a token in the address it redirects to.
                string word = form["keyword"];
                return ("302 Found", word == "" ? "/" : $"/search/{Convert.ToHexString(Encoding.UTF8.GetBytes(word))}/", "");
            }
            if (method == "POST" && uri.Host == "subhd.com" && path == "/ajax/down_ajax")
            {
                return ("200 OK", null, JsonSerializer.Serialize(new { success = true, url = Catalogue[int.Parse(form["sub_id"]) - 1].Download }));
            }
            if (path == "/")
            {
                return ("200 OK", null, page(""));
            }
            Match search = site.search.Match(path);
            if (search.Success)
            {
                string word = search.Groups["token"].Success
                    ? Encoding.UTF8.GetString(Convert.FromHexString(search.Groups["token"].Value))
                    : Uri.UnescapeDataString(search.Groups["word"].Value);
                int skip = (int.Parse(search.Groups["page"].Value) - 1) * 3;
                return ("200 OK", null, page(site.list(Catalogue.Where(e => e.Name.Contains(word, StringComparison.OrdinalIgnoreCase)).Skip(skip).Take(3))));
            }
            Match item = Regex.Match(path, @"^/item/(\d+)\.html$");
            if (item.Success && int.Parse(item.Groups[1].Value) is int id && id >= 1 && id <= Catalogue.Length)
            {
                return ("200 OK", null, page(site.detail(Catalogue[id - 1])));
            }
            return not_found;
        }

        private static string page(string body) => $"<html><head><meta charset=\"utf-8\"></head><body>{body}</body></html>";

        private static string each(IEnumerable<Entry> hits, Func<Entry, string> hit) => string.Concat(hits.Select(hit));

        private static string empty(string tag, int count) => string.Concat(Enumerable.Repeat($"<{tag}></{tag}>", count));

        private static string nest(int depth, string inner) => string.Concat(Enumerable.Repeat("<div>", depth)) + inner + string.Concat(Enumerable.Repeat("</div>", depth));
    }
}
