/*
 * Connects DataBase to the native sqlite2 library. ProxyFactory opens the file into a
 * SQLiteNETProxy and registers a progress handler that gets that proxy as its argument. Execute
 * runs SQL through sqlite_exec with the same proxy as the row callback's argument, and retries
 * while the database is busy. DoEvent turns one row into a DataRow, then stores or raises it by
 * the modes Execute set. Close releases the connection, then the handle, then the proxy.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using SQLiteNET;

// The native side of a DataBase: the SQLite connection, the way back to the DataBase and the throttle state
internal unsafe struct SQLiteNETProxy
{
	public void * sqliteDBConnection;
	public ManagedHandle m_database;
	public int m_interval;
	public int m_sleep;
	public int m_tickCount;
	public int m_rowCount;
}

internal unsafe partial class Module
{
	public delegate int sqlite_callback(void * p_instance, int argc, sbyte ** argv, sbyte ** columnNames);
	public delegate int sqlite_progress_callback(void * param);
	/// <summary>
	/// The delegate sits in a static field so it is not collected while SQLite still holds its
	/// function pointer.
	/// </summary>
	static sqlite_progress_callback s_progress_callback = g_sqlite_progress_callback;

	[DllImport("sqlite2")] public extern static int sqlite_exec(void * db, sbyte * sql, sqlite_callback callback, void * arg, sbyte ** errmsg);
	[DllImport("sqlite2")] public extern static void sqlite_progress_handler(void * db, int nOps, sqlite_progress_callback callback, void * arg);
	[DllImport("sqlite2")] public extern static void sqlite_freemem(void * p);

	// SQLiteNETProxy::SQLiteNETProxy(DataBase*): opens the database file
	public static SQLiteNETProxy * ProxyFactory(SQLiteNETProxy * t, DataBase db)
	{
		ManagedHandleSetValue(ManagedHandleInit(&t->m_database), db);
		sbyte * errmsg = null;
		IntPtr name = Marshal.StringToHGlobalAnsi(db.Name);
		t->sqliteDBConnection = sqlite_open((sbyte*)name, 0, &errmsg);
		Marshal.FreeHGlobal(name);
		if (t->sqliteDBConnection == null)
		{
			// The message is copied into a managed string before its native buffer is freed. The
			// handle set above is released because no proxy will own it.
			string msg = new string(errmsg);
			sqlite_freemem(errmsg);
			ManagedHandleFree(&t->m_database);
			throw new SQLiteException(msg, (int)SQLITE_RESULTS.SQLITE_CANTOPEN);
		}
		t->m_interval = t->m_sleep = t->m_rowCount = 0;
		t->m_tickCount = (int)GetTickCount();
		// SQLite calls the handler every 100 virtual machine operations and passes t, so the proxy
		// must stay at this address until Close.
		sqlite_progress_handler(t->sqliteDBConnection, 100, s_progress_callback, t);
		return t;
	}

	// One result row: into the DataTable (DATATABLE mode) and out through OnNewRow (EVENTS mode)
	public static void DoEvent(SQLiteNETProxy * t, int argc, sbyte ** argv, sbyte ** columnNames)
	{
		DataBase db = ManagedHandleValue(&t->m_database);
		DataTable table = db.DataTable;
		// Outside DATATABLE mode there is no result table, so a fresh table made for each row only
		// gives the row its columns.
		if (table == null) table = new DataTable();
		if (table.Columns.Count == 0)
			for (int i = 0; i < argc; i++) table.Columns.Add(new string(columnNames[i]));
		DataRow row = table.NewRow();
		// A NULL column comes through as a null argv[i], so that cell stays DBNull.
		for (int i = 0; i < argc; i++) if (argv[i] != null) row[i] = new string(argv[i]);
		if (db.CurrentDataTableMode == DB_DATA_TABLE_MODE.DATATABLE) table.Rows.Add(row);
		// The count, reset by each Execute, grows in both modes: the third row reaches CallNewRow
		// as 3.
		t->m_rowCount++;
		if (db.CurrentEventMode == DB_EVENT_MODE.EVENTS) db.CallNewRow(t->m_rowCount, row);
	}
}

namespace SQLiteNET
{
	public partial class DataBase
	{
		public unsafe int Execute(string SQL_Query, DB_EVENT_MODE UseEvents, DB_DATA_TABLE_MODE BuildDataTable, int BusyDelayms, int RetryCount)
		{
			m_currentEventMode = UseEvents;
			m_currentDatabTableMode = BuildDataTable;
			m_DataTable_Results = BuildDataTable == DB_DATA_TABLE_MODE.DATATABLE ? new DataTable() : null;
			m_proxy_handle->m_rowCount = 0;
			sbyte * errmsg = null;
			IntPtr sql = Marshal.StringToHGlobalAnsi(SQL_Query);
			int result;
			// With RetryCount 2, a busy database gets up to three attempts, BusyDelayms apart; any
			// other result ends the loop at once.
			while ((result = Module.sqlite_exec(m_proxy_handle->sqliteDBConnection, (sbyte*)sql, Module.g_sqlite_callback, m_proxy_handle, &errmsg))
				== (int)SQLITE_RESULTS.SQLITE_BUSY && RetryCount-- > 0)
			{
				Module.sqlite_freemem(errmsg);
				// errmsg is cleared so the next attempt's message is not confused with the freed
				// one.
				errmsg = null;
				Module.Sleep((uint)BusyDelayms);
			}
			Marshal.FreeHGlobal(sql);
			m_changes = Module.sqlite_changes(m_proxy_handle->sqliteDBConnection);
			if (result != (int)SQLITE_RESULTS.SQLITE_OK)
			{
				// Without a native message, the result code's enum name becomes the text.
				string msg = errmsg == null ? ((SQLITE_RESULTS)result).ToString() : new string(errmsg);
				Module.sqlite_freemem(errmsg);
				throw new SQLiteException(msg, result);
			}
			return result;
		}

		// Closes the connection and frees the proxy
		public unsafe void Close()
		{
			Module.sqlite_close(m_proxy_handle->sqliteDBConnection);
			Module.ManagedHandleFree(&m_proxy_handle->m_database);
			m_destroyProxy();
			m_proxy_handle = null;
		}
	}
}
