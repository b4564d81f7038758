/*
 * Exercises each job of the clock web part end to end through the one example site that the "site"
 * collection shares, so every test sees the same server. Each test requests a page and matches its
 * markup: site.Get returns the HTML as served, with "HTTP nnn" in front on failure, while site.Dom
 * returns what headless Chromium holds after the page's scripts ran. Site.P turns a property name
 * and value into a query value for the test page's part, and switches such as wp=1 or edit=1 pick
 * the page mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace DigitalClock.Tests
{
    /// <summary>One test a job of the part, each through the example host.</summary>
    [Collection("site")]
    public class JobTests
    {
        private readonly Site site;

        /// <summary>
        /// xUnit passes in the shared Site fixture, because the class is in the "site" collection
        /// that SiteCollection defines.
        /// </summary>
        public JobTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void LocalClockShowsTheDateAndTheTickingTime()
        {
            // Both times are read before loading. The browser's time is UTC minus three hours,
            // which is the TZ that Dom gives Chromium.
            DateTime now = DateTime.Now, browser = Site.BrowserNow;
            // The page's script runs for 10 virtual seconds, so the clock has ticked by the time
            // the DOM is dumped.
            string dom = site.Dom("Default.aspx", 10);
            CultureInfo english = new CultureInfo("en-US");
            Assert.Equal(now.ToString("MMMM", english) + "&nbsp;" + now.Year, Site.Text(dom, @"aeClockMM\d+"));
            Assert.Equal(now.Day.ToString(), Site.Text(dom, @"aeClockDD\d+"));
            Assert.Equal(now.ToString("dddd", english), Site.Text(dom, @"aeClockDN\d+"));
            // ParseExact with HH:mm:ss fails if the clock shows AM/PM or drops its seconds.
            TimeSpan shown = DateTime.ParseExact(Site.Text(dom, @"javaclock\d+"), "HH:mm:ss", CultureInfo.InvariantCulture).TimeOfDay;
            // Adding 86400 and taking the remainder keeps the gap positive across midnight. For
            // example, browser time 23:59:58 and shown time 00:00:10 give -86388 + 86400 = 12
            // seconds, which lies within 8 to 25.
            Assert.InRange(((shown - browser.TimeOfDay).TotalSeconds + 86400) % 86400, 8, 25);
        }

        [Fact]
        public void OptionsAndAppSettingsChangeTheMarkup()
        {
            // Options is one "|"-separated list of key=value entries. The footer is expected raw,
            // not encoded, and the css value inside a style element.
            string html = site.Get("settings/Part.aspx?" + Site.P("Options", "dateformat=yyyy-MM-dd|footer=<i>Foot</i>|css=h3{color:red}|mainclockstyle=font-weight:bold"));
            Assert.Contains("<div class= AEDCclock style='border:3px solid navy;background-color:white'><div style='font-weight:bold'>", html);
            Assert.Matches("<span id=aeClockDate\\d+ style='font:9pt Courier'>" + DateTime.Now.ToString("yyyy-MM-dd") + "</span>", html);
            Assert.Contains("<i>Foot</i></div>", html);
            Assert.Contains("<style>h3{color:red}</style>", html);
            Assert.Contains("No valid SP 2016 License Key", html);
        }

        [Fact]
        public void DigitalWorldClocksShowTheirTimesOnWpPages()
        {
            string dom = site.Dom("Part.aspx?wp=1&timezones=" + Uri.EscapeDataString("Delhi/5.5:in;*Paris/1;^New York/-5"));
            // AssertClock allows 1.5 minutes, so reading UTC after the DOM dump still matches.
            DateTime utc = DateTime.UtcNow;
            Assert.Equal("Delhi", Site.Text(dom, @"worldclock\d+0cellcity"));
            Site.AssertClock(utc.AddHours(5.5), Site.Text(dom, @"worldclock\d+0"));
            Site.AssertClock(utc.AddHours(1), Site.Text(dom, @"worldclock\d+1"));
            Site.AssertClock(utc.AddHours(-5), Site.Text(dom, @"worldclock\d+2"));
            Assert.Contains("src=\"http://www.torvatec.example/flags/24/in.png\"", dom);
            Assert.Matches("</tr></tbody></table><table class=\"AEDCWorldClocks\"[^>]*><tbody><tr><td id=\"worldclock\\d+1cell\"", dom);
            Assert.Matches("<nobr><span id=\"worldclock\\d+2cellcity\"[^>]*>New York</span></nobr>", dom);
            Assert.Contains("Evaluation Version", dom);
        }

        [Fact]
        public void AnalogWorldClocksLoadTheClockPageForTheirOffset()
        {
            string html = site.Get("Part.aspx?wp=1&timezones=Delhi/5.5" + Site.P("WorldClockType", "Analog") + Site.P("AnalogWorldClockSize", "120") + Site.P("BackgroundColor", "#ffeedd"));
            // Captures the iframe's path without its leading slash, so it can be requested on its
            // own.
            string src = Regex.Match(html, "<iframe width='120' height='120'[^>]* src='/([^']*)'").Groups[1].Value;
            Assert.Equal("_layouts/15/QuavaDexWebpart/AEClock.htm?bgc=#ffeedd&w=120&utc=5.5", src);
            string dom = site.Dom(src);
            DateTime delhi = DateTime.UtcNow.AddHours(5.5);
            foreach (string hand in new[] { "hour", "minute" })
            {
                double angle = double.Parse(Regex.Match(dom, "id=\"" + hand + "\"[^>]*rotate\\(([-\\d.]+)\\)").Groups[1].Value, CultureInfo.InvariantCulture);
                // The hour hand turns 30 degrees per hour and the minute hand 6 degrees per
                // minute, each including the fraction of the next unit. For example, 14:30 gives
                // (2 + 0.5) * 30 = 75 degrees.
                double expected = hand == "hour" ? (delhi.Hour % 12 + delhi.Minute / 60.0) * 30 : (delhi.Minute + delhi.Second / 60.0) * 6;
                // Wraps the difference into -180..180 before comparing. For example, angle 358
                // against expected 2 gives (356 + 540) % 360 - 180 = -4, which is within 6.
                Assert.True(Math.Abs((angle - expected + 540) % 360 - 180) < 6, hand + " hand at " + angle + ", expected " + expected);
            }
            Assert.Contains("width=\"120\"", dom);
            Assert.Contains("background: rgb(255, 238, 221)", dom);
        }

        [Fact]
        public void ExpiredLicenseKeyIsReported()
        {
            Assert.Contains("License has expired!", site.Get("Part.aspx?" + Site.P("LicenseKey", "AEDC-2-40-20000-11-42")));
        }

        [Fact]
        public void ConnectedProviderReplacesTheLocations()
        {
            // The first GET supplies the ASP.NET hidden fields (names starting with __). The
            // postback has to carry them back.
            string page = site.Get("Default.aspx?wp=1");
            Dictionary<string, string> form = new Dictionary<string, string> { { "filter", "<b>Rome/1;Sydney/10" } };
            foreach (Match hidden in Regex.Matches(page, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
            {
                form[hidden.Groups[1].Value] = hidden.Groups[2].Value;
            }
            string html = site.Get("Default.aspx?wp=1", "en-US", new FormUrlEncodedContent(form));
            Assert.Matches("cellcity [^>]*>&lt;b&gt;Rome<.*cellcity [^>]*>Sydney<", html);
            Assert.Matches("timeString\\(1,.*timeString\\(10,", html);
            Assert.DoesNotContain(">London<", html);
            // London shows only in the page that was not posted, so the posted filter replaced the
            // configured locations.
            Assert.Contains(">London<", page);
        }

        [Fact]
        public void EditModeShowsTheEditorPart()
        {
            // "." stops at a line break, and HostZone writes the whole tool pane in one write at
            // the end.
            string pane = Regex.Match(site.Get("Default.aspx?edit=1"), "<div class='ToolPane'>.*").Value;
            Assert.Contains("NC Digital Clock Web Part", pane);
            Assert.Contains("Version 1.1.69", pane);
            Assert.DoesNotContain("ToolPane", site.Get("Default.aspx"));
        }

        [Fact]
        public void TitleShowsTheNameOfThePagesCulture()
        {
            // The Title holds alternatives tagged with a culture. The request's Accept-Language
            // picks one.
            string title = Site.P("Title", "Clock:en-US|Uhr:de-DE");
            Assert.Contains("<h3>Uhr</h3>", site.Get("Part.aspx?" + title, "de-DE"));
            Assert.Contains("<h3>Clock</h3>", site.Get("Part.aspx?" + title, "en-US"));
        }

        [Fact]
        public void PageSwitchesDisableTraceAndResize()
        {
            // With AEdisabled=1, HostZone's chrome is written with nothing inside it.
            Assert.Contains("<div id='clock' class=''><h3>Clock</h3></div>", site.Get("Part.aspx?AEdisabled=1" + Site.P("Title", "Clock")));
            Assert.Contains("<h3>Clock/disabled</h3></div>", site.Get("Part.aspx?" + Site.P("Title", "Clock/disabled")));
            string html = site.Get("Part.aspx?AEtrace=1&useragent=TestAgent&ifr=" + Uri.EscapeDataString("a'b"));
            // 16 and 4351 come from the SPFarm stub's BuildVersion.
            Assert.Contains("<li>SP Version=16|Build=4351", html);
            Assert.Contains("<li>ua=TestAgent", html);
            Assert.Contains("getElementById('AEIF_a\\u0027b').height=document.getElementById('clock').scrollHeight", html);
        }
    }
}
