using System.Diagnostics;
using System.IO;
using Xunit;

namespace 羽搜.Tests
{
    public class ProgramTests
    {
        // Runs the built program as users run it: dotnet on 羽搜.dll, beside its own runtimeconfig and deps files.
        internal static (int code, string output, string error) start(string proxy, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(Path.Combine(System.AppContext.BaseDirectory, "羽搜.dll"));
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
    }
}
