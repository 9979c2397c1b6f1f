/*
 * Rewrites the text file named by the first argument so one fixed phrase becomes another on every
 * line, writing to a temporary copy that then replaces the original.
 */
using System;
using System.IO;

namespace EditPathInFile
{
	class EditPath
	{
		[STAThread]
		static void Main(string[] args)
		{
			string path = args[0];
			string line;

			FileInfo ficlean = new FileInfo(path);
			FileInfo fictemp = new FileInfo(path + ".temp");

			// OpenOrCreate turns a missing file into an empty one, so the result is an empty file.
			FileStream sourceStream = new FileStream(path, FileMode.OpenOrCreate);
			FileStream tempStream = new FileStream(path + ".temp", FileMode.Create);

			StreamReader sr = new StreamReader(sourceStream);
			StreamWriter tw = new StreamWriter(tempStream);

			while ((line = sr.ReadLine()) != null)
			{
				line = line.Replace("Personal Video Station", "Beyond TV");
				tw.WriteLine(line);
			}
                
			sr.Close();
			// Closing flushes buffered lines, so the copy is complete before it replaces the
			// original.
			tw.Close();

			// MoveTo fails if the target exists, so the original is deleted first.
			ficlean.Delete();
			fictemp.MoveTo(path);
		}
	}
}
