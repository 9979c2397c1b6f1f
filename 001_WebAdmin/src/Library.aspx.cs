namespace RalnoVia.BeyondTV.WebAdmin
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using RalnoVia.BeyondTV.Library;

	/// <summary>
	///		Summary description for Library.
	/// 
	///		This class displays the shows in the BTV library. The shows can be viewed as: 
	///		Shows by Folder
	///		Shows by Series
	///		or just 
	///		All Shows
	/// 
	///		The previous state of all show lists will be set to what it is when any operation on the shows
	///		occurs. This way after showing the user the view he/she is in, we can list out the shows in
	///		their original form. For eg if the user is viewing a list by date, deletes a show and the
	///		page is refreshed, we need to display the shows in the same order. In InitPage(), the hidden form
	///		variables are checked to see if any chnages have occured. Using these 
	///		flags the lists are switched between the current and old states.
	/// </summary>
	public class Library : WebAdminBasePage
	{
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden_Value = new HtmlInputHidden();
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden_List_Count = new HtmlInputHidden();
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden_Series_Count = new HtmlInputHidden();
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden_BySeries_Count = new HtmlInputHidden();
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden_Folder_Count = new HtmlInputHidden();
		protected System.Web.UI.HtmlControls.HtmlInputHidden Hidden_ByFolder_Count = new HtmlInputHidden();
		protected System.Web.UI.HtmlControls.HtmlTable ItemTable;
		protected System.Web.UI.WebControls.LinkButton LinkButtonAllShows;
		protected System.Web.UI.WebControls.LinkButton LinkButtonBySeries;
		protected System.Web.UI.WebControls.LinkButton LinkButtonByFolder;
		protected System.Web.UI.WebControls.LinkButton LinkButtonDeleteShows;
		protected System.Web.UI.WebControls.LinkButton LinkButtonFixShows;
		protected System.Web.UI.WebControls.LinkButton LinkButtonUnfixShows;
		protected System.Web.UI.WebControls.Panel MessagePanel = new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Label MessageLabel = new System.Web.UI.WebControls.Label();
		private RalnoVia.BeyondTV.Library.LibraryManagerSingleton _libraryMgr;
		// This holds all the show list by status paths, 
		private static System.Collections.ArrayList _mediaPath = new System.Collections.ArrayList();
		/// <summary>
		/// The _old lists hold a view as it was last rendered, copied just before InitPage rebuilds
		/// it; command handlers resolve posted row indexes against them.
		/// </summary>
		private static System.Collections.ArrayList _oldMediaPath = new System.Collections.ArrayList();
		// This holds all the foldes list by status paths
		private static System.Collections.ArrayList _folderPath = new System.Collections.ArrayList();
		private static System.Collections.ArrayList _oldFolderPath = new System.Collections.ArrayList();
		// This holds the view of the shows when see by folders or all shows
		private static System.Collections.ArrayList _folderview = new System.Collections.ArrayList();
		private static System.Collections.ArrayList _oldFolderView = new System.Collections.ArrayList();
		// This holds all the series list by status paths
		private static System.Collections.ArrayList _seriesPath = new System.Collections.ArrayList();
		private static System.Collections.ArrayList _oldSeriesPath = new System.Collections.ArrayList();
		// This holds the view of the series when see by Series
		private static System.Collections.ArrayList _seriesview = new System.Collections.ArrayList();
		private static System.Collections.ArrayList _oldSeriesView = new System.Collections.ArrayList();
		private readonly string BACKGROUND_COLOR_1 = "#BBCEF2";
		private readonly string BACKGROUND_COLOR_2 = "#7AA1E6";
        private readonly string DELETE_FAILED = "An error occured when deleting the show.";
        private readonly string DELETE_SUCCEEDED = "The show(s) have been deleted.";
        private readonly string FIX_FAILED = "An error occured when changing show properties.";
        private readonly string FIX_SUCCEEDED = "The show(s) will be kept until you delete them.";
        private readonly string UNFIX_FAILED = "An error occured when changing show properties.";
        private readonly string UNFIX_SUCCEEDED = "The show(s) will be kept until space is needed.";
        private readonly string LIST_FAILED = "An error occured when listing the shows.";

		/// <summary>
		/// Per request: the count the client last saw and the count just rebuilt. The static
		/// counters below keep the last rendered count across requests.
		/// </summary>
		private int _oldCount;
		private int _currentCount;
		// These counters count the number of shows/folders etc in all the different views of the shows
		private static int OldCount;
		private static int OldCountFolder;
		private static int OldCountByFolder;
		private static int OldCountSeries;
		private static int OldCountBySeries;
		// The lists and counters above are shared by all requests of the page: one request at a time uses them.
		private static readonly object _listsLock = new object();

		public override void ProcessRequest(HttpContext context)
		{
			// Every static list and counter below is rewritten by each request, so the whole page
			// cycle, postback events included, runs under one lock. Two browsers posting at once
			// would otherwise rebuild and read the same lists in between.
			lock(_listsLock)
			{
				base.ProcessRequest(context);
			}
		}

		private void LinkButtonAllShows_Click(object sender, System.EventArgs e)
		{		
			// Since the user has chosen to view a specific list of shows, we clear the selected folder or series.
			// Ths is because we do not want the subfolders to appear when sorting by a different view
			Hidden_Value.Value = "";
			FillAllShows();					
		}

		private void LinkButtonBySeries_Click(object sender, System.EventArgs e)
		{			
			Hidden_Value.Value = "";
			FillBySeries();
		}

		private void LinkButtonByFolder_Click(object sender, System.EventArgs e)
		{			
			Hidden_Value.Value = "";
			FillByFolder();
		}

		private void LinkButtonDeleteShows_Click(object sender, System.EventArgs e)
		{			
			DeleteShows();// Call the function which deletes the selected shows
		}

		private void LinkButtonFixShows_Click(object sender, System.EventArgs e)
		{			
			FixShows();// Call the function which makes the selected shows readonly
		}

		private void LinkButtonUnfixShows_Click(object sender, System.EventArgs e)
		{
			UnfixShows();// Call the function which makes the selected shows non-readonly
		}

		/// <summary>
		/// This is the view for the series description. It lists out the shows of a particular series when clicked 
		/// </summary>
		private void LinkButtonSeriesAction_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			// A nonzero difference means the list behind the posted index changed since it was
			// rendered. Example: 6 series rendered, 5 now; count is 1, and index 3 has to be
			// looked up by name in the rebuilt list.
			int count = System.Math.Abs(_currentCount - _oldCount);
			int index = System.Convert.ToInt32(e.CommandArgument);
			// Check to see if any operation has been pereformed on the shows
			if(count > 0)
			{
				if(_oldSeriesPath[index].ToString() != _seriesPath[index].ToString())
				{
					// Find the same series by name in the rebuilt list; -1 means it is gone, so
					// the page starts over.
					int newIndex = _seriesPath.IndexOf(_oldSeriesPath[index]);
					if(newIndex < 0)
					{
						// Response.Redirect ends the response by default; the return only matters
						// if that changes.
						Response.Redirect("/Library.aspx");
						return;
					}
					else
					{
						Hidden_Value.Value = _seriesPath[newIndex].ToString();
						FillSeries(_seriesPath[newIndex].ToString());
						return;
					}
				}
				else
				{
					Hidden_Value.Value = _seriesPath[index].ToString();
				}
			}
			Hidden_Value.Value = _seriesPath[index].ToString();
			FillSeries(_seriesPath[index].ToString()); 
		}

		/// <summary>
		/// This is the view for the folders The user chooses to see a folder by folders.
		/// The shows of that folder are displayed
		/// </summary>
		private void LinkButtonFoldersAction_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			int count = System.Math.Abs(_currentCount - _oldCount);
			int index = System.Convert.ToInt32(e.CommandArgument);
			// Check to see if any operation has been pereformed on the shows
			if(count > 0)
			{
				if(_oldFolderPath[index].ToString() != _folderPath[index].ToString())
				{
					int newIndex = _folderPath.IndexOf(_oldFolderPath[index]);
					if(newIndex < 0)
					{
						Response.Redirect("/Library.aspx");
						return;
					}
					else
					{
						Hidden_Value.Value = _folderPath[newIndex].ToString();
						FillFolders(_folderPath[newIndex].ToString());
						return;
					}
				}
				else
				{
					Hidden_Value.Value = _folderPath[index].ToString();
				}
			}
			Hidden_Value.Value = _folderPath[index].ToString();
			FillFolders(_folderPath[index].ToString());
		}

		/// <summary>
		/// Since the folders view can have subfolders, the user has the option to choose parent folder from the subfolder view.
		/// </summary>
		private void LinkButtonSubFoldersAction_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			// Strings are used to hold data of sunfolders. This is becuase every subfolder has a new index
			// so there is really no way to keep track of the old and new lists of subfolders. Hence we use the full nam
			// to re-organize the list.
			string nameAndPath =e.CommandArgument.ToString();
			Hidden_Value.Value = nameAndPath;
			FillFolders(nameAndPath);			
		}

		/// <summary>
		///	This function handles the Option buttons when the user is viewing all shows.
		///	It opens the options page of the selected show.
		/// </summary>
		private void OptionButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			int count = System.Math.Abs(_currentCount - _oldCount);
			int index = System.Convert.ToInt32(e.CommandArgument);
			if(count > 0)
			{
				// Check to see if the  current item lists are same as the old ones, if not take steps to 
				// retreive the show lists.
				if(_oldMediaPath[index].ToString() != _mediaPath[index].ToString())
				{
					// Get the index of the show from the new shows lists.
					int newIndex = _mediaPath.IndexOf(_oldMediaPath[index]);
					if(newIndex< 0)// If the show has been deleted, just go back to the older state of the lists.
					{
						Response.Redirect("/Library.aspx");
					}
					else
					{
						Response.Redirect("/LibraryOptions.aspx?show=" + 
							Server.UrlEncode(_mediaPath[newIndex].ToString()));
					}
				}	
				else
				{
					Response.Redirect("/LibraryOptions.aspx?show=" + Server.UrlEncode(_mediaPath[index].ToString()));
				}
			}		
			else 	// In case there are not changes to the lists 
			{
				Response.Redirect("/LibraryOptions.aspx?show=" + Server.UrlEncode(_mediaPath[index].ToString()));
			}
		}

		/// <summary>
		/// This function handles the Option buttons when the user is viewing the shows by series.
		/// </summary>
		private void OptionButtonSeries_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			int count = System.Math.Abs(_currentCount - _oldCount);
			int index = System.Convert.ToInt32(e.CommandArgument);
			if(count > 0)
			{				
				if(_oldSeriesView[index].ToString() != _seriesview[index].ToString())
				{
					int newIndex = _seriesview.IndexOf(_oldSeriesView[index]);
					if(newIndex< 0)
					{
						Response.Redirect("/Library.aspx");
					}
					else
					{
						Response.Redirect("/LibraryOptions.aspx?show=" + 
							Server.UrlEncode(_seriesview[newIndex].ToString()));
					}
				}
				else
				{
					Response.Redirect("/LibraryOptions.aspx?show=" + Server.UrlEncode(_seriesview[index].ToString()));
				}
			}			
			else
			{
				Response.Redirect("/LibraryOptions.aspx?show=" + Server.UrlEncode(_seriesview[index].ToString()));
			}
		}

		/// <summary>
		/// This function handles the Option buttons when the user is viewing the shows by folder view
		/// </summary>
		private void OptionButtonFolder_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			int count = System.Math.Abs(_currentCount - _oldCount);
			int index = System.Convert.ToInt32(e.CommandArgument);
			if(count > 0)
			{				
				if(_oldFolderView[index].ToString() != _folderview[index].ToString())
				{
					int newIndex = _folderview.IndexOf(_oldFolderView[index]);
					if(newIndex< 0)
					{
						Response.Redirect("/Library.aspx");
					}
					else
					{
						Response.Redirect("/LibraryOptions.aspx?show=" + 
							Server.UrlEncode(_folderview[newIndex].ToString()));
					}
				}
				else
				{
					Response.Redirect("/LibraryOptions.aspx?show=" + Server.UrlEncode(_folderview[index].ToString()));
				}
			}			
			else
			{
				Response.Redirect("/LibraryOptions.aspx?show=" + Server.UrlEncode(_folderview[index].ToString()));
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Activator.GetObject only builds a remoting proxy; nothing contacts the library
			// service until a member is called, so an unreachable service surfaces inside the try
			// blocks of the Fill methods.
			_libraryMgr = (LibraryManagerSingleton) Activator.GetObject(typeof(LibraryManagerSingleton), "http://localhost:8131/LibraryManagerRemote.soap");
			
			// Initialize the page to display all the shows sorted by date.
			if(!IsPostBack)
			{
				// On a first visit InitPage below finds All Shows disabled and builds this list a
				// second time; with equal counts no snapshot is taken.
				FillAllShows();
			}
			
			// The below function is used to keep track of the form variables. If there is any change 
			// in the form variable, the shows and the folders are coverted in the new state according
			// to the new variables.
			InitPage();
		}

		/// <summary>
		///  InitPage uses the new form variable and font colors to set the page in its new state.
		///  This function keeps check of which button was clicked along with the view of the shows
		/// </summary>
		private void InitPage()
		{
			// Each Fill method disables only its own view button, and the disabled state comes
			// back with the postback, so this tells which view the page was showing. It runs from
			// Page_Load, before click and command events, so the dynamic rows and buttons exist
			// again when their events fire. FillByFolder and FillBySeries re-enable the other
			// buttons, so at most one branch runs.
			if(!LinkButtonByFolder.Enabled)
			{				
				if(Hidden_Folder_Count.Value != "")
				{
					int count  = GetFolderCount();
					if(OldCountFolder != count)
					{
						// Snapshot only when the server count has moved and the posted count still
						// equals the count this process last rendered, i.e. the postback comes
						// from the page currently shown. At this point _folderPath still holds
						// that rendered list, because FillByFolder below clears and rebuilds it.
						// Example: 5 folders rendered, one removed since, server now reports 4;
						// posted 5 equals OldCountFolder 5, which differs from 4, so the 5-entry
						// list is kept as the old one.
						if((OldCountFolder == System.Convert.ToInt32(Hidden_Folder_Count.Value)))
						{
							_oldFolderPath.Clear();
							_oldFolderPath = (System.Collections.ArrayList)_folderPath.Clone();
						}
					}
					// _oldCount is what the client saw; the Fill call below sets _currentCount to
					// what the server has now. The command handlers treat any difference as a
					// changed list.
					_oldCount = System.Convert.ToInt32(Hidden_Folder_Count.Value);
				}	
				FillByFolder();
				if(Hidden_Value.Value != "")
				{					
					if(Hidden_ByFolder_Count.Value != "")
					{
						int count  = GetFolderViewMediaCount(Hidden_Value.Value);
						if(OldCountByFolder != count)
						{
							if((OldCountByFolder == System.Convert.ToInt32(Hidden_ByFolder_Count.Value)))
							{
								_oldFolderView.Clear();
								_oldFolderView = (System.Collections.ArrayList)_folderview.Clone();
							}
						}
						_oldCount = System.Convert.ToInt32(Hidden_ByFolder_Count.Value);
					}					
					FillFolders(Hidden_Value.Value);					
				}
			}			
			if(!LinkButtonBySeries.Enabled)
			{
				if(Hidden_Series_Count.Value != "")
				{
					int count  = GetSeriesCount();
					if(OldCountSeries != count)
					{
						if((OldCountSeries == System.Convert.ToInt32(Hidden_Series_Count.Value)))
						{
							_oldSeriesPath.Clear();
							_oldSeriesPath = (System.Collections.ArrayList)_seriesPath.Clone();						
						}
					}
					_oldCount = System.Convert.ToInt32(Hidden_Series_Count.Value);
				}
				FillBySeries();
				if(Hidden_Value.Value != "")
				{					
					if(Hidden_BySeries_Count.Value != "")
					{
						int count  = GetSeriesViewMediaCount(Hidden_Value.Value);
						if(OldCountBySeries != count)
						{
							if((OldCountBySeries == System.Convert.ToInt32(Hidden_BySeries_Count.Value)))
							{
								_oldSeriesView.Clear();
								_oldSeriesView = (System.Collections.ArrayList)_seriesview.Clone();
							}
						}
						_oldCount = System.Convert.ToInt32(Hidden_BySeries_Count.Value);
					}					
					// The series name comes from Hidden_Value as posted back from the previous
					// rendering; FillSeries also shows it as the heading.
					FillSeries(Hidden_Value.Value);
				}
			}
			if(!LinkButtonAllShows.Enabled)
			{								
				if(Hidden_List_Count.Value != "")
				{
					int count  = GetMediaCollectionCount();
					if(OldCount != count)
					{
						if((OldCount == System.Convert.ToInt32(Hidden_List_Count.Value)))
						{
							_oldMediaPath.Clear();
							_oldMediaPath = (System.Collections.ArrayList)_mediaPath.Clone();
						}
					}
					_oldCount = System.Convert.ToInt32(Hidden_List_Count.Value);
				}
				FillAllShows();
			}
		}

		// Creates the first line of the list. The first line shows the <name of the view> of the list
		private HtmlTableRow CreateFirstRow(string text, int colspan)
		{
			HtmlTableRow TableRow = new HtmlTableRow();
			TableRow.Attributes.Add("bgcolor", "#00659C");
			HtmlTableCell TableCell = new HtmlTableCell();
			// The heading text is HTML-encoded, since it can be a series or folder name taken from
			// Hidden_Value.
			TableCell.Controls.Add(new LiteralControl("<font size=\"3\" color=\"#FFFFFF\"><b>" + HttpUtility.HtmlEncode(text) + "</b></font>"));
			TableCell.Attributes.Add("colspan", colspan.ToString());
			TableRow.Cells.Add(TableCell);
			return TableRow;
		}

		/// <summary>
		/// This function checks which shows have been selected and deletes them.
		/// </summary>
		private void DeleteShows()
		{
			string [] keys = Request.Form.AllKeys;
			for(int index = 0; index < keys.Length; index++)
			{
				// Browsers post "on" for a checked box without a value and nothing for an
				// unchecked one, so every field whose value is "on" is taken as a selected show.
				// Its key is passed as the media name, which is why the checkboxes get the show's
				// full name as ID.
				string checkItem = Request.Form[keys[index]];
				//Checkbox is on while the Response variable is always on
				if(checkItem == "on")
				{					
					try
					{
						_libraryMgr.DeleteMedia(keys[index]);
					} 
					catch
					{
						// Report that the show could not be deleted
						SetFailureMessage(DELETE_FAILED);
						// The first failure stops the loop: shows handled before it keep the
						// change, later ones are not tried, and the lists are not rebuilt.
						return;				
					}
				}
			}
			// Rebuild the current view so the change shows. The count may now differ from the one
			// written earlier in this request, in which case InitPage snapshots the pre-change
			// list first.
			InitPage();
			SetSuccessMessage(DELETE_SUCCEEDED);
		}

		/// <summary>
		/// This function checks which shows have been selected and sets them to readonly.
		/// </summary>
		private void FixShows()
		{
			string [] keys = Request.Form.AllKeys;
			for(int index = 0; index < keys.Length; index++)
			{
				string checkItem = Request.Form[keys[index]];				
				//Checkbox is on while the Response variable is always on
				if(checkItem == "on")
				{					
					try
					{
						// Edit the PVSMedia properties
						PropertyBag PV = new PropertyBag();
						PV.SetProperty("ReadOnly", "True");
						_libraryMgr.EditMedia(keys[index], PV);
					} 
					catch
					{
						// Report that the show properties could not be changed
						SetFailureMessage(FIX_FAILED);
						return;				
					}
				}
			}
			InitPage();
			SetSuccessMessage(FIX_SUCCEEDED);
		}

		/// <summary>
		/// This function checks which shows have been selected and sets them to non-readonly.
		/// </summary>
		private void UnfixShows()
		{
			string [] keys = Request.Form.AllKeys;
			for(int index = 0; index < keys.Length; index++)
			{
				string checkItem = Request.Form[keys[index]];				
				//Checkbox is on while the Response variable is always on
				if(checkItem == "on")
				{					
					try
					{
						// Edit the PVSMedia properties
						PropertyBag PV = new PropertyBag();
						PV.SetProperty("ReadOnly", "False");
						_libraryMgr.EditMedia(keys[index], PV);
					} 
					catch
					{
						// Report that the show properties could not be changed
						SetFailureMessage(UNFIX_FAILED);
						return;				
					}
				}
			}
			InitPage();
			SetSuccessMessage(UNFIX_SUCCEEDED);
		}

		/// <summary>
		/// This function fills the media list with all the shows in the library. 
		/// These shows are sorted by date
		/// </summary>
		private void FillAllShows()
		{
			LinkButtonAllShows.Enabled = false;
			LinkButtonAllShows.BackColor = Color.Aquamarine;
			LinkButtonBySeries.Enabled = true;
			LinkButtonBySeries.BackColor = Color.Transparent;
			LinkButtonByFolder.Enabled = true;
			LinkButtonByFolder.BackColor = Color.Transparent;


			_mediaPath.Clear();

			try 
			{ 	
				PVSMedia[] mediaItems = _libraryMgr.FlatViewByDate();
				LibraryFolder [] foldersList = _libraryMgr.Folders;
			
				// Clear the rows in the <ItemTable> 
				// This is the Table which is used to display the shows.

				ItemTable.Rows.Clear();
				// Colspan 5 spans the five cells of a show row: title, times, Play, Options and
				// checkbox.
				HtmlTableRow row = CreateFirstRow("Shows by date", 5);
				ItemTable.Rows.Add(row);
					
				int index;				
				string backGroundColor = BACKGROUND_COLOR_1;
				for (index = 0; index < mediaItems.Length; index ++)
				{
					PVSMedia media = mediaItems[index];
                    DateTime recordingStartTime = media.SortableTime;
					row = new HtmlTableRow();
					// Media Title
					HtmlTableCell cell = new HtmlTableCell();
					cell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(media.DisplayTitle)));
					cell.Attributes.Add("width", "50%");
					row.Cells.Add(cell);					
					// Recording Start and end time
					cell = new HtmlTableCell();
					long ticks = media.Duration;
                    recordingStartTime = media.SortableTime;
					// Duration is in 100-ns ticks: dividing by 10,000,000 gives seconds and by 60
					// whole minutes, truncated. 18,000,000,000 ticks is 1,800 s, so 30 minutes; 89
					// seconds shows as 1 minute.
					ticks = ticks/10000000/60;
					cell.Controls.Add(new LiteralControl(recordingStartTime.ToString() + "-" + 
						recordingStartTime.AddMinutes(ticks).ToString()));
					row.Cells.Add(cell);

					// Media path in order to have a club of old and new path of shows 
					// when the user is not in All shows view
					_mediaPath.Add(media.FullName);

					// Play Shows Link
					cell = new HtmlTableCell();						
					FileInfo fi = new FileInfo(media.FullName);
					if(!IsLocalIP())
					{
						string webfileURL = WebAdminHelper.GetASXFile(media, WebAdminHelper.GetFolderID(media, foldersList), 
							Request.Headers["Host"]);
						LiteralControl LCObj = new LiteralControl("<b><a href=\"" + webfileURL + "\">Play</a></b>");
						// Check for Wmv extension first, then proceed
						if(string.Compare(fi.Extension, ".wmv", true) != 0)
						{
							// ToArgb().ToString("X8") gives AARRGGBB; dropping the first two
							// characters removes alpha and leaves an HTML RRGGBB color. Non-.wmv
							// shows get this grey text instead of a link.
							string greyColor  = Color.LightGray.ToArgb().ToString("X8").Substring(2);
							LCObj = new LiteralControl("<FONT color=\"#" + greyColor +
								"\"><b>Play</b></FONT>");
						}
						cell.Controls.Add(LCObj);
					}
					else
					{
						cell.Controls.Add(new LiteralControl("<b><a href=\"file:///" + media.FullName + "\">Play</a></b>"));
					}						
					row.Cells.Add(cell);

					// Options Button with the details of the program
					cell = new HtmlTableCell();
					Button button = new Button();
					// IDs must match between the rendering and the postback rebuild in InitPage,
					// or the Command event of the clicked button is not raised.
					button.ID = "optionButton_" + index.ToString();
					button.Command += new System.Web.UI.WebControls.CommandEventHandler(this.OptionButton_Command);
					button.Text = "Options";
					// The argument is the row position in _mediaPath; URL-encoding leaves the
					// digits unchanged, so Convert.ToInt32 reads it back.
					button.CommandArgument = Server.UrlEncode(index.ToString());
					cell.Controls.Add(button);
					row.Cells.Add(cell);

					// Checkbox which selects the program for deletion
					cell = new HtmlTableCell();
					CheckBox checkBox = new CheckBox();
					// The checkbox ID is the full path, so the posted field key is what
					// DeleteShows, FixShows and UnfixShows pass to the library manager.
					checkBox.ID = media.FullName;
					checkBox.TextAlign = TextAlign.Left;
					cell.Controls.Add(checkBox);
					row.Cells.Add(cell);					

					row.BgColor = backGroundColor;
					ItemTable.Rows.Add(row);
					if(backGroundColor == BACKGROUND_COLOR_1)
					{
						backGroundColor = BACKGROUND_COLOR_2;
					}
					else
					{
						backGroundColor = BACKGROUND_COLOR_1;
					}
				}
				// After the loop index equals the number of shows. The hidden field carries it to
				// the client and back; OldCount remembers it across requests for the snapshot
				// check in InitPage. On an exception none of these are updated.
				Hidden_List_Count.Value = index.ToString(); 
				_currentCount = index;				
				OldCount = index;
			} 
			catch
			{
				SetFailureMessage(LIST_FAILED);
			}
		}

		private void FillBySeries()
		{
			LinkButtonAllShows.Enabled = true;
			LinkButtonAllShows.BackColor = Color.Transparent;
			LinkButtonBySeries.Enabled = false;
			LinkButtonBySeries.BackColor = Color.Aquamarine;
			LinkButtonByFolder.Enabled = true;
			LinkButtonByFolder.BackColor = Color.Transparent;
			

			_seriesPath.Clear();

			try
			{
				PropertyBag[] seriesList = _libraryMgr.GetSeries();
				// Clear the rows in the <ItemTable> 
				ItemTable.Rows.Clear();
				HtmlTableRow TabRow = CreateFirstRow("Series", 1);
				ItemTable.Rows.Add(TabRow);

				int index;				
				string backGroundColor = BACKGROUND_COLOR_1;
				for (index = 0; index < seriesList.Length; index ++)
				{					
					PropertyBag ser = seriesList[index];
					string series;
					ser.GetProperty("Name", out series);
					// Link button which shows the episodes of the series
					HtmlTableRow row = new HtmlTableRow();
					HtmlTableCell Cell = new HtmlTableCell();
					LinkButton linkbutton = new LinkButton();
					linkbutton.ID = "SeriesButton_" + index.ToString();
					linkbutton.Command += new System.Web.UI.WebControls.CommandEventHandler(this.LinkButtonSeriesAction_Command);
					linkbutton.Text = HttpUtility.HtmlEncode(series);
					// The argument is the position in _seriesPath, the list of series names filled
					// alongside.
					linkbutton.CommandArgument = index.ToString();
					_seriesPath.Add(series);
					Cell.Controls.Add(linkbutton);
					row.Cells.Add(Cell);
					row.BgColor = backGroundColor;
					ItemTable.Rows.Add(row);
					if(backGroundColor == BACKGROUND_COLOR_1)
					{
						backGroundColor = BACKGROUND_COLOR_2;
					}
					else
					{
						backGroundColor = BACKGROUND_COLOR_1;
					}
				}
				Hidden_Series_Count.Value = index.ToString(); 
				_currentCount = index;
				OldCountSeries = index;

			} 
			catch
			{
				SetFailureMessage(LIST_FAILED);
			}
		}

		private void FillByFolder()
		{
			LinkButtonAllShows.Enabled = true;
			LinkButtonAllShows.BackColor = Color.Transparent;
			LinkButtonBySeries.Enabled = true;
			LinkButtonBySeries.BackColor = Color.Transparent;
			LinkButtonByFolder.Enabled = false;
			LinkButtonByFolder.BackColor = Color.Aquamarine;
			

			_folderPath.Clear();

			try
			{
				LibraryFolder [] foldersList = _libraryMgr.Folders;
				
				// Clear the rows in the <ItemTable> 
				ItemTable.Rows.Clear();
				HtmlTableRow TabRow = CreateFirstRow("Folders", 1);
				ItemTable.Rows.Add(TabRow);
				
				int index;					
				string backGroundColor = BACKGROUND_COLOR_1;
				for (index = 0; index < foldersList.Length; index ++)
				{					
					LibraryFolder folder = foldersList[index];
					
					// Link button which shows the contents of the folder
					HtmlTableRow row = new HtmlTableRow();
					HtmlTableCell Cell = new HtmlTableCell();
					LinkButton linkbutton = new LinkButton();
					linkbutton.ID = "FoldersButton_" + index.ToString();
					linkbutton.Command += new System.Web.UI.WebControls.CommandEventHandler(this.LinkButtonFoldersAction_Command);
					linkbutton.Text = HttpUtility.HtmlEncode(folder.NameAndDescription);
					linkbutton.CommandArgument = index.ToString();
					// The list keeps FullName while the link shows NameAndDescription; FillFolders
					// and the handlers look folders up by FullName.
					_folderPath.Add(folder.FullName);
					Cell.Controls.Add(linkbutton);
					row.Cells.Add(Cell);
					row.BgColor = backGroundColor;
					ItemTable.Rows.Add(row);
					if(backGroundColor == BACKGROUND_COLOR_1)
					{
						backGroundColor = BACKGROUND_COLOR_2;
					}
					else
					{
						backGroundColor = BACKGROUND_COLOR_1;
					}
				}
				Hidden_Folder_Count.Value = index.ToString(); 
				_currentCount = index;
				OldCountFolder = index;
			} 
			catch
			{
				SetFailureMessage(LIST_FAILED);
			}
		}


		/// <summary>
		/// This fill media fills the media list with all the shows in the series.
		/// The view of the shows is sorted by series
		/// </summary>
		private void FillSeries(string series)
		{			
			_seriesview.Clear();
			try
			{ 	
				HtmlTableRow TabRow;
				PVSMedia[] mediaItems = _libraryMgr.GetItemsBySeries(series);
				LibraryFolder [] foldersList = _libraryMgr.Folders;
				
				// Clear the rows in the <ItemTable> 
				ItemTable.Rows.Clear();
				TabRow = CreateFirstRow(Hidden_Value.Value, 5);
				ItemTable.Rows.Add(TabRow);
				
				int index;					
				string backGroundColor = BACKGROUND_COLOR_1;
				for (index = 0; index < mediaItems.Length; index ++)
				{
					PVSMedia media = mediaItems[index];
                    DateTime recordingStartTime = media.SortableTime;
					HtmlTableRow row = new HtmlTableRow();
					HtmlTableCell cell = new HtmlTableCell();
					cell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(media.DisplayTitle)));
					cell.Attributes.Add("width", "50%");
					row.Cells.Add(cell);	
					// Recording Start and end time
					cell = new HtmlTableCell();
					long ticks = media.Duration;
					// Same tick-to-minute conversion as in FillAllShows; a 45-minute show holds
					// 27,000,000,000 ticks.
					ticks = ticks/10000000/60;
					cell.Controls.Add(new LiteralControl(recordingStartTime.ToString() + "-" + 
						recordingStartTime.AddMinutes(ticks).ToString()));
					row.Cells.Add(cell);

					// Play Shows Link					
					cell = new HtmlTableCell();
					FileInfo fi = new FileInfo(media.FullName);
					if(!IsLocalIP())
					{
						string webfileURL = WebAdminHelper.GetASXFile(media, WebAdminHelper.GetFolderID(media, foldersList), 
							Request.Headers["Host"]);
						LiteralControl LCObj = new LiteralControl("<b><a href=\"" + webfileURL + "\">Play</a></b>");						
						// Check for Wmv extension first, then proceed
						if(string.Compare(fi.Extension, ".wmv", true) != 0)
						{
							string greyColor  = Color.LightGray.ToArgb().ToString("X8").Substring(2);
							LCObj = new LiteralControl("<FONT color=\"#" + greyColor +
								"\"><b>Play</b></FONT>");
						}
						cell.Controls.Add(LCObj);
					}
					else
					{
						cell.Controls.Add(new LiteralControl("<b><a href=\"file:///" + media.FullName + "\">Play</a></b>"));
					}
					row.Cells.Add(cell);

					// Options Button
					cell = new HtmlTableCell();
					Button button = new Button();
					button.ID = "optionsButton_" + index.ToString();
					button.Command += new System.Web.UI.WebControls.CommandEventHandler(this.OptionButtonSeries_Command);
					button.Text = "Options";
					button.CommandArgument = Server.UrlEncode(index.ToString());
					_seriesview.Add(media.FullName);
					cell.Controls.Add(button);
					row.Cells.Add(cell);

					// Checkbox which selects the program for deletion
					cell = new HtmlTableCell();
					CheckBox checkBox = new CheckBox();
					checkBox.ID = media.FullName;
					checkBox.TextAlign = TextAlign.Left;
					cell.Controls.Add(checkBox);
					row.Cells.Add(cell);					

					row.BgColor = backGroundColor;
					ItemTable.Rows.Add(row);
					if(backGroundColor == BACKGROUND_COLOR_1)
					{
						backGroundColor = BACKGROUND_COLOR_2;
					}
					else
					{
						backGroundColor = BACKGROUND_COLOR_1;
					}
				}
				Hidden_BySeries_Count.Value = index.ToString(); 
				_currentCount = index;
				OldCountBySeries = index;
			} 
			catch
			{
				SetFailureMessage(LIST_FAILED);
			}
		}

		/// <summary>
		/// This fill function fills the media view with all the shows in the folder selected
		/// </summary>
		private void FillFolders(string folderName)
		{			
			_folderview.Clear();

			try
			{ 	
				HtmlTableRow TabRow;

				LibraryFolder  currentFolder  = _libraryMgr.GetFolderByFullname(folderName);
				
				// Clear the rows in the <ItemTable> 
				ItemTable.Rows.Clear();
				TabRow = CreateFirstRow(Hidden_Value.Value, 5);
				ItemTable.Rows.Add(TabRow);
				
				int index;				
				string backGroundColor = BACKGROUND_COLOR_1;
				LibraryFolder [] subFoldersList = currentFolder.SubFolders;
				for (index = 0; index < subFoldersList.Length; index ++)
				{					
					LibraryFolder currentSubFolder = subFoldersList[index];
					
					HtmlTableRow row = new HtmlTableRow();
					HtmlTableCell Cell = new HtmlTableCell();
					LinkButton linkbutton = new LinkButton();
					linkbutton.ID = "SubFoldersButton_" + index.ToString();
					linkbutton.Command += new System.Web.UI.WebControls.CommandEventHandler(this.LinkButtonSubFoldersAction_Command);
					linkbutton.Text = HttpUtility.HtmlEncode(currentSubFolder.NameAndDescription);
					linkbutton.CommandArgument = currentSubFolder.FullName;
					Cell.Controls.Add(linkbutton);
					Cell.ColSpan = 5;
					row.Cells.Add(Cell);
					row.BgColor = backGroundColor;
					ItemTable.Rows.Add(row);
					if(backGroundColor == BACKGROUND_COLOR_1)
					{
						backGroundColor = BACKGROUND_COLOR_2;
					}
					else
					{
						backGroundColor = BACKGROUND_COLOR_1;
					}
				}
				ArrayList mediaItems = currentFolder.GetShowsByDate();
				{
					PVSMedia [] mediaByDate = (PVSMedia[])mediaItems.ToArray(typeof(PVSMedia));
					{
						LibraryFolder [] foldersList = _libraryMgr.Folders;
						// index is reused: the subfolder loop above has run it up, and it restarts
						// at 0 so Options arguments match positions in _folderview. The count
						// recorded below covers shows only, not subfolders.
						for (index = 0; index < mediaByDate.Length; index ++)
						{							
							PVSMedia media = mediaByDate[index];
                            DateTime recordingStartTime = media.SortableTime;
							HtmlTableRow row = new HtmlTableRow();
							HtmlTableCell cell = new HtmlTableCell();
							cell.Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(media.DisplayTitle)));
							cell.Attributes.Add("width", "50%");
							row.Cells.Add(cell);	
							// Recording Start and end time
							cell = new HtmlTableCell();
							long ticks = media.Duration;
							// Ticks to whole minutes, as in FillAllShows.
							ticks = ticks/10000000/60;
							cell.Controls.Add(new LiteralControl(recordingStartTime.ToString() + "-" + 
								recordingStartTime.AddMinutes(ticks).ToString()));
							row.Cells.Add(cell);
							// Play Shows Link					
							cell = new HtmlTableCell();
							FileInfo fi = new FileInfo(media.FullName);
							if(!IsLocalIP())
							{
								string webfileURL = WebAdminHelper.GetASXFile(media, WebAdminHelper.GetFolderID(media, foldersList), 
									Request.Headers["Host"]);
								LiteralControl LCObj = new LiteralControl("<b><a href=\"" + webfileURL + "\">Play</a></b>");						
								// Check for Wmv extension first, then proceed
								if(string.Compare(fi.Extension, ".wmv", true) != 0)
								{
									string greyColor  = Color.LightGray.ToArgb().ToString("X8").Substring(2);
									LCObj = new LiteralControl("<FONT color=\"#" + greyColor +
										"\"><b>Play</b></FONT>");
								}
								cell.Controls.Add(LCObj);
							}
							else
							{
								cell.Controls.Add(new LiteralControl("<b><a href=\"file:///" + media.FullName + "\">Play</a></b>"));
							}
							row.Cells.Add(cell);
							// Options Button
							cell = new HtmlTableCell();
							Button button = new Button();
							button.ID = "optionButton_" + index.ToString();
							button.Command += new System.Web.UI.WebControls.CommandEventHandler(this.OptionButtonFolder_Command);
							button.Text = "Options";
							button.CommandArgument = Server.UrlEncode(index.ToString());
							_folderview.Add(media.FullName);
							cell.Controls.Add(button);
							row.Cells.Add(cell);
							// Checkbox which selects the program for deletion
							cell = new HtmlTableCell();
							CheckBox checkBox = new CheckBox();
							checkBox.ID = media.FullName;
							checkBox.TextAlign = TextAlign.Left;
							cell.Controls.Add(checkBox);
							row.Cells.Add(cell);					

							row.BgColor = backGroundColor;
							ItemTable.Rows.Add(row);
							if(backGroundColor == BACKGROUND_COLOR_1)
							{
								backGroundColor = BACKGROUND_COLOR_2;
							}
							else
							{
								backGroundColor = BACKGROUND_COLOR_1;
							}
						}
						Hidden_ByFolder_Count.Value = index.ToString(); 
						_currentCount = index;
						OldCountByFolder = index;
					}
				}
			} 
			catch 
			{
				SetFailureMessage(LIST_FAILED);
			}
			
		}

		private int GetFolderCount()
		{
			try
			{ 
				LibraryFolder [] foldersList = _libraryMgr.Folders;
				return foldersList.Length;
			}
			catch
			{
				// A failed call reads as 0, which InitPage compares like a real count.
				return 0;
			}
		}

		private int GetSeriesCount()
		{
			try
			{ 
				PropertyBag[] seriesList = _libraryMgr.GetSeries();
				return seriesList.Length;
			}
			catch
			{
				return 0;
			}
		}

		private int GetFolderViewMediaCount(string folderName)
		{
			try
			{ 	
				LibraryFolder [] foldersList = _libraryMgr.Folders;
				// Only the folders in Folders are searched; a name not found there counts as 0.
				foreach(LibraryFolder folder in foldersList)
				{
					if(folder.FullName == folderName)
					{
						PVSMedia [] mediaByDate = folder.AllShows;
						return mediaByDate.Length;
					}					
				}
				return 0;
			}
			catch
			{
				return 0;
			}			
		}

		private int GetSeriesViewMediaCount(string series)
		{
			try
			{ 
				PVSMedia[] mediaItems = _libraryMgr.GetItemsBySeries(series);
				return mediaItems.Length;
			}
			catch
			{
				return 0;
			}
		}

		private int GetMediaCollectionCount()
		{			
			try
			{ 
				PVSMedia [] mediaCollection = _libraryMgr.FlatViewByDate();
				return mediaCollection.Length;
			}
			catch
			{
				return 0;
			}
		}

		private void SetSuccessMessage(string message)
		{			
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.CssClass = "mainText";
		}
		
		private void SetFailureMessage(string message)
		{			
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.CssClass = "mainErrorText";
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{			
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			this.InitializeComponent();
            OnInit(e, WebAdminImageHeaders.WatchImageHeader);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.LinkButtonAllShows.Click += new System.EventHandler(this.LinkButtonAllShows_Click);
			this.LinkButtonBySeries.Click += new System.EventHandler(this.LinkButtonBySeries_Click);
			this.LinkButtonByFolder.Click += new System.EventHandler(this.LinkButtonByFolder_Click);
			this.LinkButtonDeleteShows.Click += new System.EventHandler(this.LinkButtonDeleteShows_Click);
			this.LinkButtonFixShows.Click += new System.EventHandler(this.LinkButtonFixShows_Click);
			this.LinkButtonUnfixShows.Click += new System.EventHandler(this.LinkButtonUnfixShows_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
