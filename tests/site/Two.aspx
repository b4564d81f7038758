<%@ Page Language="C#" %>
<%@ Register TagPrefix="dc" Namespace="DigitalClockWebpart" Assembly="DigitalClockWebpart" %>
<%@ Register TagPrefix="host" Namespace="Host" %>
<host:HostZone runat="server"><dc:DigitalClock ID="first" runat="server" /><dc:DigitalClock ID="second" runat="server" AmPm="true" /></host:HostZone>
