/*
 * Gathers static helpers shared by the WebAdmin pages. These include settings read through the
 * configuration and feature-manager COM singletons with fallback values, unit and time-format
 * conversions, profile, device and recording lookups, and Win32 window queries through P/Invoke.
 * Several readers create a fresh PVSConfigSingletonClass per call and catch exceptions locally,
 * returning a default such as an empty string, false, Trial or MPEG. Profile, device and time data
 * arrive as serialized SSProps XML and are deserialized before any property is read. The file also
 * holds the image-header paths handed to the base page's OnInit and the section page names.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.Data;
using System.Web.UI; 
using System.Windows.Forms;


using PVSSchedulerLib;
using PVSCOMBaseLib;
using PVSDXBaseLib;
using PVSConfigServiceLib;
using PVSRecordingEngineLib;
using PVSSchedulerServiceLib;

using RalnoVia.BeyondTV.Library;

namespace RalnoVia.BeyondTV.WebAdmin
{
	/// <summary>
	///		Helper routines for the WebAdmin
	/// </summary>
	public class WebAdminHelper
	{
		//used to reference deinterlace list items
		public enum	DEINTERLACE_MODE
		{  
			/// <summary>
			/// Values start at 1, so NONE through HW are 2 to 5 and LAST is 6. DeinterlaceStrings
			/// lists the four display names in the same NONE-to-HW order.
			/// </summary>
			DEINTERLACE_FIRST = 1,
			DEINTERLACE_NONE,
			DEINTERLACE_SW,
			DEINTERLACE_SW_PROGRESSIVE_FIELDS,
			DEINTERLACE_HW,     
			DEINTERLACE_LAST     
		};

		/// <summary>
		/// Callback shape for EnumWindows. The imports below fill StringBuilder buffers up to the
		/// capacity argument the caller passes.
		/// </summary>
		public delegate bool EnumWindowsCB(IntPtr hwnd, IntPtr lparam);
		
		[DllImport("user32", EntryPoint="EnumWindows")]
		public static extern int EnumWindows(EnumWindowsCB cb, IntPtr lparam);

		[DllImport("user32.dll", EntryPoint="GetWindowText")]
		public static extern int GetWindowText(IntPtr hWnd, StringBuilder sbString, int iMaxCount);

		[DllImport("User32.DLL", EntryPoint="GetClassName")]
		public static extern int GetClassName(IntPtr hWnd, StringBuilder sbString, int iMaxCount);

		[DllImport("User32.DLL", EntryPoint="GetWindowModuleFileName")]
		public static extern int GetWindowModuleFileName(IntPtr hWnd, StringBuilder sbString, int iMaxCount);

		[DllImport("User32.DLL", EntryPoint="GetWindowThreadProcessId")]
		public static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

		[DllImport("user32.dll", EntryPoint="PostMessage")]
		public static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);



		public static readonly string[] DeinterlaceStrings = new String[]{
																			 "None", 
																			 "Software",
																			 "Software (Progressive fields)",
																			 "Hardware"
																		 };
		/// <summary>
		/// The MPEG-2 constant's text is "QUALITY_TYPE_MPEG", and IsProfileDefault compares it
		/// against a profile's "Type" property.
		/// </summary>
		public const string QUALITY_TYPE_MPEG2 = "QUALITY_TYPE_MPEG";
		public const string QUALITY_TYPE_STREAMING = "QUALITY_TYPE_STREAMING";
		public const string QUALITY_TYPE_DIVX = "QUALITY_TYPE_DIVX";
		public static readonly System.Drawing.Color DISABLED_GRAY = System.Drawing.Color.LightGray;
		private static readonly string UPGRADESTOREURL = "http://store.vendor.example/Upgrade/UpgradeOrderForm.aspx";

		
		/// Gets the Learn More URL
		public static readonly string LEARNMORE_URL = GetLearnMoreURL();

		/// <summary>
		///		Gets the Learn More URL
		/// </summary>
		private static string GetLearnMoreURL()
		{
			PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
			string sUrl = null;

			featureMgr.GetFeature("LearnMoreURL", ref sUrl);

			//default
			if(sUrl == null || sUrl == "" )
			{
				sUrl = "http://www.vendor.example/LearnMore.htm";
			}
			return sUrl;
		}


		#region Registration
		/// <summary>
		///		Shifts each character of the input and encodes the result as base64
		/// </summary>
		/// <param name="input"></param>
		private static string QsEncode(string input)
		{
			// Every character is shifted by the same amount, input.Length % 3. For example, "AB"
			// has length 2, so 'A' (65) becomes 67 and 'B' (66) becomes 68 before base64 encoding.
			// ASCII codes reach at most 127, so adding at most 2 always fits in a byte.
			int CountChr = 0;
			byte[] BytArray = new byte[input.Length];
        
			for (int i = 0; i < input.Length; i++) 
			{
				CountChr = Asc(input.Substring(i,1)) + input.Length % 3;
				BytArray[i] = Convert.ToByte(CountChr);
			}
			return Convert.ToBase64String(BytArray);
		}

		private static int Asc(string input)
		{
			// Only the first character is encoded; ASCII encoding turns any non-ASCII character
			// into '?', which is 63.
			return System.Text.Encoding.ASCII.GetBytes(input)[0];
		}
		#endregion

		static public void GetWindowInfo(IntPtr ipHwnd, out string sText,
			out string sClass, out string sFile)
		{
			// Each lookup uses its own buffer and its own try block, so a failed call leaves only
			// that output as the empty string assigned on the next line.
			int capacity = 1000;
			sClass = sText = sFile = "";
			StringBuilder sbClass = new StringBuilder("",capacity);
			StringBuilder sbText = new StringBuilder("",capacity);
			StringBuilder sbFile = new StringBuilder("",capacity);

			try
			{
				GetWindowText(ipHwnd, sbText, sbText.Capacity);
				sText = sbText.ToString();
			}
			catch (Exception )
			{
			}
			try
			{
				GetClassName(ipHwnd, sbClass, sbClass.Capacity);
				sClass = sbClass.ToString();
			}
			catch (Exception )
			{
			}
			int pid;
			try
			{
				// When the window's module name comes back empty, the main module path of the
				// owning process is used instead; the using block disposes the Process object.
				GetWindowModuleFileName(ipHwnd, sbFile, sbFile.Capacity);
				if (sbFile.Length == 0)
				{
					GetWindowThreadProcessId(ipHwnd, out pid);
					using (Process process = Process.GetProcessById(pid))
						sFile = process.MainModule.FileName;
				}
				else
					sFile = sbFile.ToString();
			}
			catch (Exception )
			{
			}
		}
		#region Upgrade
		/// <summary>
		///		Build the upgrade url.
		/// </summary>
		/// <returns>String representation of the url</returns>
		public static string BuildUpgradeURL()
		{
			// Two interfaces are taken from separate singleton instances: IPVSConfig supplies the
			// admin port, and IPVSFeatureManager supplies the URL and the encoded product key. No
			// exceptions are caught here.
			PVSConfigServiceLib.IPVSConfig _pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
			PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
			string urlString = null;
			featureMgr.GetFeature("UpgradeURL", ref urlString);

			//default
			if(urlString == null || urlString.Length == 0)
			{
				urlString = UPGRADESTOREURL;
			}
			string port = null;

			_pvsConfig.GetProperty("HTTPAdminPort", ref port);

			//default
			if(port == null || port.Length == 0)
			{
				// A missing port setting becomes this default in the localport query value.
				port = "8129";
			}

			string prodKey = null;

			featureMgr.GetProductKeyEncoded(ref prodKey);

			// Example: with no URL setting, no port setting and key K, the result is the store URL
			// followed by "?localport=8129&pk=K". The key is appended exactly as returned.
			return urlString + "?localport=" + port + "&pk=" + prodKey;
		}
		#endregion
		
		#region conversions
		/// <summary>
		///		Converts from 100 nanosecond units to minutes.  Rounds down to nearest minute.
		/// </summary>
		/// <param name="ul"></param>
		/// <returns></returns>
		public static uint GetMinutesFromULong( System.UInt64 ul)
		{
			// 100 ns ticks are divided down step by step: by 10 to microseconds, by 1000 to
			// milliseconds, by 1000 to seconds and by 60 to minutes, truncating each time.
			// Example: 36,000,000,000 ticks give 3,600 s and then 60 minutes.
			System.UInt64 ui64 = ul / 10;
			ui64 /= 1000;
			ui64 /= 1000;
			ui64 /= 60;

			return ((uint)ui64);

		}

		public static WebAdminHelper.DEINTERLACE_MODE GetDeinterlaceModeFromString( string sMode)
		{
			// Matches the exact DeinterlaceStrings texts, case-sensitively. Any other string,
			// including null, maps to DEINTERLACE_HW.
			if( sMode == "None" )
			{
				return WebAdminHelper.DEINTERLACE_MODE.DEINTERLACE_NONE;
			}
			else if( sMode == "Software" )
			{
				return WebAdminHelper.DEINTERLACE_MODE.DEINTERLACE_SW;
			}
			else if( sMode == "Software (Progressive fields)" )
			{
				return WebAdminHelper.DEINTERLACE_MODE.DEINTERLACE_SW_PROGRESSIVE_FIELDS;
			}
			else
			{
				return DEINTERLACE_MODE.DEINTERLACE_HW;
			}
		}
		public static uint GetQualityTypeFromString( string sType )
		{
			// Unrecognised strings fall back to MPEG, and GetQualityTypeFromEnum does the same for
			// unknown values, so the pair round-trips only for the three known types.
			if( sType == WebAdminHelper.QUALITY_TYPE_MPEG2 )
			{
				return (uint)BeyondTVConstants.QUALITY_TYPE.QUALITY_TYPE_MPEG;
			}
			else if( sType == WebAdminHelper.QUALITY_TYPE_STREAMING )
			{
				return (uint)BeyondTVConstants.QUALITY_TYPE.QUALITY_TYPE_STREAMING;
			}
			else if( sType == WebAdminHelper.QUALITY_TYPE_DIVX )
			{
				return (uint)BeyondTVConstants.QUALITY_TYPE.QUALITY_TYPE_DIVX;
			}
			else
				return (uint)BeyondTVConstants.QUALITY_TYPE.QUALITY_TYPE_MPEG;
		}

		public static string GetQualityTypeFromEnum( uint uiType )
		{
			if( uiType == (uint)BeyondTVConstants.QUALITY_TYPE.QUALITY_TYPE_MPEG )
			{
				return WebAdminHelper.QUALITY_TYPE_MPEG2;
			}
			else if( uiType == (uint)BeyondTVConstants.QUALITY_TYPE.QUALITY_TYPE_STREAMING )
			{
				return WebAdminHelper.QUALITY_TYPE_STREAMING;
			}
			else if( uiType == (uint)BeyondTVConstants.QUALITY_TYPE.QUALITY_TYPE_DIVX )
			{
				return WebAdminHelper.QUALITY_TYPE_DIVX;
			}
			else
				return WebAdminHelper.QUALITY_TYPE_MPEG2;
		}
		/// <summary>
		///		Converts SSTime props to a string of the form H:MM AM/PM
		/// </summary>
		/// <param name="xml">SSTime props xml node</param>
		/// <returns></returns>
		public static string SSTimePropsToString( string xml)
		{
			SSPropsClass	timeProps = new SSPropsClass();
			string			hour;
			uint			iHour;
			string			sMinute;
			uint			uiMinute;
			string			sSuffix, sHour, sTime;

			timeProps.Deserialize( xml);

			timeProps.GetProperty( "Hour", out hour);
			iHour	= Convert.ToUInt32( hour);

			timeProps.GetProperty( "Minute", out sMinute);
			uiMinute = Convert.ToUInt32( sMinute);

			//Set up hour and AM/PMs
			if( iHour == 0)
			{
				sHour	= "12";
				sSuffix	= "AM";
			}
			else if( iHour < 12)
			{
				sHour	= iHour.ToString();
				sSuffix	= "AM";
			}
			else if( iHour == 12)
			{
				sHour   = iHour.ToString();
				sSuffix = "PM";
			}
			else
			{
				uint temp = (iHour - 12);
				sHour	= temp.ToString();
				sSuffix	= "PM";
			}

			sTime = sHour + ":" + uiMinute.ToString("d2") + " " + sSuffix;
			return sTime;
		}

		//Used to set padding times
		public static string MinutesToSSTimeProps( string minutes)
		{
			SSPropsClass tempSSTime = new SSPropsClass();
			// The date, second and millisecond fields get fixed values; only Hour and Minute
			// depend on the input.
			tempSSTime.SetProperty( "Day", "1");
			tempSSTime.SetProperty( "Month", "1");
			tempSSTime.SetProperty( "Year", "2000");
			tempSSTime.SetProperty( "DayOfWeek", "6");
			tempSSTime.SetProperty( "Second", "0");
			tempSSTime.SetProperty( "Milliseconds", "0");
			// Example: "90" gives Hour 1 and Minute 30. Hours are not wrapped at 24, so "1500"
			// gives Hour 25, and a non-numeric string throws from Convert.ToInt32.
			int time = System.Convert.ToInt32( minutes);
			int hour = time / 60;
			tempSSTime.SetProperty( "Hour", hour.ToString());
			int min = time % 60;
			tempSSTime.SetProperty( "Minute", min.ToString());
			
			string retvalString;
			tempSSTime.Serialize( out retvalString);
			return retvalString;
		}

		//Used to set up guide, listings, and recording margins
		public static void ConvertBytesToMBytes( ulong Btemp, ref ulong MBtemp)
		{
			// Integer division truncates, so 1,572,864 bytes (1.5 MB) gives 1.
			MBtemp = Btemp / (1024 * 1024);
		}

		public static void ConvertMBytesToBytes( ulong MBtemp, ref ulong Btemp)
		{
			Btemp = MBtemp * 1024 * 1024;
		}
		#endregion

		#region Reading Data
		/// <summary>
		///		Gets quality info for nice MB and kbs
		/// </summary>
		/// <param name="quality"></param>
		/// <param name="info"></param>
		public static void getQualityInfo(string qualityName, out string info)
		{
			string sBitrate;
			System.UInt64 iBitrate;

			try
			{
				// Only an empty name gets the readable message. Any exception further on yields an
				// empty string from the catch, which keeps the two cases apart.
				if (qualityName == String.Empty)
				{
					info = "No qualities found.";
					return;
				}

				SSPropsCollection sss_props = new SSPropsCollectionClass();
				PVSConfigSingletonClass config = new PVSConfigSingletonClass();
				SSProps prof;

                string sProfiles = null;

                config.GetProfiles(ref sProfiles);
		sss_props.Deserialize(sProfiles);

				// Finds, among all deserialized profiles, the one whose "Guid" equals qualityName;
				// its VideoBitrate is read as bits per second.
				sss_props.ItemByProperty("Guid", qualityName, out prof);

				prof.GetProperty("VideoBitrate", out sBitrate);
				iBitrate = Convert.ToUInt64( sBitrate);

				//Bits per second * 60 secs * 60 mins / 8 bits to a byte / 1048576 bytes in a MBytes.
				System.UInt64 mbPerHour = iBitrate * 60 * 60 / 8 / 1048576;
				// Example: 6,000,000 bps shows as 6,000,000 / 1024 = 5859 kbps. 6,000,000 × 3600 /
				// 8 / 1,048,576 = 2574 MB per hour, which is at least 1024, so it shows as 2574 /
				// 1024 = "2.51 GB per hour".
				info = "" + (iBitrate / 1024) + " kbps<br>";
				if (mbPerHour >= 1024)
				{
					double gbPerHour = ((double)mbPerHour)/1024.0;
					info += gbPerHour.ToString("0.00") + " GB per hour";
				}
				else
					info += "" + mbPerHour + " MB per hour";
			} catch
			{
				info = "";
			}

		}

		public static bool IsProfileDefault(SSProps profile, out string sDefaultOut)
		{
			bool bResult = false;
			string sDefault = null;
			PVSConfigSingletonClass featureMngr;
			string sProfileType, sGuid;

			// These two reads sit outside the try, so an exception from them reaches the caller
			// instead of returning false.
			profile.GetProperty("Type", out sProfileType);
			profile.GetProperty("Guid", out sGuid);


			try
			{
				featureMngr = new PVSConfigSingletonClass();
				sDefaultOut = "";

				// Only the three quality-type strings are checked; any other Type returns false
				// with an empty sDefaultOut.
				switch (sProfileType)
				{
					case WebAdminHelper.QUALITY_TYPE_MPEG2:
						featureMngr.GetProperty("ProfileDefault", ref sDefault);
						if (sDefault == sGuid)
						{
							bResult = true;
							sDefaultOut = "(MPEG-2 Default)";
						}
						break;

					// A streaming profile can be default in several roles, so later matches append
					// to the label, for example "(WMV Default)(Streaming Default)". sDefault is
					// overwritten by each lookup.
					case WebAdminHelper.QUALITY_TYPE_STREAMING:
						featureMngr.GetProperty("WMVProfileDefault", ref sDefault);
						if (sDefault == sGuid)
						{
							bResult = true;
							sDefaultOut = "(WMV Default)";
						}
						featureMngr.GetProperty("StreamingProfileDefault", ref sDefault);
						if (sDefault == sGuid)
						{
							bResult = true;
							sDefaultOut += "(Streaming Default)";
						}
						featureMngr.GetProperty("TranscodeProfileDefaultWMV", ref sDefault);
						if (sDefault == sGuid)
						{
							bResult = true;
							sDefaultOut += "(WMV ShowSqueeze Default)";
						}

						break;

					case WebAdminHelper.QUALITY_TYPE_DIVX:
						featureMngr.GetProperty("TranscodeProfileDefaultDIVX", ref sDefault);
						if (sDefault == sGuid)
						{
							bResult = true;
							sDefaultOut = "(DivX® ShowSqueeze Default)";
						}
						break;
				}
			}
			catch
			{
				sDefaultOut = String.Empty;
				bResult = false;
			}
			return bResult;
		}
		#endregion

		/// <summary>
		///		Gets the start and end time of the recording.
		/// </summary>
		/// <param name="recording">recording we are assessing</param>
		/// <param name="StartTime">Set to the target start time of the recording</param>
		/// <param name="EndTime">Set to the start time plus the target duration in whole minutes</param>
		public static void GetRecordingBeginEndTime( PVSSchedulerLib.SSRecording recording, ref System.DateTime StartTime, ref System.DateTime EndTime)
		{
			string buffer = null;

			try
			{
				recording.GetProperty( "TargetStart", ref buffer );
				// TargetStart is a Windows FILETIME value converted to local time; TargetDuration
				// is in 100 ns ticks.
				StartTime = DateTime.FromFileTime( Convert.ToInt64( buffer));

				recording.GetProperty("TargetDuration", ref buffer);
				// Example: 18,000,000,000 ticks give 1,800 s and then 30 minutes; partial minutes
				// are dropped. If the duration read fails, StartTime is already set and EndTime
				// keeps the value passed in.
				System.Int64 seconds = Convert.ToInt64(buffer)/10000000;
				System.Int64 minutes = seconds / 60;
				EndTime = StartTime.AddMinutes((int)minutes);
			}
			catch
			{
				//minor error.. not critical.  Start times will not be displayed, but pages will still function.
			}
		}



		/// <summary>
		///		Gets the registration status of this copy of the product
		/// </summary>
		/// <param name="licenseMode">set to the current license mode, Trial if it cannot be read</param>
		public static void getRegistrationStatus( out LicenseMode licenseMode)
		{
			string buffer = null;
			try
			{
				PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				featureMgr.GetFeature( "Status", ref buffer);
				// Enum.Parse accepts a case-sensitive LicenseMode member name or a number;
				// anything else, including null, ends in the catch as Trial.
				licenseMode = (LicenseMode)Enum.Parse(typeof(LicenseMode), buffer);
			}
			catch
			{
				licenseMode = LicenseMode.Trial;
			}
		}

		public enum LicenseMode
		{

			NewInstall,
			Trial,
			PostTrial,
			Paid,
			InvalidKey
		}

		// ReadUserUpgradeStatus
		public static bool IsShowUpgrade()
		{
			int bShowUpgrade = 0;
			try
			{
				PVSConfigServiceLib.IPVSFeatureManager featureMgr = new PVSConfigServiceLib.PVSConfigSingletonClass();
				featureMgr.GetFeatureAsBOOL("ShowUpgrade", ref bShowUpgrade);

				// Any nonzero flag gives true, and a feature-manager failure also gives true.
				return Convert.ToBoolean(bShowUpgrade);
			}
			catch ( Exception)
			{
				return true;
			}
		}
		public static bool UsingHardwareEncoder()
		{
			string sDevices = null;
			uint uiNumDevices;
			bool bUsingHardwareEncoder;
			PVSConfigServiceLib.IPVSConfig _pvsConfig;
			PVSCOMBaseLib.SSPropsCollection props;
			PVSDXBaseLib.PVSDXUtil dxUtil;
			PVSRecordingEngineLib.IPVSRecordingEngine engine;
			uint i;
			string sFriendlyName;
			string sVideoDevice;
			string sHardwareEncoder;
			SSProps device;
			
			PVSRecordingEngineLib.IPVSCardBuilder cardBuilder = null;

			// The loop stops at the first device that reports a hardware encoder. An exception is
			// caught as false for the whole check; it can only be thrown before any match, because
			// a match ends the loop.
			try
			{
				_pvsConfig = new PVSConfigServiceLib.PVSConfigSingletonClass();
				dxUtil = new PVSDXUtilClass();
				engine = new PVSRecordingEngineLib.PVSBaseEngineClass();
				_pvsConfig.GetDevices( ref sDevices);
				props = new SSPropsCollectionClass();
		props.Deserialize( sDevices);
		props.GetCount( out uiNumDevices);

				bUsingHardwareEncoder = false;
				for( i = 0; i < uiNumDevices; i++)
				{
					props.ItemByIndex( i, out device);

					PVSRecordingEngineLib.CAPTURECARD_TYPE capCardType = PVSRecordingEngineLib.CAPTURECARD_TYPE.CAPTURECARD_TYPE_NULL;
					// sFriendlyName first holds the numeric card-type string, and an empty value
					// leaves the type as CAPTURECARD_TYPE_NULL. The same variable later receives
					// the device's friendly name.
					device.GetProperty("CaptureCardType", out sFriendlyName);
					if (sFriendlyName != null && sFriendlyName != "")
					{
						capCardType = (PVSRecordingEngineLib.CAPTURECARD_TYPE)Convert.ToInt32(sFriendlyName);
					}
					// Devices of this type never count. TELLYMASTER_600 counts without a card
					// builder being created.
					if (capCardType != PVSRecordingEngineLib.CAPTURECARD_TYPE.CAPTURECARD_TYPE_PVR350_PCI) // pvr350
					{
						if (capCardType == PVSRecordingEngineLib.CAPTURECARD_TYPE.CAPTURECARD_TYPE_TELLYMASTER_600) // tellymaster 600
						{
							bUsingHardwareEncoder = true;
							break;
						}

						// Every other card type gets a card builder built from its friendly name
						// and device name, and it counts only if the builder's "HardwareEncoder"
						// property equals "TRUE" exactly.
						device.GetProperty( "VideoDeviceName", out sVideoDevice);

						// This fixed category GUID is passed with the device's display name to
						// look up the friendly name the card builder needs.
						System.Guid categorytype = new Guid("860BB310-5D01-11d0-BD3B-00A0C911CE86");

						dxUtil.GetFriendlyNameFromCategoryAndDisplayName(
							ref categorytype,
							sVideoDevice,
							out sFriendlyName );

						engine.CreateCardBuilder( sFriendlyName,
							sVideoDevice,
							capCardType,
							Convert.ToInt32(false),
							ref cardBuilder );

						cardBuilder.GetProperty( "HardwareEncoder", out sHardwareEncoder );
						if(sHardwareEncoder == "TRUE")
						{
							bUsingHardwareEncoder = true;
							break;
						}
					}
				}
				return bUsingHardwareEncoder;
			}
			catch( Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Gets the FolderID for the show based on its location in the library
		/// ie, folderID for c:\media\shows\show.mpg would be "c:\media\shows".
		/// </summary>
		/// <param name="show"></param>
		/// <returns></returns>
		public static string GetFolderID(PVSMedia show, LibraryFolder[] folders)
		{	
			// Walks up from the show's lower-cased path and returns the first ancestor that equals
			// a library folder's lower-cased FullName. Example: c:\media\shows\show.mpg tries
			// "c:\media\shows", then "c:\media", then "c:\". Past the root, Path.GetDirectoryName
			// returns null, the loop ends and null is returned.
			string folderID = "";
			try
			{
				//Process The Show's path
				folderID = show.FullName;
				folderID = folderID.ToLower();

				do
				{
					folderID = Path.GetDirectoryName(folderID);
					if(folderID == null)
					{
						break;
					}

					foreach (LibraryFolder folder in folders)
					{
						if(folder.FullName.ToLower() == folderID)
						{
							//It's a folder in our library
							return folderID;
						}
					}
				} while (true);
				
			}
			catch { }
			// On an exception, whatever folderID held at that moment is returned, lower-cased if
			// the conversion had already run.
			return folderID;
		}

		/// <summary>
		/// Creates a url to use for a playlist.
		/// </summary>
		/// <returns></returns>
		public static string GetASXFile(PVSMedia show, string folderID, string sHost)
		{
			string sASX = string.Empty;
			string streamPort = null;
			string forceTCP = null;

			try
			{
				PVSConfigSingletonClass featureMngr = new PVSConfigSingletonClass();
				featureMngr.GetProperty("FileStreamingPort", ref streamPort);
				featureMngr.GetProperty("ForceTCP", ref forceTCP);

				// A ForceTCP value of "1" selects the mmst scheme; anything else selects mms.
				sASX += (forceTCP == "1" ? "mmst" : "mms");

				// Drops any port from the request host so the streaming port can take its place;
				// for example, "server:80" becomes "server".
				if (sHost.IndexOf(':') != -1) //Take out port
					sHost = sHost.Substring(0, sHost.IndexOf(':'));

				sASX += "://" + sHost + ":" + streamPort + "/" + folderID + "\\" + show.Name;

			}
			catch { /* I'm not worried here */ }
			return sASX;
		}

		
	}

	#region Web Admin Image Headers
	/// <summary>
	/// Relative image paths that pages pass to the base page's OnInit to choose their header image.
	/// </summary>
	public class WebAdminImageHeaders
	{
		public static string ConfigureImageHeader = "images\\xpimages\\header_configure.gif";
		public static string GuideImageHeader = "images\\xpimages\\header_guide.gif";
		public static string HomeImageHeader = "images\\xpimages\\header_home.gif";
		public static string NetworkImageHeader = "images\\xpimages\\header_network.gif";
		public static string RecordImageHeader = "images\\xpimages\\header_record.gif";
		public static string RegisteredImageHeader = "images\\xpimages\\header_ralnoVia_small.jpg";
		public static string SecurityImageHeader = "images\\xpimages\\header_security.gif";
		public static string TransferImageHeader = "images\\xpimages\\header_transfer.gif";
		public static string TrialImageHeader = "images\\xpimages\\header_ralnoVia_small_trial.jpg";
		public static string WatchImageHeader = "images\\xpimages\\header_watch.gif";
	}
	#endregion

	#region Web Admin Links
	/// <summary>
	/// Relative page names for the main admin sections.
	/// </summary>
	public class WebAdminLinks
	{
		public static string Home = "Default.aspx";
		public static string Library = "Library.aspx";
		public static string ProgramGuide = "ProgramGuide.aspx";
		public static string SetupRecordings = "SetupRecordings.aspx";
		public static string ShowSqueeze = "ShowSqueeze.aspx";
		public static string Settings = "Settings.aspx";
		public static string RegisterKey = "RegisterKey.aspx";

	}
	#endregion


	public enum	CSIDL
	{
		CSIDL_COMMON_STARTUP = 0x18
	}

}
