/* Stand-in for sqlite.dll (the SQLite 2.8 C library) and for the few C runtime and Win32 calls
   (operator new/delete, _itoa, Sleep, GetTickCount) that 006_SQLiteNET's Module links to.
   SQLite 2 is not served on Debian 12: each SQLite 2 call is handed on to Debian's libsqlite3,
   so the database files are SQLite 3 files. Built into libsqlite2.so by 006_SQLiteNET/SQLiteNET.csproj. */
#include <stdlib.h>
#include <time.h>
#include <sqlite3.h>

typedef struct sqlite { sqlite3 *db; int changes; } sqlite;
typedef int (*sqlite_callback)(void *, int, char **, char **);

sqlite *sqlite_open(const char *filename, int mode, char **errmsg)
{
	sqlite *p = malloc(sizeof *p);
	if (sqlite3_open(filename, &p->db) != SQLITE_OK) {
		if (errmsg) *errmsg = sqlite3_mprintf("%s", sqlite3_errmsg(p->db));
		sqlite3_close(p->db);
		free(p);
		return NULL;
	}
	p->changes = 0;
	return p;
}

void sqlite_close(sqlite *p) { sqlite3_close(p->db); free(p); }

/* SQLite 2 counts the rows changed by the whole sqlite_exec call, not by its last statement */
int sqlite_exec(sqlite *p, const char *sql, sqlite_callback cb, void *arg, char **errmsg)
{
	int before = sqlite3_total_changes(p->db);
	int rc = sqlite3_exec(p->db, sql, cb, arg, errmsg);
	p->changes = sqlite3_total_changes(p->db) - before;
	return rc;
}

int sqlite_changes(sqlite *p) { return p->changes; }
int sqlite_last_insert_rowid(sqlite *p) { return (int)sqlite3_last_insert_rowid(p->db); }
void sqlite_interrupt(sqlite *p) { sqlite3_interrupt(p->db); }
void sqlite_progress_handler(sqlite *p, int nOps, int (*cb)(void *), void *arg) { sqlite3_progress_handler(p->db, nOps, cb, arg); }
const char *sqlite_libversion(void) { return sqlite3_libversion(); }
const char *sqlite_libencoding(void) { return "UTF-8"; } /* the char* API of SQLite 3 is UTF-8 */
void sqlite_freemem(void *p) { sqlite3_free(p); }

/* C runtime and Win32 */
void *new(unsigned int size) { return malloc(size); }
void delete(void *p) { free(p); }

char *_itoa(int value, char *buf, int radix)
{
	char tmp[33];
	unsigned int u = (radix == 10 && value < 0) ? -(unsigned int)value : (unsigned int)value;
	int n = 0, i = 0;
	do { tmp[n++] = "0123456789abcdefghijklmnopqrstuvwxyz"[u % radix]; u /= radix; } while (u);
	if (radix == 10 && value < 0) buf[i++] = '-';
	while (n) buf[i++] = tmp[--n];
	buf[i] = 0;
	return buf;
}

void Sleep(unsigned int ms)
{
	struct timespec t = { ms / 1000, (long)(ms % 1000) * 1000000 };
	nanosleep(&t, NULL);
}

unsigned int GetTickCount(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (unsigned int)(t.tv_sec * 1000 + t.tv_nsec / 1000000);
}
