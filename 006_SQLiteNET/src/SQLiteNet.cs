// A wrapper class for the SQLite native embedded database.

using System.Runtime.CompilerServices;
using System.Data;

namespace SQLiteNET
{
	public class SQLiteNet
	{
		public SQLiteNet()
		{
		}
	}

	// The DataBase class holds the results of the SQL Query
	// The Changes class variable hold the number of "rows" affected by the call to Execute
	// The DataTable class variable hold the results of the call to Execute
	// The following are the available result codes from the SQLite driver
	public enum SQLITE_RESULTS
	{
	    SQLITE_OK	=0,   /* Successful result */
	    SQLITE_ERROR     =1,   /* SQL error or missing database */
	    SQLITE_INTERNAL  =2,   /* An internal logic error in SQLite */
	    SQLITE_PERM      =3,   /* Access permission denied */
	    SQLITE_ABORT     =4,   /* Callback routine requested an abort */
	    SQLITE_BUSY      =5,   /* The database file is locked */
	    SQLITE_LOCKED    =6,   /* A table in the database is locked */
	    SQLITE_NOMEM     =7,   /* A malloc() failed */
	    SQLITE_READONLY  =8,   /* Attempt to write a readonly database */
	    SQLITE_INTERRUPT =9,   /* Operation terminated by sqlite_interrupt() */
	    SQLITE_IOERR     =10,  // Some kind of disk I/O error occurred
	    SQLITE_CORRUPT   =11,  // The database disk image is malformed
	    SQLITE_NOTFOUND  =12,  // (Internal Only) Table or record not found 
	    SQLITE_FULL      =13,  // Insertion failed because database is full 
	    SQLITE_CANTOPEN  =14,  // Unable to open the database file 
	    SQLITE_PROTOCOL  =15,  // Database lock protocol error 
	    SQLITE_EMPTY     =16,  // (Internal Only) Database table is empty 
	    SQLITE_SCHEMA    =17,  // The database schema changed 
	    SQLITE_TOOBIG    =18,  // Too much data for one row of a table 
	    SQLITE_CONSTRAINT=19,  // Abort due to contraint violation 
	    SQLITE_MISMATCH  =20,  // Data type mismatch 
	    SQLITE_MISUSE    =21,  // Library used incorrectly 
	    SQLITE_NOLFS     =22,  // Uses OS features not supported on host 
	    SQLITE_AUTH      =23,  // Authorization denied 
	    SQLITE_FORMAT    =24,  // Auxiliary database format error 
	    SQLITE_ROW	     =100, // sqlite_step() has another row ready 
	    SQLITE_DONE      =101  // sqlite_step() has finished executing 
	}
	
	public partial class DataBase
	{
		/// <summary>
		/// Releases the block that the constructor allocated with Module.@new.
		/// </summary>
		protected unsafe void m_destroyProxy() { Module.delete(m_proxy_handle); }

		// Local instance of the Results DataTable
		// Filled by these private members
		private DataTable m_DataTable_Results;
		
		/// <summary>
		/// Null after an Execute in NODATATABLE mode.
		/// </summary>
		public DataTable DataTable { get{return m_DataTable_Results;} }
		
		private string  m_databaseName;
		/// <summary>
		/// Set from sqlite_changes after each Execute, even a failed one.
		/// </summary>
		private int     m_changes;
		
		public string Name
		{
			get 
			{
				return m_databaseName;
			}
			set
			{
				m_databaseName = value;
			}
		}

		public int Changes
		{
			get 
			{
				return m_changes;
			}
			set 
			{
				m_changes = value;
			}
		}
		
		public unsafe DataBase(string p_databaseName)
		{
			m_databaseName = p_databaseName;
			// The block must hold a whole SQLiteNETProxy, since ProxyFactory writes all of its
			// fields.
			m_proxy_handle = (SQLiteNETProxy*)Module.@new(288u);
			try
			{
				if(m_proxy_handle != null) m_proxy_handle = Module.ProxyFactory(m_proxy_handle,this);
			}
			catch
			{
				// ProxyFactory has already freed the GC handle before throwing, so only the memory
				// block is left to release here.
				Module.delete(m_proxy_handle);
				throw;
			}
		}
		
		public static unsafe string sqlite_libencoding() { return new string(Module.sqlite_libencoding()); }
		public static unsafe string sqlite_libversion () { return new string(Module.sqlite_libversion ()); }
		
		/// <summary>
		/// Defaults to no events and a built DataTable.
		/// </summary>
		public int Execute(string SQL_Query,int BusyDelayms,int RetryCount)
		{
			return Execute(SQL_Query,DB_EVENT_MODE.NOEVENTS,DB_DATA_TABLE_MODE.DATATABLE,BusyDelayms,RetryCount);
		}
		
        public int Execute(string SQL_Query,DB_EVENT_MODE UseEvents,DB_DATA_TABLE_MODE BuildDataTable)
        {		
			// Defaults to 10 ms between busy retries and 3 retries.
			return Execute(SQL_Query,UseEvents,BuildDataTable,10,3);
		}
		
		public int Execute(string SQL_Query)
		{
			// Uses all defaults: no events, DataTable built, 10 ms and 3 retries.
			return Execute(SQL_Query,DB_EVENT_MODE.NOEVENTS,DB_DATA_TABLE_MODE.DATATABLE,10,3);
		}
		
		// Please refer to the documentation of this class for further details on using events and data tables
		public DB_EVENT_MODE CurrentEventMode          { get { return m_currentEventMode; } }
		public DB_DATA_TABLE_MODE CurrentDataTableMode { get {return m_currentDatabTableMode; } }
		
		/// <summary>
		/// Ends the running operation on this connection with SQLITE_INTERRUPT.
		/// </summary>
		public unsafe void Interrupt()     {	Module.g_sqlite_interrupt(m_proxy_handle);              }
		/// <summary>
		/// During a query, sleeps for sleep ms each time more than interval ms have passed. An
		/// interval of 0 disables it.
		/// </summary>
		public unsafe void Throttle(int interval,int sleep) { Module.g_sqlite_throttle(m_proxy_handle,interval,sleep); }
		
		// Internally, this class uses the SQLNETProxy class that passes events put of the
		// unmanaged layer and into the managed layer.
		private unsafe SQLiteNETProxy * m_proxy_handle;
		
		private DB_EVENT_MODE m_currentEventMode;
		private DB_DATA_TABLE_MODE m_currentDatabTableMode;
		
		/// <summary>
		/// RowCount is the 1-based position of the row within the current Execute.
		/// </summary>
		public delegate void __Delegate_OnNewRow(int RowCount,DataRow CurrentRow); public event __Delegate_OnNewRow OnNewRow;

        /// <summary>
        /// Synchronized locks the instance, so handlers for one DataBase never run concurrently
        /// through this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected void raise_OnNewRow(int RowCount,DataRow CurrentRow)
        {
            if ( OnNewRow != null ) OnNewRow( RowCount, CurrentRow);
        }
		
		/// <summary>
		/// Public because Module.DoEvent raises the event from outside the class, and an event can
		/// only be invoked inside its declaring class.
		/// </summary>
		public void CallNewRow(int RowCount,DataRow CurrentRow) { raise_OnNewRow(RowCount,CurrentRow); }
	}
	
	// A value of "EVENTS" make the wrapper report events back 
	// to the calling code (and in case "DATATABLE" a DataTable is generated)
	public enum DB_EVENT_MODE       { NOEVENTS     = 0     , EVENTS      = 1};
	public enum DB_DATA_TABLE_MODE  { NODATATABLE  = 0     , DATATABLE   = 1};
}
