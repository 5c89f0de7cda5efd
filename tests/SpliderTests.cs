using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xunit;
using 羽搜.Domains;
using 羽搜.Domains.Spliders.种子搜索;
using 羽搜.Domains.Spliders.字幕搜索;
using 羽搜.Stubs;

namespace 羽搜.Tests
{
    public class SpliderTests : StandIn
    {
        // Runs the scraper on page 1 of 地球 and checks each hit against the catalogue entry it names.
        private static void hits(Splider splider, Func<Entry, SpliderResult> expected)
        {
            List<SpliderResult> results = splider.run("地球", 1).ToList();

            Assert.Equal(Page1, results.Select(result => result.Name));
            foreach (SpliderResult result in results)
            {
                // Both sides are SpliderResult, so every property is compared; fields the expected
                // object leaves out, such as SubHD's Size and TorrentUrl, must equal those of a
                // new SpliderResult.
                Assert.Equivalent(expected(Sites.Catalogue.Single(e => e.Name == result.Name)), result, strict: true);
            }
        }

        [Fact]
        public void BTAnt_reads_each_hit_from_its_page() => hits(new BTAntSplider(new HttpClient()),
            e => new SpliderResult { Name = e.Name, Origin = "BT蚂蚁", Size = e.Size, TorrentUrl = e.Magnet, ThunderUrl = e.Thunder });

        [Fact]
        public void BTKitty_searches_by_the_redirect_token() => hits(new BTKittySplidr(new HttpClient()),
            e => new SpliderResult { Name = e.Name, Origin = "BTKitty", Size = e.Size.Replace(" ", ""), TorrentUrl = e.Magnet, ThunderUrl = "" });

        [Fact]
        public void Tuzi_removes_nbsp_from_sizes() => hits(new TuziSplider(new HttpClient()),
            e => new SpliderResult { Name = e.Name, Origin = "兔子网", Size = e.Size.Replace(" ", ""), TorrentUrl = e.Magnet, ThunderUrl = e.Thunder });

        [Fact]
        public void YingTao_reads_each_hit_from_its_page() => hits(new YingTaoSplider(new HttpClient()),
            e => new SpliderResult { Name = e.Name, Origin = "樱桃BT", Size = e.Size, TorrentUrl = e.Magnet, ThunderUrl = "" });

        [Fact]
        public void Zhizhu_reads_each_hit_from_its_page() => hits(new ZhizhuSplider(new HttpClient()),
            e => new SpliderResult { Name = e.Name, Origin = "蜘蛛网", Size = e.Size.Replace(" ", ""), TorrentUrl = e.Magnet, ThunderUrl = e.Thunder });

        [Fact]
        public void SubHD_gives_the_ajax_download_address() => hits(new SubHDSplider(new HttpClient()),
            e => new SpliderResult { Name = e.Name, Origin = "SubHD字幕组", ThunderUrl = e.Download });

        [Theory]
        [InlineData(typeof(BTAntSplider))]
        [InlineData(typeof(BTKittySplidr))]
        [InlineData(typeof(TuziSplider))]
        [InlineData(typeof(YingTaoSplider))]
        [InlineData(typeof(ZhizhuSplider))]
        [InlineData(typeof(SubHDSplider))]
        public void a_keyword_with_no_hits_gives_nothing(Type type)
        {
            var splider = (Splider)Activator.CreateInstance(type, new HttpClient());

            Assert.Empty(splider.run("没有这个词", 1));
        }

        [Fact]
        public void BTKitty_without_a_token_yields_a_single_null()
        {
            Assert.Null(Assert.Single(new BTKittySplidr(new HttpClient()).run("", 1)));
        }

        [Fact]
        public void DiggBT_has_no_search_of_its_own()
        {
            Assert.Null(new DiggBTSplider(new HttpClient()).run("地球", 1));
        }
    }
}
