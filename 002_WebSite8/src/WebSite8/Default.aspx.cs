/*
 * Fills a combo text box with a default value on the first request; when the button is clicked, it
 * shows the box's text, HTML-encoded, in a label.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace WebApplication1
{
    public partial class _Default : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lblTip;
        protected Button btnClick;
        protected MyWebCtrls.ComboxTextBox myCTB;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The handler is attached during init so that it is in place before postback events
            // are raised.
            btnClick.Click += new EventHandler(btnClick_Click); 
        }
        private void btnClick_Click(object sender, EventArgs e)
        {
            lblTip.Text = HttpUtility.HtmlEncode(myCTB.Text);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // This is skipped on postbacks, so the user's posted value is not overwritten before
            // the click handler reads it.
            if (!IsPostBack)
            {
                myCTB.Text = "DemoUser";
            } 
        }
    }
}
