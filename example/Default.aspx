<%@ Page Language="C#" %>
<%@ Register TagPrefix="dc" Namespace="DigitalClockWebpart" Assembly="DigitalClockWebpart" %>
<%@ Register TagPrefix="host" Namespace="Host" %>
<script runat="server">
    // Connects the filter to the clock on each request, as SharePoint's connections do; an empty
    // box connects nothing.
    protected void Page_Load(object sender, EventArgs e)
    {
        if (filter.Text != "")
        {
            clock.SetConnectionInterface(filter);
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Digital Clock</title></head>
<body>
<form runat="server">
  Locations: <host:TextFilter ID="filter" runat="server" /> <input type="submit" value="Apply" />
  <host:HostZone runat="server">
    <dc:DigitalClock ID="clock" runat="server" Title="Digital Clock" TimeZones="London/0;Delhi/5.5:in;New York/-5" />
  </host:HostZone>
</form>
</body>
</html>
