using System.Net;
using System.Net.Http;
using 羽搜.Stubs;

namespace 羽搜.Tests
{
    /// <summary>
    /// Tests that reach the sites: the stand-in (stubs/Sites) answers for them, on a free port, as every new HttpClient's proxy.
    /// </summary>
    public abstract class StandIn
    {
        protected static readonly string Proxy = $"http://127.0.0.1:{Sites.start(0)}";

        // 地球 has more hits than one page holds; these are page 1's.
        protected static readonly string[] Page1 = { "地球脉动 第一季", "流浪地球", "地球最后的夜晚" };

        static StandIn()
        {
            HttpClient.DefaultProxy = new WebProxy(Proxy);
        }
    }
}
