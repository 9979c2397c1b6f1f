// Hosting on Mono: .NET's ListBox ignores a posted value while it is disabled and renders it
// disabled; Mono's takes the value and renders only a css class, so a box that a licence check
// disables could still be changed. Markup uses this ListBox where the code disables one so.
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RalnoVia.BeyondTV.WebAdmin.Hosting
{
    public class LockedListBox : ListBox
    {
        protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            return IsEnabled && base.LoadPostData(postDataKey, postCollection);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!IsEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            base.AddAttributesToRender(writer);
        }
    }
}
