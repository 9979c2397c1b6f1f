/*
 * Declares the native entry points exported by the sqlite2 library and the static glue between the
 * native SQLiteNETProxy structure and managed DataBase objects. The row callback forwards each
 * result row to DoEvent when it is given a proxy pointer, and the progress callback uses the
 * proxy's m_interval, m_sleep and m_tickCount fields to pause long queries. ManagedHandle helpers
 * keep a DataBase reachable from unmanaged memory through a GCHandle stored as a 64-bit integer.
 * They are meant to be used in order: ManagedHandleInit, then ManagedHandleSetValue, then
 * ManagedHandleValue as needed, and ManagedHandleFree last.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SQLiteNET;

// Keeps a GC handle to a managed DataBase object so that unmanaged code can reach it
internal struct ManagedHandle
{
	/// <summary>
	/// Holds the GCHandle converted to a long; zero means no handle is allocated, which
	/// ManagedHandleFree relies on.
	/// </summary>
	public long m_Instance;
}

internal unsafe partial class Module
{
	// Some default Win32 functions and SQLite functions we need to 
	// call from our wrapper 

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static void * @new(uint size);      // C++ Allocator	

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static void delete(void * p);  // C++ Deallocator
	
	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static sbyte * sqlite_libencoding();
	
	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static sbyte * sqlite_libversion();
	
	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static void sqlite_interrupt(void * db);  // Interrupt a command

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static void Sleep(uint milliseconds);       // Threading sleep

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static uint GetTickCount();    // Get a Tick Count from Win32

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static void * sqlite_open(sbyte * filename, int mode, sbyte ** errmsg);

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static void sqlite_close(void * db);

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static sbyte * _itoa(int value, sbyte * buffer, int radix);

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static int sqlite_last_insert_rowid(void * db);

	[System.Security.SuppressUnmanagedCodeSecurity]
	[DllImport("sqlite2"), MethodImplAttribute(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public extern static int sqlite_changes(void * db);

	// ***************************
	// DataBase pass through methods
	public static void g_sqlite_interrupt(SQLiteNETProxy * t ) { sqlite_interrupt(t->sqliteDBConnection); }
	/// <summary>
	/// Stores the values read by g_sqlite_progress_callback; an interval of zero turns throttling
	/// off.
	/// </summary>
	public static void g_sqlite_throttle(SQLiteNETProxy * t,int interval,int sleep) {t->m_interval = interval;t->m_sleep = sleep;}

	// ***************************
	// SQLITE Callback Functions
	public static int g_sqlite_callback(void * p_instance, int argc, sbyte ** argv, sbyte ** columnNames)  
	{   
		if (p_instance != null) DoEvent((SQLiteNETProxy*)p_instance,argc,argv,columnNames);
		// Returning zero lets SQLite continue, since a nonzero callback result aborts the query.
		return 0;
	}

	public static int g_sqlite_progress_callback(void * param) 
	{
		SQLiteNETProxy * proxy = (SQLiteNETProxy*)param;
		// Each check returns zero so the query is never aborted, even when throttling is skipped.
		if (proxy == null) return 0;
		if (proxy->m_interval == 0) return 0;
		// Subtracting as int and comparing as uint survives tick counter wraparound: a stored tick
		// of -6 (4294967290) and a current tick of 4 give 10 elapsed. With interval 100, an
		// elapsed time of 150 sleeps m_sleep milliseconds and restarts the count.
		if ( (uint)((int)GetTickCount() - proxy->m_tickCount) > (uint)proxy->m_interval ) {
			Sleep((uint)proxy->m_sleep);
			proxy->m_tickCount = (int)GetTickCount();
		}
		return 0;
	}

	public static ManagedHandle * ManagedHandleInit(ManagedHandle * t) 
	{ 
		// A normal handle with no target is created now and filled by ManagedHandleSetValue; the
		// handle keeps its target alive until freed.
		GCHandle _newInstance = GCHandle.Alloc(null);
		t->m_Instance = ((IntPtr)_newInstance).ToInt64();
		return t;
	}
	
	/// <summary>
	/// Zeroing m_Instance after Free makes a second call do nothing.
	/// </summary>
	public static void ManagedHandleFree(ManagedHandle * t) { if(t->m_Instance != 0) { ((GCHandle)new IntPtr(t->m_Instance)).Free(); t->m_Instance=0; } }
	
	public static ManagedHandle * ManagedHandleSetValue(ManagedHandle * t, DataBase o) { GCHandle handle = (GCHandle)new IntPtr(t->m_Instance); handle.Target = o; return t; }
	/// <summary>
	/// Returns null until a target has been set.
	/// </summary>
	public static DataBase ManagedHandleValue(ManagedHandle * t) { return (DataBase)((GCHandle)new IntPtr(t->m_Instance)).Target; }
}
