using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace 羽搜.Tests
{
    public class ProgramTests : StandIn
    {
        // Runs the built program as users run it: dotnet on 羽搜.dll, beside its own runtimeconfig and deps files.
        internal static (int code, string output, string error) start(string proxy, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "羽搜.dll"));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.Environment["http_proxy"] = proxy;
            using var process = Process.Start(info);
            var error = process.StandardError.ReadToEndAsync();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output, error.Result);
        }

        [Fact]
        public void no_keyword_prints_usage_and_exits_1()
        {
            var (code, output, error) = start(null);

            Assert.Equal(1, code);
            Assert.Equal("", output);
            Assert.StartsWith("usage: 羽搜 <keyword> [page]", error);
        }

        // The program's own bin holds neither library, so its hits also show that they load from its resources.
        [Fact]
        public void prints_the_hits_of_every_working_site()
        {
            string[] sites = { "BT蚂蚁", "BTKitty", "兔子网", "樱桃BT", "蜘蛛网", "SubHD字幕组" };

            var (code, output, error) = start(Proxy, "地球");

            Assert.Equal(0, code);
            Assert.Equal("", error);
            Assert.Equal(sites.SelectMany(site => Page1.Select(name => $"{site}\t{name}")),
                output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => string.Join("\t", line.Split('\t').Take(2))));
        }

        [Fact]
        public void a_failing_site_gets_one_error_line_and_the_rest_go_on()
        {
            // Nothing listens on port 1, so every site that asks fails; BTKitty gives its null instead.
            var (code, output, error) = start("http://127.0.0.1:1", "地球");

            Assert.Equal(0, code);
            Assert.Equal("", output);
            Assert.Equal(new[] { "BTAntSplider", "TuziSplider", "YingTaoSplider", "ZhizhuSplider", "SubHDSplider" },
                error.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split(':')[0]));
        }
    }
}
