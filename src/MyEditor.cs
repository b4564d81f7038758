using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace DigitalClockWebpart
{
	//	 	+------------------+ 
	//	 	|    MY EDITOR     |
	//	 	+------------------+


	public class MyEditor : EditorPart
	{
		/* Renders the content of the editor web part. */
		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Output is written raw, not encoded, so any text added must already be valid HTML.
			writer.Write("NC Digital Clock Web Part");
			writer.Write("<br>&copy; 2021 <a href='http://www.northwind-clockworks.example/sharepoint' title='Northwind Clockworks Sharepoint Homepage'>NORTHWIND CLOCKWORKS AG</a>"); 

			// The version is a literal here, so it must be edited by hand with each release.
			writer.Write("<br><span style='color:gray'>Version 1.1.69</span>");

			writer.Write("&nbsp;<a href='http://www.northwind-clockworks.example/apps/page.asp?Q=5729' target=_blank>(Details..)</a>");

		}

		/* SyncChanges method is required for editor part. */
		public override void SyncChanges()
		{
		}

		/* ApplyChanges method is required for editor part. */
		public override bool ApplyChanges()
		{
			// Reporting success with nothing read from the editor leaves the web part's properties
			// as they were, so any edit made while this panel is shown passes through unchanged.
			return true;
		}
	}

}
