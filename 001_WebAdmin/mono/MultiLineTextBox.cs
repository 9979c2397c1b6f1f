// Hosting on Mono: Mono's multi-line TextBox starts its text with WriteLine, so the writer's
// indentation inside a panel or server table follows the newline; a browser drops only the
// newline and posts the tabs back as part of the value, more each save. This one writes the
// newline alone, as .NET does. Markup uses it for multi-line text boxes.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RalnoVia.BeyondTV.WebAdmin.Hosting
{
    public class MultiLineTextBox : TextBox
    {
        protected override void Render(HtmlTextWriter writer)
        {
            RenderBeginTag(writer);
            writer.Write(Environment.NewLine);
            HttpUtility.HtmlEncode(Text, writer);
            RenderEndTag(writer);
        }
    }
}
