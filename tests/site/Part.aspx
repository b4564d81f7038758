<%@ Page Language="C#" %>
<%@ Register TagPrefix="dc" Namespace="DigitalClockWebpart" Assembly="DigitalClockWebpart" %>
<%@ Register TagPrefix="host" Namespace="Host" %>
<script runat="server">
    // Sets the part's properties from the query's "p.Name" values, as attributes declaring them would.
    protected void Page_Init(object sender, EventArgs e)
    {
        foreach (string key in Request.QueryString.AllKeys)
        {
            if (key != null && key.StartsWith("p."))
            {
                System.ComponentModel.PropertyDescriptor property = System.ComponentModel.TypeDescriptor.GetProperties(clock)[key.Substring(2)];
                property.SetValue(clock, property.Converter.ConvertFromInvariantString(Request.QueryString[key]));
            }
        }
    }
</script>
<host:HostZone runat="server"><dc:DigitalClock ID="clock" runat="server" /></host:HostZone>
