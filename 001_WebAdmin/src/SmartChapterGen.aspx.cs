/*
 * Shows one library recording, chosen by the "show" query-string value, and lets the user queue a
 * smart chapter job for it. Each request looks the item up through a remoting proxy to the library
 * manager and fills three labels with its HTML-encoded title, path and folder. A submit click is
 * handled after that load, so the job reads the path back from the label. It then checks the
 * smart-chapter feature flag and sends a serialized property set to the task list processor.
 * Either outcome is reported through the shared message panel.
 */
namespace RalnoVia.BeyondTV.WebAdmin
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using PVSConfigServiceLib;
	using BTVTaskListProcessorServiceLib;
	using PVSCOMBaseLib;

	using RalnoVia.BeyondTV.Library;

	/// <summary>
	/// Summary description for SmartChapterGen.
	/// </summary>
	public class SmartChapterGen : RalnoVia.BeyondTV.WebAdmin.WebAdminBasePage
	{
		protected System.Web.UI.WebControls.Panel MessagePanel	= new System.Web.UI.WebControls.Panel();
		protected System.Web.UI.WebControls.Label MessageLabel	= new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Button SubmitButton;
		protected System.Web.UI.WebControls.ListBox NowLaterBox = new System.Web.UI.WebControls.ListBox();
		protected System.Web.UI.WebControls.Label PathLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Button Submit = new System.Web.UI.WebControls.Button();
		protected System.Web.UI.WebControls.Label TitleLabel = new System.Web.UI.WebControls.Label();
		protected System.Web.UI.WebControls.Label VideoFolderLabel = new System.Web.UI.WebControls.Label();
		private readonly string SUCCESS_MSG = "The Smart Chapter Job has been added successfully.";
		private readonly string FAILURE_MSG = "The Smart Chapter Job was not added successfully.";

		/// <summary>
		/// Runs on every request, postbacks included, so PathLabel is refilled before
		/// SubmitButton_Click reads it.
		/// </summary>
		private void Page_Load(object Sender, System.EventArgs e)
		{
			// Put user code to initialize the page here.
			try
			{
				InitPageObjects();
			}
			catch
			{
			}
		}

		protected void SubmitButton_Click(object Sender, System.EventArgs e)
		{
			SubmitJob();
		}

		/// <summary>
		///		Copies information from the library items object into local storage to improve speed.
		/// </summary>
		private void InitPageObjects()
		{
			LibraryManagerSingleton lms;
			PVSMedia show;
			string sFullname = Request.QueryString[ "show" ];
			
			try
			{
				// Activator.GetObject returns a .NET Remoting proxy for a fixed local endpoint. An
				// unreachable service, a failed lookup or a null item surfaces as an exception in
				// this block and ends in the failure message.
				lms = ( LibraryManagerSingleton )Activator.GetObject( typeof( LibraryManagerSingleton ), "http://localhost:8131/LibraryManagerRemote.soap" );
				show = lms.GetItemByFullname( sFullname );
				// Values are HTML-encoded for display; SubmitJob decodes PathLabel.Text to get the
				// raw path back.
				TitleLabel.Text = HttpUtility.HtmlEncode(show.Title);
				PathLabel.Text = HttpUtility.HtmlEncode(show.FullName);
				VideoFolderLabel.Text = HttpUtility.HtmlEncode(show.Folder);

			}
			catch
			{
				SetFailureMessage();
			}

		}
		private void SubmitJob()
		{
			int iSkipSmartChaps = 0;
			
			try
			{

				IPVSFeatureManager featureMan = new PVSConfigSingletonClass();
				// The flag comes back as an integer; zero means the feature is off, and no job is
				// built or submitted.
				featureMan.GetFeatureAsBOOL("AllowSmartChapters", ref iSkipSmartChaps);				

				if( Convert.ToBoolean(iSkipSmartChaps) == false )
				{				
					SetFailureMessage();
					return;
				}				

				SSProps taskSpecificProps = new SSPropsClass();
				taskSpecificProps.SetProperty("FilePathIn", HttpUtility.HtmlDecode(PathLabel.Text));
				// Deferred is "TRUE" only when the selected value is "0"; any other value,
				// including no selection (an empty string), sends "FALSE".
				taskSpecificProps.SetProperty("Deferred", (NowLaterBox.SelectedValue == "0") ? "TRUE" : "FALSE");

				string SmartPropsXML;
				SSTaskListProcessorSingletonClass TaskListProcessor = new SSTaskListProcessorSingletonClass();

				// The processor receives only the serialized XML string, not the props object.
				taskSpecificProps.Serialize(out SmartPropsXML);
				TaskListProcessor.SubmitChapterList(SmartPropsXML);

				SetSuccessMessage();

			}
			catch
			{
				SetFailureMessage();
			}


		}

		/// <summary>
		/// Failure and success share the panel and styling and differ only in text, so the last
		/// call in a request decides what is shown.
		/// </summary>
		private void SetFailureMessage()
		{
			MessagePanel.Visible = true;
			MessageLabel.Text = FAILURE_MSG;
			MessageLabel.ForeColor = Color.White;
			MessageLabel.Font.Size = FontUnit.Medium;
		}

		private void SetSuccessMessage()
		{
			MessagePanel.Visible = true;
			MessageLabel.Text = SUCCESS_MSG;
			MessageLabel.ForeColor = Color.White;
			MessageLabel.Font.Size = FontUnit.Medium;

		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			OnInit( e, RalnoVia.BeyondTV.WebAdmin.WebAdminImageHeaders.TransferImageHeader );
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
