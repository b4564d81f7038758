// The example host's side of the page, which SharePoint supplies for its own pages.
namespace Host
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;

    /// <summary>
    /// Zone that writes each web part's chrome (a div with the part's ClientID and CssClass, and
    /// its Title) around the part's contents; with ?edit=1 a tool pane follows with the contents
    /// of the editor parts that each part returns.
    /// </summary>
    [ParseChildren(false)]
    public class HostZone : Control
    {
        private static readonly MethodInfo renderContents = typeof(WebControl).GetMethod("RenderContents", BindingFlags.Instance | BindingFlags.NonPublic);

        protected override void Render(HtmlTextWriter writer)
        {
            string toolPane = "";
            foreach (Control control in Controls)
            {
                WebPart part = control as WebPart;
                if (part == null)
                {
                    control.RenderControl(writer);
                    continue;
                }
                writer.Write("<div id='" + part.ClientID + "' class='" + part.CssClass + "'><h3>" + HttpUtility.HtmlEncode(part.Title) + "</h3>");
                renderContents.Invoke(part, new object[] { writer });
                writer.Write("</div>");

                MethodInfo createEditorParts = part.GetType().GetMethod("CreateEditorParts", Type.EmptyTypes);
                if (Page.Request.QueryString["edit"] == "1" && createEditorParts != null)
                {
                    foreach (EditorPart editor in (EditorPartCollection)createEditorParts.Invoke(part, null))
                    {
                        System.IO.StringWriter text = new System.IO.StringWriter();
                        renderContents.Invoke(editor, new object[] { new HtmlTextWriter(text) });
                        toolPane += "<div id='" + editor.ID + "'>" + text + "</div>";
                    }
                }
            }
            if (toolPane != "")
            {
                writer.Write("<div class='ToolPane'>" + toolPane + "</div>");
            }
        }
    }

    /// <summary>
    /// Provider end of a web part connection, like a text filter: hands the text of its box to
    /// the connected consumer.
    /// </summary>
    public class TextFilter : TextBox, IWebPartField
    {
        public PropertyDescriptor Schema
        {
            get { return TypeDescriptor.GetProperties(this)["Text"]; }
        }

        public void GetFieldValue(FieldCallback callback)
        {
            callback(Text);
        }
    }
}
