using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Security.Principal;
using System.Runtime.InteropServices;


namespace RalnoVia.BeyondTV.WebAdmin
{
    public partial class LiveTV : WebAdminBasePage
    {
        #region Protected Members

        protected ListBox ChannelList;
        protected TextBox SessionGuidBox;

        #endregion

        #region Web Form Designer generated code

        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitUrl runs in OnInit, so _url is already set by the time Load runs and the page
            // renders.
            InitUrl();
            base.OnInit(e, WebAdminImageHeaders.WatchImageHeader);

        }

        /// <summary>
        /// wires up the page method events
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);

        }

        #endregion

        #region Private Members

        /// <summary>
        /// Rebuilt by PopulateChannels on every full load.
        /// </summary>
        private PVSCOMBaseLib.PVSChannelCollection2Class _channels = null;
        /// <summary>
        /// The current live TV session; on postbacks it is recovered from SessionGuidBox.
        /// </summary>
        private Guid _guid;
        /// <summary>
        /// Protected, so the page's markup can read the stream URL.
        /// </summary>
        protected string _url;


        #endregion

        #region Page Methods

        private void InitUrl()
        {
            try
            {
                PVSConfigServiceLib.IPVSConfig configSvc = new PVSConfigServiceLib.PVSConfigSingletonClass();
                string port = string.Empty;
                configSvc.GetProperty("TVStreamingPort", ref port);

                string hostName = Request.Headers["Host"];
                if (hostName.IndexOf(':') != -1)  // This strips the port off
                    hostName = hostName.Substring(0, hostName.IndexOf(':'));

                _url = "mms://";
                _url += hostName;
                _url += ":";
                _url += port;
            }
            catch
            {
                // Used when the config read or the Host header handling throws.
                _url = "mms://localhost:8080";

            }
        }

        #endregion



        #region Page Methods

        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                PVSConfigServiceLib.IPVSConfig configSvc = new PVSConfigServiceLib.PVSConfigSingletonClass();

                string fileFormat = string.Empty;
                configSvc.GetProperty("FileFormatDefault", ref fileFormat);
                // Streaming is allowed when the default format is "Windows Media", or when MPEG
                // streaming is set to "1". Any other case throws NotSupportedException, which the
                // catch turns into a redirect to the setup page.
                if (fileFormat != "Windows Media")
                {
                    string isMPEGSupported = string.Empty;
                    configSvc.GetProperty("MPEGStreamingEnabled", ref isMPEGSupported);
                    if (isMPEGSupported != "1")
                    {
                        throw new NotSupportedException();
                    }
                }

                PVSSchedulerServiceLib.IPVSLiveTVManager liveTV = new PVSSchedulerServiceLib.PVSSchedulerSingletonClass();

                // SetChannel and KeepAlive return before the channel list is filled. A missing or
                // malformed SessionGuid makes the Guid constructor throw, which ends in the
                // JoinSession redirect.
                if (Request.QueryString["mode"] == "SetChannel")
                {
                    string channel = Request.QueryString["channel"];
                    liveTV.SetChannel(new Guid(Request.QueryString["SessionGuid"]), channel);
                    return;
                }
                if (Request.QueryString["mode"] == "KeepAlive")
                {
                    liveTV.KeepAlive(new Guid(Request.QueryString["SessionGuid"]));
                    return;
                }
                Guid guid = Guid.Empty;
                // "Existing" joins the session named by the guid parameter; any other mode leaves
                // guid empty, so a new session is started.
                if (Request.QueryString["mode"] == "Existing")
                {
                    guid = new Guid(Request.QueryString["guid"]);
                }

                // The list is filled before a channel is selected, so SelectedValue below has
                // items to match against.
                PopulateChannels();

                // Only the first load opens or joins a session. A postback reads back the Guid
                // that the previous request wrote into SessionGuidBox.
                if (!IsPostBack)
                {
                    if (guid == Guid.Empty)
                    {
                        liveTV.NewWebSession(ref _guid);
                    }
                    else
                    {
                        liveTV.ExistingWebSession(guid, ref _guid);
                    }
                }
                else
                {
                    _guid = new Guid(SessionGuidBox.Text);
                }
                ChannelList.Attributes.Add("onChange", "javascript:changeChannel();");

                string channelID = string.Empty;
                liveTV.GetChannel(_guid, ref channelID);
                // ListBox throws when no item has this value, and that also ends in the
                // JoinSession redirect.
                ChannelList.SelectedValue = channelID;
                SessionGuidBox.Text = _guid.ToString();
                
                int isRecordingInt = 0;
                liveTV.IsRecording(_guid, ref isRecordingInt);
                // A value of 1 means the session is recording, and the channel list is hidden so
                // the channel cannot be changed.
                if (isRecordingInt == 1)
                {
                    ChannelList.Visible = false;
                }

            }
            
            catch (Exception ex)
            {
				// This is an exact type match, so only NotSupportedException itself leads to the
				// setup page.
				if (ex.GetType() == typeof(System.NotSupportedException))
				{
					Response.Redirect("/SetupStreamingServer.aspx?mode=SetupStreamingTV");
					return;
				}
                Response.Redirect("/JoinSession.aspx");
            }
        }

        /// <summary>
        /// Deserializes the unified lineup from config and adds one item per channel, with text
        /// "TMSChannel - StationCallsign" (for example "12 - ABCD") and the UniqueChannelID as its
        /// value.
        /// </summary>
        private void PopulateChannels()
        {
            PVSConfigServiceLib.IPVSConfig config = new PVSConfigServiceLib.PVSConfigSingletonClass();
            string lineup = null;
            // Clearing the list first keeps repeated loads from adding duplicate channels.
            ChannelList.Items.Clear();
            config.GetUnifiedLineup(ref lineup);
            _channels = new PVSCOMBaseLib.PVSChannelCollection2Class();
     
            _channels.Deserialize(lineup);
            uint channelCount = 0;
            _channels.GetCount(ref channelCount);

            PVSCOMBaseLib.SSProps channelProps = null;
            for (uint i = 0; i < channelCount; i++)
            {
                _channels.ItemByIndex(i, ref channelProps);
                string id;
                channelProps.GetProperty("UniqueChannelID", out id);
                string callSign;
                channelProps.GetProperty("StationCallsign", out callSign);
                string guideID;
                channelProps.GetProperty("TMSChannel", out guideID);
                guideID += " - ";
                guideID += callSign;
                ChannelList.Items.Add(new ListItem(guideID, id));
            }
        }


        #endregion

      
    }
}
