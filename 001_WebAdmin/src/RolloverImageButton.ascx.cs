using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	///		Summary description for RolloverImageButton.
	/// </summary>
	/// 
    public class RolloverImageButton : System.Web.UI.UserControl
    {
        /// <summary>
        /// These start as empty rather than null because the Src setter compares against
        /// string.Empty. A MouseOutSrc set to null is not equal to Empty, so Src will not fill it.
        /// </summary>
        protected string mouseDownSrc = string.Empty;
        protected string mouseOutSrc = string.Empty;
        protected string mouseOverSrc = string.Empty;
        protected string imageSrc = string.Empty;
        protected string imageID = string.Empty;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

        //----------------------------------------------------------------------
        // public interface

        override public string ID
        {
            get{ return imageID;  }
            set{ imageID = value; }
        }

        public string MouseDownSrc
        {
            get{ return mouseDownSrc;  }
            set{ mouseDownSrc = value; }
        }
        public string MouseOutSrc
        {
            get{ return mouseOutSrc;  }
            set{ mouseOutSrc = value; }
        }
        public string MouseOverSrc
        {
            get{ return mouseOverSrc;  }
            set{ mouseOverSrc = value; }
        }
        public string Src
        {
            get{ return imageSrc;  }
            set{  
                // Src fills the mouse-out image only while none is set. Setting MouseOutSrc
                // afterwards replaces it, but a second Src assignment does not.
                if( mouseOutSrc == string.Empty )
                {
                    mouseOutSrc = value;
                }
                imageSrc = value; 
            }
        }
    }
}
