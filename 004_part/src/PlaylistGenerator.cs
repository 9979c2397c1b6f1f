/*
 * Detects commercial breaks in a recording from per-frame audio loudness and video brightness
 * measurements stored as XML, treating every time as TimeSpan ticks (10,000,000 per second).
 * Unlock must succeed first. Calibrate then fits the silence and black thresholds and records the
 * recording length. Analyze turns the raw frame files into reduced analysis files and collects
 * logo timestamps, and Detect reads those analysis files back into shared lists of silent frames,
 * silent regions, black regions and scene changes. Detect pairs borders lying about 15, 30 or 60
 * seconds apart into scored candidate spans, groups the strongest into breaks, splits, prunes and
 * extends them, and writes a cutlist. The shared lists are only ever appended to, so a second run
 * on the same object also sees the first run's data.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Xml;

namespace RalnoVia
{
	/// <summary>
	/// The fixed GUID and ClassInterfaceType.None mean COM clients reach this class only through
	/// the IPlaylistGenerator interface, not through a generated class interface.
	/// </summary>
	[System.Runtime.InteropServices.GuidAttribute("B0333260-556D-4fd0-9927-22D205E1A30E")]
	[System.Runtime.InteropServices.ClassInterfaceAttribute(ClassInterfaceType.None)]
	public class PlaylistGenerator: IPlaylistGenerator
	{
		/// <summary>
		/// A time span in ticks covering a run of qualifying frames whose gaps never exceed
		/// qwMaximumBlackFrameLength; the same shape is reused for dark, bright, silent and black
		/// runs.
		/// </summary>
		private class BlackRegion
		{
			public	long	qwStart;
			public	long	qwEnd;
			public	long	qwScore;
			public	long	qwStrength;

			public BlackRegion()
			{
				qwStart		= 0;
				qwEnd		= 0;
				qwScore		= 0;
				qwStrength	= 0;
			}
		};

		/// <summary>
		/// One frame marked as a scene change in the video analysis, kept in file order so scans
		/// can stop at the first entry past a span.
		/// </summary>
		private class SceneChange
		{
			public	long	qwTime;

			public SceneChange()
			{
				qwTime		= 0;
			}
		};

		private class CommercialBreak
		{
			public	long	qwStart;
			public	long	qwEnd;
			public	long	qwScore;

			public CommercialBreak()
			{
				qwStart		= 0;
				qwEnd		= 0;
				qwScore		= 0;
			}
		};

		/// <summary>
		/// A group of candidate instances treated as one break; qwStart and qwEnd are meant to
		/// enclose every instance and are refreshed by CalculateBoundaries after the list changes.
		/// </summary>
		private class CommercialBreak2: IComparable
		{
			public	long		qwStart;
			public	long		qwEnd;
			public	double		dUtilizationRatio;
			public	ArrayList	aInstances;

			public CommercialBreak2()
			{
				qwStart				= 0;
				qwEnd				= 0;
				dUtilizationRatio	= 0;
				aInstances			= new ArrayList();
			}

			/// <summary>
			/// Orders by descending utilization ratio, so ArrayList.Sort puts the best-filled break
			/// first; RemoveOutliers relies on that when resolving neighbours.
			/// </summary>
			public int CompareTo(Object obj)
			{
				CommercialBreak2	other;

				other				= (CommercialBreak2) obj;

				if (other.dUtilizationRatio == this.dUtilizationRatio)
					return 0;

				if (other.dUtilizationRatio < this.dUtilizationRatio)
					return -1;

				return 1;					
			}

			/// <summary>
			/// Takes the earliest StartTimeBegin and the latest EndTimeEnd over all instances. With
			/// no instances the bounds stay at long.MaxValue and long.MinValue, so callers drop
			/// empty breaks rather than use them.
			/// </summary>
			public void CalculateBoundaries()
			{
				qwStart		= long.MaxValue;
				qwEnd		= long.MinValue;

				foreach (CommercialInstance	ci in aInstances)
				{
					if (qwStart > ci.StartTimeBegin)
						qwStart = ci.StartTimeBegin;
					
					if (qwEnd < ci.EndTimeEnd)
						qwEnd	= ci.EndTimeEnd;
				}
			}
		};

		/// <summary>
		/// Records how a border was confirmed: a black region, a scene change, or a neighbouring
		/// instance that scored above 50.
		/// </summary>
		private enum BorderType
		{
			Region				= 0,
			SceneChange			= 1,
			HighConfidenceInstance	= 2,
			Unknown				= 3,
		};

		/// <summary>
		/// A candidate span between two borders, each border itself a range: the start border runs
		/// from StartTimeBegin to StartTimeEnd, the end border from EndTimeBegin to EndTimeEnd.
		/// </summary>
		private class CommercialInstance: IComparable
		{
			public  long		StartTimeBegin;
			private string		sStartBegin;
			public  long		StartTimeEnd;
			private string		sStartEnd;
			public	BorderType	StartType;
			public  bool		StartSilence;

			public  long		EndTimeBegin;
			private string		sEndBegin;
			public  long		EndTimeEnd;
			private string		sEndEnd;
			public	BorderType	EndType;
			public  bool		EndSilence;

			public  long		SceneChangeRate;
			public  bool		AlignedAudio;
			public	long		LogoDetections;
			public	double		LogoRate;
			public  long		Score;

			public CommercialInstance()
			{
				StartType			= BorderType.Unknown;
				StartTimeBegin		= 0;
				StartTimeEnd		= 0;
				StartSilence		= false;
				EndType				= BorderType.Unknown;
				EndTimeBegin		= 0;
				EndTimeEnd			= 0;
				EndSilence			= false;

				SceneChangeRate		= 0;
				AlignedAudio		= false;

				Score				= 0;
				LogoDetections		= 0;
				LogoRate			= 0;
			}

			/// <summary>
			/// Fills the private string fields with TimeSpan text for the four border times, giving
			/// a readable form of the tick values; the strings do not follow later changes to the
			/// times unless this is called again.
			/// </summary>
			public void CalculateTimeSpan()
			{
				TimeSpan	ts			= new TimeSpan(StartTimeBegin);
				sStartBegin				= ts.ToString();
				ts						= new TimeSpan(StartTimeEnd);
				sStartEnd				= ts.ToString();

				ts						= new TimeSpan(EndTimeBegin);
				sEndBegin				= ts.ToString();
				ts						= new TimeSpan(EndTimeEnd);
				sEndEnd					= ts.ToString();
			}

			/// <summary>
			/// Orders by descending Score, so ArrayList.Sort puts the highest-scoring instance
			/// first; GenerateBreaks and the last phase of CombineInstances depend on this order.
			/// </summary>
			public int CompareTo(Object obj)
			{
				CommercialInstance	other;

				other				= (CommercialInstance) obj;

				if (other.Score == this.Score)
					return 0;

				if (other.Score < this.Score)
					return -1;

				return 1;					
			}
		};

		/// <summary>
		/// Orders instances by ascending StartTimeBegin, giving the time order used for the list
		/// DetectInstances returns.
		/// </summary>
		private class CommercialInstanceTimeComparer: IComparer
		{
			int	IComparer.Compare(object x, object y)
			{
				CommercialInstance	first;
				CommercialInstance	second;

				first	= (CommercialInstance) x;
				second	= (CommercialInstance) y;

				if (first.StartTimeBegin < second.StartTimeBegin)
					return -1;

				if (first.StartTimeBegin == second.StartTimeBegin)
					return 0;

				return 1;					
			}
		};


		/// <summary>
		/// Orders breaks by ascending qwStart, the order ExpandBreaks and the final cutlist rely
		/// on.
		/// </summary>
		private class CommercialBreakTimeComparer: IComparer
		{
			int	IComparer.Compare(object x, object y)
			{
				CommercialBreak2	first;
				CommercialBreak2	second;

				first	= (CommercialBreak2) x;
				second	= (CommercialBreak2) y;

				if (first.qwStart <second.qwStart)
					return -1;

				if (first.qwStart == second.qwStart)
					return 0;

				return 1;					
			}
		};

		/// <summary>
		/// A timestamp and level pair; CompareTo sorts by descending level, which is the order
		/// CalculateAverage trims against.
		/// </summary>
		private struct FrameStats: IComparable
		{
			public	long	qwTimestamp;
			public	double	dLevel;

			public int CompareTo(Object obj)
			{
				FrameStats	other;

				other				= (FrameStats) obj;

				if (other.dLevel == this.dLevel)
					return 0;

				if (other.dLevel < this.dLevel)
					return -1;

				return 1;					
			}
		}

		/// <summary>
		/// Orders frames by timestamp so BinarySearch in CorrelateAVStats can find the first frame
		/// at or after a given time; the searched list must already be in timestamp order.
		/// </summary>
		private class FrameStatsTimeComparer: IComparer
		{
			int	IComparer.Compare(object x, object y)
			{
				FrameStats	first;
				FrameStats	second;

				first	= (FrameStats) x;
				second	= (FrameStats) y;

				if (first.qwTimestamp < second.qwTimestamp)
					return -1;

				if (first.qwTimestamp == second.qwTimestamp)
					return 0;

				return 1;					
			}
		};

		/// <summary>
		/// A node of an instance tree: one instance plus child nodes for instances that do not
		/// overlap its interior.
		/// </summary>
		private class TreeNode
		{
			public CommercialInstance	ci;
			public ArrayList			aLeaves;

			public TreeNode()
			{
				ci		= null;
				aLeaves	= new ArrayList();
			}
		}

		/// <summary>
		/// Largest gap, in ticks (about 83 ms), allowed between two qualifying frames of the same
		/// region; a larger gap closes the region and starts a new one.
		/// </summary>
		private const long	qwMaximumBlackFrameLength	= 834167;
		/// <summary>
		/// Values stored in BlackRegion.qwStrength: short black runs are low, runs longer than
		/// 2,500,000 ticks are high.
		/// </summary>
		private const long	StrengthLow					= 0;
		private const long	StrengthHigh				= 1;

		/// <summary>
		/// Black regions from the video analysis, in file order; scans that stop at the first
		/// region past a window depend on that order.
		/// </summary>
		private	ArrayList	aRegions;
		private ArrayList	aAlignedFades;
		/// <summary>
		/// Scene changes from the video analysis, in file order.
		/// </summary>
		private ArrayList	aSceneChanges;
		/// <summary>
		/// Timestamps (boxed longs) of every silent frame from the audio analysis; GatherStats
		/// stops at the first one past a span, so they must be ascending.
		/// </summary>
		private	ArrayList	aSilentFrames;
		/// <summary>
		/// Silent runs built from the same frames, using the same gap rule as the black regions.
		/// </summary>
		private ArrayList	aSilentRegions;
		/// <summary>
		/// Timestamps of frames with a positive logo attribute, filled only by Analyze.
		/// </summary>
		private	ArrayList	aLogoFrames;
		private	ArrayList   aStrongBoundaries;
		/// <summary>
		/// Timestamp of the last audio frame seen by Calibrate, used by GroupInstances as the
		/// recording length; it stays 0 if Calibrate was never called.
		/// </summary>
		private	long		qwDuration;

		/// <summary>
		/// RMS at or below dSilenceThreshold counts as silent, level at or below
		/// dBlackLevelThreshold as black, and more than dLogoRateThreshold logo frames per 15
		/// seconds rejects an instance.
		/// </summary>
		public	double		dSilenceThreshold = 1200;
		public	double		dBlackLevelThreshold = 50;
		public	double		dLogoRateThreshold	= 1.2;

		/// <summary>
		/// Break limits in ticks: 100 s minimum, 330 s maximum before splitting, and a 165 s zone
		/// around a break in which weaker breaks are dropped.
		/// </summary>
		public	long		qwMinimumBreakLength = 1000000000;
		public  long		qwMaximumBreakLength = 3300000000;
		public  long		qwDeadZone			 = 1650000000;

		/// <summary>
		/// Half a second of slack allowed around every border comparison.
		/// </summary>
		private long		qwInstanceTolerance = 5000000;

		/// <summary>
		/// Set only by a successful Unlock; Calibrate throws and Analyze and Detect return early
		/// while it is false.
		/// </summary>
		private bool		Unlocked;

		public PlaylistGenerator()
		{
			aRegions		= new ArrayList();
			aAlignedFades	= new ArrayList();
			aSceneChanges	= new ArrayList();
			aSilentFrames	= new ArrayList();
			aSilentRegions	= new ArrayList();
			aLogoFrames		= new ArrayList();
			aStrongBoundaries	= new ArrayList();

			qwDuration		= 0;

			dSilenceThreshold	= 1200;
			dBlackLevelThreshold = 50;
			dLogoRateThreshold	= 1.2;

			qwMinimumBreakLength = 1000000000;
			qwMaximumBreakLength = 3300000000;
			qwDeadZone			 = 1650000000;

			qwInstanceTolerance = 5000000;

			Unlocked		= false;
		}

		/// <summary>
		/// Compares the key to a fixed string; a mismatch clears the flag before throwing, so an
		/// earlier successful unlock is revoked.
		/// </summary>
		public void Unlock(string sKey)
		{
			if (sKey != "UNLOCK-KEY-PLACEHOLDER")
			{
				Unlocked	= false;
				throw new System.Exception("Invalid key");
			}

			Unlocked	= true;
		}

		/// <summary>
		/// Fits the silence and black thresholds to the given raw frame files and records the
		/// recording length in qwDuration. It must run after Unlock and before Analyze, whose
		/// output depends on the thresholds.
		/// </summary>
		public void Calibrate(string sAudio, string sVideo)
		{
			if (!Unlocked)
			{
				System.Diagnostics.Trace.WriteLine("An unauthorized call was made to PlaylistGenerator::Calibrate.");
				throw (new System.Exception());
			}

			ArrayList			aSilentFrames;
			ArrayList			aBlackFrames;
			XmlTextReader		xml;
			double				dMinLevel				= double.MaxValue;
			double				dMaxLevel				= double.MinValue;
			FrameStats			fs;
			double				dMinBlackLevel			= double.MaxValue;


			// These locals hide the fields of the same names, so the calibration frames never
			// reach the lists Detect uses.
			aSilentFrames				= new ArrayList();
			aBlackFrames				= new ArrayList();
			// Wide starting thresholds used only to pick the frames that feed the statistics
			// below.
			dSilenceThreshold			= 1200.0;
			dBlackLevelThreshold		= 75;
			xml							= new XmlTextReader(sAudio);

			while (xml.Read())
			{
				if (xml.Name != "frame")
					continue;

				fs.qwTimestamp			= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));
				fs.dLevel				= XmlConvert.ToDouble(xml.GetAttribute("RMS"));

				// Overwritten on every frame, so it ends as the last audio frame's timestamp.
				qwDuration				= fs.qwTimestamp;

				if (fs.dLevel <= dSilenceThreshold)
				{
					aSilentFrames.Add(fs);
				}

				if (dMinLevel > fs.dLevel)
					dMinLevel			= fs.dLevel;
				if (dMaxLevel < fs.dLevel)
					dMaxLevel			= fs.dLevel;
			}
			xml.Close();

			xml							= new XmlTextReader(sVideo);

			while (xml.Read())
			{
				if (xml.Name != "frame")
					continue;

				fs							= new FrameStats();
				fs.qwTimestamp				= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));
				fs.dLevel					= XmlConvert.ToDouble(xml.GetAttribute("level"));

				if (fs.dLevel < dBlackLevelThreshold)
				{
					aBlackFrames.Add(fs);
				}

				if (dMinBlackLevel > fs.dLevel)
					dMinBlackLevel			= fs.dLevel;
			}
			xml.Close();
			
			
			// Each file must yield at least one qualifying frame; otherwise there is nothing to
			// fit and calibration fails with a bare exception.
			if ( (aSilentFrames.Count == 0) || (aBlackFrames.Count == 0) )
				throw new System.Exception();

			// Keeps only the silent and black frames that fall close together, so the statistics
			// describe the quiet dark moments between segments.
			CorrelateAVStats(aSilentFrames, aBlackFrames);
			
			double				dAverageSilence;
			double				dStdDev;
			double				dAverageBlack;
			double				dStdDevBlack;
			
			// If correlation emptied the list, CalculateAverage calls RemoveRange(-1, 0), which
			// throws, and these fixed fallback values are used instead.
			try
			{
				dAverageSilence		= CalculateAverage(aSilentFrames);
				dStdDev				= CalculateStdDev(aSilentFrames, dAverageSilence);
			}
			catch
			{
				dAverageSilence		= 1200;
				dStdDev				= 75;
			}

			try
			{
				dAverageBlack		= CalculateAverage(aBlackFrames);
				dStdDevBlack		= CalculateStdDev(aBlackFrames, dAverageBlack);
			}
			catch
			{
				dAverageBlack		= 50;
				dStdDevBlack		= 10;
			}

			// Each threshold is the trimmed mean plus a margin: for example, a silence mean of 800
			// and deviation of 100 give 800 + 3·100 = 1100. The black threshold uses two
			// deviations and is never set below 50.
			dSilenceThreshold		= dAverageSilence + 3*dStdDev;
			dBlackLevelThreshold	= dAverageBlack + 2*dStdDevBlack;

			if (dBlackLevelThreshold < 50)
				dBlackLevelThreshold = 50;
		}

		/// <summary>
		/// Prunes both lists in place, black first. A black frame is kept when the next silent
		/// frame comes strictly later but less than 400,000 ticks after it, or when no silent frame
		/// follows it at all; an exact timestamp match or a later gap is removed. Silent frames are
		/// then tested the same way against the already pruned black list.
		/// </summary>
		private void CorrelateAVStats(ArrayList aSilentFrames, ArrayList aBlackFrames)
		{
			ArrayList		aToRemove			= new ArrayList();
			int				i;
			FrameStats		fs2;

			foreach (FrameStats fs in aBlackFrames)
			{
				i				= aSilentFrames.BinarySearch(fs, new FrameStatsTimeComparer());
				// BinarySearch returns the complement of the count when every silent frame is
				// earlier, so frames after the last silent frame are kept.
				if (i == ~aSilentFrames.Count)
					continue;
					
				if (i >= 0)
				{
					aToRemove.Add(fs);
				}
				else
				{
					// For a negative result, the complement is the index of the first silent frame
					// later than this one. Example: a black frame at 1,000,000 with the next
					// silent frame at 1,300,000 is kept, and with it at 1,500,000 it is removed.
					fs2			= (FrameStats) aSilentFrames[~i];
					if (fs2.qwTimestamp >= (fs.qwTimestamp + 400000))
					{
						aToRemove.Add(fs);
					}
				}
			}

			// Removal is deferred to a second pass because changing an ArrayList while a foreach
			// walks it throws.
			foreach (FrameStats fs in aToRemove)
			{
				aBlackFrames.Remove(fs);
			}

			aToRemove.Clear();

			foreach (FrameStats fs in aSilentFrames)
			{
				i			= aBlackFrames.BinarySearch(fs, new FrameStatsTimeComparer());
				if (i == ~aBlackFrames.Count)
					continue;

				if (i >= 0)
				{
					aToRemove.Add(fs);
				}
				else
				{
					fs2		= (FrameStats) aBlackFrames[~i];
					if (fs2.qwTimestamp >= (fs.qwTimestamp + 400000))
					{
						aToRemove.Add(fs);
					}
				}

			}
			foreach (FrameStats fs in aToRemove)
			{
				aSilentFrames.Remove(fs);
			}

		}

		/// <summary>
		/// Returns a trimmed mean and leaves the caller's list sorted by descending level and
		/// trimmed, which CalculateStdDev then reuses. With i = Count/4, the first RemoveRange
		/// removes the i entries just before the last one, so the single lowest level survives.
		/// Example: for 8 frames, i = 2, indices 5 and 6 go, then 0 and 1, leaving the frames at
		/// sorted positions 2, 3, 4 and 7.
		/// </summary>
		private double CalculateAverage(ArrayList aFrames)
		{
			int			i;
			double		dSum;
			double		dAvg;


			i			= aFrames.Count/4;

			aFrames.Sort();

			aFrames.RemoveRange(aFrames.Count-i-1, i);
			aFrames.RemoveRange(0, i);

			dSum		= 0.0;

			foreach (FrameStats f in aFrames)
			{
				dSum += f.dLevel;
			}

			dAvg		= dSum/aFrames.Count;

			return dAvg;
		}


		/// <summary>
		/// Sample standard deviation over the trimmed frames, dividing the squared deviations by
		/// Count − 1.
		/// </summary>
		private double CalculateStdDev(ArrayList aFrames, double dAverage)
		{
			double		dVariance			= 0;
			double		dTemp;

			foreach (FrameStats f in aFrames)
			{
				dTemp					= (f.dLevel - dAverage) * (f.dLevel - dAverage);
				dVariance				+= dTemp;
			}

			dVariance					/= aFrames.Count-1;

			double		dStdDev;

			dStdDev						= System.Math.Sqrt(dVariance);

			return dStdDev;
		}

		/// <summary>
		/// Reads the raw audio and video frame files and writes reduced analysis files in UTF-16:
		/// only silent audio frames, and only video frames that are black or scene changes. As a
		/// side effect it appends logo frames to aLogoFrames. It uses the current thresholds, so
		/// calling Calibrate first changes the output.
		/// </summary>
		public	void Analyze(string sAudio, string sVideo, string sAudioAnalysis, string sVideoAnalysis)
		{
			try
			{
				if (!Unlocked)
				{
					System.Diagnostics.Trace.WriteLine("An unauthorized call was made to PlaylistGenerator::Analyze.");
					// Unlike Calibrate, a locked object logs and returns here without writing
					// anything.
					return;
				}

				XmlTextReader	xml;
				XmlTextWriter	xmlw;
				long			qwTimestamp;
				double			dRMS;
				double			dLevel;
				int				scene_change;
				int				logo;



				xml					= new XmlTextReader(sAudio);

				xmlw				= new XmlTextWriter(sAudioAnalysis, System.Text.Encoding.Unicode);
				xmlw.Formatting		= Formatting.Indented;
				xmlw.Indentation	= 4;
				xmlw.WriteStartElement("AudioAnalysis");
				while (xml.Read())
				{
					if (xml.Name != "frame")
						continue;

					// A bad audio frame is logged and skipped, while a parse error in the video
					// loop reaches the outer handler and stops the whole analysis.
					try
					{
						qwTimestamp		= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));
						// The RMS is parsed as a single-precision value before being compared as a
						// double.
						dRMS			= XmlConvert.ToSingle(xml.GetAttribute("RMS"));
						

						if (dRMS <= dSilenceThreshold)
						{
							xmlw.WriteStartElement("frame");
							xmlw.WriteAttributeString("timestamp", qwTimestamp.ToString());
							xmlw.WriteAttributeString("silent", "1");
							xmlw.WriteEndElement();
						}
					}
					catch (System.Exception e)
					{
						System.Diagnostics.Trace.WriteLine(e.Message);
					}
				}
				xmlw.WriteEndElement();
				xmlw.Close();
				xml.Close();

				xml					= new XmlTextReader(sVideo);

				xmlw				= new XmlTextWriter(sVideoAnalysis, System.Text.Encoding.Unicode);
				xmlw.Formatting		= Formatting.Indented;
				xmlw.Indentation	= 4;
				xmlw.WriteStartElement("VideoAnalysis");
				while (xml.Read())
				{
					if (xml.Name != "frame")
						continue;

					qwTimestamp		= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));
					dLevel			= XmlConvert.ToDouble(xml.GetAttribute("level"));
					scene_change	= XmlConvert.ToInt32(xml.GetAttribute("scene_change"));
					// Logo is optional; a frame without the attribute simply adds no logo
					// timestamp.
					if (xml.MoveToAttribute("logo"))
					{
						logo		= XmlConvert.ToInt32(xml.GetAttribute("logo"));

						if (logo > 0)
						{
							aLogoFrames.Add(qwTimestamp);
						}
					}

					// Scene-change frames are written even when bright, with black set to 0, so
					// LoadVideoAnalysis can tell the two kinds apart.
					if ( (dLevel <= dBlackLevelThreshold) || (scene_change == 1) )
					{
						xmlw.WriteStartElement("frame");
						xmlw.WriteAttributeString("timestamp", qwTimestamp.ToString());
						if (dLevel <= dBlackLevelThreshold)
							xmlw.WriteAttributeString("black", "1");
						else
							xmlw.WriteAttributeString("black", "0");
						xmlw.WriteAttributeString("scene_change", scene_change.ToString());
						xmlw.WriteEndElement();
					}
				}
				xmlw.WriteEndElement();

				xmlw.Close();
				xml.Close();

				ArrayList	aDarkRegions;
				ArrayList	aBrightRegions;
				// The raw video file is read twice more to build dark runs (level up to 120) and
				// bright runs (level at least 200) for fade matching.
				aDarkRegions		= GenerateDarkRegions(sVideo);
				aBrightRegions		= GenerateBrightRegions(sVideo);

				ScanForAlignedFades(aDarkRegions, aBrightRegions);
			}

			catch (System.Exception e)
			{
				// The failure is logged with its stack trace, then rethrown to the caller.
				System.Diagnostics.Trace.WriteLine("PlaylistGenerator::Analyze failed. " + e.Message + e.StackTrace);
				throw e;
			}
		}





		/// <summary>
		/// Groups frames with level at most 120 into runs, using the same gap rule as the black
		/// regions. A run is stored only when a later qualifying frame arrives after a gap larger
		/// than qwMaximumBlackFrameLength, so the run still open at the end of the file is not
		/// stored. Example: dark frames at 0, 400,000, 800,000 and 5,000,000 give the stored run
		/// 0–800,000, with a new run opened at 5,000,000.
		/// </summary>
		private ArrayList	GenerateDarkRegions(string sVideo)
		{
			XmlTextReader	xml;
			ArrayList		aDarkRegions;

			const	double	dMaximumFadeLevel		= 120;

			long	qwTimestamp		= 0;
			long	qwLast			= 0;
			long	qwFirst			= 0;
			double	dLevel;
			bool	bDetected		= false;

			xml						= new XmlTextReader(sVideo);
			aDarkRegions			= new ArrayList();
			while (xml.Read())
			{
				if (xml.Name != "frame")
					continue;

				qwTimestamp			= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));
				dLevel				= XmlConvert.ToDouble(xml.GetAttribute("level"));

				if (dLevel > dMaximumFadeLevel)
					continue;

				if (!bDetected)
				{
					qwFirst			= qwTimestamp;
					qwLast			= qwTimestamp;
					bDetected		= true;
				}

				if ( (qwTimestamp-qwLast) > qwMaximumBlackFrameLength)
				{
					BlackRegion	br	= new BlackRegion();
					br.qwStart		= qwFirst;
					br.qwEnd		= qwLast;
					aDarkRegions.Add(br);
					qwFirst			= qwTimestamp;
				}

				qwLast				= qwTimestamp;
			}

			xml.Close();

			return aDarkRegions;
		}



		/// <summary>
		/// Same grouping as GenerateDarkRegions, but for frames with level at least 200; frames at
		/// exactly 200 count as bright.
		/// </summary>
		private ArrayList	GenerateBrightRegions(string sVideo)
		{
			XmlTextReader	xml;
			ArrayList		aBrightRegions;

			const	double	dMaximumFadeLevel		= 200;

			long	qwTimestamp		= 0;
			long	qwLast			= 0;
			long	qwFirst			= 0;
			double	dLevel;
			bool	bDetected		= false;

			xml						= new XmlTextReader(sVideo);
			aBrightRegions			= new ArrayList();
			while (xml.Read())
			{
				if (xml.Name != "frame")
					continue;

				qwTimestamp			= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));
				dLevel				= XmlConvert.ToDouble(xml.GetAttribute("level"));

				if (dLevel < dMaximumFadeLevel)
					continue;

				if (!bDetected)
				{
					qwFirst			= qwTimestamp;
					qwLast			= qwTimestamp;
					bDetected		= true;
				}

				if ( (qwTimestamp-qwLast) > qwMaximumBlackFrameLength)
				{
					BlackRegion	br	= new BlackRegion();
					br.qwStart		= qwFirst;
					br.qwEnd		= qwLast;
					aBrightRegions.Add(br);
					qwFirst			= qwTimestamp;
				}

				qwLast				= qwTimestamp;
			}

			xml.Close();

			return aBrightRegions;
		}



		/// <summary>
		/// Builds a fade-bounded candidate for each dark run. It first finds the first dark run
		/// that overlaps a window 15, 30 or 60 seconds later, allowing half a second of slack. It
		/// then requires a bright run that starts within half a second after the first dark run
		/// ends and ends within half a second before the second one starts. Both borders are left
		/// Unknown.
		/// </summary>
		private ArrayList	ScanForAlignedFades(ArrayList aDarkRegions, ArrayList aBrightRegions)
		{
			ArrayList		aFadeCandidates;

			aFadeCandidates			= new ArrayList();
			long			qwLow1;
			long			qwHigh1;
			long			qwLow2;
			long			qwHigh2;
			long			qwLow3;
			long			qwHigh3;
			bool			bFound;
			BlackRegion		br1;

			foreach(BlackRegion br in aDarkRegions)
			{
				qwLow1		= br.qwStart + 150000000 - qwInstanceTolerance;
				qwHigh1		= br.qwEnd   + 150000000 + qwInstanceTolerance;
				qwLow2		= br.qwStart + 300000000 - qwInstanceTolerance;
				qwHigh2		= br.qwEnd   + 300000000 + qwInstanceTolerance;
				qwLow3		= br.qwStart + 600000000 - qwInstanceTolerance;
				qwHigh3		= br.qwEnd   + 600000000 + qwInstanceTolerance;

				br1		= new BlackRegion();
				bFound	= false;
				foreach (BlackRegion br2 in aDarkRegions)
				{
					// The first run in list order that fits any window wins, so in time order the
					// nearest match is taken.
					if ( ((br2.qwStart <= qwHigh1) && (br2.qwEnd >= qwLow1)) || ( (br2.qwStart <= qwHigh2) && (br2.qwEnd >= qwLow2)) || ( (br2.qwStart <= qwHigh3) && (br2.qwEnd >= qwLow3)) )
					{
						br1			= br2;
						bFound		= true;
						break;
					}
				}

				if (bFound)
				{
					bFound		= false;
					
					foreach(BlackRegion br3 in aBrightRegions)
					{
						if ( (br3.qwStart >= br.qwEnd) && (br3.qwStart <= (br.qwEnd+qwInstanceTolerance)) && (br3.qwEnd >= (br1.qwStart-qwInstanceTolerance)) && (br3.qwEnd <= br1.qwStart) )
						{
							bFound		= true;
							break;
						}
					}

					if (bFound)
					{
						CommercialInstance	ci		= new CommercialInstance();
						ci.StartTimeBegin			= br.qwStart;
						ci.StartTimeEnd				= br.qwEnd;
						ci.EndTimeBegin				= br1.qwStart;
						ci.EndTimeEnd				= br1.qwEnd;
						ci.StartType				= BorderType.Unknown;
						ci.EndType					= BorderType.Unknown;
						aFadeCandidates.Add(ci);
					}
				}
			}

			return aFadeCandidates;

		}


		/// <summary>
		/// Runs the detection pipeline on the analysis files written by Analyze and writes the
		/// cutlist; a locked object returns without writing anything.
		/// </summary>
		public void Detect(string sAudio, string sVideo, string sCutlist)
		{
			if (!Unlocked)
			{
				System.Diagnostics.Trace.WriteLine("An unauthorized call was made to PlaylistGenerator::Detect.");
				return;
			}

			try
			{

				LoadAudioAnalysis(sAudio);
				LoadVideoAnalysis(sVideo);

				ArrayList	aDetectedInstances	= DetectInstances();
				ArrayList	aFinalBreaks		= GenerateBreaks(aDetectedInstances);

				SaveCutlist(aFinalBreaks, sCutlist);
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
				throw e;
			}
		}



		/// <summary>
		/// Every frame in the audio analysis file is a silent frame, because Analyze writes only
		/// those. Each timestamp is appended to aSilentFrames, and the timestamps are grouped into
		/// aSilentRegions by the same gap rule, with the final open run left unstored.
		/// </summary>
		private void	LoadAudioAnalysis(string sAudio)
		{
			XmlTextReader	xml;
			long			qwTimestamp;
			long			qwLast;
			long			qwFirst;
			bool			bDetected;

			qwTimestamp		= 0;
			qwLast			= 0;
			qwFirst			= 0;
			bDetected		= false;

			xml				= new XmlTextReader(sAudio);
			while (xml.Read())
			{
				if (xml.Name != "frame")
					continue;

				qwTimestamp			= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));

				aSilentFrames.Add(qwTimestamp);

				if (!bDetected)
				{
					qwFirst			= qwTimestamp;
					qwLast			= qwTimestamp;
					bDetected		= true;
				}

				if ( (qwTimestamp-qwLast) > qwMaximumBlackFrameLength)
				{
					BlackRegion	br	= new BlackRegion();
					br.qwStart		= qwFirst;
					br.qwEnd		= qwLast;
					aSilentRegions.Add(br);
					qwFirst			= qwTimestamp;
				}

				qwLast				= qwTimestamp;
			}

			xml.Close();
			
		}

		/// <summary>
		/// Groups black frames into aRegions with a strength, and records non-black frames flagged
		/// as scene changes in aSceneChanges; a frame that is both black and a scene change counts
		/// only as black.
		/// </summary>
		private void	LoadVideoAnalysis(string sVideo)
		{
			XmlTextReader	xml;
			long			qwTimestamp				= 0;
			long			qwLast;
			long			qwFirst;
			int				nBlack;
			bool			bDetected;

			qwLast					= 0;
			qwFirst					= 0;
			bDetected				= false;

			xml						= new XmlTextReader(sVideo);

			qwTimestamp				= 0;
			qwLast					= 0;
			qwFirst					= 0;
			bDetected				= false;
			while (xml.Read())
			{
				if (xml.Name != "frame")
					continue;

				qwTimestamp			= XmlConvert.ToInt64(xml.GetAttribute("timestamp"));
				// Convert.ToInt32 returns 0 for a missing attribute, so a frame without black is
				// treated as not black.
				nBlack				= System.Convert.ToInt32(xml.GetAttribute("black"));

				if (nBlack == 1)
				{
					if (!bDetected)
					{
						qwFirst			= qwTimestamp;
						qwLast			= qwTimestamp;
						bDetected		= true;
					}

					if ( (qwTimestamp-qwLast) > qwMaximumBlackFrameLength)
					{
						BlackRegion	br	= new BlackRegion();
						br.qwStart		= qwFirst;
						br.qwEnd		= qwLast;
						
						// Dark region strength is derived from the duration of the dark region.
						br.qwStrength				= StrengthLow;
						if (qwLast-qwFirst > 2500000)
							br.qwStrength			= StrengthHigh;

						aRegions.Add(br);
						qwFirst			= qwTimestamp;
					}

					qwLast			= qwTimestamp;
				}
				else
				{
					nBlack			= System.Convert.ToInt32(xml.GetAttribute("scene_change"));

					if (nBlack == 1)
					{
						SceneChange	scene	= new SceneChange();

						scene.qwTime		= qwTimestamp;
						aSceneChanges.Add(scene);
					}
				}
			}

			xml.Close();
		}


		/// <summary>
		/// Writes one Region element per break, with start and end elements. Each holds the raw
		/// tick count as text and a TimeSpan string in a comment attribute; for example,
		/// 6,000,000,000 ticks is written with the comment 00:10:00.
		/// </summary>
		private void SaveCutlist(ArrayList aFinalBreaks, string sCutlist)
		{		
			XmlTextWriter	xmlw;
			xmlw				= new XmlTextWriter(sCutlist, System.Text.Encoding.Unicode);
			xmlw.Formatting		= Formatting.Indented;
			xmlw.Indentation	= 4;
			xmlw.WriteStartElement("cutlist");

			foreach (CommercialBreak2 cb in aFinalBreaks)
			{
				TimeSpan	ts;
				
				xmlw.WriteStartElement("Region");
				xmlw.WriteStartElement("start");
				ts				= new TimeSpan(cb.qwStart);
				xmlw.WriteAttributeString("comment", ts.ToString());
				xmlw.WriteString(cb.qwStart.ToString());
				xmlw.WriteEndElement();
				xmlw.WriteStartElement("end");
				ts				= new TimeSpan(cb.qwEnd);
				xmlw.WriteAttributeString("comment", ts.ToString());
				xmlw.WriteString(cb.qwEnd.ToString());
				xmlw.WriteEndElement();
				xmlw.WriteEndElement();
			}


			xmlw.WriteEndElement();
			xmlw.Close();
		
		}
			
		/// <summary>
		/// Builds the final candidate list. Audio and video candidates are found separately, rated
		/// by scene changes and score, and merged. Neighbouring instances bridging to existing ones
		/// are then added until a pass finds none. Logo-heavy spans are dropped, everything is
		/// rescored, and the result is sorted by start time.
		/// </summary>
		public ArrayList DetectInstances()
		{
			ArrayList		aFinalInstances = new ArrayList();
			ArrayList		aAudioCandidates;
			ArrayList		aVideoCandidates;

			aAudioCandidates				= ScanForAlignedAudio(aSilentRegions);
			aVideoCandidates				= ScanForAlignedBlackFrames(aRegions);

			CalculateSceneChangeRate(aAudioCandidates);
			CalculateSceneChangeRate(aVideoCandidates);

			ScoreInstances(aAudioCandidates);
			ScoreInstances(aVideoCandidates);

			aFinalInstances				= CombineInstances(aAudioCandidates, aVideoCandidates);

			ArrayList		aVideoCandidates2;
			do
			{
				// Each pass scans the growing list, so a span found in one pass can anchor further
				// spans in the next.
				aVideoCandidates2				= ScanForAlignedInstances(aRegions, aFinalInstances);
				CalculateSceneChangeRate(aVideoCandidates2);
				GatherStats(aVideoCandidates2);
				aFinalInstances.AddRange(aVideoCandidates2);
			}
			while (aVideoCandidates2.Count > 0);


			RemoveLogoedInstances(aFinalInstances);

			// Rescoring is needed because spans added in the loop were never scored, and
			// ScoreInstances resets each score before adding to it.
			ScoreInstances(aFinalInstances);

			aFinalInstances.Sort(new CommercialInstanceTimeComparer());

			foreach (CommercialInstance ci in aFinalInstances)
				ci.CalculateTimeSpan();

			return aFinalInstances;
		}

		/// <summary>
		/// Drops instances whose LogoRate exceeds dLogoRateThreshold, in two passes so the list is
		/// not changed while being enumerated.
		/// </summary>
		private void RemoveLogoedInstances(ArrayList aInstances)
		{
			ArrayList	aToRemove			= new ArrayList();

			foreach (CommercialInstance ci in aInstances)
			{
				if (ci.LogoRate > dLogoRateThreshold)
				{
					aToRemove.Add(ci);
				}		
			}
            
			foreach(CommercialInstance ci in aToRemove)
			{
				aInstances.Remove(ci);
			}
		}

		/// <summary>
		/// Merges the two candidate sets in four phases. Video candidates matched by audio at both
		/// borders are taken first. Next come the remaining video and then the remaining audio
		/// candidates whose interior no other-kind candidate crosses. Last, the leftovers are tried
		/// in descending score order against everything already accepted. The interior of a
		/// candidate runs from half a second after its start border to half a second before its end
		/// border.
		/// </summary>
		public ArrayList	CombineInstances(ArrayList aAudioCandidates, ArrayList	aVideoCandidates)
		{
			ArrayList	aFinalCandidates			= new ArrayList();
			ArrayList	aAudioCandidatesToRemove	= new ArrayList();
			ArrayList	aVideoCandidatesToRemove	= new ArrayList();
			ArrayList	aToRemove					= new ArrayList();
			long		qwBegin;
			long		qwEnd;

			// Find matches
			foreach (CommercialInstance ci1 in aVideoCandidates)
			{
				foreach(CommercialInstance ci2 in aAudioCandidates)
				{
					qwBegin			= ci1.StartTimeBegin - 5000000;
					qwEnd			= ci1.StartTimeEnd   + 5000000;

					// The start borders match when the audio start border overlaps the video start
					// border widened by half a second on each side; the end borders are then
					// checked the same way.
					if ( (ci2.StartTimeEnd >= qwBegin) && (ci2.StartTimeBegin <= qwEnd) )
					{
						qwBegin			= ci1.EndTimeBegin - 5000000;
						qwEnd			= ci1.EndTimeEnd   + 5000000;

						if( (ci2.EndTimeEnd >= qwBegin) && (ci2.EndTimeBegin <= qwEnd) )
						{
							ci1.AlignedAudio		= true;
							aFinalCandidates.Add(ci1);
							aToRemove.Add(ci1);
							aAudioCandidatesToRemove.Add(ci2);
						}
					}
				}	
			}

			foreach (CommercialInstance ci in aToRemove)
			{
				aVideoCandidates.Remove(ci);
			}
			foreach (CommercialInstance ci in aAudioCandidatesToRemove)
			{
				aAudioCandidates.Remove(ci);
			}


			// Remove all unaligned audio with mixed video
			aToRemove.Clear();

			foreach (CommercialInstance ci1 in aVideoCandidates)
			{
				long		qwAudioBegin;
				long		qwAudioEnd;
				bool		bSkip;

				qwBegin				= ci1.StartTimeEnd + 5000000;
				qwEnd				= ci1.EndTimeBegin - 5000000;

				bSkip				= false;
				foreach (CommercialInstance ci2 in aAudioCandidates)
				{
					qwAudioBegin		= ci2.StartTimeBegin;
					qwAudioEnd			= ci2.EndTimeEnd;

					// An audio span crossing this video span's interior blocks it. Example: with
					// the start border ending at 100 s and the end border beginning at 130 s, the
					// interior is 100.5–129.5 s, and audio lasting from 90 s to 101 s blocks it.
					if ( (qwAudioBegin < qwEnd) && (qwAudioEnd > qwBegin) )
					{
						bSkip			= true;
						break;
					}
				}
				if (!bSkip)
				{
					aFinalCandidates.Add(ci1);
					aToRemove.Add(ci1);
				}
			}

			foreach (CommercialInstance ci in aToRemove)
			{
				aVideoCandidates.Remove(ci);
			}


			// Modified from above to handle all black/silence combination

			aToRemove.Clear();

			foreach (CommercialInstance ci2 in aAudioCandidates)
			{
				long		qwVideoBegin;
				long		qwVideoEnd;
				bool		bSkip;

				qwBegin				= ci2.StartTimeEnd + 5000000;
				qwEnd				= ci2.EndTimeBegin - 5000000;

				bSkip				= false;
				foreach (CommercialInstance ci1 in aVideoCandidates)
				{
					qwVideoBegin		= ci1.StartTimeBegin;
					qwVideoEnd			= ci1.EndTimeEnd;

					if ( (qwVideoBegin < qwEnd) && (qwVideoEnd > qwBegin) )
					{
						bSkip			= true;
						break;
					}
				}
				if (!bSkip)
				{
					aFinalCandidates.Add(ci2);
					aToRemove.Add(ci2);
				}

			}
			foreach (CommercialInstance ci in aToRemove)
			{
				aAudioCandidates.Remove(ci);
			}


			// Combine and check unnested
			ArrayList	aRemaining	= new ArrayList();
			
			aRemaining.AddRange(aAudioCandidates);
			aRemaining.AddRange(aVideoCandidates);
			// Sorting by descending score lets the stronger of two conflicting leftovers be
			// accepted first and block the weaker.
			aRemaining.Sort();

			aToRemove.Clear();
			foreach (CommercialInstance ci3 in aRemaining)
			{
				long		qwVideoBegin;
				long		qwVideoEnd;
				bool		bSkip;

				qwBegin				= ci3.StartTimeEnd + 5000000;
				qwEnd				= ci3.EndTimeBegin - 5000000;

				bSkip				= false;
				foreach (CommercialInstance ci4 in aFinalCandidates)
				{
					qwVideoBegin		= ci4.StartTimeBegin;
					qwVideoEnd			= ci4.EndTimeEnd;

					if ( (qwVideoBegin < qwEnd) && (qwVideoEnd > qwBegin) )
					{
						bSkip			= true;
						break;
					}
				}
				if (!bSkip)
				{
					aFinalCandidates.Add(ci3);
					aToRemove.Add(ci3);
				}
			}

			return	aFinalCandidates;
		}


		/// <summary>
		/// Builds the children of a node recursively. Each child holds a candidate that does not
		/// overlap the node's interior, and each child is expanded again using only the candidates
		/// that survived the filter at this level.
		/// </summary>
		private void GenerateNode(TreeNode node, ArrayList aCombined)
		{
			ArrayList	aTemp;

			aTemp			= (ArrayList) aCombined.Clone();

			foreach (CommercialInstance ci in aCombined)
			{
				if ( (ci.StartTimeBegin < (node.ci.EndTimeBegin - 5000000)) && (ci.EndTimeEnd > (node.ci.StartTimeEnd + 5000000)) )
				{
					aTemp.Remove(ci);
				}
			}

			TreeNode	tnode;

			foreach (CommercialInstance ci in aTemp)
			{
				tnode		= new TreeNode();
				tnode.ci	= ci;
				node.aLeaves.Add(tnode);

				GenerateNode(tnode, aTemp);
			}

		}

		/// <summary>
		/// Sets SceneChangeRate to the number of scene changes strictly inside the span per 15
		/// seconds, in integer arithmetic. Example: 10 changes over 30 s (300,000,000 ticks) give
		/// 10·150,000,000 / 300,000,000 = 5. The scan stops at the first change past the span, so
		/// aSceneChanges must be in time order.
		/// </summary>
		public void CalculateSceneChangeRate(ArrayList aInstances)
		{
			
			foreach (CommercialInstance ci in aInstances)
			{
				long	qwCount;
				qwCount			= 0;
				foreach (SceneChange sc in aSceneChanges)
				{
					if (sc.qwTime > ci.EndTimeEnd)
						break;

					if ( (sc.qwTime > ci.StartTimeBegin) &&
						(sc.qwTime < ci.EndTimeEnd) )
					{
						qwCount++;
					}
				}

				ci.SceneChangeRate		= (qwCount * 15 * 10000000) / (ci.EndTimeEnd - ci.StartTimeBegin);

			}
		}

		/// <summary>
		/// Recomputes each score from scratch, up to 120 points: 50 for confirmed borders, 15 for
		/// each silent border, 20 for aligned audio and 20 for at least 7 scene changes per 15
		/// seconds.
		/// </summary>
		public void ScoreInstances(ArrayList aInstances)
		{
			foreach (CommercialInstance ci in aInstances)
			{
				ci.Score		= 0;

				
				// Because && binds tighter than ||, the 50 points go either to a span with a start
				// of Region or HighConfidenceInstance and an end of Region, or to any span whose
				// end is HighConfidenceInstance. Example: with Unknown borders, both silences,
				// aligned audio and no scene bonus, the score is 50, which does not pass the later
				// > 50 cut.
				if ( ((ci.StartType == BorderType.Region) ||
					(ci.StartType == BorderType.HighConfidenceInstance)) &&
					(ci.EndType == BorderType.Region) ||
					(ci.EndType == BorderType.HighConfidenceInstance) )
				{
					ci.Score	+= 50;
				}

				if (ci.StartSilence)
					ci.Score	+= 15;

				if (ci.EndSilence)
					ci.Score	+= 15;

				if (ci.AlignedAudio)
					ci.Score	+= 20;

				if (ci.SceneChangeRate >= 7)
					ci.Score	+= 20;

			}
		}

		/// <summary>
		/// Keeps only instances scoring above 50, visiting them in descending score order so that
		/// GroupInstances seeds breaks with the strongest ones. It then groups, prunes and extends
		/// the breaks and returns them sorted by start time.
		/// </summary>
		public ArrayList GenerateBreaks(ArrayList aInstances)
		{
			ArrayList		aSortedInstances;
			ArrayList		aGroupedInstances;
			ArrayList		aTopInstances;


			aSortedInstances	= (ArrayList) aInstances.Clone();
			aTopInstances		= new ArrayList();

			aSortedInstances.Sort();

			foreach (CommercialInstance c in aSortedInstances)
			{
				if (c.Score > 50)
					aTopInstances.Add(c);
			}


			aGroupedInstances	= GroupInstances(aTopInstances);
			aGroupedInstances	= RemoveOutliers(aGroupedInstances);
			aGroupedInstances	= ExpandBreaks(aGroupedInstances);

			aGroupedInstances.Sort(new CommercialBreakTimeComparer());

			return aGroupedInstances;
		}

		/// <summary>
		/// Works on a copy of the break list. It first splits breaks longer than
		/// qwMaximumBreakLength at their widest internal gap. Short breaks keep only instances
		/// scoring at least 100. Each break's utilization ratio is then set, and weaker breaks near
		/// better-utilized ones are dropped.
		/// </summary>
		private ArrayList RemoveOutliers(ArrayList aBreaks)
		{
			ArrayList		aBreaksCloned		= (ArrayList) aBreaks.Clone();
			ArrayList		aBreaksToRemove		= new ArrayList();
			BlackRegion		br;
			long			qwDistance;

			foreach (CommercialBreak2 cb in aBreaksCloned)
			{
				foreach (CommercialInstance ci in cb.aInstances)
				{
					ci.CalculateTimeSpan();
				}
			}

			long	qwCount;

			do
			{
				// The split loop repeats until a full pass leaves the count unchanged, restarting
				// after each split because the list it walks has just been modified.
				qwCount			= aBreaksCloned.Count;

				foreach (CommercialBreak2 cbrk in aBreaksCloned)
				{
					qwDistance			= cbrk.qwEnd - cbrk.qwStart;

					if (qwDistance > qwMaximumBreakLength)
					{
						br			= new BlackRegion();
						br.qwStart	= 0;
						br.qwEnd	= 0;


						// For each instance this finds the closest instance that starts at or
						// after its end, then keeps the widest such gap in br. Example: instances
						// ending at 100 s and 200 s with others starting at 130 s and 210 s give
						// gaps of 30 s and 10 s, so the split point is 115 s.
						foreach (CommercialInstance c in cbrk.aInstances)
						{
							BlackRegion	tmpbr	= new BlackRegion();
							tmpbr.qwStart		= 0;
							tmpbr.qwEnd			= long.MaxValue;


							foreach (CommercialInstance c2 in cbrk.aInstances)
							{
								if ( (c2.StartTimeBegin >= c.EndTimeEnd) && ((c2.StartTimeBegin - c.EndTimeEnd) < (tmpbr.qwEnd - tmpbr.qwStart)) )
								{
									tmpbr.qwStart	= c.EndTimeEnd;
									tmpbr.qwEnd		= c2.StartTimeBegin;
								}
							}

							// An instance with no instance after it leaves tmpbr ending at
							// long.MaxValue and is ignored.
							if ( ((tmpbr.qwEnd - tmpbr.qwStart) > (br.qwEnd - br.qwStart)) && (tmpbr.qwEnd != long.MaxValue))
							{
								br.qwStart		= tmpbr.qwStart;
								br.qwEnd		= tmpbr.qwEnd;
							}



						}

						long	qwMidPoint;
						qwMidPoint		= (br.qwStart + br.qwEnd) / 2;

						CommercialBreak2	cb2;
						CommercialBreak2	cb3;


						cb2				= new CommercialBreak2();
						cb3				= new CommercialBreak2();

						foreach (CommercialInstance c in cbrk.aInstances)
						{
							// If no gap was found, the midpoint is 0 and every instance lands on
							// one side, so the break is not split and stays over-long.
							if (c.EndTimeBegin < qwMidPoint)
								cb2.aInstances.Add(c);
							else
								cb3.aInstances.Add(c);
						}

						if (cb2.aInstances.Count > 0 && cb3.aInstances.Count > 0)
						{
							cb2.CalculateBoundaries();
							cb3.CalculateBoundaries();

							aBreaksCloned.Remove(cbrk);
							aBreaksCloned.Add(cb2);
							aBreaksCloned.Add(cb3);
							break;
						}
					}
				}
			}
			while (qwCount != aBreaksCloned.Count);




			foreach (CommercialBreak2 cb in aBreaksCloned)
			{

				// A break under 100 seconds survives only with instances scoring at least 100, and
				// it is removed once none remain.
				if (cb.qwEnd - cb.qwStart < qwMinimumBreakLength)
				{
					ArrayList		aInstancesToRemove;
					
					aInstancesToRemove				= new ArrayList();
					foreach (CommercialInstance ci in cb.aInstances)
					{
						if (ci.Score < 100)
							aInstancesToRemove.Add(ci);
					}

					foreach (CommercialInstance ci in aInstancesToRemove)
					{
						cb.aInstances.Remove(ci);
					}

					if (cb.aInstances.Count == 0)
					{
						aBreaksToRemove.Add(cb);
					}
					else
					{
						cb.CalculateBoundaries();
						// Recalc values due to removed instances
					}
					
				}
			}

			foreach (CommercialBreak2 cb in aBreaksToRemove)
				aBreaksCloned.Remove(cb);


			// The utilization ratio is the combined length of the instances divided by the overall length
			// of the break.
			long		qwInstancesLength;

			foreach (CommercialBreak2 cb in aBreaksCloned)
			{
				qwInstancesLength			= 0;
				foreach (CommercialInstance ci in cb.aInstances)
				{
					qwInstancesLength			+= (ci.EndTimeEnd - ci.StartTimeBegin);
				}

				// Example: instances totalling 200 s inside a 250 s break give a ratio of 0.8.
				cb.dUtilizationRatio		= (double) qwInstancesLength / (double) (cb.qwEnd - cb.qwStart);
			}








			// The sorted copy visits breaks from the highest ratio down. A lower-ranked break that
			// overlaps the edge of a better one, or comes within qwDeadZone of it, is removed from
			// both lists, and the scan then restarts. A break lying entirely inside the one being
			// checked matches neither test and is kept.
			ArrayList	aBreaksSorted			= (ArrayList) aBreaksCloned.Clone();
			aBreaksSorted.Sort();
			
			bool		doit					= true;

			long		qwBegin;
			long		qwEnd;
			
			while (doit)
			{
				doit					= false;

				foreach (CommercialBreak2 cb1 in aBreaksSorted)
				{
					qwBegin				= cb1.qwStart - qwDeadZone;
					qwEnd				= cb1.qwEnd + qwDeadZone;
					foreach (CommercialBreak2 cb2 in aBreaksCloned)
					{
						if (cb1 == cb2)
							continue;

						if ((cb2.qwStart < cb1.qwStart) && (cb2.qwEnd > qwBegin))
						{
							aBreaksSorted.Remove(cb2);
							aBreaksCloned.Remove(cb2);
							doit			= true;
							break;
						}

						if ((cb2.qwStart < qwEnd) && (cb2.qwEnd > cb1.qwEnd))
						{
							aBreaksSorted.Remove(cb2);
							aBreaksCloned.Remove(cb2);
							doit			= true;
							break;
						}

					}

					if (doit)
						break;
				}
			}

			return aBreaksCloned;
		}


		/// <summary>
		/// Repeatedly grows the time-sorted breaks with short neighbouring spans until nothing more
		/// is added. It then refreshes silence and logo stats, drops logo-heavy instances and
		/// recomputes each break's bounds.
		/// </summary>
		private ArrayList ExpandBreaks(ArrayList aBreaks)
		{
			ArrayList		aExpandedBreaks			= new ArrayList();
			ArrayList		aBreaksToRemove			= new ArrayList();
			bool			bAdded;

			aExpandedBreaks		= (ArrayList) aBreaks.Clone();
			aExpandedBreaks.Sort(new CommercialBreakTimeComparer());

			do
			{
				bAdded			= ScanForShortBreaks(aExpandedBreaks);
			}
			while (bAdded);

			foreach (CommercialBreak2 cb in aExpandedBreaks)
			{
				GatherStats(cb.aInstances);

				RemoveLogoedInstances(cb.aInstances);

				cb.CalculateBoundaries();

				// Filter out breaks left empty by the logoed instances
				if (cb.aInstances.Count == 0)
					aBreaksToRemove.Add(cb);
			}

			foreach (CommercialBreak2 cb in aBreaksToRemove)
				aExpandedBreaks.Remove(cb);

			return aExpandedBreaks;
		}

		/// <summary>
		/// Adds short spans next to each break, in two passes, and reports whether anything was
		/// added. The forward pass extends a break to a black region 5, 10 or 20 seconds after its
		/// latest end border. The backward pass adds a span from a black region to a break's
		/// earliest start border when that border lies 5, 10 or 20 seconds after the region. Each
		/// window has half a second of slack.
		/// </summary>
		public bool ScanForShortBreaks(ArrayList aExpandedBreaks)
		{
			bool						bAdded = false;
			long						qwMax;
			long	qwLow1, qwLow2, qwLow3;
			long	qwHigh1, qwHigh2, qwHigh3;

			foreach (CommercialBreak2 cb1 in aExpandedBreaks)
			{
				qwMax			= 0;

                CommercialInstance	ciMax;
				// A break with no instances keeps this blank instance at time 0, so its forward
				// windows sit just after the start of the recording.
				ciMax			= new CommercialInstance();
				foreach (CommercialInstance ci in cb1.aInstances)
				{
					if (ci.EndTimeEnd > qwMax)
					{
						ciMax		= ci;
						qwMax		= ci.EndTimeEnd;
					}
				}

				qwLow1			= ciMax.EndTimeBegin+50000000 - qwInstanceTolerance;
				qwLow2			= ciMax.EndTimeBegin+100000000 - qwInstanceTolerance;
				qwLow3			= ciMax.EndTimeBegin+200000000 - qwInstanceTolerance;
				qwHigh1			= ciMax.EndTimeEnd + 50000000 + qwInstanceTolerance;
				qwHigh2			= ciMax.EndTimeEnd + 100000000 + qwInstanceTolerance;
				qwHigh3			= ciMax.EndTimeEnd + 200000000 + qwInstanceTolerance;

				foreach (BlackRegion br in aRegions)
				{

					if (br.qwEnd <= cb1.qwEnd)
						continue;

					// The region must start strictly after ciMax's end border and must not contain
					// it or be contained by it.
					if (!AreBordersSeparated(ciMax.EndTimeBegin, ciMax.EndTimeEnd, br.qwStart, br.qwEnd) )
						continue;

					if ( ( (br.qwStart < qwHigh1) && (br.qwEnd > qwLow1) ) ||
						 ( (br.qwStart < qwHigh2) && (br.qwEnd > qwLow2) ) ||
						 ( (br.qwStart < qwHigh3) && (br.qwEnd > qwLow3) ) )
					{
						CommercialInstance	ci3;
						ci3					= new CommercialInstance();
						ci3.StartTimeBegin	= ciMax.EndTimeBegin;
						ci3.StartTimeEnd	= ciMax.EndTimeEnd;
						ci3.EndTimeBegin	= br.qwStart;
						ci3.EndTimeEnd		= br.qwEnd;

						ci3.StartType		= ciMax.EndType;
						ci3.EndType			= BorderType.Region;

						cb1.aInstances.Add(ci3);
						cb1.CalculateBoundaries();
						qwMax				= cb1.qwEnd;

						bAdded				= true;
						break;
					}

				}
			}

			qwMax			= 0;
			foreach (BlackRegion br in aRegions)
			{

				// qwMax becomes the end of the last region used in this pass, so regions starting
				// before it are skipped.
				if (br.qwStart < qwMax)
					continue;

				qwLow1			= br.qwStart + 50000000 - qwInstanceTolerance;
				qwLow2			= br.qwStart + 100000000 - qwInstanceTolerance;
				qwLow3			= br.qwStart + 200000000 - qwInstanceTolerance;
				qwHigh1			= br.qwEnd + 50000000 + qwInstanceTolerance;
				qwHigh2			= br.qwEnd + 100000000 + qwInstanceTolerance;
				qwHigh3			= br.qwEnd + 200000000 + qwInstanceTolerance;

				foreach (CommercialBreak2 cb1 in aExpandedBreaks)
				{

					// For the last break in the list the 5-second window is replaced by the
					// 20-second one, so only 10- and 20-second gaps can extend it backward.
					if (aExpandedBreaks.IndexOf(cb1) == (aExpandedBreaks.Count-1))
					{
						qwLow1			= br.qwStart + 200000000 - qwInstanceTolerance;
						qwHigh1			= br.qwEnd + 200000000 + qwInstanceTolerance;
					}


					long			qwMin		= long.MaxValue;
					CommercialInstance ciMin    = new CommercialInstance();

					foreach (CommercialInstance ci in cb1.aInstances)
					{
						if (ci.StartTimeBegin < qwMin)
						{
							ciMin		= ci;
							qwMin		= ci.StartTimeBegin;
						}
					}


					if (!AreBordersSeparated(br.qwStart, br.qwEnd, ciMin.StartTimeBegin, ciMin.StartTimeEnd) )
						continue;

					if ( ( (ciMin.StartTimeBegin < qwHigh1) && (ciMin.StartTimeEnd > qwLow1) ) ||
						( (ciMin.StartTimeBegin < qwHigh2) && (ciMin.StartTimeEnd > qwLow2) ) ||
						( (ciMin.StartTimeBegin < qwHigh3) && (ciMin.StartTimeEnd > qwLow3) ) )
					{
						CommercialInstance	ci3;
						ci3					= new CommercialInstance();
						ci3.StartTimeBegin	= br.qwStart;
						ci3.StartTimeEnd	= br.qwEnd;
						ci3.EndTimeBegin	= ciMin.StartTimeBegin;
						ci3.EndTimeEnd		= ciMin.StartTimeEnd;

						ci3.StartType		= BorderType.Region;
						ci3.EndType			= ciMin.StartType;

						cb1.aInstances.Add(ci3);
						cb1.CalculateBoundaries();
						qwMax				= br.qwEnd;
						bAdded				= true;
						break;
					}

				}
			}

			return bAdded;
		}

		/// <summary>
		/// Groups instances into breaks. Each instance, in the order given, joins the first break
		/// whose start lies within 180 s of the instance's end or whose end lies within 180 s of
		/// its start; otherwise it starts a new break. Breaks away from both ends of the recording
		/// are then merged by the same distance rule, and duplicates are removed.
		/// </summary>
		public ArrayList	GroupInstances(ArrayList aInstances)
		{
			ArrayList		aGroupedInstances;
			ArrayList		aFinalBreaks;
			bool			bFound;
			long			qwDistance			= 1800000000;
			CommercialBreak2	cb;

			aGroupedInstances	= new ArrayList();

			foreach (CommercialInstance ci in aInstances)
			{
				bFound		= false;

				foreach (CommercialBreak2 c in aGroupedInstances)
				{
					if ( (Math.Abs(c.qwStart - ci.EndTimeEnd) < qwDistance) || (Math.Abs(c.qwEnd - ci.StartTimeBegin) < qwDistance) )
					{
						c.aInstances.Add(ci);
						c.CalculateBoundaries();
						bFound		= true;
						break;
					}
				}

				if (!bFound)
				{
					cb			= new CommercialBreak2();
					cb.aInstances.Add(ci);
					cb.qwStart	= ci.StartTimeBegin;
					cb.qwEnd	= ci.EndTimeEnd;
					aGroupedInstances.Add(cb);
				}
			}


			bool	bMerged;

			bMerged				= false;

			do
			{
				aFinalBreaks		= new ArrayList();

				foreach (CommercialBreak2 c1 in aGroupedInstances)
				{
					// Breaks starting in the first 150 s, or ending within 150 s of qwDuration,
					// are passed through without merging. If qwDuration is still 0 every break
					// ends after −150 s, so no merging happens at all.
					if ( (c1.qwStart < 1500000000) || ((c1.qwEnd) > (qwDuration-1500000000)) )
					{
						aFinalBreaks.Add(c1);
						continue;
					}

					bFound		= false;
					// bMerged is cleared for each middle break, so whether another pass runs
					// depends on the last middle break handled in this pass.
					bMerged		= false;
					foreach (CommercialBreak2 c2 in aFinalBreaks)
					{
						if ( (c2.qwStart >= 1500000000) && (c2.qwEnd <= (qwDuration-1500000000)) )
						{
							if ( (Math.Abs(c1.qwStart-c2.qwEnd) < qwDistance) || (Math.Abs(c1.qwEnd-c2.qwStart) < qwDistance) )
							{
								cb			= new CommercialBreak2();
								cb.qwStart	= c1.qwStart;
								cb.qwEnd	= c1.qwEnd;

								cb.aInstances.AddRange(c1.aInstances);
								cb.aInstances.AddRange(c2.aInstances);
								
								cb.CalculateBoundaries();

								aFinalBreaks.Remove(c2);
								aFinalBreaks.Add(cb);

								bFound		= true;
								bMerged = true;
								break;
							}
						}
					}

					if (!bFound)
						aFinalBreaks.Add(c1);				
				}

				if (bMerged)
					aGroupedInstances		= (ArrayList) aFinalBreaks.Clone();

			} while (bMerged);

			
			aFinalBreaks.Sort(new CommercialBreakTimeComparer());


			bool				bPruned;
			int					i;
			CommercialBreak2	cbCurrent;
			CommercialBreak2	cbNext;

			do
			{
				if (aFinalBreaks.Count == 0)
					break;

				bPruned		= false;
				// The list is time-sorted, so breaks with identical bounds sit next to each other;
				// one copy is removed per pass until none remain.
				for (i=0; i<(aFinalBreaks.Count-1); i++)
				{
					cbCurrent	= (CommercialBreak2) aFinalBreaks[i];
					cbNext		= (CommercialBreak2) aFinalBreaks[i+1];

					if ((cbCurrent.qwStart == cbNext.qwStart) && (cbCurrent.qwEnd == cbNext.qwEnd))
					{
						aFinalBreaks.Remove(cbNext);
						bPruned		= true;
						break;
					}
				}
			}
			while (bPruned);


			return aFinalBreaks;
		}

		/// <summary>
		/// Builds one video candidate per black region that starts at least 90 s in. Every later
		/// region overlapping a window 15, 30 or 60 seconds after it becomes a candidate with two
		/// Region borders, and the candidate with the highest score is kept.
		/// </summary>
		public ArrayList ScanForAlignedBlackFrames(ArrayList aBlackRegions)
		{
			ArrayList		aFinalCandidates;
			ArrayList		aCandidates;
			bool			bPruned			= false;
			long			PrevCandidateTimeSegment	= 0;

			aFinalCandidates		= new ArrayList();
			aCandidates				= new ArrayList();

			foreach (BlackRegion br in aBlackRegions)
			{
				if (br.qwStart < 900000000)
					continue;

				// After a match, regions starting before the last matched end region are skipped,
				// so a chosen span's interior is not reused as a new start.
				if (bPruned)
				{
					if (br.qwStart < PrevCandidateTimeSegment)
						continue;

					bPruned				= false;
				}

				long	qwLow1, qwLow2, qwLow3;
				long	qwHigh1, qwHigh2, qwHigh3;

				qwLow1		= br.qwStart + 150000000 - qwInstanceTolerance;
				qwLow2		= br.qwStart + 300000000 - qwInstanceTolerance;
				qwLow3		= br.qwStart + 600000000 - qwInstanceTolerance;
				qwHigh1		= br.qwEnd + 150000000 + qwInstanceTolerance;
				qwHigh2		= br.qwEnd + 300000000 + qwInstanceTolerance;
				qwHigh3		= br.qwEnd + 600000000 + qwInstanceTolerance;

				aCandidates.Clear();

				foreach (BlackRegion br2 in aBlackRegions)
				{
					// Regions are in time order, so scanning stops once one starts past the
					// 60-second window.
					if (br2.qwStart > qwHigh3)
						break;

					if ( ( (br2.qwStart < qwHigh1) && (br2.qwEnd > qwLow1) ) ||
						 ( (br2.qwStart < qwHigh2) && (br2.qwEnd > qwLow2) ) ||
						 ( (br2.qwStart < qwHigh3) && (br2.qwEnd > qwLow3) ) )
					{
						CommercialInstance	ci3;
						ci3					= new CommercialInstance();
						ci3.StartTimeBegin	= br.qwStart;
						ci3.StartTimeEnd	= br.qwEnd;
						ci3.EndTimeBegin	= br2.qwStart;
						ci3.EndTimeEnd		= br2.qwEnd;

						ci3.StartType		= BorderType.Region;
						ci3.EndType			= BorderType.Region;

						aCandidates.Add(ci3);

						bPruned				= true;
						PrevCandidateTimeSegment	= br2.qwStart;
					}

				}

				
				if (aCandidates.Count != 0)
				{
					CommercialInstance	cimax;
					cimax				= new CommercialInstance();
					GatherStats(aCandidates);
					ScoreInstances(aCandidates);

					foreach (CommercialInstance ci in aCandidates)
					{
						if (ci.Score > cimax.Score)
							cimax		= ci;
					}

					aFinalCandidates.Add(cimax);

				}
			}
		

			GatherStats(aFinalCandidates);
			return aFinalCandidates;
			
		}



		/// <summary>
		/// Pairs silent regions that lie 15, 30 or 60 seconds apart, with half a second of slack,
		/// into audio candidates with both borders silent. A pair is rejected when the other silent
		/// runs found before the match add up to more than 480,000 ticks, counting each run's
		/// length plus 240,000. Example: two zero-length runs total exactly 480,000 and pass, while
		/// one run of 300,000 totals 540,000 and fails.
		/// </summary>
		public ArrayList ScanForAlignedAudio(ArrayList aSilentRegions)
		{
			ArrayList	aAudioCandidates	= new ArrayList();
			ArrayList	aTemp				= new ArrayList();
			long		qwBegin;
			long		qwEnd;
			long		qwMaxDistance;

			foreach (BlackRegion br in aSilentRegions)
			{
				qwMaxDistance	= 480000;

				qwBegin			= br.qwStart + 150000000 - qwInstanceTolerance;
				qwEnd			= br.qwEnd + 150000000 + qwInstanceTolerance;
				long	qwLow2, qwHigh2;
				long	qwLow3, qwHigh3;
				qwLow2			= br.qwStart + 300000000 - qwInstanceTolerance;
				qwHigh2			= br.qwEnd + 300000000 + qwInstanceTolerance;
				qwLow3			= br.qwStart + 600000000 - qwInstanceTolerance;
				qwHigh3			= br.qwEnd + 600000000 + qwInstanceTolerance;

				bool			bFound;
				BlackRegion		br2;

				br2				= new BlackRegion();
				bFound			= false;
				aTemp.Clear();
				foreach (BlackRegion br1 in aSilentRegions)
				{
					if ( ( (br1.qwStart <= qwEnd) && (br1.qwEnd >= qwBegin) ) ||
						((br1.qwStart <= qwHigh2) && (br1.qwEnd >= qwLow2)) ||
						((br1.qwStart <= qwHigh3) && (br1.qwEnd >= qwLow3)) )
					{
						bFound		= true;
						br2			= br1;
						break;
					}
					else
					{
						// Only runs checked before the match are collected, and a run counts only
						// if it starts more than half a second after this region starts, so the
						// region itself is never included.
						if (br1.qwStart > (br.qwStart+qwInstanceTolerance) )
							aTemp.Add(br1);
					}
				}

				if (bFound)
				{
					long	distance	= 0;
					foreach(BlackRegion br3 in aTemp)
					{
						distance += (br3.qwEnd - br3.qwStart) + 240000;
					}
					
					if (distance <= qwMaxDistance)
					{
						CommercialInstance	ci = new CommercialInstance();
						ci.StartTimeBegin	= br.qwStart;
						ci.StartTimeEnd		= br.qwEnd;
						ci.EndTimeBegin		= br2.qwStart;
						ci.EndTimeEnd		= br2.qwEnd;

						ci.StartType		= BorderType.Unknown;
						ci.EndType			= BorderType.Unknown;

						ci.AlignedAudio		= true;
						ci.StartSilence		= true;
						ci.EndSilence		= true;
						


						aAudioCandidates.Add(ci);
					}
				}
			}
			// Audio candidates survive only if both borders can also be tied to a black region or
			// a scene change.
			RemoveUnalignedCandidates(aAudioCandidates);
			return aAudioCandidates;
		}

		/// <summary>
		/// Sets border types for each audio candidate. The start is Region when a black region
		/// overlaps the start border widened by half a second. The end is Region when a black
		/// region touches anywhere from half a second after the start border to half a second after
		/// the end border. Borders still Unknown fall back to a scene change in the same ranges,
		/// and a candidate with any border still Unknown is removed.
		/// </summary>
		private void RemoveUnalignedCandidates(ArrayList aAudioCandidates)
		{
			ArrayList	aToRemove	= new ArrayList();
			long		qwBegin;
			long		qwEnd;


			

			foreach (CommercialInstance ci in aAudioCandidates)
			{
				qwBegin				= ci.StartTimeBegin - qwInstanceTolerance;
				qwEnd				= ci.StartTimeEnd + qwInstanceTolerance;
				long	qwEndSegment2;
				qwEndSegment2		= ci.EndTimeEnd + qwInstanceTolerance;

				foreach (BlackRegion br in aRegions)
				{
					// aRegions and aSceneChanges are in time order, so both scans stop past the
					// end border.
					if (br.qwStart > qwEndSegment2)
						break;

					if ( (br.qwStart <= qwEnd) && (br.qwEnd >= qwBegin) )
						ci.StartType		= BorderType.Region;
					
					if ( (br.qwStart <= qwEndSegment2) && (br.qwEnd >= qwEnd) )
						ci.EndType			= BorderType.Region;
				}

				foreach (SceneChange scene in aSceneChanges)
				{
					if ( scene.qwTime > qwEndSegment2 )
						break;

					if ( (scene.qwTime <= qwEnd) && (scene.qwTime >= qwBegin) && (ci.StartType == BorderType.Unknown) )
						ci.StartType	= BorderType.SceneChange;

					if ( (scene.qwTime <= qwEndSegment2) && (scene.qwTime >= qwEnd) && (ci.EndType == BorderType.Unknown) )
						ci.EndType		= BorderType.SceneChange;
				}

				if ( (ci.StartType == BorderType.Unknown) || (ci.EndType == BorderType.Unknown) )
					aToRemove.Add(ci);

			}

			foreach (CommercialInstance ci in aToRemove)
			{
				aAudioCandidates.Remove(ci);
			}

			foreach (CommercialInstance ci in aAudioCandidates)
			{
				ci.StartSilence		= true;
				ci.EndSilence		= true;
			}

		}


		/// <summary>
		/// Finds new spans next to existing instances. The first pass bridges an instance's end
		/// border to another instance's start border 15, 30 or 60 seconds later, or failing that to
		/// the best-scoring black region in those windows. The second pass bridges a black region
		/// to an instance starting 15, 30 or 60 seconds after it. A bridge is skipped when another
		/// instance lies wholly between its two borders or when the borders are not separated.
		/// </summary>
		private ArrayList ScanForAlignedInstances(ArrayList aBlackRegions, ArrayList aInstances)
		{
			ArrayList		aVideoCandidates;
			ArrayList		aTemp;
			long			qwLow1, qwHigh1;
			long			qwLow2, qwHigh2;
			long			qwLow3, qwHigh3;
			long			qwMax = 0;

			aVideoCandidates				= new ArrayList();
			aTemp							= new ArrayList();

			// Collect CommercialInstances that are double instances
			foreach (CommercialInstance ci in aInstances)
			{
				if (ci.StartTimeBegin < qwMax)
					continue;

				qwLow1				= ci.EndTimeBegin + 150000000 - qwInstanceTolerance;
				qwLow2				= ci.EndTimeBegin + 300000000 - qwInstanceTolerance;
				qwLow3				= ci.EndTimeBegin + 600000000 - qwInstanceTolerance;
				qwHigh1				= ci.EndTimeEnd + 150000000 + qwInstanceTolerance;
				qwHigh2				= ci.EndTimeEnd + 300000000 + qwInstanceTolerance;
				qwHigh3				= ci.EndTimeEnd + 600000000 + qwInstanceTolerance;

				int k = aVideoCandidates.Count;

				foreach (CommercialInstance ci2 in aInstances)
				{
					if ( ( (ci2.StartTimeBegin < qwHigh1) && (ci2.StartTimeEnd > qwLow1) ) ||
						 ( (ci2.StartTimeBegin < qwHigh2) && (ci2.StartTimeEnd > qwLow2) ) ||
						 ( (ci2.StartTimeBegin < qwHigh3) && (ci2.StartTimeEnd > qwLow3) ) )
					{
						bool	bSkip		= false;
						foreach (CommercialInstance ci3 in aInstances)
						{
							if ( (ci3.StartTimeEnd < ci2.StartTimeBegin) &&
								(ci3.EndTimeBegin > ci.EndTimeEnd) )
							{
								bSkip				= true;
								break;
							}
						}

						if ( AreBordersSeparated(ci.EndTimeBegin, ci.EndTimeEnd, ci2.StartTimeBegin, ci2.StartTimeEnd) == false)
							bSkip		= true;

						if (bSkip == false)
						{
							CommercialInstance	civ = new CommercialInstance();
							civ.StartTimeBegin		= ci.EndTimeBegin;
							civ.StartTimeEnd		= ci.EndTimeEnd;
							civ.EndTimeBegin		= ci2.StartTimeBegin;
							civ.EndTimeEnd			= ci2.StartTimeEnd;

							civ.StartType			= ci.EndType;
							// A neighbour scoring above 50 lends its confidence to the shared
							// border, which lets ScoreInstances award the 50-point border bonus.
							if (ci.Score > 50)
								civ.StartType		= BorderType.HighConfidenceInstance;

							civ.EndType				= ci2.StartType;
							if (ci2.Score > 50)
								civ.EndType			= BorderType.HighConfidenceInstance;

							aVideoCandidates.Add(civ);
							// Instances starting before this point are skipped, so the next bridge
							// cannot start inside one just made.
							qwMax = civ.EndTimeBegin;
							break;
						}
					}
				}

				// The count is unchanged only when no instance-to-instance bridge was made, and
				// only then are black regions tried.
				if ( k == aVideoCandidates.Count)
				{
					CommercialInstance	civ;
					aTemp.Clear();
					foreach (BlackRegion br in aBlackRegions)
					{
						if ( (br.qwStart < qwHigh1) && (br.qwEnd > qwLow1) ||
							( (br.qwStart < qwHigh2) && (br.qwEnd > qwLow2) ||
							  ( (br.qwStart < qwHigh3) && (br.qwEnd > qwLow3) ) ) )
						{
							bool	bSkip		= false;
							foreach (CommercialInstance ci2 in aInstances)
							{
								if ( (ci2.StartTimeEnd < br.qwStart) &&
									(ci2.EndTimeBegin > ci.EndTimeEnd) )
								{
									bSkip				= true;
									break;
								}
							}
							
							if ( AreBordersSeparated(ci.EndTimeBegin, ci.EndTimeEnd, br.qwStart, br.qwEnd) == false)
								bSkip		= true;

							if (bSkip == false)
							{
								civ						= new CommercialInstance();
								civ.StartTimeBegin		= ci.EndTimeBegin;
								civ.StartTimeEnd		= ci.EndTimeEnd;
								civ.EndTimeBegin		= br.qwStart;
								civ.EndTimeEnd			= br.qwEnd;

								civ.StartType			= ci.EndType;
								if (ci.Score > 50)
									civ.StartType		= BorderType.HighConfidenceInstance;

								civ.EndType				= BorderType.Region;
								aTemp.Add(civ);
								qwMax = civ.EndTimeBegin;
							}

						}
					}

					if (aTemp.Count != 0)
					{
						CommercialInstance	cimax;
						cimax				= new CommercialInstance();
						GatherStats(aTemp);
						ScoreInstances(aTemp);

						foreach (CommercialInstance ci2 in aTemp)
						{
							if (ci2.Score > cimax.Score)
								cimax		= ci2;
						}

						aVideoCandidates.Add(cimax);
					}
				}
			}

			// Collect Single/Double instances
			qwMax = 0;

			foreach (BlackRegion br in aBlackRegions)
			{
				if (br.qwStart < qwMax)
					continue;

				qwLow1				= br.qwStart + 150000000 - qwInstanceTolerance;
				qwLow2				= br.qwStart + 300000000 - qwInstanceTolerance;
				qwLow3				= br.qwStart + 600000000 - qwInstanceTolerance;
				qwHigh1				= br.qwEnd + 150000000 + qwInstanceTolerance;
				qwHigh2				= br.qwEnd + 300000000 + qwInstanceTolerance;
				qwHigh3				= br.qwEnd + 600000000 + qwInstanceTolerance;

				foreach (CommercialInstance ci in aInstances)
				{
					if ((ci.StartTimeBegin < qwHigh1) && (ci.StartTimeEnd > qwLow1) ||
						 (ci.StartTimeBegin < qwHigh2) && (ci.StartTimeEnd > qwLow2) ||
						 (ci.StartTimeBegin < qwHigh3) && (ci.StartTimeEnd > qwLow3) )
					{
						bool	bSkip		= false;
						foreach (CommercialInstance ci2 in aInstances)
						{
							if ( (ci2.StartTimeEnd < ci.StartTimeBegin) &&
								(ci2.EndTimeBegin > br.qwEnd) )
							{
								bSkip				= true;
								break;
							}
						}

						// Bridges created in the first pass also block a region-to-instance bridge
						// that would span them.
						foreach (CommercialInstance ci2 in aVideoCandidates)
						{
							if ( (ci2.StartTimeEnd < ci.StartTimeBegin) &&
								(ci2.EndTimeBegin > br.qwEnd) )
							{
								bSkip				= true;
								break;
							}
						}

						if (AreBordersSeparated(br.qwStart, br.qwEnd, ci.StartTimeBegin, ci.StartTimeEnd) == false)
							bSkip		= true;

						if (bSkip == false)
						{
							CommercialInstance	civ = new CommercialInstance();
							civ.StartTimeBegin		= br.qwStart;
							civ.StartTimeEnd		= br.qwEnd;
							civ.EndTimeBegin		= ci.StartTimeBegin;
							civ.EndTimeEnd			= ci.StartTimeEnd;

							civ.StartType			= BorderType.Region;

							civ.EndType				= ci.StartType;
							if (ci.Score > 50)
								civ.EndType			= BorderType.HighConfidenceInstance;

							aVideoCandidates.Add(civ);
							qwMax = civ.EndTimeBegin;
							break;
						}
					}
				}
			}


			return aVideoCandidates;
		}

		/// <summary>
		/// Sets StartSilence when a silent frame lies strictly within half a second of
		/// StartTimeBegin, and EndSilence likewise around EndTimeEnd; the flags are only ever set,
		/// never cleared. LogoDetections is recounted from zero, and LogoRate is logo frames per 15
		/// seconds. Example: 6 logo frames over 45 s give 6 / (45 / 15) = 2.0, above the default
		/// limit of 1.2.
		/// </summary>
		private void GatherStats(ArrayList aCandidates)
		{

			foreach (CommercialInstance ci in aCandidates)
			{
				long	qwLow;
				long	qwHigh;

				foreach (long l in aSilentFrames)
				{
					if (l > (ci.EndTimeEnd+qwInstanceTolerance))
						break;

					qwLow			= ci.StartTimeBegin - qwInstanceTolerance;
					qwHigh			= ci.StartTimeBegin + qwInstanceTolerance;
					if ( (l > qwLow) && (l < qwHigh) )
					{
						ci.StartSilence		= true;
					}

					qwLow			= ci.EndTimeEnd - qwInstanceTolerance;
					qwHigh			= ci.EndTimeEnd + qwInstanceTolerance;
					if ( (l > qwLow) && (l < qwHigh) )
					{
						ci.EndSilence		= true;
					}
				}
			}

			foreach (CommercialInstance ci in aCandidates)
			{
				ci.LogoDetections			= 0;
				foreach (long l in aLogoFrames)
				{
					if (l > ci.EndTimeEnd)
						break;

					if ( (l >= ci.StartTimeBegin) &&
						(l <= ci.EndTimeEnd) )
					{
						ci.LogoDetections++;
					}
				}

				// The span is cut to whole seconds by integer division before the division by
				// 15.0.
				ci.LogoRate			= (double)ci.LogoDetections / ( ((ci.EndTimeEnd - ci.StartTimeBegin) / 10000000 / 15.0) );

			}
		}



		/// <summary>
		/// Returns true only when the second span starts strictly after the first ends and neither
		/// span contains the other. Example: 10–20 and 21–30 are separated, while 10–20 and 20–30
		/// are not.
		/// </summary>
		private bool AreBordersSeparated(long Start1, long End1, long Start2, long End2)
		{
			if ( (Start1 <= Start2) && (End1 >= End2) )
				return false;

			if ( (Start2 <= Start1) && (End2 >= End1) )
				return false;

			if (Start2 <= End1)
				return false;

			return true;
		}

		/// <summary>
		/// Builds a forest of instance trees from the audio and video candidates. The first
		/// candidate becomes a root, as does each candidate overlapping the interior of the latest
		/// root, and every root is then expanded with GenerateNode over the full combined list.
		/// </summary>
		private void CombineCandidates(ArrayList aAudio, ArrayList aVideo)
		{
			ArrayList	aResult;
			ArrayList	aCombined;

			aResult				= new ArrayList();
			aCombined			= new ArrayList();

			aCombined.AddRange(aAudio);
			aCombined.AddRange(aVideo);

			if (aCombined.Count == 0)
				return;

			TreeNode	tnode;
	
			tnode				= new TreeNode();
			tnode.ci			= (CommercialInstance) aCombined[0];

			aResult.Add(tnode);

			foreach (CommercialInstance ci in aCombined)
			{
				if ( (ci.StartTimeBegin < (tnode.ci.EndTimeBegin - 5000000)) &&
					(ci.EndTimeEnd > (tnode.ci.StartTimeEnd + 5000000) ) )
				{
					tnode			= new TreeNode();
					tnode.ci		= ci;
					aResult.Add(tnode);
				}
			}

			foreach (TreeNode t in aResult)
			{
				GenerateNode(t, aCombined);
			}

		}
	}
}
