namespace RalnoVia.BeyondTV.WebAdmin
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.IO;

	public class SetupVideoFolders : WebAdminBasePage
	{
		private readonly string BACKGROUND_COLOR_1 = "#BBCEF2";
		private readonly string BACKGROUND_COLOR_2 = "#7AA1E6";
		private readonly string CREATE_COMMAND = "create";
		private readonly string CREATE_HEADER = "Creating a New Video Folder...";
		private readonly string CREATE_MAIN_TEXT = "Enter the properties of a new Video Folder to create on your system.";
		private readonly string CREATE_MAIN_TITLE = "Create a new Video Folder";
		private readonly string CREATE_SUBMIT_TEXT = "Create New Video Folder";
		private readonly string CREATE_FAILED = "Could not create the new Video Folder.";
		private readonly string CREATE_SUCCEEDED = "The Video Folder was created successfully.";
		private readonly string DELETE_FAILED = "Could not delete the Video Folder.";
		private readonly string DELETE_SUCCEEDED = "The Video Folder was deleted successfully.";
		private readonly string EDIT_COMMAND = "edit";
		private readonly string EDIT_HEADER = "Editing a Video Folder...";
		private readonly string EDIT_MAIN_TEXT = "You are currently editing the properties of an existing Video Folder.";
		private readonly string EDIT_MAIN_TITLE = "Edit a Video Folder";
		private readonly string EDIT_SUBMIT_TEXT = "Save Changes";
		private readonly string EDIT_SUCCEEDED = "The changes were successfully saved.";
		private readonly string FOLDER_NOT_FOUND = "The folder could not be found for editing.";
		private readonly string FOLDER_EXISTS = "The folder could not be created because it already exists, either as a top level folder or as a recursed subfolder of a top level folder.";
		private readonly string FOLDER_CANNOT_RECURSE = "The folder could not be created with recursion, because one of its subfolders already exists as a top-level folder.";
		private readonly string LIST_FAILED = "Could not list the Video Folders.";

		#region labels and controls
		protected System.Web.UI.WebControls.Panel ListPanel = new Panel();
		protected System.Web.UI.WebControls.Literal HeaderLiteral = new Literal();
		protected System.Web.UI.WebControls.Literal MainTextLiteral = new Literal();
		protected System.Web.UI.WebControls.Literal MainTitleLiteral  = new Literal();
		protected System.Web.UI.WebControls.Label MessageLabel = new Label();
		protected System.Web.UI.WebControls.Panel MessagePanel = new Panel();
		protected System.Web.UI.WebControls.ListBox ManageBox = new ListBox();
		protected System.Web.UI.WebControls.Panel NewOrEditPanel = new Panel();
		protected System.Web.UI.WebControls.TextBox PathText = new TextBox();
		protected System.Web.UI.WebControls.CheckBox CreateDirCheck = new CheckBox();
		protected System.Web.UI.WebControls.ListBox RecurseBox = new ListBox();
		protected System.Web.UI.HtmlControls.HtmlTable ListTable = new HtmlTable();
		protected System.Web.UI.WebControls.Button SubmitFolderButton = new Button();
		protected System.Web.UI.WebControls.TextBox txtDescription = new TextBox();
		#endregion
		
		protected System.Web.UI.WebControls.Button CreateButton;
		protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
		protected System.Web.UI.WebControls.CustomValidator Customvalidator1;
		private RalnoVia.BeyondTV.Library.LibraryManagerSingleton _libraryMgr = null;
		private PVSConfigServiceLib.PVSConfigSingletonClass _config;

		private void Page_Load(object sender, System.EventArgs e)
		{
			try {
				// Activator.GetObject only builds a remoting proxy. A library manager that is down
				// shows up at the first call, such as GetFolders, not here.
				_libraryMgr = ( RalnoVia.BeyondTV.Library.LibraryManagerSingleton ) Activator.GetObject(
					typeof( RalnoVia.BeyondTV.Library.LibraryManagerSingleton ), "http://localhost:8131/LibraryManagerRemote.soap" );
				_config = new PVSConfigServiceLib.PVSConfigSingletonClass();

				// The table is rebuilt on every request, postbacks included. Its Edit and Delete
				// links are created in code and must exist again with the same IDs for their
				// Command events to fire.
				InitPageObjects();

				if (!IsPostBack)
					ShowListPanel();				
			}
			catch
			{
				SetFailureMessage(LIST_FAILED);
			}
		}

		protected void CreateButton_Click(object sender, System.EventArgs e)
		{
			InitNewPanel();
		}

		protected void EditButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			InitEditPanel( e.CommandArgument.ToString());
		}

		protected void DeleteButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			DeleteFolder( e.CommandArgument.ToString());
		}

		protected void PathText_Validate(object sender, System.Web.UI.WebControls.ServerValidateEventArgs e)
		{
			// ValidatePath may create the directory when CreateDirCheck is ticked, so a folder can
			// appear on disk even if the submit then fails.
			e.IsValid = ValidatePath();
		}
	
		protected void SubmitFolderButton_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			if (Page.IsValid)
			{
				// CommandName tells create from edit. For an edit, CommandArgument carries the
				// folder's original path, set by InitEditPanel and kept in view state, because
				// PathText may have been changed.
				if (e.CommandName == CREATE_COMMAND)
				{
					CreateVideoFolder( );
				}
				else
				{
					SaveVideoFolder( e.CommandArgument.ToString());
				}
			}
		}

		
		private void DeleteFolder( string fullname )
		{			
			ClearMessage();		

			try
			{				
				char[] separators = { '\\', '/' };
				// Trailing separators are dropped, so "D:\Videos\" is removed as "D:\Videos".
				string trimmedName = fullname.TrimEnd( separators );

				_libraryMgr.RemoveFolder( trimmedName );
				
				SetSuccessMessage(DELETE_SUCCEEDED);
			}
			catch 
			{
				SetFailureMessage(DELETE_FAILED);
			}
	
			// if folder was deleted successfully, the page should reflect it.
			try
			{
				// The table was built in Page_Load before this delete ran, so it is rebuilt to
				// drop the removed row.
				InitPageObjects();
			}
			catch
			{
					
			}
		}
		

		/*
		 * InitEditPanel actually inits the page for editing, whereas EditFolder
		 * is obsolete.
		 */
		private void EditFolder(string fullname)
		{
			ShowNewOrEditPanel();
		}


		// populate the list divs. we can do this every time, really, it's not too much of an expense
		private void InitPageObjects()
		{
			PVSConfigServiceLib.PVSConfigSingletonClass config;
			string currentStore = null;
			try
			{
				config = new PVSConfigServiceLib.PVSConfigSingletonClass();

				// remove the existing rows from the list table
				HtmlTableRow titleRow = ListTable.Rows[0];
				
				// Rows[0] is the title row from the markup; it is kept aside and re-added so only
				// the folder rows are replaced. An empty table makes Rows[0] throw.
				ListTable.Rows.Clear();

				// add back the title row.
				ListTable.Rows.Add(titleRow);
				
				// get the name of the 'store' folder in general settings.
				config.GetProperty("StoreDefault", ref currentStore);
			
				
				string bgColor = BACKGROUND_COLOR_1;
				
				// StoreDefault must be set. Each row compares its path to it case-insensitively,
				// and a null value makes ToLower throw, so the list shows LIST_FAILED.
				RalnoVia.PropertyBag [] libFolders = _libraryMgr.GetFolders();
				
				foreach( RalnoVia.PropertyBag folder in libFolders )
				{
					// variables where we assign cell names and against which we
					// compare for STORE folder recognition
					string nameAndDescription = String.Empty;
					string fullname;
					
					folder.GetProperty( "FullName", out fullname ); // path
								
					// create a new row
					HtmlTableRow tr = new HtmlTableRow();

					// create a cell to hold the label
					HtmlTableCell td = new HtmlTableCell();

					// create the label
					Label lbl = new Label();
					folder.GetProperty( "NameAndDescription", out nameAndDescription );
					lbl.Text = nameAndDescription;
					
					// let's make sure we append name of store in the list, so that users know which one is the default
					if( fullname.ToLower() == currentStore.ToLower() )
					{
						lbl.Text += " (default)";
					}

					// add the label to the cell
					td.Controls.Add(lbl);

					// add the cell to the row
					tr.Cells.Add(td);

					// here we'll create the edit link		
					// like above. 
					td = new HtmlTableCell();
			
					LinkButton lnk = new LinkButton();
					// The ID is derived from the path alone, so the link rebuilt on postback gets
					// the same ID as the rendered one.
					lnk.ID = String.Concat("Edit", QsEncode(fullname) ); // I remove the ';' due to lnk ID limitations
					lnk.Text = "Edit";
					lnk.Command += new CommandEventHandler(this.EditButton_Command);
					lnk.CommandArgument = fullname;

					// add the link button to the cell
					td.Controls.Add(lnk);
					td.Attributes.Add("width","70");
					td.Attributes.Add("align","center");
					tr.Cells.Add(td);

					// create the delete link
					td = new HtmlTableCell();

					lnk = new LinkButton();
					lnk.ID = String.Concat("Delete", QsEncode(fullname) ); // I remove the ';' due to lnk ID limitations
					lnk.Text = "Delete";
					lnk.Command += new CommandEventHandler(this.DeleteButton_Command);
					lnk.CommandArgument = fullname;

						if( fullname.ToLower() == currentStore.ToLower() )
					{
						// we disable the hyperlink so that users dont delete the store folder
						lnk.Enabled = false;
					}

					// add the link button to the cell
					td.Controls.Add(lnk);
					td.Attributes.Add("width","70");
					td.Attributes.Add("align","center");
					tr.Cells.Add(td);			


					// set the background color
					tr.BgColor = bgColor;

					// add the row to the list
					ListTable.Rows.Add(tr);
				
					// swap the background color
					if (bgColor == BACKGROUND_COLOR_1)
						bgColor = BACKGROUND_COLOR_2;
					else
						bgColor = BACKGROUND_COLOR_1;
				}

			}
			catch( Exception )
			{ 
				SetFailureMessage(LIST_FAILED);
			}
		}

		private void SetSuccessMessage(string message)
		{
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.ForeColor = System.Drawing.Color.White;
			MessageLabel.Font.Size = System.Web.UI.WebControls.FontUnit.Medium;
		}

		private void SetFailureMessage(string message)
		{
			MessagePanel.Visible = true;
			MessageLabel.Text = message;
			MessageLabel.ForeColor = System.Drawing.Color.Yellow;
			MessageLabel.Font.Size = System.Web.UI.WebControls.FontUnit.Small;
		}

		private void ClearMessage()
		{
			MessagePanel.Visible = false;
			MessageLabel.Text = "";
		}

		// since the linkbuttons are buttons, the id may not contain invalid Xml chars,
		// so we need to encode the 'invalid' chars in a way that the ID can store them
		// this is necessary because the linkbutton is created dynamically and parsed client-side
		private string QsEncode( string input )
		{
			// Base64 of the UTF-8 bytes is deterministic, so one path always yields one ID:
			// "C:\TV" becomes "QzpcVFY=".
			byte[] encBytes = System.Text.Encoding.UTF8.GetBytes(input);
			return System.Convert.ToBase64String(encBytes);
		}

		private void ShowListPanel()
		{
			ListPanel.Visible = true;
			NewOrEditPanel.Visible = false;
		}

		private void ShowNewOrEditPanel()
		{
			ListPanel.Visible = false;
			NewOrEditPanel.Visible = true;
		}

		private void CreateVideoFolder()
		{
			ClearMessage();

			char[] separators = { '\\', '/' };

			try
			{	
				// Both lists use "1" for yes; any other value means no.
				bool recurseFolders = RecurseBox.SelectedValue == "1";						
				bool manageFolders = ManageBox.SelectedValue == "1";								
				string fullname = PathText.Text.TrimEnd( separators );
				
				// AddFolder failures are told apart by exact, case-sensitive message text below.
				// If that text changes, those cases fall back to CREATE_FAILED.
				_libraryMgr.AddFolder( fullname, recurseFolders, manageFolders, txtDescription.Text, false );

			
				SetSuccessMessage(CREATE_SUCCEEDED);
			}
			catch ( Exception exc )
			{
				// symmetric with the error messages thrown in AddFolders() method.
				if( exc.Message == "Folder already exists." )
					SetFailureMessage(FOLDER_EXISTS);
				else if( exc.Message == "Cannot add folder with recursion on - child already exists." )
					SetFailureMessage( FOLDER_CANNOT_RECURSE );
				else
					SetFailureMessage(CREATE_FAILED);
			}

			// Rebuilt because Page_Load built the table before this click ran.
			InitPageObjects();
			ShowListPanel();
		}

		private void InitEditPanel(string fullname)
		{
			MainTitleLiteral.Text = EDIT_MAIN_TITLE;
			MainTextLiteral.Text = EDIT_MAIN_TEXT;
			HeaderLiteral.Text = EDIT_HEADER;
			SubmitFolderButton.Text = EDIT_SUBMIT_TEXT;
			SubmitFolderButton.CommandName = EDIT_COMMAND;
			// The original path is kept as the submit argument so SaveVideoFolder removes that
			// folder even if the user edits PathText.
			SubmitFolderButton.CommandArgument = fullname;

			RalnoVia.BeyondTV.Library.LibraryFolder folder;

			try
			{
				folder = _libraryMgr.GetFolderByFullname(fullname);
			}
			catch
			{
				// A lookup that throws is treated like a missing folder.
				folder = null;
			}
			
			if (folder == null)
			{
				SetFailureMessage(FOLDER_NOT_FOUND);
				ShowListPanel();
			}
			else
			{
				PathText.Text = folder.FullName;
				txtDescription.Text = folder.Description;
				// The create box starts unticked, so validating an edited path creates no
				// directory unless the user asks.
				CreateDirCheck.Checked = false;

				if (folder.Recurse)
					SetSelectedByValue(RecurseBox, "1");
				else
					SetSelectedByValue(RecurseBox, "0");

				if (folder.Managed)
					SetSelectedByValue(ManageBox, "1");
				else
					SetSelectedByValue(ManageBox, "0");

				ShowNewOrEditPanel();
			}
		}


		private void InitNewPanel()
		{
			// set the headers
			MainTitleLiteral.Text = CREATE_MAIN_TITLE;
			MainTextLiteral.Text = CREATE_MAIN_TEXT;
			HeaderLiteral.Text = CREATE_HEADER;
			SubmitFolderButton.Text = CREATE_SUBMIT_TEXT;
			SubmitFolderButton.CommandName = CREATE_COMMAND;

			// reset the controls
			PathText.Text = "";
			txtDescription.Text = "";
			CreateDirCheck.Checked = false;
			SetSelectedByValue(RecurseBox, "0");
			SetSelectedByValue(ManageBox, "0");

			// display it
			ShowNewOrEditPanel();
		}

		private void SaveVideoFolder(string origFullname)
		{
			ClearMessage();

			bool recurseFolders, manageFolders;

			string currentStore = null;

			try
			{
				// First, get the name of the 'store' folder in general settings.
				this._config.GetProperty("StoreDefault", ref currentStore);
				// StoreDefault is read before anything else, so a missing value makes ToLower
				// throw before the library is touched.
				currentStore = currentStore.ToLower();
				
				// Remove the orignal folder path
				RalnoVia.BeyondTV.Library.LibraryFolder origFolder = _libraryMgr.GetFolderByFullname( origFullname );
				// The original folder is read before removal because its properties are needed to
				// put it back if the new path cannot be added.
				_libraryMgr.RemoveFolder( origFullname );								
				
				// Now, let's retrieve the other information for our new path...
				recurseFolders = RecurseBox.SelectedValue == "1";						
				manageFolders = ManageBox.SelectedValue == "1";								

				
				// And add (unchanging) new path; if it can't be added, put the original folder back
				try
				{
					_libraryMgr.AddFolder( PathText.Text, recurseFolders, manageFolders, txtDescription.Text, false );
				}
				catch
				{
					// On failure the original folder is re-added with its old settings and the
					// exception is rethrown, so the catch below still picks the matching message.
					_libraryMgr.AddFolder( origFolder.FullName, origFolder.Recurse, origFolder.Managed, origFolder.Description, false );
					throw;
				}

				
				// We should check to see if the path we're updating coincides with the store path, if it does,
				// we need to make sure to update the setting to the new folder.
				origFullname = origFullname.ToLower();
				
				// StoreDefault follows the folder only after the new path was added. The
				// comparison ignores case.
				if( origFullname == currentStore )
				{
					this._config.SetProperty("StoreDefault", PathText.Text);
				}
			
				SetSuccessMessage(EDIT_SUCCEEDED);
			}
			catch ( Exception exc )
			{
				// symmetric with the error messages thrown in AddFolders() method.
				if( exc.Message == "Folder already exists." )
					SetFailureMessage(FOLDER_EXISTS);
				else if( exc.Message == "Cannot add folder with recursion on - child already exists." )
					SetFailureMessage( FOLDER_CANNOT_RECURSE );
				else
					SetFailureMessage(CREATE_FAILED);
			}

			InitPageObjects();
			ShowListPanel();
		}

		private bool ValidatePath()
		{
			try
			{
				DirectoryInfo info = new DirectoryInfo( PathText.Text );
				
				if (info.Exists)
					return true;
				
				if (CreateDirCheck.Checked)
				{
					// CreateDirectory also creates missing parent folders. Empty or malformed
					// paths throw and fall to the catch, returning false.
					info = Directory.CreateDirectory( PathText.Text );
					if (info.Exists)
						return true;
				}
			}
			catch
			{
				// a path that can't be read or created as a folder is not valid
			}

			return false;			
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			OnInit(e, WebAdminImageHeaders.ConfigureImageHeader);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
