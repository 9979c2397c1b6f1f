// Example: SQLiteNETExample DBFILE "SQL" ["SQL" ...] runs each statement, prints Changes and the rows.
using System;
using System.Data;
using SQLiteNET;

class Example
{
	static void Main(string[] args)
	{
		DataBase db = new DataBase(args[0]);
		for (int i = 1; i < args.Length; i++)
		{
			db.Execute(args[i]);
			Console.WriteLine(args[i] + "  -> Changes " + db.Changes);
			foreach (DataRow row in db.DataTable.Rows) Console.WriteLine("  " + string.Join(" | ", row.ItemArray));
		}
		db.Close();
	}
}
