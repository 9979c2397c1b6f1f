using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	/// 
    public class About : WebAdminBasePage
    {
		protected System.Web.UI.WebControls.Literal Literal1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// When IsRunning returns false the method stops here and Literal1 keeps whatever text
			// the markup gave it.
			if( !IsRunning() )
			{
				return;
			}

			// The executing assembly is the one holding this page class, so the version shown is
			// this web admin assembly's own.
			Assembly assembly = Assembly.GetExecutingAssembly();
			AssemblyName Name = assembly.GetName();

			System.Version ver = Name.Version;

			Literal1.Text = "Version: " + ver.Major + "." + ver.Minor + ".0 (Build " + ver.Build + ")";
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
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
	}
}
