/*
 * Adds placeholder channels for a numeric range to one saved user lineup and writes the lineups
 * back. Page_Load loads the serialized user lineups from the configuration service, selects the
 * lineup named by the "guid" query value and shows its name. AddRange_Command relies on the fields
 * Page_Load filled, since Load runs before postback command events, and then saves the lineups and
 * redirects to the channel setup page in edit mode.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using PVSCOMBaseLib;
using PVSConfigServiceLib;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	/// Summary description for AddChannels.
	/// </summary>
	public class AddChannels : WebAdminBasePage
	{
		private IPVSChannelCollection2		_lineup;
		private IPVSLineupCollection2		_userLineups;
		private IPVSConfig					_config;

		protected System.Web.UI.WebControls.Literal CurSelectedIndex;
		protected System.Web.UI.WebControls.ListBox ChannelLineupBox;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.TextBox ChannelMin;
		protected System.Web.UI.WebControls.TextBox ChannelMax;
		protected System.Web.UI.WebControls.Panel EditRangePanel;
		protected System.Web.UI.HtmlControls.HtmlTableCell ChannelRangeHeader;
		protected System.Web.UI.HtmlControls.HtmlTableCell ChannelRangeEntry;
		protected System.Web.UI.WebControls.RequiredFieldValidator MinRequiredFieldValidator;
		protected System.Web.UI.WebControls.RegularExpressionValidator MinExpressionValidator;
		protected System.Web.UI.WebControls.RequiredFieldValidator MaxRequiredFieldValidator;
		protected System.Web.UI.WebControls.RegularExpressionValidator MaxRegularExpressionValidator;
		protected System.Web.UI.WebControls.Button AddRange;
		protected System.Web.UI.WebControls.Label NameLabel;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			string lineupString;
			
			PVSChannelCollection2 cc = null;

			string strLineupName = null;
			try
			{
				_config = new PVSConfigSingletonClass();

				string strUserLineups = null;
				_config.GetUserLineups(ref strUserLineups);
				_userLineups = new PVSLineupCollection2Class();
				_userLineups.Deserialize(strUserLineups);
				// A missing or malformed "guid" query value makes the Guid constructor throw, and
				// the request fails with that exception.
				_userLineups.ItemByID(new System.Guid(Request.QueryString["guid"]), ref cc);
				//liststuff
				_lineup = cc;

				//label
				_lineup.GetProperty("Name", ref strLineupName);
				NameLabel.Text = Server.HtmlEncode(strLineupName);
				NameLabel.Visible = true;

			}
			catch 
			{
				throw;
			}
		}

		protected void AddRange_Command(object sender, CommandEventArgs e)
		{
			uint minT;
			uint maxT;

			try 
			{
				// Empty, negative or non-numeric input ends the handler with nothing saved and no
				// redirect.
				minT = uint.Parse(ChannelMin.Text); 
			} 
			catch 
			{
				// problem!
				return;
			}
			try 
			{
				maxT = uint.Parse(ChannelMax.Text); 
			} 
			catch 
			{
				// problem!
				return;
			}

			try
			{
	            SSProps tuningData;
	            // The range is inclusive, so min 5 and max 7 visits 5, 6 and 7. If min is greater
	            // than max, no channel is visited, but the unchanged lineups are still saved and
	            // the redirect still happens.
	            for (uint tmschan = minT; tmschan <= maxT; tmschan++)
				{
					try 
					{
						// An exception from the lookup is taken to mean the channel is absent;
						// channels already present are left untouched.
						_lineup.ItemByChannel(tmschan, out tuningData);
					} 
					catch 
					{
						//not there, so add it
						tuningData = new SSPropsClass();
						tuningData.SetProperty("TMSChannel", tmschan.ToString() );
						tuningData.SetProperty("StationName", "" );
						tuningData.SetProperty("StationCallsign", "" );
						tuningData.SetProperty("Display", "TRUE" );
						// The ID is the channel number padded to at least four digits, followed by
						// twelve zeros, so channel 7 gives "0007000000000000". PadLeft never
						// truncates, so channel 12345 gives a 17-character ID.
						tuningData.SetProperty("UniqueChannelID", tmschan.ToString().PadLeft(4, '0') + "000000000000" );
						_lineup.Insert( tuningData );
					}
				}
				
				string buffer;
				string guid = null;

				// The collection that _lineup came from is serialized, not _lineup alone, so the
				// whole set of user lineups is written back.
				_userLineups.Serialize(out buffer);
				_config.SetUserLineups(buffer);

				_lineup.GetProperty("Guid", ref guid);

				Response.Redirect( "/SetupChannels.aspx?mode=edit&guid=" + guid );
			}
			catch
			{
				throw;
			}

		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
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
