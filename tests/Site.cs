using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DigitalClock.Tests
{
    /// <summary>
    /// Serves the example site, with the test pages of tests/site added, through the README's
    /// start command, and reads its pages as served and as the browser's DOM after the scripts ran.
    /// </summary>
    public sealed class Site : IDisposable
    {
        public static readonly string Repo = FindRepo(AppContext.BaseDirectory);
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "dc-site-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;
        private readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
        private readonly string url;

        public Site()
        {
            Copy(Path.Combine(Repo, "example"), Dir);
            Copy(Path.Combine(Repo, "tests", "site"), Dir);
            File.Copy(Path.Combine(Dir, "Part.aspx"), Path.Combine(Dir, "settings", "Part.aspx"));
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            url = "http://127.0.0.1:" + port + "/";
            ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(Repo, "start") + " " + port);
            start.Environment["SITE"] = Dir;
            server = Process.Start(start);
            for (DateTime end = DateTime.Now.AddMinutes(3); !Get("Default.aspx").Contains("AEDC"); Thread.Sleep(1000))
            {
                Assert.True(DateTime.Now < end && !server.HasExited, "the example site did not start");
            }
        }

        /// <summary>The page as served to a browser of that language, with the status when it failed.</summary>
        public string Get(string path, string language = "en-US", HttpContent post = null)
        {
            HttpRequestMessage request = new HttpRequestMessage(post == null ? HttpMethod.Get : HttpMethod.Post, url + path) { Content = post };
            request.Headers.Add("Accept-Language", language);
            try
            {
                HttpResponseMessage response = http.SendAsync(request).Result;
                return (response.IsSuccessStatusCode ? "" : "HTTP " + (int)response.StatusCode + "\n") + response.Content.ReadAsStringAsync().Result;
            }
            catch (AggregateException)
            {
                return "";
            }
        }

        /// <summary>The time where the browser is: three hours behind UTC, so that offsets from UTC show.</summary>
        public static DateTime BrowserNow
        {
            get { return DateTime.UtcNow.AddHours(-3); }
        }

        /// <summary>The page's DOM after its scripts ran for that many seconds, from headless Chromium of that language.</summary>
        public string Dom(string path, int seconds = 2, string language = "en-US")
        {
            string profile = Path.Combine(Dir, "chromium-" + Guid.NewGuid().ToString("N"));
            ProcessStartInfo start = new ProcessStartInfo("chromium", "--headless --no-sandbox --disable-gpu --disable-quic --no-first-run --disable-background-networking --disable-component-update --disable-sync --accept-lang=" + language + " --host-resolver-rules=\"MAP * ~NOTFOUND, EXCLUDE 127.0.0.1\" --user-data-dir=" + profile + " --virtual-time-budget=" + seconds * 1000 + " --dump-dom \"" + url + path + "\"");
            start.Environment["TZ"] = "Etc/GMT+3";
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process chromium = Process.Start(start))
            {
                chromium.ErrorDataReceived += (sender, e) => { };
                chromium.BeginErrorReadLine();
                string dom = chromium.StandardOutput.ReadToEnd();
                chromium.WaitForExit();
                return dom;
            }
        }

        /// <summary>The text of the first element whose id matches the pattern.</summary>
        public static string Text(string html, string id)
        {
            return Regex.Match(html, "<[^>]*\\bid=\"?" + id + "\"?(?=[ >])[^>]*>([^<]*)").Groups[1].Value;
        }

        /// <summary>Asserts that a clock shows the given time, to the minute.</summary>
        public static void AssertClock(DateTime expected, string shown)
        {
            DateTime time = DateTime.ParseExact(shown.Trim(), new[] { "H:mm:ss", "H:mm", "h:mm:ss tt", "h:mm tt" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            double minutes = Math.Abs((time.TimeOfDay - expected.TimeOfDay).TotalMinutes);
            Assert.True(Math.Min(minutes, 1440 - minutes) < 1.5, "expected " + expected.ToString("HH:mm:ss") + ", shown " + shown);
        }

        /// <summary>A query value for a property of the test page's part.</summary>
        public static string P(string property, string value)
        {
            return "&p." + property + "=" + Uri.EscapeDataString(value);
        }

        public void Dispose()
        {
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            server.WaitForExit(30000);
            Directory.Delete(Dir, true);
        }

        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                if (Path.GetFileName(dir) != "bin")
                {
                    Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
                }
            }
        }

        private static string FindRepo(string dir)
        {
            return File.Exists(Path.Combine(dir, "start")) ? dir : FindRepo(Path.GetDirectoryName(dir));
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }
}
