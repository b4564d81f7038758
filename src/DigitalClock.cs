/*
 * Renders a clock web part as one HTML string: a main clock with the date, an optional row of
 * world clocks, and an inline script that redraws the times every second in the browser.
 * Personalizable properties hold the settings. CreateChildControls runs first: it decides whether
 * the part is disabled and picks a localized title. RenderContents then layers app settings,
 * query-string values, a connected field value and the pipe-separated Options string over the
 * property defaults. A license key sets the level bc, which gates the analog main clock and the
 * world clocks. Trace lines collect in dmp and are written after the clock.
 */
namespace DigitalClockWebpart
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Configuration;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    /// <summary>
    /// digital clock web part
    /// </summary>
    public class DigitalClock : System.Web.UI.WebControls.WebParts.WebPart
    {
        /// <summary>
        /// Main clock design choices; ClockType holds one of them, with Clock2 as the default.
        /// </summary>
        public enum ClockTypes
        {
            Clock1,
            Clock2,
            Clock3,
            Clock4,
            Clock5,
            Clock6,
            Clock7,
            Silverlight,
            HTML5
        }

        /// <summary>
        /// Analog renders each world clock as an iframe clock page sized by AnalogWorldClockSize;
        /// Digital renders a text cell that the script fills through timeString.
        /// </summary>
        public enum WorldClockTypes
        {
            Digital,
            Analog
        }


        /// <summary>
        /// When true, no date spans are written and curTime does not refresh them, whatever
        /// UseLocalDate says.
        /// </summary>
        protected bool _HideDate = false;
        /// <summary>
        /// HideDate property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Suppresses date information and only shows the current time"),
        WebDisplayName("Show time only")]
        public bool HideDate
        {
            get { return _HideDate; }
            set { _HideDate = value; }
        }

        /// <summary>
        /// Selects the 12-hour branch of the generated timeString script; a request carrying any
        /// "wp" query value forces it on regardless of this setting.
        /// </summary>
        protected bool _AmPm = false;
        /// <summary>
        /// AmPm property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("switch from military to AM/PM time format"),
        WebDisplayName("Use AM/PM time format")]
        public bool AmPm
        {
            get { return _AmPm; }
            set { _AmPm = value; }
        }

        /// <summary>
        /// Only sets the starting value of isSeconds in RenderContents; a "seconds" entry in
        /// Options overrides it either way.
        /// </summary>
        protected bool _SuppressSeconds = false;
        /// <summary>
        /// SuppressSeconds property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("do not display seconds in the main digital clock"),
        WebDisplayName("Suppress Seconds")]
        public bool SuppressSeconds
        {
            get { return _SuppressSeconds; }
            set { _SuppressSeconds = value; }
        }

        /// <summary>
        /// Kept as text because it is concatenated into CSS followed by "pt". It is also parsed
        /// with the invariant culture to size the analog main clock iframe, so it needs a dot
        /// decimal such as "12.5" there.
        /// </summary>
        protected string _TimeFontSize = "15";
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter the font size of the Time display in points (pt)"),
        WebDisplayName("Time display font size")]
        public string TimeFontSize
        {
            get { return _TimeFontSize; }
            set { _TimeFontSize = value; }
        }

        /// <summary>
        /// The "fgc" query value replaces this for one request, and only the text before the first
        /// ";" is used.
        /// </summary>
        protected string _TimeFontColor = "orange";
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter the time display font color as an #RRGGBB value or an HTML color name"),
        WebDisplayName("Time font color")]
        public string TimeFontColor
        {
            get { return _TimeFontColor; }
            set { _TimeFontColor = value; }
        }

        /// <summary>
        /// Used only for the large day-of-month span, in points.
        /// </summary>
        protected string _DateFontSize = "46";
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter the font size of the Date display in points (pt)"),
        WebDisplayName("Date display font size")]
        public string DateFontSize
        {
            get { return _DateFontSize; }
            set { _DateFontSize = value; }
        }

        /// <summary>
        /// Feeds the default date style, the world clock city label style and the day-of-month
        /// style.
        /// </summary>
        protected string _DateFontColor = "gray";        
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter the date display font color as an #RRGGBB value or an HTML color name"),
        WebDisplayName("Date font color"),
        ]
        public string DateFontColor
        {
            get { return _DateFontColor; }
            set { _DateFontColor = value; }
        }

        /// <summary>
        /// Appended as background-color to the main clock style and passed as the bgc parameter to
        /// the iframe clock pages. A "bgc" query value overrides it. When both are empty and no
        /// clock style is configured, a light grey border is drawn instead.
        /// </summary>
        protected string _BackgroundColor = "white";
        /// <summary>
        /// BackgroundColor property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter background color (#RRGGBB value or HTML color name)"),
        WebDisplayName("Clock Background color")]
        public string BackgroundColor
        {
            get { return _BackgroundColor; }
            set { _BackgroundColor = value; }
        }        
        

        /// <summary>
        /// Only takes effect when the license level bc reaches 4, and it is ignored on iPhone, iPod
        /// and iPad user agents, which always get the text clock.
        /// </summary>
        protected bool _Analog = false;
        /// <summary>
        /// Analog property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("switch from digital to analog clock"),
        WebDisplayName("Use Analog Clock")]
        public bool Analog
        {
            get { return _Analog; }
            set { _Analog = value; }
        }

        /// <summary>
        /// Not shown in the browsable editor (WebBrowsable(false)), but still personalizable.
        /// </summary>
        protected ClockTypes _ClockType = ClockTypes.Clock2;
        /// <summary>
        /// ClockType property
        /// </summary>
        [WebBrowsable(false),
        Personalizable(),
        WebDescription("Select a clock design for the main clock"),
        WebDisplayName("Analog Main Clock Design")]
        public ClockTypes ClockType
        {
            get { return _ClockType; }
            set { _ClockType = value; }
        }

        /// <summary>
        /// Entries are separated by ";", each in the form "City/offset" with an optional ":flag"
        /// after the offset. The offset is hours as an invariant number or a system time zone ID. A
        /// leading "*" starts a new table and a following "^" keeps the city name on one line. For
        /// example, "London/0;*^Delhi/5.5:in" gives two clocks, and the second one starts a new
        /// table.
        /// </summary>
        protected string _TimeZones = "";
        [Personalizable(),
        WebBrowsable(true),
        Category("World Clock Settings"),
        WebDescription("Enter the locations/time zone offsets separated by semicolons"),
        WebDisplayName("World Clock Locations")]
        public string TimeZones
        {
            get { return _TimeZones; }
            set { _TimeZones = value; }
        }

        /// <summary>
        /// Chooses between the analog iframe cells and the digital text cells for every world clock
        /// in the list.
        /// </summary>
        protected WorldClockTypes _WorldClockType = WorldClockTypes.Digital;
        [WebBrowsable(true),
        Personalizable(),
        Category("World Clock Settings"),
        WebDescription("Select a world clock type"),
        WebDisplayName("World Clock Type")]
        public WorldClockTypes WorldClockType
        {
            get { return _WorldClockType; }
            set { _WorldClockType = value; }
        }

        /// <summary>
        /// Together with WorldClockShowDate, this adds a second date line to each digital world
        /// clock's timeString result.
        /// </summary>
        protected bool _WorldClockShowDayOfWeek = false;
        [WebBrowsable(true),
        Personalizable(),
        Category("World Clock Settings"),
        WebDescription("show the day of week for the digital world clock(s)"),
        WebDisplayName("Show World Clock Day of Week")]
        public bool WorldClockShowDayOfWeek
        {
            get { return _WorldClockShowDayOfWeek; }
            set { _WorldClockShowDayOfWeek = value; }
        }

        /// <summary>
        /// Shows month name and day in the digital world clocks, after the day name when both are
        /// on.
        /// </summary>
        protected bool _WorldClockShowDate = false;
        [WebBrowsable(true),
        Personalizable(),
        Category("World Clock Settings"),
        WebDescription("show the date for the digital world clock(s)"),
        WebDisplayName("Show World Clock Dates")]
        public bool WorldClockShowDate
        {
            get { return _WorldClockShowDate; }
            set { _WorldClockShowDate = value; }
        }

        /// <summary>
        /// Same effect as the query value worldclocksonly=1: the date and the main clock are left
        /// out, and the world clock time uses TimeFontSize.
        /// </summary>
        protected bool _HideClock = false;
        [WebBrowsable(true),
        Personalizable(),
        Category("World Clock Settings"),
        WebDescription("hide the local main clock and only display the world clock(s)"),
        WebDisplayName("Show World Clocks only")]
        public bool HideClock
        {
            get { return _HideClock; }
            set { _HideClock = value; }
        }

        /// <summary>
        /// Pixel width and height of each analog world clock iframe, also sent to the clock page as
        /// w.
        /// </summary>
        protected int _AnalogWorldClockSize = 100;
        [WebBrowsable(true),
        Personalizable(),
        Category("World Clock Settings"),
        WebDescription("set the size of the analog world clocks in pixels"),
        WebDisplayName("Analog World Clock Size")]
        public int AnalogWorldClockSize
        {
            get { return _AnalogWorldClockSize; }
            set { _AnalogWorldClockSize = value; }
        }

        /// <summary>
        /// Appended to the world clock cell style. If it contains "float:left", the clocks are
        /// rendered as divs instead of table cells.
        /// </summary>
        protected string _WorldClockCSS = "";
        [WebBrowsable(true),
        Personalizable(),
        Category("World Clock Settings"),
        WebDescription("Enter the optional world clock CSS style"),
        WebDisplayName("World Clock CSS Style")]
        public string WorldClockCSS
        {
            get { return _WorldClockCSS; }
            set { _WorldClockCSS = value; }
        }

        /// <summary>
        /// When true, curTime rewrites the date spans each second from the browser's clock;
        /// otherwise the date rendered from the server time stays as written.
        /// </summary>
        protected bool _UseLocalDate = false;
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("display either local (client) date or server date"),
        WebDisplayName("Use local Date")]
        public bool UseLocalDate
        {
            get { return _UseLocalDate; }
            set { _UseLocalDate = value; }
        }

        /// <summary>
        /// Minutes added to the browser time in every timeString call, taking precedence over the
        /// servertime option. For the analog main clock it is also cut to whole hours for the
        /// iframe's utc parameter.
        /// </summary>
        protected int _ClockOffset = 0;
        /// <summary>
        /// ClockOffset property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("optionally set a clock offset in minutes"),
        WebDisplayName("Digital Clock Offset")]
        public int ClockOffset
        {
            get { return _ClockOffset; }
            set { _ClockOffset = value; }
        }

        /// <summary>
        /// Written unencoded at the top of the clock div. The exact value "sandbox" also switches
        /// RenderContents into sandbox mode.
        /// </summary>
        protected string _HeaderText = "";
        /// <summary>
        /// HeaderText property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter the optional header text"),
        WebDisplayName("Header Text")]
        public string HeaderText
        {
            get { return _HeaderText; }
            set { _HeaderText = value; }
        }

        /// <summary>
        /// Pipe-separated "key=value" entries read in RenderContents, for example
        /// "seconds=0|daytime=7-19|nightcolors=yellow,gray".
        /// </summary>
        protected string _Options = "";
        /// <summary>
        /// Options property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter additional web part options as needed"),
        WebDisplayName("Options")]
        public string Options
        {
            get { return _Options; }
            set { _Options = value; }
        }

        /// <summary>
        /// Checked first when looking for a key; if blank, RenderContents falls back to app
        /// settings, a license file and, on "wp" requests, the "lk" query value.
        /// </summary>
        protected string _LicenseKey = "";
        /// <summary>
        /// LicenseKey property
        /// </summary>
        [WebBrowsable(true),
        Personalizable(),
        WebDescription("Enter your Product License Key"),
        WebDisplayName("License Key")]
        public string LicenseKey
        {
            get { return _LicenseKey; }
            set { _LicenseKey = value; }
        }

        /// <summary>
        /// returns editor parts
        /// </summary>
        /// <returns></returns>
        public override EditorPartCollection CreateEditorParts()
        {
            // Returns a single MyEditor whose ID is derived from this part's ID, so two clock
            // parts on one page get distinct editor IDs.
            ArrayList arrayEditors = new ArrayList();

            MyEditor editorPart = new MyEditor();
            editorPart.ID = this.ID + "_editorPart";
            arrayEditors.Add(editorPart);

            return new EditorPartCollection(arrayEditors);
        }

        /// <summary>
        /// Value pushed in by a connected provider; when non-empty it replaces both the TimeZones
        /// property and the "timezones" query value.
        /// </summary>
        private string myField="";
        /// <summary>
        /// Only ever written to the trace list; nothing in this class assigns it.
        /// </summary>
        private string myFieldName = "";
        /// <summary>
        /// Trace items as "&lt;li&gt;" fragments. It is an instance field, so entries from
        /// CreateChildControls and RenderContents add up, and it is written inside a list only when
        /// tracing is on.
        /// </summary>
        private string dmp = "";

        /// <summary>
        /// Callback for the provider's field value. A null value leaves the previous myField in
        /// place. A value that is not a string makes the cast throw, and myField is then reset to
        /// empty.
        /// </summary>
        private void ReceiveField(object objField)
        {
            if (objField != null)
            {
                try
                {
                    myField = (string)objField;
                }
                catch
                {
                    myField = "";
                }
            }
        } // end ReceiveField

        /// <summary>
        /// Connection point named "Field": it stores the provider and asks for the value at once,
        /// so myField is set as soon as the callback runs.
        /// </summary>
        [ConnectionConsumer("Field")]
        public void SetConnectionInterface(IWebPartField provider)
        {
            myProvider = provider;

            provider.GetFieldValue(new FieldCallback(ReceiveField));
        } // end SetConnectionInterface


        System.Web.UI.WebControls.WebParts.IWebPartField myProvider;
        [ThreadStatic]
        private static int ClockInstanceCounter = 0;

        /// <summary>
        /// Filled in CreateChildControls; RenderContents reads it in the gregorian calendar branch
        /// to decide whether Arabic month names are used.
        /// </summary>
        string currentUICulture = "";
        /// <summary>
        /// Set in CreateChildControls; when true, RenderContents returns before writing anything.
        /// </summary>
        private bool isDisabled = false;
        /// <summary>
        /// called on every page request
        /// </summary>
        protected override void CreateChildControls()
        {
            // A part is switched off for one request by the query value AEdisabled=1, or
            // permanently by a title ending in "/disabled".
            isDisabled = Page.Request.QueryString["AEdisabled"] == "1" || Title.EndsWith("/disabled");
            if (isDisabled)
            {
                return;
            }

            // These culture entries are added on every request and are seen only when tracing is
            // on.
            currentUICulture = CultureInfo.CurrentUICulture.Name;

            dmp += "<li>Locale Culture=" + CultureInfo.CurrentUICulture.LCID;
            dmp += "<li>Culture Name=" + currentUICulture;


            // A title such as "Uhr:de-de|Clock:en-us" holds one text per culture. The first
            // segment whose lowercase form contains ":" plus the current culture name wins. With
            // culture "en-US", "Clock:en-us" matches and the title becomes "Clock". If nothing
            // matches, the title keeps its pipes.
            if (this.Title.Contains("|"))
            {                
                string[] ts = this.Title.Split('|');               
                for (int t = 0; t < ts.Length; t++)
                {
                    dmp += "<li>" + ts[t];
                    if (ts[t].ToLower().Contains(":"+currentUICulture.ToLower()))
                    {
                        dmp += "..found";                        
                        // The title is cut at the first colon of the segment, so the localized
                        // text itself must not contain ":".
                        int x = ts[t].IndexOf(":");
                        this.Title = ts[t].Substring(0, x);
                        break;
                    }                  
                }
            }
            
            
            // Sets the CSS class AEDC on the part's outer element.
            this.CssClass = "AEDC";
        }

        /// <summary>
        /// called to produce the actual HTML output
        /// </summary>
        /// <param name="writer"></param>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            // A disabled part renders an empty body: no markup, no script and no trace.
            if (isDisabled)
            {
                return;
            }

            int sharepointVersion = 0;            

            // Sandbox mode is detected from the AppDomain name or from a header text of "sandbox".
            // It assumes version 15 without reading the farm, skips the file-based license lookup
            // and builds the dial picture URL from the request host.
            bool isSandBox = AppDomain.CurrentDomain.FriendlyName.Contains("Sandbox") || _HeaderText == "sandbox";

            if (isSandBox)
            {
                sharepointVersion = 15;
            }
            else
            {
                // The major build version, such as 15 or 16, steers the layouts paths, the world
                // clock font size and the version-specific license checks below.
                sharepointVersion = Microsoft.SharePoint.Administration.SPFarm.Local.BuildVersion.Major;
            }
            

            // Read App Settings / Style

            ClockInstanceCounter++;
            // The static counter gives each instance on a page distinct element IDs and a distinct
            // curTimeN function. It is kept per thread, so a request rendering on another thread
            // does not change it mid-render, and wraps at 25, so the IDs are only distinct per
            // page while fewer than 25 render between wraps.
            ClockInstanceCounter = ClockInstanceCounter % 25;
            
            // Tracing starts from the query value AEtrace=1, but a "trace" option set later
            // overrides it, so "trace=0" in Options turns it off even when the query asks for it.
            bool isTrace = false;
            string traceSetting = System.Web.HttpContext.Current.Request.QueryString["AEtrace"];
            if (traceSetting == "1")
            {
                isTrace = true;
            }
            // Any value of "wp", even empty, marks the request. It forces AM/PM, uses fixed world
            // clock styles, allows a license key from "lk", lifts the world clock license gate and
            // can add the evaluation banner.
            bool isSharePointPage = System.Web.HttpContext.Current.Request.QueryString["wp"] != null;

            string output = "";
            // Only used to build the trace entry.
            string protocol = "s";
            string css = "";
            string dateFormat = "";
            string monthNames = "";
            // The seconds setting: SuppressSeconds gives the default, and the "seconds" option can
            // change it.
            bool isSeconds = !_SuppressSeconds;
                        
            // Filled by the "timestyle" option; when set, it replaces the whole main time style,
            // size and colour included.
            string wtimestyle = "";


            // App settings give a date style that replaces the default built from DateFontColor;
            // the "datestyle" option can still override either.
            string updatedDateStyle = ConfigurationSettings.AppSettings["AEDC_ClockDateStyle"];
            if (string.IsNullOrEmpty(updatedDateStyle))
            {
                updatedDateStyle = "text-align:center; font:8pt Verdana, Sans-Serif; color:" + _DateFontColor + "; font-weight:normal";
            }

            // These three may be null; C# concatenation treats null as empty, so later "+=" and
            // string building still work.
            string updatedWorldClockStyle = ConfigurationSettings.AppSettings["AEDC_WorldClockStyle"];
            string updatedwclockdatestyle = ConfigurationSettings.AppSettings["AEDC_WorldClockDateStyle"];
            string worldclockdateformat = ConfigurationSettings.AppSettings["AEDC_WorldClockDateFormat"];

            // The world clock city label starts with the date style, but on "wp" requests or
            // version 15 and later it is replaced by a style without font settings.
            string updatedWorldDateStyle = updatedDateStyle;
            if (isSharePointPage || sharepointVersion > 14)
            {
                updatedWorldDateStyle = "text-align:center;color:" + _DateFontColor + ";font-weight:normal";
            }


            // check for connected / connections / web part parameters

            string timeFontColor = _TimeFontColor;
            // A query colour is attribute-encoded before it goes into the style text.
            string timeFontColorFromQuery = System.Web.HttpContext.Current.Request.QueryString["fgc"];
            if (!string.IsNullOrEmpty(timeFontColorFromQuery))
            {
                timeFontColor = EncodeAttributeValue(timeFontColorFromQuery);
            }


            // Keeps only the first segment of the colour: "red;font-size:40pt" becomes "red".
            if (timeFontColor.Contains(";"))
            {
                string[] fc = timeFontColor.Split(';');

                timeFontColor = fc[0];
            }

            // Default world clock time size: 8pt, or 13px from version 15. When only world clocks
            // show, TimeFontSize in points is used instead.
            string fontsize = "8pt";
            if (sharepointVersion > 14)
            {
                fontsize = "13px";
            }


            bool onlyClocks = _HideClock;
            // World clocks only by using query string option
            bool worldonly = System.Web.HttpContext.Current.Request.QueryString["worldclocksonly"] == "1";
            if (worldonly)
            {
                onlyClocks = true;
            }

            // if main clock is hidden use the main clock size now for the world clock
            if (onlyClocks){fontsize = TimeFontSize + "pt";}

            // time style default
            string updatedWorldTimeStyle = ConfigurationSettings.AppSettings["AEDC_WorldTimeStyle"];
            // This default uses the resolved time colour, so an "fgc" query colour also reaches
            // the world clocks.
            if (string.IsNullOrEmpty(updatedWorldTimeStyle))
            {
                updatedWorldTimeStyle = "text-align:center; font-size:" + fontsize + "; font-family:Segoe UI, Verdana, Sans-Serif; color:" + timeFontColor;
            }

            // On "wp" requests this fixed style replaces even the app setting; only a
            // "worldtimestyle" option, applied later, can change it.
            if (isSharePointPage)
            {
                updatedWorldTimeStyle = "text-align:center;font-size:17px;color:"+timeFontColor+";display:inline-block;margin-top:5px;white-space:nowrap";
            }


            // Defaults for the options parsed below.
            bool worldbold = false;
            string dayStartHour = "0";
            // With the day running from hour 0 to hour 25, the night test in the script (hrs<0 or
            // hrs>=25) is never true, so the night colours stay off until "daytime" is set.
            string dayEndHour = "25";
            string nightBackgroundColor = "gray";
            string nightCityColor = "yellow";
            string calendar = "";
            bool useServerTime = false;
            int serverOffsetTest = 0;

            // get time zones
            string timeZones = _TimeZones;
            // A "timezones" query value replaces the property. timeZonesFromQuery then makes city
            // names and flag suffixes be encoded before they are written.
            string QSTimeZones = System.Web.HttpContext.Current.Request.QueryString["timezones"];
            bool timeZonesFromQuery = false;
            if (!string.IsNullOrEmpty(QSTimeZones))
            {
                timeZones = QSTimeZones;
                timeZonesFromQuery = true;
            }

            // A connected provider value overrides both the property and the query string. Like a
            // query value, it is user input, so it is encoded later.
            try
            {
                // A non-empty connected value also sets timeZonesFromQuery, so its city names are
                // encoded like query input.
                if (!String.IsNullOrEmpty(myField))
                {
                    timeZones = myField;
                    timeZonesFromQuery = true;

                    if (isTrace)
                    {
                        dmp += "<li>Connected Value=" + HttpUtility.HtmlEncode(myField);
                    }
                }
            }
            catch
            {
                timeZones = "";
            }

            string footer = "";
            string dayNames = "";
            

            // main clock style
            string updatedClockStyle = ConfigurationSettings.AppSettings["AEDC_ClockStyle"];
            string additionalClockStyle = "";
            // "99" is the script's marker for the main clock: timeString then keeps the browser's
            // local time, with no shift to another zone, and shows seconds. Any smaller number is
            // taken as a UTC offset in hours.
            string mainClockTimeZone = "99";
            // Leading zero on the hour, on by default; only "leadingzero=1" keeps it once the
            // option is present.
            bool isZeroDigits = true;


            // read app settings override options

            string[] options = _Options.Split('|');
            // Each entry is split at its first "=". Text without "=", or starting with "=",
            // becomes a key with an empty value. Keys are matched case-insensitively, later
            // duplicates win, and unknown keys are ignored but still traced.
            foreach (string option in options)
            {
                string key = option;
                string value = "";
                int x = key.IndexOf("=");
                if (x > 0)
                {
                    value = key.Substring(x + 1);
                    key = key.Substring(0, x);
                }

                // Values are taken as written: style, colour, hour and name values go into HTML,
                // CSS or script without encoding.
                switch (key.ToLower())
                {
                    case "css":
                        css = value;
                        break;
                    case "dateformat":
                        dateFormat = value;
                        break;
                    case "datestyle":
                        updatedDateStyle = value;
                        break;
                    case "timestyle":
                        wtimestyle = value;
                        break;
                    case "worldclockstyle":
                        updatedWorldClockStyle = value;
                        break;
                    case "worldclockdatestyle":
                        updatedwclockdatestyle = value;
                        break;
                    case "worldclockdateformat":
                        worldclockdateformat = value;
                        break;
                    case "wclockdatestyle":
                        updatedWorldDateStyle = value;
                        break;
                    case "worldtimestyle":
                        updatedWorldTimeStyle = value;
                        break;
                    case "worldtimebold":
                        // Only the value "1" turns bold on; it affects only the plain digital
                        // world clock output.
                        worldbold = value == "1";
                        break;
                    case "seconds":
                        // Any value except "0" keeps the seconds, so "seconds=no" still shows
                        // them.
                        isSeconds = value != "0";
                        break;
                    case "daytime":
                        // "daytime=7-19" gives dayStartHour "7" and dayEndHour "19", so the script
                        // marks a clock as night when its hour is below 7 or at least 19. The
                        // hours are inserted into the script as written.
                        int y = value.IndexOf("-");
                        if (y > 0)
                        {
                            dayEndHour = value.Substring(y + 1);
                            dayStartHour = value.Substring(0, y);
                        }
                        break;
                    case "nightcolors":
                        // The format is "city,background": the colours of a world clock's city
                        // name and of its cell background at night.
                        int x2 = value.IndexOf(",");
                        // With "nightcolors=yellow,navy", the city text turns yellow and the cell
                        // background navy at night.
                        if (x2 > 0)
                        {
                            nightBackgroundColor = value.Substring(x2 + 1);
                            nightCityColor = value.Substring(0, x2);
                        }
                        break;
                    case "calendar":
                        calendar = value;
                        break;
                    case "servertime":
                        // servertime=1 makes timeString add the measured server-browser
                        // difference, unless ClockOffset is non-zero.
                        useServerTime = value == "1";
                        break;
                    case "servertimeoffset":
                        // Minutes added to the server time dt1 for testing. Int32.Parse throws on
                        // a value that is not an integer, and no handler surrounds this call.
                        serverOffsetTest = Int32.Parse(value);
                        break;
                    case "clockstyle":
                        updatedClockStyle = value;
                        break;
                    case "mainclockstyle":
                        additionalClockStyle = value;
                        break;
                    case "footer":
                        footer = value;
                        break;
                    // The "timezone" option sets the main clock's offset argument.
                    case "timezone":
                        // Passed to the main clock's timeString call and to its iframe; a number
                        // below 99 shows that UTC offset instead of the browser's local time.
                        mainClockTimeZone = value;
                        break;
                    case "leadingzero":
                        isZeroDigits = value == "1";
                        break;
                    case "months":
                        monthNames = value;
                        break;
                    case "days":
                        dayNames = value;
                        break;
                    case "trace":
                        isTrace = value == "1";
                        break;
                    default:
                        break;
                }

                // Every option, known or not, is listed when tracing.
                dmp += "<li>Option " + key + "=" + value;
            } // foreach   
            



            if (isTrace)
            {
                dmp += "<li>Protocol=http" + protocol;
            }

            if (isTrace)
            {
                dmp += "<li>Connected Field Name=" + myFieldName;
            }

            if (isTrace)
            {
                dmp += "<li>Sandbox:" + isSandBox;
            }


            // Read from the farm even in sandbox mode; used for the version 16 license checks and
            // the trace.
            int buildNumber = Microsoft.SharePoint.Administration.SPFarm.Local.BuildVersion.Build;

            if (isTrace)
            {
                dmp+="<li>SP Version="+sharepointVersion+"|Build="+buildNumber;
            }

            // Physical path of the layouts folder. For version 15 or 16, every "\14" in it is
            // replaced with that version's number.
            string layoutsFolder = System.Web.HttpContext.Current.Server.MapPath("~\\_layouts");

             if (sharepointVersion == 15) 
             {
                  layoutsFolder = layoutsFolder.Replace("\\14","\\15");
             }
             else if (sharepointVersion == 16)
             {
                  layoutsFolder = layoutsFolder.Replace("\\14","\\16");
             }

            // Web paths gain a "/15" segment from version 15 on, for both images and the clock
            // page.
            string imagePath = "/_layouts/images/QuavaDexWebpart/";
            if (sharepointVersion >= 15)
            {
                imagePath = "/_layouts/15/images/QuavaDexWebpart/";
            }

            string layoutsPath = "/_layouts/QuavaDexWebpart/";
            if (sharepointVersion >= 15)
            {
                layoutsPath = "/_layouts/15/QuavaDexWebpart/";
            }

            if (isTrace)
            {
                dmp += "<li>LayoutsPath=" + layoutsFolder;
            }

            // ********************************************************************
            //  Consume License Key
            // ********************************************************************

            int bc = 0;
            // bd holds the key text and bc the license level: 0 means no key, 1 a key was found, 2
            // its prefix is recognized, 3 its checksum matches and 4 it has not expired. Only the
            // property value is trimmed.
            string bd = _LicenseKey.Trim();            

            // In sandbox mode only the property and the "lk" query value can supply a key.
            if (!isSandBox)
            {
                if (string.IsNullOrEmpty(bd))
                {
                    bd = ConfigurationSettings.AppSettings["AEDC"];
                }

                if (string.IsNullOrEmpty(bd))
                {
                    bd = ConfigurationSettings.AppSettings["AEWB"];
                }

                if (string.IsNullOrEmpty(bd))
                {
                    try
                    {
                        // read the External License Key

                        int x = layoutsFolder.LastIndexOf("\\");
                        // Drops the last folder name from the layouts path and goes to the sibling
                        // Features folder, so "...\TEMPLATE\LAYOUTS" leads to
                        // "...\TEMPLATE\Features\...\License.txt".
                        string filename = layoutsFolder.Substring(0, x) + "\\Features\\QuavaDexWebpart\\License.txt";

                        System.IO.StreamReader sr = new System.IO.StreamReader(filename);
                        // A trailing newline from the file ends up in the last key part, which
                        // Int32.Parse accepts because its default style allows surrounding
                        // whitespace.
                        bd = sr.ReadToEnd();
                        sr.Close();

                        if (isTrace)
                        {
                            dmp += "<li>License File Read:" + bd;
                        }

                    }
                    catch (Exception ex)
                    {
                        if (isTrace)
                        {
                            dmp += "<li>License File Read Error:" + ex.Message;
                        }
                    }

                }

            } // if not sand box...

            // if bd is blank, and is a connected web part, allow real-time encoded license key via query string
            if (string.IsNullOrEmpty(bd))
            {
                if (isSharePointPage)
                {
                    // The query key is only taken for "wp" requests and only when no other source
                    // gave one.
                    bd = System.Web.HttpContext.Current.Request.QueryString["lk"];
                }
            }

            // is there a license key?
            if (!string.IsNullOrEmpty(bd))
            {

                if (isTrace)
                {
                    dmp += "<li>License Key:" + HttpUtility.HtmlEncode(bd);
                }

                // Having any key at all moves bc to 1, which already suppresses the evaluation
                // banner.
                bc = 1;
                bool errorStatus = false;
                try
                {

                    string[] ql = bd.Split('-');
                    // The key is split on "-". It needs at least six parts: "AEDC" followed by
                    // "2", or "AEWB" first. Parts three to six must be integers. Fewer parts or
                    // non-numeric parts throw, and the handler below writes "License Key Error".
                    if ((ql[0] == "AEDC" && ql[1] == "2") || ql[0] == "AEWB")
                    {
                        bc = 2;
                        int ql_3 = Int32.Parse(ql[2]);
                        int ql_4 = Int32.Parse(ql[3]);
                        int ql_5 = Int32.Parse(ql[4]);

                        // On version 16 the fourth part must reach a threshold: a higher one when
                        // the farm build number is above 10000, a lower one otherwise. A fifth
                        // part of 11 skips both checks. A failure here writes its own message and
                        // sets errorStatus, so the generic message is not added.
                        if (sharepointVersion == 16 && buildNumber > 10000 && ql_4 < 28130 && ql_5 != 11)
                        {
                            output += "No valid SP 2019 License Key";
                            errorStatus = true;
                        }
                        else if (sharepointVersion == 16 && ql_4 < 27254 && ql_5 != 11)
                        {
                            output += "No valid SP 2016 License Key";
                            errorStatus = true;
                        }
                        else
                        {

                            // The sixth part is a check value: the third and fourth parts summed
                            // modulo 99. For example, 10 and 200 give 210 % 99 = 12, so the sixth
                            // part must be 12.
                            int m = (ql_3 + ql_4) % 99;
                            if (m == Int32.Parse(ql[5]))
                            {
                                bc = 3;

                                // check expiration date
                                DateTime dt = new DateTime(1951, 10, 17);
                                // The fourth part is the last valid day, counted from a fixed
                                // reference date; when the days elapsed since then are at most
                                // that, bc becomes 4.
                                TimeSpan ts = DateTime.Now - dt;
                                int days = ts.Days;
                                if (days <= ql_4)
                                {
                                    bc = 4;
                                    if (ql[4] == "11") // 11 = shareware
                                    {
                                        output += "<br>Evaluation copy:" + (ql_4 - days) + " days left<br>";
                                    }
                                }
                                else
                                {
                                    output += "License has expired!<br>";
                                }
                            }
                        }
                    }
                }
                catch
                {
                    output += "License Key Error<br>";
                }

                // Written when the key was present but did not pass the checksum, unless a
                // version-specific message was already written.
                if (bc < 3 && !errorStatus)
                {
                    output += "<br>Invalid License Key";
                }
            } // if via license key

            // Evaluation banner, written after the clock only on "wp" requests that have world
            // clocks and no key at all (bc 0).
            const string evalver = "<div style='clear:both;font-size:12px;line-height:17px;box-sizing:border-box;width:100%;margin-top:6px;background:#eee;padding:8px'><a href='http://www.torvatec.example/apps/page.asp?Q=5729' target=_blank><font color=#c00>Evaluation Version</font></a><br>&copy; 2021 <a href='http://www.torvatec.example' target=_blank>TORVATEC ENGINEERING AG</a></div>";


            // determine platform specific analog clock settings

            string ua = (System.Web.HttpContext.Current.Request.UserAgent ?? "").ToLower();
            // A "useragent" query value replaces the browser's string as given, without
            // lowercasing, so it must be lowercase to match the device checks.
            string browser_userAgent = System.Web.HttpContext.Current.Request.QueryString["useragent"]; // testing only
            if (!string.IsNullOrEmpty(browser_userAgent))
            {
                ua = browser_userAgent; // testing only
            }

            // Substring matches on the lowercased agent; any of the three device names counts.
            bool isIpad = ua.Contains("iphone") || ua.Contains("ipod") || ua.Contains("ipad");

            if (isTrace)
            {
                dmp += "<li>ua=" + HttpUtility.HtmlEncode(ua);
            }

            // The text clock is replaced by the iframe for a licensed analog clock (bc 4) and
            // dropped when only world clocks show. On these devices it is switched back on, but
            // curTime still skips the main time whenever onlyClocks is set.
            bool hideTextClock = false;


            if (_Analog && bc == 4)
            {
                hideTextClock = true;
            }

            if (onlyClocks)
            {
                hideTextClock = true;
            }

            if (isIpad)
            {
                hideTextClock = false;
            }


            // determine time and date and any overrides

            DateTime dt1 = DateTime.Now;

            if (isTrace)
            {
                dmp += "<li>Server Time=" + dt1.ToString();
            }



            // dt1 is the server's local time. It drives the date rendered on the server and,
            // through serverDate in the script, the servertime option, so a test shift here moves
            // both.
            if (serverOffsetTest != 0)
            {
                dt1 = dt1.AddMinutes(serverOffsetTest);

                if (isTrace)
                {
                    dmp += "<li>Server Time Test=" + dt1.ToString();
                }
            }


            // main clock background color
            string mainClockColor = _BackgroundColor;
            // A query background colour is attribute-encoded and reaches both the clock style and
            // the iframe bgc parameters.
            string mainClockColorFromQuery = System.Web.HttpContext.Current.Request.QueryString["bgc"];
            if (!string.IsNullOrEmpty(mainClockColorFromQuery))
            {
                mainClockColor = EncodeAttributeValue(mainClockColorFromQuery);
            }

            // Without a configured or optional clock style, a padded, centred default is used and
            // gets either the background colour or a light border. A given style only has the
            // background colour added, and only when one is set.
            if (String.IsNullOrEmpty(updatedClockStyle))
            {
                updatedClockStyle = "padding:10px; align:center; text-align:center; margin:0 auto";
                if (!string.IsNullOrEmpty(mainClockColor))
                {
                    updatedClockStyle += ";background-color:" + mainClockColor;
                }
                else
                {
                    updatedClockStyle += ";border:1px solid #e0e0e0";
                }
            }
            else
            {
                if (!String.IsNullOrEmpty(mainClockColor))
                {
                    updatedClockStyle += ";background-color:" + mainClockColor;
                }
            }

            string worldClockOffColor = ConfigurationSettings.AppSettings["AEDC_WorldClockColor"];
            if (string.IsNullOrEmpty(worldClockOffColor))
            {
                worldClockOffColor = "444444";
            }


            // The negative bottom margin and reduced line height pull the large day number close
            // to the day name below it.
            string dayOfMonthStyle = "text-align:center; font-size:" + DateFontSize + "pt; font-family:Segoe UI, Calibri, Verdana, Sans-Serif; color:" + _DateFontColor + "; margin-bottom:-20px; line-height:95%";
            string mainTimeStyle = "text-align:center; font-size:" + TimeFontSize + "pt; font-family:Verdana, Sans-Serif; color:" + timeFontColor + "; line-height:25pt";


            
            // The "timestyle" option replaces this style completely, so it must carry its own size
            // and colour.
            if (!string.IsNullOrEmpty(wtimestyle))
            {
                mainTimeStyle = wtimestyle;
            }


            bool silverLight = false;

            if (!isSandBox)
            {
                string silverLightFilename = String.Concat(layoutsFolder, "\\QuavaDexWebpart\\");
                // Only checks for the file beside the layouts folder and reports the result when
                // tracing; nothing else reads silverLight.
                silverLight = System.IO.File.Exists(silverLightFilename + "clock8.swf");
                if (isTrace)
                {
                    dmp += "<li>File Features=" + silverLight + ";" + silverLightFilename + "clock8.swf";
                }
            }

            
            

            // *************************************************
            //  MAIN CLOCK START
            // *************************************************

            output += "<div class= AEDCclock style='" + updatedClockStyle + "'>";

            // The outer clock div opened just above stays open around the header, the main clock,
            // the world clocks and the footer, and is closed after the footer.
            if (!string.IsNullOrEmpty(_HeaderText))
            {
                output += _HeaderText;
            }
            if (!string.IsNullOrEmpty(additionalClockStyle))
            {
                // This inner div wraps only the date and the main time, and is closed right after
                // the main clock.
                output += "<div style='" + additionalClockStyle + "'>";
            }

            // The span IDs carry the instance counter, such as aeClockMM3. curTime looks them up
            // by these names when UseLocalDate is on, so the IDs and the script must change
            // together.
            if (!_HideDate && !onlyClocks)
            {
                if (!String.IsNullOrEmpty(dateFormat))
                {
                    // A "dateformat" option gives one span, formatted with the current UI culture;
                    // in the script it matches dateString('DF').
                    output += "<span id=aeClockDate" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString(dateFormat, CultureInfo.CurrentUICulture) + "</span><br/>";
                }
                else if (calendar == "hijri")
                {
                    // Month and year come from dt1 formatted with ar-SA's date format, and the day
                    // number from HijriCalendar. Six "d" letters format as the full day name, the
                    // same as "dddd".
                    HijriCalendar hc = new HijriCalendar();
                    CultureInfo ciah = new CultureInfo("ar-SA");

                    if (isTrace)
                    {
                        dmp += "<li>Hijiri Date=" + DateTime.Now.ToString("yyyy/MM/dd", ciah.DateTimeFormat) + "|Month=" + hc.GetMonth(dt1) + "=" + ciah.DateTimeFormat.GetMonthName(hc.GetMonth(dt1));
                    }

                    output += "<span id=aeClockMM" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString("MMMM", ciah.DateTimeFormat) + "&nbsp;" + dt1.ToString("yyyy", ciah.DateTimeFormat) + "</span><br />";
                    output += "<span id=aeClockDD" + ClockInstanceCounter.ToString() + " style='" + dayOfMonthStyle + "'>" + hc.GetDayOfMonth(dt1) + "</span><br />";
                    output += "<span id=aeClockDN" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString("dddddd", ciah.DateTimeFormat) + "</span><br />";

                }
                else if (calendar == "gregorian") // force gregorian calendar 
                {
                    // Forces Gregorian numbers: hc.GetMonth gives the month from 1 to 12. Only for
                    // an Arabic UI culture are the month and day names taken from ar-OM's format.
                    GregorianCalendar hc = new GregorianCalendar();
                    CultureInfo ciah = new CultureInfo("ar-OM");

                    if (isTrace)
                    {
                        dmp += "<li>Gregorian Date=" + DateTime.Now.ToString("yyyy/MM/dd", ciah.DateTimeFormat) + "|Month=" + hc.GetMonth(dt1) + "=" + ciah.DateTimeFormat.GetMonthName(hc.GetMonth(dt1));
                    }

                    if (currentUICulture.StartsWith("ar-")) // for Arabic use Jan instead of the default Arabic month name
                    {
                        output += "<span id=aeClockMM" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + ciah.DateTimeFormat.GetMonthName(hc.GetMonth(dt1)) + "&nbsp;" + dt1.Year.ToString() + "</span><br />";
                        output += "<span id=aeClockDD" + ClockInstanceCounter.ToString() + " style='" + dayOfMonthStyle + "'>" + hc.GetDayOfMonth(dt1) + "</span><br />";
                        output += "<span id=aeClockDN" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString("dddddd", ciah.DateTimeFormat) + "</span><br />";
                    }
                    else
                    {
                        output += "<span id=aeClockMM" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString("MMMM", CultureInfo.CurrentUICulture) + "&nbsp;" + dt1.Year.ToString() + "</span><br />";
                        output += "<span id=aeClockDD" + ClockInstanceCounter.ToString() + " style='" + dayOfMonthStyle + "'>" + dt1.Day.ToString() + "</span><br />";
                        output += "<span id=aeClockDN" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString("dddddd", CultureInfo.CurrentUICulture) + "</span><br />";
                    }
                    
                }
                else
                {
                    // The default is three spans: month and year, day of month in the large style,
                    // and day name, all from dt1 in the current UI culture.
                    output += "<span id=aeClockMM" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString("MMMM", CultureInfo.CurrentUICulture) + "&nbsp;" + dt1.Year.ToString() + "</span><br />";
                    output += "<span id=aeClockDD" + ClockInstanceCounter.ToString() + " style='" + dayOfMonthStyle + "'>" + dt1.Day.ToString() + "</span><br />";
                    output += "<span id=aeClockDN" + ClockInstanceCounter.ToString() + " style='" + updatedDateStyle + "'>" + dt1.ToString("dddddd", CultureInfo.CurrentUICulture) + "</span><br />";
                }
            }


            string wcFontSize = ConfigurationSettings.AppSettings["AEDC_WorldClockFontsize"];
            if (string.IsNullOrEmpty(wcFontSize))
            {
                wcFontSize = "28";
            }

            string wcFontColor = ConfigurationSettings.AppSettings["AEDC_WorldClockFontColor"];
            if (string.IsNullOrEmpty(wcFontColor))
            {
                wcFontColor = "#676767";
            }
            string wcHandleColor = ConfigurationSettings.AppSettings["AEDC_WorldClockHandleColor"];
            if (string.IsNullOrEmpty(wcHandleColor))
            {
                wcHandleColor = "#000000";
            }

            // optional world clock dial picture

            string wcDialPicture = ConfigurationSettings.AppSettings["AEDC_WorldClockDialPicture"];

            if (isSandBox)
            {
                HttpRequest httpRequest = System.Web.HttpContext.Current.Request;
                string siteProtocol = httpRequest.Url.Scheme;
                string siteDomain = httpRequest.Url.Host;
                if (isTrace)
                {
                    dmp += "Domain=" + siteProtocol + "://" + siteDomain;
                }

                // In sandbox mode the dial picture is an absolute URL on the requesting host;
                // otherwise it comes from app settings or the images folder.
                wcDialPicture = siteProtocol + "://" + siteDomain + "/TorvatecEngineering/worldclockface.png";
            }
            else if (string.IsNullOrEmpty(wcDialPicture))
            {
                wcDialPicture = imagePath + "clockface.png";
            }

            wcDialPicture = "image=" + wcDialPicture;

            string clockDialPicture = ConfigurationSettings.AppSettings["AEDC_ClockDialPicture"];
            if (string.IsNullOrEmpty(clockDialPicture))
            {
                clockDialPicture = imagePath + "mainclockface.png";
            }
            clockDialPicture = "image=" + clockDialPicture;


            // hideTextClock replaces the script-driven text clock with the iframe clock page, or
            // with nothing when only world clocks are shown. On iOS user agents it is always off.
            if (hideTextClock)
            {
                // With only world clocks showing, hideTextClock writes nothing for the main clock.
                if (!onlyClocks)
                {
                    int m = 150;
                    if (!String.IsNullOrEmpty(_TimeFontSize))
                        m = (int)(Double.Parse(_TimeFontSize, CultureInfo.InvariantCulture) * 10);

                    // The iframe side is TimeFontSize times ten, capped at 1000: "15" gives 150
                    // and "120" gives 1000. An empty size keeps 150.
                    if (m > 1000)
                        m = 1000;

                    // This overwrites mainClockTimeZone. Any later use of that variable in this
                    // request sees the hour value instead of the "timezone" option.
                    if (_ClockOffset != 0)
                    {
                        // Integer division drops the minutes: 90 gives 1 and -30 gives 0.
                        int hrs = _ClockOffset / 60;
                        mainClockTimeZone = hrs.ToString();
                    }

                    // The clock page gets the background colour, the size and the utc value, which
                    // stays "99" unless the "timezone" option or ClockOffset changed it.
                    string clockPageUrl = layoutsPath + "AEClock.htm?bgc=" + mainClockColor + "&w=" + m + "&utc=" + mainClockTimeZone;
                    output += "<iframe width='" + m + "' height='" + m + "' frameborder='0' style='border:0' src='" + clockPageUrl + "'></iframe>";
                }
            }
            else
            {
                // Empty span; curTime fills it every second with timeString(mainClockTimeZone).
                output += "<span style='" + mainTimeStyle + "' id=javaclock" + ClockInstanceCounter.ToString() + "></span>";
            }


            if (!String.IsNullOrEmpty(additionalClockStyle))
            {
                output += "</div>";
            }


            // *************************************************
            //  MAIN CLOCK END
            // *************************************************


            // *************************************************
            //  WORLD CLOCKS START
            // *************************************************
            string javaScriptWorldClock = "";

            // Without a valid license (bc below 4), world clocks are dropped on requests without
            // "wp", and clearing timeZones also keeps their script out.
            if (bc < 4 && !string.IsNullOrEmpty(timeZones) && !isSharePointPage)
            {
                timeZones = "";
                output += "<br>World Clock only supported in licensed version";
            }

            if (!string.IsNullOrEmpty(timeZones))
            {
                string outputBeforeWorldClocks = output;
                try
                {
                    // Flag images are loaded from this base as "<base>/<flag>.png", for example
                    // ".../in.png" for the suffix "in".
                    string wcImagesPath = ConfigurationSettings.AppSettings["AEDC_FlagURL"];
                    if (string.IsNullOrEmpty(wcImagesPath))
                    {
                        wcImagesPath = "http://www.torvatec.example/flags/24";
                    }

                    string[] locations = timeZones.Split(';'); // foreach world clock city
                    string worldClockPadding = ";padding-left:4px;padding-right:4px";

                    // Inline mode writes each clock as a div, so the list flows with the given
                    // float instead of sitting in a centred table.
                    bool isWorldClockInline = _WorldClockCSS.Contains("float:left");
                    if (!isWorldClockInline)
                    {
                        output += "<table class=AEDCWorldClocks align=center cellpadding=2 cellspacing=2 border=0 style='" + updatedClockStyle + "'><tr>";
                    }
                    // n also feeds the element IDs. It decides that every clock after the first
                    // gets a left border unless it starts a new table.
                    int n = 0; // n is the counter to determine whether to start with a new table for the world clock(s)
                    foreach (string tt in locations)
                    {
                        string ttzone = tt;
                        bool worldclockBorder = false;
                        // An empty entry, such as one left by a trailing ";", makes Substring(0,
                        // 1) throw. The catch below then replaces the world clocks with the format
                        // message.
                        if (ttzone.Substring(0, 1) == "*")
                        {
                            // A "*" closes the current table row and opens a new table, and the
                            // first clock in it gets no left border.
                            ttzone = ttzone.Substring(1);
                            output += "</tr></table><table class=AEDCWorldClocks align=center cellpadding=2 cellspacing=2 border=0 style='" + updatedClockStyle + "'><tr>";
                            worldclockBorder = true;
                        }

                        bool nobreak = false;
                        // "^" is only recognized after an optional "*": "*^Delhi/5.5" sets both
                        // flags, but "^*Delhi/5.5" leaves the "*" in the city name.
                        if (ttzone.Substring(0, 1) == "^")
                        {
                            ttzone = ttzone.Substring(1);
                            nobreak = true;
                        }


                        // If an entry has no "/", IndexOf returns -1. The whole entry is then
                        // taken as the offset or zone ID, and the later Substring(0, x) throws.
                        // That is caught below and replaces the world clocks.
                        int x = ttzone.IndexOf("/"); // split offset from country name
                        // Everything after the first "/" is the offset part: "Delhi/5.5:in" gives
                        // city "Delhi" and offset "5.5:in" before the flag is split off.
                        string offset = ttzone.Substring(x + 1);

                        string countrySuffix = "";
                        // cs must be above 0, so an offset part that starts with ":" is not split
                        // into offset and flag.
                        int cs = offset.IndexOf(":");
                        if (cs > 0)
                        {
                            countrySuffix = offset.Substring(cs + 1);
                            offset = offset.Substring(0, cs);
                            if (timeZonesFromQuery)
                            {
                                countrySuffix = EncodeAttributeValue(countrySuffix);
                            }
                        }

                        double z = 0;


                        if (isTrace)
                        {
                            dmp += "<li>Offset / Time Zone ID=" + HttpUtility.HtmlEncode(offset);
                        }


                        // Numeric offsets are parsed with the invariant culture, so "-3.5" works
                        // on any server culture; anything else is taken as a system time zone ID.
                        if (!double.TryParse(offset, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                        {
                            // attempt to use a registered .NET time zone ID

                            try
                            {
                                // Converts the current UTC instant to the zone, so the offset used
                                // includes any daylight saving in effect now.
                                DateTimeOffset ptime = DateTimeOffset.UtcNow;
                                TimeZoneInfo tzone = TimeZoneInfo.FindSystemTimeZoneById(offset);
                                ptime = TimeZoneInfo.ConvertTime(ptime, tzone);

                                // Hours plus minutes/60: +05:30 gives 30/60 + 5 = 5.5, and -03:30
                                // gives -30/60 + -3 = -3.5, because both parts of a negative
                                // TimeSpan are negative. ToString uses the server culture, which
                                // is why commas are replaced next.
                                string offsetHours = ((Double)ptime.Offset.Minutes / 60 + ptime.Offset.Hours).ToString();

                                if (isTrace)
                                {
                                    dmp += "<li>Offset from time zone \"" + HttpUtility.HtmlEncode(offset) + "\"=" + offsetHours + "h";
                                }

                                offset = offsetHours.Replace(",", "."); // decimal separator depends on the culture (e.g. in Germany it is +5,5)
                            }
                            catch (Exception exx)
                            {
                                // An unknown zone ID switches tracing on so the message appears,
                                // and the clock falls back to offset 0 (UTC).
                                isTrace = true;

                                dmp += "<li>Error: Could not find this system time zone ID: " + HttpUtility.HtmlEncode(offset) + ", Error message: " + HttpUtility.HtmlEncode(exx.Message) + "<br>";

                                offset = "0";
                            }

                        }


                        if (_WorldClockType == WorldClockTypes.Analog)
                        {
                            // The clock ID is the instance counter followed by n: counter 3 and
                            // the first clock give "30".
                            string ccIndex = ClockInstanceCounter.ToString() + n.ToString();

                            if (isWorldClockInline)
                            {
                                output += "<div id=worldclock" + ccIndex + "cell class=AEDCWorldClock";
                            }
                            else
                            {
                                output += "<td id=worldclock" + ccIndex + "cell class=AEDCWorldClock align=center";
                            }

                            if (!string.IsNullOrEmpty(_WorldClockCSS))
                            {
                                updatedWorldClockStyle += ";" + _WorldClockCSS;
                            }

                            if (!string.IsNullOrEmpty(updatedWorldClockStyle))
                            {
                                output += " style='" + updatedWorldClockStyle + "'";
                            }
                            else if (!worldclockBorder)
                            {
                                output += " style='" + worldClockPadding + "'";
                            }
                            output += ">";

                            string clockPageUrl = layoutsPath + "AEClock.htm?bgc=" + mainClockColor + "&w=" + AnalogWorldClockSize + "&utc=" + offset;
                            // The analog clock receives its offset as utc, including fractions
                            // such as 5.5; no script entry is added for it.
                            output += "<iframe width='" + AnalogWorldClockSize + "' height='" + AnalogWorldClockSize + "' frameborder='0' style='border:0' src='" + clockPageUrl + "'></iframe>";

                            // City names are HTML-encoded only when they came from the query
                            // string or a connection; property values are written as entered.
                            output += "<p id=worldclock" + ccIndex + "cellcity style='" + updatedWorldDateStyle + "'>" + (timeZonesFromQuery ? HttpUtility.HtmlEncode(ttzone.Substring(0, x)) : ttzone.Substring(0, x)) + "</p>";
                            if (isWorldClockInline)
                            {
                                output += "</div>";
                            }
                            else
                            {
                                output += "</td>";
                            }


                        }
                        else
                        {
                            // Digital cells have the same IDs as analog ones: "worldclock<id>cell"
                            // for the container, the same with "city" appended for the label, and
                            // "worldclock<id>" for the time span.
                            string ccIndex = ClockInstanceCounter.ToString() + n.ToString();

                            if (isWorldClockInline)
                            {
                                output += "<div id=worldclock" + ccIndex + "cell class=AEDCWorldClock";
                            }
                            else
                            {
                                output += "<td id=worldclock" + ccIndex + "cell class=AEDCWorldClock align=center";
                            }

                            if (!string.IsNullOrEmpty(_WorldClockCSS))
                            {
                                updatedWorldClockStyle += ";" + _WorldClockCSS;
                            }
                            else if (isSharePointPage)
                            {
                                updatedWorldClockStyle = "font:13px Segoe UI";
                            }
                            else
                            {
                                updatedWorldClockStyle += ";font:13px Segoe UI";
                            }


                            if (!string.IsNullOrEmpty(updatedWorldClockStyle))
                            {
                                string t = "";
                                // A grey left border separates each clock from the one before it,
                                // except the first clock and any clock after "*".
                                if ((n > 0) && !worldclockBorder)
                                {
                                    t = "border-left:1px solid #999999;";
                                }
                                output += " style='" + t + updatedWorldClockStyle + worldClockPadding + "'";
                            }
                            else
                            {
                                if ((n > 0) && !worldclockBorder)
                                {
                                    if (isWorldClockInline)
                                    {
                                        output += " style='" + worldClockPadding + "'";
                                    }
                                    else
                                    {
                                        output += " style='border-left:1px solid #999999;" + worldClockPadding + "'";
                                    }
                                }
                            }
                            output += ">";

                            if (!String.IsNullOrEmpty(countrySuffix))
                            {
                                // The flag suffix becomes an image file name; query and connection
                                // suffixes were attribute-encoded when split off.
                                output += "<img src='" + wcImagesPath + "/" + countrySuffix + ".png' /><br/>";
                            }

                            if (nobreak)
                            {
                                output += "<nobr>";
                            }
                            
                            if (isWorldClockInline)
                            {
                                output += "<p id=worldclock" + ccIndex + "cellcity style='" + updatedWorldDateStyle + "'>" + (timeZonesFromQuery ? HttpUtility.HtmlEncode(ttzone.Substring(0, x)) : ttzone.Substring(0, x)) + "</p>";
                            }
                            else
                            {
                                output += "<span id=worldclock" + ccIndex + "cellcity style='" + updatedWorldDateStyle + "'>" + (timeZonesFromQuery ? HttpUtility.HtmlEncode(ttzone.Substring(0, x)) : ttzone.Substring(0, x)) + "</span>";
                            }

                            if (nobreak)
                            {
                                output += "</nobr>";
                            }

                            if (!isWorldClockInline)
                            {
                                output += "<br />";
                            }


                            // The time span starts empty; the script entry added below fills it.
                            output += "<span style='" + updatedWorldTimeStyle + "' id=worldclock" + ccIndex + "></span>";
                            if (isWorldClockInline)
                            {
                                output += "</div>";
                            }
                            else
                            {
                                output += "</td>";
                            }


                            // Adds one statement per clock to curTime. The offset goes into the
                            // script as a numeric literal, for example
                            // "timeString(5.5,'worldclock30cell')", and the cell ID lets
                            // timeString apply the night colours.
                            javaScriptWorldClock += "document.getElementById(\"worldclock" + ccIndex + "\").innerHTML = timeString(" + offset + ",'worldclock" + ccIndex + "cell');";
                        }


                        // n is counted up after each clock, so IDs and separators follow the entry
                        // order.
                        n++;
                    }// end foreach




                    if (!isWorldClockInline)
                    {
                        output += "</tr></table>";
                    }
                }
                catch (Exception e)
                {
                    // Any parsing error discards the world clocks rendered so far and their script,
                    // and keeps the main clock markup and the opening div.
                    output = outputBeforeWorldClocks + "'World Clock Locations' setting not properly formatted!";
                    // The collected statements are dropped together with the markup, so curTime
                    // never looks up elements that were not written.
                    javaScriptWorldClock = "";
                }
            }



            if (!String.IsNullOrEmpty(footer))
            {
                // The footer option is written unencoded inside the outer clock div.
                output += footer;
            }


            // *************************************************
            //  WORLD CLOCKS END
            // *************************************************


            output += "</div>";


            // The script is wrapped in a function that runs at once, so its helpers stay local.
            // serverDate is parsed from dt1 in the invariant "MM/dd/yyyy HH:mm:ss" form.
            // serverDiff is the server time minus the browser time, in seconds, and is only used
            // when servertime=1.
            output += "<script language=\"javascript\">\n(function(){\n" +

                "var localDate=new Date();\n" +
                "var serverDate=new Date('" + dt1.ToString(CultureInfo.InvariantCulture) + "');\n" +
                "var serverDiff = (serverDate.getTime() - localDate.getTime())/1000;\n" +


                (worldbold ? "var bold_1 = '<b>';\n" : "var bold_1 = '';\n") +
                (worldbold ? "var bold_2 = '</b>';\n" : "var bold_2 = '';\n");


            // A "months" option is split on commas into indexes from 0; it needs twelve names,
            // January first, because the script indexes by getMonth(). The names are inserted
            // inside single quotes as written.
            output += "var month_names = new Array(12)\n";
            if (!string.IsNullOrEmpty(monthNames))
            {
                string[] mns = monthNames.Split(',');
                for (int mn=0; mn<mns.Length;mn++)
                {
                    output += "month_names[" + mn + "] = '" + mns[mn] + "'\n";
                }

            }
            else
            {
                output += "month_names[0] = 'January'\n" +
                "month_names[1] = 'February'\n" +
                "month_names[2] = 'March'\n" +
                "month_names[3] = 'April'\n" +
                "month_names[4] = 'May'\n" +
                "month_names[5] = 'June'\n" +
                "month_names[6] = 'July'\n" +
                "month_names[7] = 'August'\n" +
                "month_names[8] = 'September'\n" +
                "month_names[9] = 'October'\n" +
                "month_names[10] = 'November'\n" +
                "month_names[11] = 'December'\n";
            }


            // Day names are indexed like getDay(), Sunday first. The "days" option wins, then
            // German names for LCID 1031, then English.
            output += "var day_names = new Array(7)\n";

            if (!string.IsNullOrEmpty(dayNames))
            {
                string[] tos = dayNames.Split(',');
                for (int to = 0; to < tos.Length; to++)
                {
                    output += "day_names[" + to + "] = '" + tos[to] + "'\n";
                }
            }
            else if (CultureInfo.CurrentUICulture.LCID == 1031)
            {
                // German day names for LCID 1031 only, Sunday first like getDay().
                output += "day_names[0] = 'Sonntag'\n" + // Sonntag (German) : Sunday (English)
                "day_names[1] = 'Montag'\n" + // Montag (German) : Monday (English)
                "day_names[2] = 'Dienstag'\n" + // Dienstag (German) : Tuesday (English)
                "day_names[3] = 'Mittwoch'\n" + // Mittwoch (German) : Wednesday (English)
                "day_names[4] = 'Donnerstag'\n" + // Donnerstag (German) : Thursday (English)
                "day_names[5] = 'Freitag'\n" + // Freitag (German) : Friday (English)
                "day_names[6] = 'Samstag'\n"; // Samstag (German) : Saturday (English)
            }
            else
            {
                output += "day_names[0] = 'Sunday'\n" +
                "day_names[1] = 'Monday'\n" +
                "day_names[2] = 'Tuesday'\n" +
                "day_names[3] = 'Wednesday'\n" +
                "day_names[4] = 'Thursday'\n" +
                "day_names[5] = 'Friday'\n" +
                "day_names[6] = 'Saturday'\n";
            }

            // dateString uses the browser's own date with no offset: MM gives "month year", DD the
            // day, DN the day name, and DF the full form, such as "Monday, March 4, 2024".
            output += "function dateString(f) {\n" +
            "var now=new Date();\n" +
            "if (f=='MM') {\n" +
            "  var ret=month_names[now.getMonth()] + ' ' + now.getFullYear();\n" +
            "}\n" +
            "else if (f=='DD') {\n" +
            "  var ret=now.getDate();\n" +
            "}\n" +
            "else if (f=='DN') {\n" +
            "  var ret=day_names[now.getDay()];\n" +
            "}\n" +
            "else if (f=='DF') {\n" +
            "  var ret=day_names[now.getDay()] + ', ' + month_names[now.getMonth()] + ' ' + now.getDate() + ', ' + now.getFullYear();\n" +
            "}\n" +
            "return(ret)\n" +
            "}\n\n";


            // The hour format chosen here applies to the main clock and to every digital world
            // clock, since they share timeString.
            bool amPm = _AmPm;
            if (isSharePointPage)
            {
                amPm = true;
            }


            // *************************************************
            //  WORLD CLOCKS - TIME STRING START
            // *************************************************
            output += "function timeString(timezone,cellID) {\n" +
            "var now=new Date();\n";

            if (_ClockOffset != 0)
            {
                // ClockOffset is built into timeString, so it shifts the main clock and the world
                // clocks alike and takes precedence over servertime.
                output += "now.setMinutes(now.getMinutes()+" + _ClockOffset + ");\n"; // for clock offset override
            }
            else if (useServerTime)
            {
                output += "now.setSeconds(now.getSeconds() + serverDiff);\n";
            }

            // timeString(timezone, cellID): getTimezoneOffset is UTC minus local time in minutes,
            // so adding it converts to UTC, and timezone*60 then moves to the target. For a
            // browser at UTC+1, gmt is -60; with timezone 5.5 the time moves 330-60=270 minutes,
            // so 12:00 becomes 16:30.
            output += "if (timezone<99) {\n" +
            "  var gmt=now.getTimezoneOffset();\n" +
            "  now.setMinutes(now.getMinutes()+timezone*60+gmt);\n" +
            "}\n" +
            "var hrs=now.getHours();\n" +
            "if (hrs>23) hrs=hrs-24;\n" +

            "if (hrs<0) hrs=hrs+24;\n" +
            "var min=now.getMinutes();\n" +
            "var sec=now.getSeconds();\n" +

            "var ap = \"\";\n";
            // night is computed from the numeric hour before any padding or AM/PM change, so
            // "daytime" hours are always on the 0-23 scale.
            output += "var night = (hrs<" + dayStartHour + " || hrs>=" + dayEndHour + ");\n";


            if (isZeroDigits)
            {
                // Padding makes the hour a string such as "09". The AM/PM comparisons below still
                // work because JavaScript converts it back to a number.
                output += "if (hrs<10) hrs=\"0\"+hrs;\n";
            }


            output += "if (min<10) min=\"0\"+min;\n" +
            "if (sec<10) sec=\"0\"+sec;\n";


            // For example, 13 becomes 1 PM, 12 stays 12 PM, and "00" compares equal to 0 and
            // becomes 12 AM. After subtracting 12 the hour is a number again, so 13 shows as "1",
            // not "01".
            if (amPm)
            {
                // AM/PM time format
                output +=
                "ap=\" AM\";\n" +
                "if (hrs> 11) { ap=\" PM\"}\n" +
                "if (hrs> 12) { hrs=hrs - 12}\n" +
            "if (hrs== 0) { hrs=12}\n";
            }




            // The main clock, called without a cell ID, returns from here with seconds and the
            // AM/PM suffix.
            output += "if (timezone==99) {\n" +
                "  var seconds = ':' + sec;\n";
            if (!isSeconds)
            {
                // hides seconds if the "seconds" option is off
                output += "  seconds = '';\n";
            }
            // World clocks at night get the night background on their cell and the night colour on
            // their city label.
            output += "  return(hrs + ':' + min + seconds + ap)}\n" +
            "else {\n" +
                "  if (night) {\n" +
                "    document.getElementById(cellID).style.backgroundColor='" + nightBackgroundColor + "';\n" +
                "    document.getElementById(cellID + 'city').style.color='" + nightCityColor + "';\n" +
                "  }\n";
            // Either date flag adds a date line built from a second Date shifted like now. gmt is
            // visible there because var declarations are function-scoped and this branch always
            // has timezone below 99.
            if (_WorldClockShowDate || _WorldClockShowDayOfWeek)
            {

                output += "  var nwd=new Date();\n" +
                "  if (timezone<99) {\n" +
                "    nwd.setTime(nwd.getTime() + (timezone*60+gmt)*60000);\n" +
                "  }\n";

                // Any non-empty world date format chooses a numeric month/day/year line in one
                // span with the time; the format text itself is not used as a pattern.
                if (!string.IsNullOrEmpty(worldclockdateformat))
                {
                    output += "  var mon = nwd.getMonth()+1;\n" +
                    "  var wcdat = \"<span style='" + updatedwclockdatestyle + "'>\" + mon + \"/\" + nwd.getDate() + \"/\" + nwd.getFullYear();\n" +
                    "  return(wcdat + ' ' + hrs + ':' + min + ap + '</span>')}\n";
                }
                else
                {
                    // Otherwise the line is built from day_names and month_names, such as "Monday,
                    // March 4", on a new line below the time.
                    output += "  var wcdat = \"<br><span style='" + updatedwclockdatestyle + "'>\" ";
                    if (_WorldClockShowDayOfWeek)
                    {
                        output += "+ day_names[nwd.getDay()]";
                        if (_WorldClockShowDate)
                        {
                            output += " + \", \"";
                        }
                    }
                    if (_WorldClockShowDate)
                    {
                        output += "+ month_names[nwd.getMonth()] + \" \" + nwd.getDate()";
                    }

                    output += " + \"</span>\";\n";
                    output += "  return(hrs+\":\"+min+ap+wcdat)}\n";
                }
            }
            else
            {
                // Without date lines, the world time is wrapped in the bold markers when
                // "worldtimebold=1" is set. Seconds are never shown for world clocks.
                output += "  return(bold_1 + hrs + ':' + min + bold_2 + ap)}\n";

            }
            // Closes timeString; curTime below calls it for the main clock and for every world
            // clock entry.
            output += "}\n"; // end of timestring
            
            // *************************************************
            //  WORLD CLOCKS - TIME STRING END
            // *************************************************


            // local clock start and set speed

            output += "function curTime" + ClockInstanceCounter.ToString() + "() {\n";

            // curTime<N> redraws this instance: the local date (if enabled), the main text clock,
            // and all world clocks. It then schedules itself again one second later.
            if (!_HideDate && _UseLocalDate && !onlyClocks)
            {
                if (String.IsNullOrEmpty(dateFormat))
                {
                    // Without a date format, the three date spans are refreshed separately; with
                    // one, the single aeClockDate span gets the DF form instead of the server-side
                    // format.
                    output += "document.getElementById('aeClockMM" + ClockInstanceCounter.ToString() + "').innerHTML = dateString('MM');\n" +
                    "document.getElementById('aeClockDD" + ClockInstanceCounter.ToString() + "').innerHTML = dateString('DD');\n" +
                    "document.getElementById('aeClockDN" + ClockInstanceCounter.ToString() + "').innerHTML = dateString('DN');\n";
                }
                else
                {
                    output += "document.getElementById('aeClockDate" + ClockInstanceCounter.ToString() + "').innerHTML = dateString('DF');\n";
                }
            }




            // timeString gets the main zone value, "99" unless the "timezone" option set another.
            if (!hideTextClock && !onlyClocks)
            {
                output += "document.getElementById('javaclock" + ClockInstanceCounter.ToString() + "').innerHTML=timeString(" + mainClockTimeZone + ");\n";
            } // end hide text clock

            // Inserts the per-clock statements built in the world clock loop; this is empty when
            // the list was cleared or failed to parse.
            output += javaScriptWorldClock;

            // Each call schedules the next one, so the redraw keeps going for as long as the page
            // is open.
            output += "t=setTimeout(curTime" + ClockInstanceCounter.ToString() + ",1000)\n";
            output += "}\n";


            // The first call runs right away, so the clocks are filled as the script loads rather
            // than a second later.
            output += "curTime" + ClockInstanceCounter.ToString() + "();\n";
            output += "})();\n</script>\n";

            // if there is a parent iframe(s) with QS ifr=? add iframe height resizing script
            if (System.Web.HttpContext.Current.Request.QueryString["ifr"] != null)
            {
                // The "ifr" value is reduced to letters, digits, "_" and "-", with anything else
                // escaped, before it becomes part of an element ID inside the script string.
                string bcIframe = EncodeJavaScriptString(System.Web.HttpContext.Current.Request.QueryString["ifr"]);

                string bcHeightIframe = "<script type=\"text/javascript\">\n";
                // On load, the parent page's iframe with id "AEIF_<value>" is sized to this part's
                // content height plus 10 pixels.
                bcHeightIframe += "window.onload=function() {window.parent.document.getElementById('AEIF_" + bcIframe + "').height=document.getElementById('" + this.ClientID + "').scrollHeight + 10};\n";
                bcHeightIframe += "</script>\n";

                // This script is written before the clock markup.
                writer.Write(bcHeightIframe);
            }

            if (!string.IsNullOrEmpty(css))
            {
                // The "css" option is added as a style element after the script.
                output += "<style>" + css + "</style>";
            }

            writer.Write(output);

            // The banner needs all three conditions: a "wp" request, no key of any kind, and a
            // non-empty world clock list.
            if (isSharePointPage && bc == 0 && !string.IsNullOrEmpty(timeZones))
            {
                writer.Write(evalver);
            }

            // All collected trace items are written after the clock as one small list.
            if (isTrace)
            {
                writer.Write("<ul style='font:8pt Consolas;color:black;background-color:#ffffcc;padding-left:1.5em'>" + dmp + "</ul>");
            }


        } // end RenderContents

        /// <summary>
        /// Attribute-encodes a value and also turns single quotes into "&amp;#39;", because the
        /// markup here puts attribute values in single quotes.
        /// </summary>
        private static string EncodeAttributeValue(string value)
        {
            return HttpUtility.HtmlAttributeEncode(value).Replace("'", "&#39;");
        }

        private static string EncodeJavaScriptString(string value)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == '_' || c == '-')
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                }
            }
            return sb.ToString();
        }
    } // end class
} // end namespace
