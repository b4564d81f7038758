/*
 * Pins down the rules that the part's jobs rest on. These are caseless option parsing, calendars,
 * night colouring, server time, world clock entry formats and zone ids, encoding of query values,
 * licence requirements and refused keys, and the time formats the script shows. Most checks read
 * the served HTML through site.Get. Where only the running script shows the effect, they read the
 * DOM through site.Dom. The trace list (AEtrace=1) is used to see entries that the part skips. All
 * tests share the one Site fixture of the "site" collection.
 */
using System;
using System.Globalization;
using Xunit;

namespace DigitalClock.Tests
{
    /// <summary>The rules and error paths that the jobs rest on: options, world clock entries, licence keys, script time.</summary>
    [Collection("site")]
    public class RuleTests
    {
        private readonly Site site;

        public RuleTests(Site site)
        {
            this.site = site;
        }

        [Fact]
        public void OptionsAreParsedByKeyCaselessAndUnknownOnesIgnored()
        {
            // SECONDS tests caseless keys. "=days=X" has an empty key and "bogus" an unknown one,
            // so both should only appear in the trace while the day names keep their defaults.
            string html = site.Get("Part.aspx?AEtrace=1" + Site.P("Options", "SECONDS=0|=days=X|bogus=1|leadingzero=0|months=Jan,Feb"));
            Assert.Contains("  seconds = '';", html);
            Assert.Contains("<li>Option =days=X=<li>Option bogus=1", html);
            Assert.Contains("day_names[0] = 'Sunday'", html);
            Assert.DoesNotContain("if (hrs<10)", html);
            Assert.Contains("month_names[0] = 'Jan'\nmonth_names[1] = 'Feb'\nvar day_names", html);
            Assert.Contains("if (hrs<10)", site.Get("Part.aspx"));
        }

        [Fact]
        public void CalendarOptionSelectsHijriOrGregorianDates()
        {
            DateTime now = DateTime.Now;
            string hijri = site.Get("Part.aspx?" + Site.P("Options", "calendar=hijri"));
            Assert.Equal(new HijriCalendar().GetDayOfMonth(now).ToString(), Site.Text(hijri, @"aeClockDD\d+"));
            Assert.EndsWith("&nbsp;" + new HijriCalendar().GetYear(now), Site.Text(hijri, @"aeClockMM\d+"));
            string arabic = site.Get("Part.aspx", "ar-SA");
            string gregorian = site.Get("Part.aspx?" + Site.P("Options", "calendar=gregorian"), "ar-SA");
            Assert.Equal(now.Day.ToString(), Site.Text(gregorian, @"aeClockDD\d+"));
            Assert.EndsWith("&nbsp;" + now.Year, Site.Text(gregorian, @"aeClockMM\d+"));
            Assert.NotEqual(Site.Text(arabic, @"aeClockMM\d+"), Site.Text(gregorian, @"aeClockMM\d+"));
        }

        [Fact]
        public void DaytimeAndNightColorsColourWorldClocksAtNight()
        {
            Assert.Contains("var night = (hrs<7 || hrs>=19);", site.Get("Part.aspx?" + Site.P("Options", "daytime=7-19")));
            string dom = site.Dom("Part.aspx?wp=1&timezones=Rome/1" + Site.P("Options", "daytime=24-0|nightcolors=navy,white"));
            Assert.Matches("id=\"worldclock\\d+0cell\"[^>]*background-color: white", dom);
            Assert.Matches("id=\"worldclock\\d+0cellcity\"[^>]*color: navy", dom);
        }

        [Fact]
        public void ServerTimeOffsetMustBeNumeric()
        {
            // A non-numeric offset makes the page fail, and Get then prefixes the status.
            Assert.StartsWith("HTTP 500", site.Get("Part.aspx?" + Site.P("Options", "servertimeoffset=soon")));
            string html = site.Get("Part.aspx?AEtrace=1" + Site.P("Options", "servertimeoffset=60|servertime=1"));
            Assert.Contains("<li>Server Time Test=", html);
            Assert.Contains("now.setSeconds(now.getSeconds() + serverDiff);", html);
            // With servertime=1 the browser clock in UTC-3 must still show the test machine's
            // local time.
            Site.AssertClock(DateTime.Now, Site.Text(site.Dom("Part.aspx?" + Site.P("Options", "servertime=1"), 2, "de-DE"), @"javaclock\d+"));
        }

        [Fact]
        public void WorldClockEntriesTakeZoneIdsAndRejectMalformedOnes()
        {
            // After the city, an entry may give a system time zone id instead of an hour offset.
            // An unknown id falls back to offset 0 and adds an error item.
            string html = site.Get("Part.aspx?wp=1&timezones=" + Uri.EscapeDataString("Tokyo/Asia/Tokyo;Nowhere/No/Zone"));
            Assert.Matches("timeString\\(9,'worldclock\\d+0cell'\\)", html);
            Assert.Matches("timeString\\(0,'worldclock\\d+1cell'\\)", html);
            Assert.Contains("<li>Error: Could not find this system time zone ID: No/Zone", html);
            // One entry lacks its offset and the other ends with an empty entry. Each is expected
            // to leave the local clock span empty and show the format message.
            foreach (string malformed in new[] { "Paris", "Rome/1;" })
            {
                Assert.Matches("id=javaclock\\d+></span>'World Clock Locations' setting not properly formatted!</div><script", site.Get("Part.aspx?wp=1&timezones=" + Uri.EscapeDataString(malformed)));
            }
        }

        [Fact]
        public void QueryValuesAreEncodedIntoTheMarkup()
        {
            string html = site.Get("Part.aspx?wp=1&fgc=" + Uri.EscapeDataString("red;x:y") + "&bgc=" + Uri.EscapeDataString("a'b") + "&timezones=" + Uri.EscapeDataString("<i>Rome/1:i't"));
            // Only the part of fgc before the semicolon is expected in the style.
            Assert.Contains("color:red; line-height:25pt", html);
            Assert.Contains("<div class= AEDCclock style='padding:10px; align:center; text-align:center; margin:0 auto;background-color:a&#39;b'>", html);
            Assert.Contains(">&lt;i&gt;Rome</span>", html);
            Assert.Contains("<img src='http://www.torvatec.example/flags/24/i&#39;t.png' />", html);
        }

        [Fact]
        public void WorldClocksNeedALicenceOutsideWpPages()
        {
            // Without wp=1 and without a licence, world clocks (analog ones too) are replaced by a
            // message, while the local clock span stays.
            string html = site.Get("Part.aspx?timezones=Rome/1" + Site.P("Analog", "true"));
            Assert.Contains("<br>World Clock only supported in licensed version</div>", html);
            Assert.DoesNotContain("cellcity", html);
            Assert.DoesNotContain("<iframe", html);
            Assert.Matches("id=javaclock\\d+></span>", html);
            // worldclocksonly=1 drops the local clock and date. WorldClockCSS is appended after a
            // ";" in each world clock's style.
            string inline = site.Get("Part.aspx?wp=1&worldclocksonly=1&timezones=Rome/1" + Site.P("WorldClockCSS", "float:left"));
            Assert.Matches("<div id=worldclock\\d+0cell class=AEDCWorldClock style=';float:left", inline);
            Assert.DoesNotContain("javaclock", inline);
            Assert.DoesNotContain("aeClockMM", inline);
        }

        [Fact]
        public void LicenceKeysThatTheCheckRefuses()
        {
            // Each row pairs a key with the start of the message that the check should give for
            // it.
            string[,] keys =
            {
                { "garbage", "<br>Invalid License Key" },
                { "AEDC-2", "License Key Error<br><br>Invalid License Key" },
                { "AEXX-2-40-27300-5-16", "<br>Invalid License Key" },
                { "AEDC-2-40-27300-5-15", "<br>Invalid License Key" },
                { "AEDC-2-40-27300-5-16", "License has expired!<br><div" },
                { "AEDC-2-40-20000-5-0", "No valid SP 2016 License Key<div" },
            };
            for (int k = 0; k < keys.GetLength(0); k++)
            {
                string html = site.Get("Part.aspx?" + Site.P("LicenseKey", keys[k, 0]));
                // The part has no title here, so each message must follow directly after an empty
                // h3.
                Assert.Contains("<h3></h3>" + keys[k, 1], html);
                // The "License Key Error" heading must appear exactly for the rows whose message
                // contains "Error".
                Assert.Equal(keys[k, 1].Contains("Error"), html.Contains("License Key Error"));
            }
        }

        [Fact]
        public void LicenceKeySources()
        {
            // On wp pages the lk query value is checked as a key, and a refused key also drops the
            // evaluation notice.
            string wp = site.Get("Part.aspx?wp=1&timezones=Rome/1&lk=garbage");
            Assert.Contains("Invalid License Key", wp);
            Assert.DoesNotContain("Evaluation Version", wp);
            // Without wp=1 the lk value is ignored.
            Assert.DoesNotContain("Invalid License Key", site.Get("Part.aspx?lk=garbage"));
            string property = site.Get("settings/Part.aspx?" + Site.P("LicenseKey", "garbage"));
            Assert.Contains("Invalid License Key", property);
            Assert.DoesNotContain("SP 2016", property);
        }

        [Fact]
        public void ScriptShowsAmPmSuppressedSecondsAndClockOffset()
        {
            string amPm = Site.Text(site.Dom("Part.aspx?" + Site.P("AmPm", "true")), @"javaclock\d+");
            Assert.Matches(@"^\d?\d:\d\d:\d\d [AP]M$", amPm);
            Site.AssertClock(Site.BrowserNow, amPm);
            string offset = Site.Text(site.Dom("Part.aspx?" + Site.P("SuppressSeconds", "true") + Site.P("ClockOffset", "90")), @"javaclock\d+");
            Assert.Matches(@"^\d\d:\d\d$", offset);
            Site.AssertClock(Site.BrowserNow.AddMinutes(90), offset);
            // Two.aspx holds two parts. The first clock is 24-hour, and searching from the element
            // with id "second" finds the other, 12-hour clock.
            string two = site.Dom("Two.aspx");
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Site.Text(two, @"javaclock\d+"));
            Assert.Matches(@"^\d?\d:\d\d:\d\d [AP]M$", Site.Text(two.Substring(two.IndexOf("id=\"second\"")), @"javaclock\d+"));
        }
    }
}
