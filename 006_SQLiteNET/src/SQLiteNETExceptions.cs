/*
 * Exception that carries the numeric SQLite result code, read-only after construction, alongside
 * its message.
 */
using System;
namespace SQLiteNET
{
	public class SQLiteException : Exception
	{
		private int m_errorCode;
		
		public int ErrorCode
		{
			get
			{
				return m_errorCode;
			}
		}

		public SQLiteException(string msg,int errorCode):base(msg)
		{
			m_errorCode = errorCode;
		}
	}
}
