// Stand-in for the AjaxControlToolkit's ModalPopupExtender: the toolkit is not served here. It keeps
// only the members that the department page uses. The popup starts hidden, opens on a click of its
// target in the browser or after Show() on the server, and closes on a click of its cancel control.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        private bool shown;

        public string TargetControlID { get; set; }
        public string PopupControlID { get; set; }
        public string CancelControlID { get; set; }

        /// <summary>Opens the popup when this response reaches the browser.</summary>
        public void Show()
        {
            shown = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            WebControl popup = (WebControl)NamingContainer.FindControl(PopupControlID);
            popup.Style["display"] = shown ? "block" : "none";
            string script = string.Format(
                "(function(){{var p=document.getElementById('{0}');" +
                "var t=document.getElementById('{1}');if(t)t.onclick=function(){{p.style.display='block';return false;}};" +
                "var c=document.getElementById('{2}');if(c)c.onclick=function(){{p.style.display='none';return false;}};}})();",
                popup.ClientID, ClientIdOf(TargetControlID), ClientIdOf(CancelControlID));
            Page.ClientScript.RegisterStartupScript(GetType(), ClientID, script, true);
        }

        private string ClientIdOf(string id)
        {
            Control control = NamingContainer.FindControl(id);
            return control == null ? "" : control.ClientID;
        }
    }
}
