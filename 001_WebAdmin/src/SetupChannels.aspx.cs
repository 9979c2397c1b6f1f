/*
 * Renders and saves a paged editor for one channel lineup, taken from a collection of user lineups
 * that is loaded from the PVS configuration service. Each request first deserializes every user
 * lineup (GetUserLineups) and then picks one using the mode and guid query values (GetLineup). The
 * first load fills the lineup list, the range list and a table of up to 100 channel rows. Row
 * controls are named with the channel's absolute index, so postback handlers find the posted
 * values by name and write them onto _lineup. Before paging or navigating away, the whole
 * collection is serialized back to the service. Name and callsign editing and the add and delete
 * controls depend on the lineup's DalmeRenLineup property.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace RalnoVia.BeyondTV.WebAdmin
{
    public class SetupChannels : WebAdminBasePage
    {
        /// <summary>
        /// Alternating row backgrounds; PopulateChannels swaps between the two after each rendered
        /// row.
        /// </summary>
        private readonly string BACKGROUND_COLOR_1 = "#BBCEF2";
        private readonly string BACKGROUND_COLOR_2 = "#7AA1E6";
        /// <summary>
        /// Command arguments that SetHideAllText places on HideAllButton; HideAllButton_Command
        /// compares against HIDE_ALL to choose hiding or displaying.
        /// </summary>
        private readonly string HIDE_ALL = "HideAll";
        private readonly string DISPLAY_ALL = "DisplayAll";
        
        /// <summary>
        /// FillLineupBox shows this when DalmeRenLineup converts to true, and NONDOTNET_TEXT
        /// otherwise.
        /// </summary>
        protected const string DOTNET_TEXT = "<BR><BR><b><u>**NOTE**</u></b>  You cannot edit the \"Name\" or \"Callsign\" information for the channels in this lineup because it is connected to a RalnoVia.Net account and your cable provider has already provided this data.  Any changes you make to \"hide\" or \"show\" channels will only affect your settings in Beyond TV.  These changes will not be reflected in your RalnoVia.Net guide listings.<BR>";
        protected const string NONDOTNET_TEXT = "This information is optional.<BR>";

        /// <summary>
        /// Rows per page, and the multiplier that maps a range index to its first channel index,
        /// e.g. range 2 starts at 2 * 100 = 200.
        /// </summary>
        protected const int _channelsPerPage = 100;
        protected System.Web.UI.WebControls.Literal MainTextLiteral;
        protected System.Web.UI.WebControls.ListBox ChannelLineupBox;
        protected System.Web.UI.WebControls.TextBox TextBoxName;
        protected System.Web.UI.WebControls.Button SaveAndExit;
        protected System.Web.UI.WebControls.Button CreateNew;
        protected System.Web.UI.WebControls.Button SaveAsNew;
        /// <summary>
        /// Holds the range index that was rendered, so save and delete handlers read the rows the
        /// user actually saw even after ChannelRangeBox's selection has moved.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden CurrentSelectedIndexHidden = new HtmlInputHidden();
        protected System.Web.UI.WebControls.Button Reset;
        protected System.Web.UI.WebControls.Button HideAllButton;
        protected System.Web.UI.WebControls.Button Delete;
        protected System.Web.UI.WebControls.RequiredFieldValidator FriendlyNameValidator;
        protected System.Web.UI.HtmlControls.HtmlTable ChannelTable;
        protected System.Web.UI.WebControls.Literal CurRangeText;
        protected System.Web.UI.WebControls.Button PrevRange;
        protected System.Web.UI.WebControls.Button NextRange;
        protected System.Web.UI.WebControls.ListBox ChannelRangeBox;
        protected System.Web.UI.HtmlControls.HtmlTableCell ChannelRangeTD2;
        protected System.Web.UI.HtmlControls.HtmlTable ChannelRowsTable;
        protected System.Web.UI.WebControls.Button PrevRange2;
        protected System.Web.UI.WebControls.Button NextRange2;
        protected System.Web.UI.WebControls.Button AddChannels;
        protected System.Web.UI.WebControls.Button DeleteSelected;

        /// <summary>
        /// Every user lineup, rebuilt from the configuration service on each request; every save
        /// serializes this whole collection rather than a single lineup.
        /// </summary>
        private PVSCOMBaseLib.IPVSLineupCollection2 _userLineups = null;
        /// <summary>
        /// The lineup being edited, chosen from _userLineups by GetLineup; it stays null when that
        /// lookup throws or redirects.
        /// </summary>
        private PVSCOMBaseLib.IPVSChannelCollection2 _lineup = null;

        private void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Both lookups run on postbacks too, because the event handlers later in the page
                // cycle use _userLineups and _lineup; the collection must be loaded before a
                // lineup can be picked from it.
                GetUserLineups();

                GetLineup();

                if (!IsPostBack)
                {
                    // FillLineupBox has no catch of its own, so a failure there skips every
                    // remaining setup step below.
                    FillLineupBox();
                    FillTableHeader();

                    HideChannels();
                    SetHideAllText();

                    InitPageObjects();
                }
            }
            catch
            {
            }
        }

        private void InitPageObjects()
        {
            try
            {
                // The range list must be filled first: PopulateChannels reads its SelectedIndex
                // and ShowHideControls compares that index to the item count.
                FillJumpToBox();

                PopulateChannels();

                ShowHideControls();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enables the paging buttons from the position in the range list; with three ranges and
        /// index 0, Next is enabled and Prev is disabled, and with index -1 on an empty list both
        /// are disabled.
        /// </summary>
        private void ShowHideControls()
        {
            NextRange.Enabled = (ChannelRangeBox.SelectedIndex < (ChannelRangeBox.Items.Count - 1));
            NextRange2.Enabled = NextRange.Enabled;

            PrevRange.Enabled = (ChannelRangeBox.SelectedIndex > 0);
            PrevRange2.Enabled = PrevRange.Enabled;
        }

        private void SetHideAllText()
        {
            // Starts from the hide action and switches to display only when the lineup reports no
            // displayed channels.
            HideAllButton.Text = "Hide All";
            HideAllButton.CommandArgument = HIDE_ALL;

            if (AreAllChannelsHidden())
            {
                HideAllButton.Text = "Display All";
                HideAllButton.CommandArgument = DISPLAY_ALL;
            }
        }

        private void HideChannels()
        {
            // Shows SaveAsNew and CreateNew except in userLineup mode, where both are hidden.
            string mode = Request.QueryString["mode"];
            if( mode == "userLineup" )
            {
                SaveAsNew.Visible = false;
                CreateNew.Visible = false;
            }
            else
            {
                SaveAsNew.Visible = true;
                CreateNew.Visible = true;
            }
        }

        /// <summary>
        /// Writes the posted fields of one page back onto _lineup; the page comes from
        /// CurrentSelectedIndexHidden rather than ChannelRangeBox, so the rows saved are the ones
        /// rendered before the range changed.
        /// </summary>
        private void SaveChannelRows()
        {
            try
            {
                uint currentIndex = Convert.ToUInt32(CurrentSelectedIndexHidden.Value);
                string dotNetLineup = "";
                // Name and callsign are written only when this property is exactly the string
                // "False".
                _lineup.GetProperty("DalmeRenLineup", ref dotNetLineup);
                string requestText;
                // Example: a hidden value of 2 gives startChannelRow 200, so the loop reads the
                // fields suffixed 200 through 299.
                uint startChannelRow = currentIndex * _channelsPerPage;
                PVSCOMBaseLib.SSProps prop = null;

                // The loop always covers 100 slots; if any call throws, the outer catch ends the
                // save, and rows before that point are already updated.
                for (currentIndex = 0; currentIndex < _channelsPerPage ; currentIndex++)
                {
                    _lineup.ItemByIndex(currentIndex + startChannelRow, ref prop);
                    
                    //don't allow channel lineup editing for .NET users 
                    if (dotNetLineup == "False")
                    {
                        //get user-specified name
                        requestText = Request.Form["stationname_" + (currentIndex + startChannelRow)];
                        // Reads the form field named with the same prefix and absolute index that
                        // PopulateChannels gives the text box ID.
                        prop.SetProperty("StationName", requestText);
                        
                        requestText = Request.Form["callsign_" + (currentIndex + startChannelRow)];
                        prop.SetProperty("StationCallsign", requestText);
                    }

                    try
                    {
                        requestText = Request.Form["hide_" + (currentIndex + startChannelRow)];
                    }
                    catch
                    {
                        requestText = "off";
                    }
                    
                    // An unchecked checkbox posts nothing, so Display is reset to TRUE and becomes
                    // FALSE only when the hide box posted "on".
                    prop.SetProperty("Display", "TRUE");
                    if (requestText == "on")
                    {
                        prop.SetProperty("Display", "FALSE");
                    }
                }

            }
            catch
            {
            }
        }

        private void SaveLineupName()
        {
            try
            {
                // The name comes from the raw form field TextBoxName; if the call throws, the
                // stored name stays as it was.
                _lineup.SetProperty("Name", Request.Form["TextBoxName"]);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the header row with one bold white cell per label; an empty array gives a row
        /// with no cells.
        /// </summary>
        private HtmlTableRow CreateFirstRow(string[] text)
        {
            HtmlTableRow row = new HtmlTableRow();
            row.Attributes.Add("bgcolor", "#00659C");
            for (int i = 0; i < text.Length; i++)
            {
                HtmlTableCell cell = new HtmlTableCell();
                cell.Controls.Add(new LiteralControl("<font size=\"3\" color=\"#FFFFFF\"><b>" + text[i] + "</b></font>"));
                row.Cells.Add(cell);
            }

            return row;
        }

        private void PopulateChannels()
        {
            // Defaults to "True", so if reading the property throws, rows render read-only and
            // without delete boxes.
            string dotNetLineup = "True";

            try
            {
                _lineup.GetProperty("DalmeRenLineup", ref dotNetLineup);
            }
            catch
            {
            }

            uint i;
            // Example: range index 1 with 250 channels gives startChannel 100 and endChannel
            // min(250, 200) = 200, while range 2 gives 200 up to 250.
            uint startChannel = (uint)(ChannelRangeBox.SelectedIndex * _channelsPerPage);

            uint count = 0;
            _lineup.GetCount(ref count);
            uint endChannel = Math.Min(count, startChannel + _channelsPerPage);
            
            // Removes any existing rows, so each call leaves exactly one header row plus the rows
            // of the current range.
            ChannelRowsTable.Rows.Clear();

            string[] headerCells = { "Channel", "Name", "Callsign", "Hide?" };
            // The Delete column appears only when DalmeRenLineup converts to false;
            // DeleteSelected_Command reads the matching delete_ fields.
            if (!Convert.ToBoolean(dotNetLineup))
            {
                headerCells = new string[] { "Channel", "Name", "Callsign", "Hide?", "Delete?" };
            }

            HtmlTableRow headerRow = CreateFirstRow(headerCells);
            ChannelRowsTable.Rows.Add(headerRow);

            try
            {
                string rowColor = BACKGROUND_COLOR_1;
                string cellValue;
                PVSCOMBaseLib.SSProps prop = null;
                HtmlTableRow channelRow;
                HtmlTableCell tableCell;
                TextBox stationNameBox;
                TextBox callsignBox;
                CheckBox checkbox;
                CheckBox delete;
                
                // Control IDs use the absolute lineup index i, not the position on the page, so
                // postback handlers can map a field straight back to ItemByIndex.
                for (i = startChannel; i < endChannel; i++)
                {
                    //get channel value from lineup
                    _lineup.ItemByIndex(i, ref prop);

                    channelRow = new HtmlTableRow();
                    tableCell = new HtmlTableCell();
                    // The channel cell is plain text, so channel numbers cannot be edited on this
                    // page.
                    prop.GetProperty("TMSChannel", out cellValue);
                    tableCell.Controls.Add(new LiteralControl(cellValue));
                    channelRow.Cells.Add(tableCell);

                    //get station name value from lineup
                    tableCell = new HtmlTableCell();
                    // A name or callsign that can't be read becomes an empty box instead of
                    // aborting the row.
                    try
                    {
                        prop.GetProperty("StationName", out cellValue);
                    }
                    catch
                    {
                        cellValue = "";
                    }
                    stationNameBox = new TextBox();
                    stationNameBox.ID = "stationname_" + i.ToString();
                    stationNameBox.Text = cellValue;
                    tableCell.Controls.Add(stationNameBox);
                    // Editable only when DalmeRenLineup converts to false, in line with the
                    // condition SaveChannelRows checks before saving these fields.
                    stationNameBox.Enabled = !Convert.ToBoolean(dotNetLineup);
                    channelRow.Cells.Add(tableCell);

                    //get call sign value from lineup
                    tableCell = new HtmlTableCell();
                    try
                    {
                        prop.GetProperty("StationCallsign", out cellValue);
                    }
                    catch
                    {
                        cellValue = "";
                    }
                    callsignBox = new TextBox();
                    callsignBox.ID = "callsign_" + i.ToString();
                    callsignBox.Text = cellValue;
                    tableCell.Controls.Add(callsignBox);
                    callsignBox.Enabled = !Convert.ToBoolean(dotNetLineup);
                    channelRow.Cells.Add(tableCell);

                    //get "hide" value from lineup
                    tableCell = new HtmlTableCell();
                    prop.GetProperty("Display", out cellValue);
                    checkbox = new CheckBox();
                    checkbox.ID = "hide_" + i.ToString();
                    // The checkbox is the inverse of Display: a Display of "FALSE" renders
                    // checked, meaning hidden.
                    checkbox.Checked = !Convert.ToBoolean(cellValue);
                    tableCell.Controls.Add(checkbox);
                    channelRow.Cells.Add(tableCell);

                    if (!Convert.ToBoolean(dotNetLineup))
                    {
                        //get delete value from lineup
                        tableCell = new HtmlTableCell();
                        delete = new CheckBox();
                        delete.ID = "delete_" + i.ToString();
                        // Delete boxes always start unchecked; the lineup holds no pending-delete
                        // state.
                        delete.Checked = false;
                        tableCell.Controls.Add(delete);
                        channelRow.Cells.Add(tableCell);
                    }

                    channelRow.BgColor = rowColor;
                    ChannelRowsTable.Rows.Add(channelRow);

                    //Switch colors
                    if (rowColor == BACKGROUND_COLOR_1)
                    {
                        rowColor = BACKGROUND_COLOR_2;
                    }
                    else
                    {
                        rowColor = BACKGROUND_COLOR_1;
                    }
                    
                    // Set inside the loop, so a range with no rows leaves CurRangeText unchanged.
                    CurRangeText.Text = ChannelRangeBox.SelectedItem.Text;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds one range entry for each block of 100 channels, labeled with the first and last
        /// channel numbers of that block.
        /// </summary>
        private void FillJumpToBox()
        {
            uint count = 0;
            string firstStation = "";
            string lastStation = "";

            ChannelRangeBox.Items.Clear();

            try
            {
                _lineup.GetCount(ref count);

                PVSCOMBaseLib.SSProps prop = null;

                for (uint i = 0; i < count; i++)
                {
                    _lineup.ItemByIndex(i, ref prop);

                    if (i % _channelsPerPage == 0)
                    {
                        prop.GetProperty("TMSChannel", out firstStation);
                    }
                    
                    // Example: 250 channels close blocks at i = 99, 199 and 249 (the last index),
                    // which gives three entries; zero channels give none.
                    if ((i % _channelsPerPage == _channelsPerPage - 1) || (i == (count - 1)))
                    {
                        prop.GetProperty("TMSChannel", out lastStation);
                        ListItem item = new ListItem();
                        item.Text = firstStation + " - " + lastStation;
                        ChannelRangeBox.Items.Add(item);
                    }
                }

                ChannelRangeBox.SelectedIndex = 0;
                // Resets the tracked page to the first range, in step with the list selection.
                CurrentSelectedIndexHidden.Value = Convert.ToString(ChannelRangeBox.SelectedIndex);
            }
            catch
            {
            }
        }

        private void FillTableHeader()
        {
            string dotNetLineup = null;

            try
            {
                // Both buttons start hidden and are shown only for an exact "False"
                // DalmeRenLineup, so they stay hidden if reading the property fails.
                AddChannels.Visible = false;
                DeleteSelected.Visible = false;

                _lineup.GetProperty("DalmeRenLineup", ref dotNetLineup);

                if (dotNetLineup == "False")
                {
                    AddChannels.Visible = true;
                    DeleteSelected.Visible = true;
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Lists every user lineup by name with its Guid as the item value, selects the lineup
        /// being edited, and fills the name box and the note text.
        /// </summary>
        private void FillLineupBox()
        {
            ChannelLineupBox.Items.Clear();

            uint count;
            _userLineups.GetCount(out count);

            PVSCOMBaseLib.PVSChannelCollection2 lineup = null;
            ListItem item;
            string name = null;
            string guid = null;

            for (uint i = 0; i < count; i++)
            {
                _userLineups.ItemByIndex(i, ref lineup);
                lineup.GetProperty("Name", ref name);
                lineup.GetProperty("Guid", ref guid);
                item = new ListItem(name, guid);
                ChannelLineupBox.Items.Add(item);
            }

            string currentGuid = null;
            _lineup.GetProperty("Guid", ref currentGuid);
            // Selection relies on the Guid string from _lineup matching the value of one list item
            // built above.
            ChannelLineupBox.SelectedValue = currentGuid;

            string currentName = null;
            _lineup.GetProperty("Name", ref currentName);
            TextBoxName.Text = currentName;

            string dotNetLineup = null;
            _lineup.GetProperty("DalmeRenLineup", ref dotNetLineup);
            // Starts with the account-linked note and replaces it with the optional-info text when
            // DalmeRenLineup converts to false.
            MainTextLiteral.Text = DOTNET_TEXT;
            if (!Convert.ToBoolean(dotNetLineup))
            {
                MainTextLiteral.Text = NONDOTNET_TEXT;
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Passes the configure header image to the base page's OnInit overload.
            base.OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
        }
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {    
            this.ChannelLineupBox.SelectedIndexChanged += new EventHandler(ChannelLineupBox_Changed);
            this.ChannelRangeBox.SelectedIndexChanged += new System.EventHandler(this.ChannelRangeBox_Changed);
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
        
        private void ChannelLineupBox_Changed(object sender, EventArgs e)
        {
            // Reloads in edit mode for the chosen lineup's Guid; the rows on screen are not saved
            // first.
            Response.Redirect("/SetupChannels.aspx?mode=edit&guid=" + ChannelLineupBox.SelectedValue);
        }

        private void ChannelRangeBox_Changed(object sender, System.EventArgs e)
        {
            // Skipped entirely when ChannelTable is hidden.
            if (ChannelTable.Visible)
            {
                // Runs before the hidden index is updated, so it saves the page that was on
                // screen, not the newly selected one.
                SaveChannelRows();
                SaveLineupName();
                // SaveLineup serializes _userLineups to the service, so it runs after the row and
                // name edits have been applied.
                SaveLineup();

                CurrentSelectedIndexHidden.Value = Convert.ToString(ChannelRangeBox.SelectedIndex);
                PopulateChannels();

                SetHideAllText();
            }
        }

        /// <summary>
        /// Saves the current page, then steps back one range unless already at the first; the
        /// paging buttons are re-evaluated either way.
        /// </summary>
        protected void GoTo_PrevRange(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            SaveChannelRows();
            SaveLineupName();
            SaveLineup();

            if (ChannelRangeBox.SelectedIndex > 0)
            {
                ChannelRangeBox.SelectedIndex--;
                CurrentSelectedIndexHidden.Value = Convert.ToString(ChannelRangeBox.SelectedIndex);

                if (ChannelTable.Visible)
                {
                    PopulateChannels();

                    SetHideAllText();
                }
            }

            ShowHideControls();
        }

        /// <summary>
        /// Saves the current page, then steps forward one range unless already at the last; the
        /// paging buttons are re-evaluated either way.
        /// </summary>
        protected void GoTo_NextRange(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            SaveChannelRows();
            SaveLineupName();
            SaveLineup();

            if (ChannelRangeBox.SelectedIndex < (ChannelRangeBox.Items.Count - 1))
            {
                ChannelRangeBox.SelectedIndex++;
                CurrentSelectedIndexHidden.Value = Convert.ToString(ChannelRangeBox.SelectedIndex);

                if (ChannelTable.Visible)
                {
                    PopulateChannels();

                    SetHideAllText();
                }
            }

            ShowHideControls();
        }

        protected void SaveAndExit_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            try
            {
                SaveChannelRows();
                SaveLineupName();
                SaveLineup();
                
                // After saving, userLineup mode returns to the video source editor for the
                // deviceGuid query value, and any other mode returns to Settings.
                string mode = Request.QueryString["mode"];
                if( mode == "userLineup" )
                {
                    string deviceGuid = Request.QueryString["deviceGuid"];
                    Response.Redirect("/EditVideoSource.aspx?mode=edit&guid="+deviceGuid);
                }
                else
                {
                    Response.Redirect("/Settings.aspx");
                }
            }
            catch
            {
            }
        }

        protected void SaveAsNew_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            try
            {
                // Opens the copy in edit mode by its new Guid.
                string guid = SaveLineupAsNew();

                Response.Redirect("/SetupChannels.aspx?mode=edit&guid=" + guid);
            }
            catch
            {
            }
        }

        protected void CreateNew_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            try
            {
                string guid = CreateNewLineup();

                Response.Redirect("/SetupChannels.aspx?mode=edit&guid=" + guid);
            }
            catch
            {
            }
        }

        protected void AddRange_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            string guid = null;

            try
            {
                _lineup.GetProperty("Guid", ref guid);
                // Hands off to AddChannels with this lineup's Guid.
                Response.Redirect("/AddChannels.aspx?guid=" + guid);
            }
            catch
            {
            }
        }

        protected void HideAllButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            bool displayAll = false;
            // HIDE_ALL sets every channel's Display to FALSE, and any other argument sets it to
            // TRUE; both then rebuild the current page and flip the button, without saving posted
            // row edits first.
            if (e.CommandArgument.ToString() == HIDE_ALL)
            {
                HideOrDisplayAllChannels(displayAll);

                PopulateChannels();

                SetHideAllText();
            }
            else
            {
                displayAll = true;
                HideOrDisplayAllChannels(displayAll);
                
                PopulateChannels();
                
                SetHideAllText();
            }
        }

        protected void Delete_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            try
            {
                string guid = null;
                _lineup.GetProperty("Guid", ref guid);
                // Removes the edited lineup from the collection by its Guid and then stores the
                // collection.
                _userLineups.RemoveByID(new Guid(guid));

                PVSConfigServiceLib.IPVSConfig pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
                string CollectionData;
                _userLineups.Serialize(out CollectionData);
                pvsConfig.SetUserLineups(CollectionData);
            }
            catch
            {
            }

            // Outside the try, so it runs even when removal fails; with no mode, GetLineup then
            // opens the lineup at index 0.
            Response.Redirect("/SetupChannels.aspx");
        }

        protected void DeleteSelected_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            string guid = Guid.Empty.ToString();
            ArrayList channelsToDelete = new ArrayList();

            try
            {
                // The Guid is read first so the redirect at the end returns to this same lineup.
                _lineup.GetProperty("Guid", ref guid);

                uint currentIndex = Convert.ToUInt32(CurrentSelectedIndexHidden.Value);
                uint startChannelRow = currentIndex * _channelsPerPage;
                string requestText;
                string channel;
                PVSCOMBaseLib.SSProps prop = null;

                // Like SaveChannelRows, scans all 100 slots of the page recorded in the hidden
                // field, e.g. delete_300 to delete_399 for range 3.
                for (currentIndex = 0; currentIndex < _channelsPerPage; currentIndex++)
                {
                    requestText = "off";
                    try
                    {
                        requestText = Request.Form["delete_" + (currentIndex + startChannelRow)];
                    }
                    catch
                    {
                    }

                    // Only boxes that posted "on" are collected; unchecked boxes post nothing.
                    if (requestText == "on")
                    {
                        _lineup.ItemByIndex(currentIndex + startChannelRow, ref prop);
                        prop.GetProperty("TMSChannel", out channel);
                        channelsToDelete.Add(channel);
                    }
                }

                // Removal runs only after the scan, so every ItemByIndex lookup above sees the
                // lineup as it was rendered. Remove gets the number parsed from TMSChannel rather
                // than the index; a non-numeric channel throws and skips the remaining removals
                // and the save.
                for (int i = 0; i < channelsToDelete.Count; i++)
                {
                    _lineup.Remove(uint.Parse((string)channelsToDelete[i]));
                }

                // Serializes _userLineups, so the whole collection is written in one call.
                PVSConfigServiceLib.IPVSConfig pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
                string CollectionData;
                _userLineups.Serialize(out CollectionData);
                pvsConfig.SetUserLineups(CollectionData);
            }
            catch
            {
            }

            Response.Redirect("/SetupChannels.aspx?mode=edit&guid=" + guid);
        }

        /// <summary>
        /// Clones _lineup by serializing and deserializing it, gives the copy a new Guid and the
        /// name "New Lineup", inserts it and stores the collection. Returns the new Guid, or an
        /// empty string if any step throws.
        /// </summary>
        private string SaveLineupAsNew()
        {
            string userLineupsXml;
            string oldLineupXml = null;
            string newGuid;
            PVSCOMBaseLib.PVSChannelCollection2 _newLineup;
            string retval;

            try
            {
                _newLineup = new PVSCOMBaseLib.PVSChannelCollection2();
                _lineup.Serialize(ref oldLineupXml);
                _newLineup.Deserialize(oldLineupXml);
                // A fresh Guid keeps the copy distinct from its source for ItemByID and RemoveByID
                // lookups.
                newGuid = Guid.NewGuid().ToString();
                _newLineup.SetProperty("Guid", newGuid);
                _newLineup.SetProperty("Name", "New Lineup");
                _userLineups.Insert(_newLineup);

                PVSConfigServiceLib.IPVSConfig pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
                _userLineups.Serialize(out userLineupsXml);
                pvsConfig.SetUserLineups(userLineupsXml);

                retval = newGuid;
            }
            catch
            {
                retval = "";
            }

            return retval;
        }

        /// <summary>
        /// Works like SaveLineupAsNew but starts from an empty lineup marked DalmeRenLineup
        /// "False", so it opens editable and shows the add and delete controls.
        /// </summary>
        private string CreateNewLineup()
        {
            string userLineupsXml;
            string newGuid;
            PVSCOMBaseLib.PVSChannelCollection2 _newLineup;
            string retval;

            try
            {
                _newLineup = new PVSCOMBaseLib.PVSChannelCollection2();
                newGuid = Guid.NewGuid().ToString();
                _newLineup.SetProperty("Guid", newGuid);
		        _newLineup.SetProperty("Name",  "New Lineup");
		        _newLineup.SetProperty("DalmeRenLineup", "False");                
                _userLineups.Insert(_newLineup);

                PVSConfigServiceLib.IPVSConfig pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
                _userLineups.Serialize(out userLineupsXml);
                pvsConfig.SetUserLineups(userLineupsXml);

                retval = newGuid;
            }
            catch
            {
                retval = "";
            }

            return retval;
        }

        private void GetUserLineups()
        {           
            // Loads the stored user lineups XML from the configuration service into a new
            // collection; with no catch here, a failure reaches Page_Load's catch and skips the
            // rest of the load.
            _userLineups = new PVSCOMBaseLib.PVSLineupCollection2();
            string currentLineupXml = null;
               
            PVSConfigServiceLib.IPVSConfig pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
            pvsConfig.GetUserLineups(ref currentLineupXml);
            _userLineups.Deserialize(currentLineupXml);
        }

        /// <summary>
        /// Chooses _lineup: the lineup at index 0 when there is no mode, the lineup matching the
        /// guid query value in edit and userLineup modes, and a redirect to Settings for any other
        /// mode.
        /// </summary>
        private void GetLineup()
        {
            PVSCOMBaseLib.PVSChannelCollection2 _targetLineup = null;
            
            try
            {
                //if user just selects the tab, we provide them with 0-index lineup
                string mode = Request.QueryString["mode"];
                if (mode == null)
                {
                    _userLineups.ItemByIndex(0U, ref _targetLineup);

                    string newGuid = null;
                    _targetLineup.GetProperty("Guid", ref newGuid);
                }

                //or user just created a new lineup
                else if (mode == "edit")
                {
                    // new Guid throws on a missing or malformed guid value, and the catch then
                    // leaves _lineup null.
                    _userLineups.ItemByID(new Guid(Request.QueryString["guid"]), ref _targetLineup);
                    string newGuid = Request.QueryString["guid"];
                }

                //or user wants to edit specific device lineup
                else if( mode == "userLineup" )
                {
                    _userLineups.ItemByID(new Guid(Request.QueryString["guid"]), ref _targetLineup);
                    string newGuid = Request.QueryString["guid"];                    
                }

                //something unknown happened              
                else
                {
                    Response.Redirect("/Settings.aspx");
                    // Returns before the assignment below, so _lineup stays null for an unknown
                    // mode.
                    return;
                }

                _lineup = _targetLineup;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the entire _userLineups collection back to the configuration service as one
        /// serialized string; any failure is swallowed here.
        /// </summary>
        private void SaveLineup()
        {
            try
            {
                string CollectionData;
                PVSConfigServiceLib.IPVSConfig pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
                _userLineups.Serialize(out CollectionData);
                pvsConfig.SetUserLineups(CollectionData);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks _lineup for its displayed-channel subset and returns true only when that subset has
        /// no entries; any error returns false.
        /// </summary>
        private bool AreAllChannelsHidden()
        {
            PVSCOMBaseLib.PVSChannelCollection2 lineup = null;
            uint count = 0;
        
            try
            {
                _lineup.GetDisplayedChannels(ref lineup);
                lineup.GetCount(ref count);

                if (count == 0)
                {
                    return true;
                }
            }
            catch
            {

            }

            return false;
        }

        /// <summary>
        /// Sets Display on every channel to "TRUE" or "FALSE" (the upper-cased bool text) and then
        /// saves the collection at once.
        /// </summary>
        private void HideOrDisplayAllChannels(bool IsDisplay)
        {
            uint count = 0;
            PVSCOMBaseLib.SSProps prop = null;
        
            try
            {
                _lineup.GetCount(ref count);
            
                for (UInt32 i = 0; i < count; i++)
                {
                    _lineup.ItemByIndex(i, ref prop);
                    prop.SetProperty("Display", IsDisplay.ToString().ToUpper());
                }

                SaveLineup();

            }
            catch
            {
            }
        }
    }
}
