/*
 * Declares the P/Invoke entry points of the native MdbLib wrapper, covering allocation, opening
 * and freeing a database, loading and walking tables and columns, fetching rows and converting
 * values. It also defines 8-byte opaque structs that stand in for the native map iterators used as
 * cursors.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// The native half lives in libMdbLib.so (src/MdbLib/MdbLib.cpp); its exports
// do not take libmdb's own names, so each member names its EntryPoint.
internal static unsafe class NativeMethods
{
    /// <summary>
    /// DllImport resolves this bare name with platform naming, so on Linux it loads libMdbLib.so.
    /// </summary>
    const string Lib = "MdbLib";

    [DllImport(Lib, EntryPoint = "mdblib_new")]
    internal static extern void* @new(ulong size);

    [DllImport(Lib, EntryPoint = "mdblib_delete")]
    internal static extern void delete(void* p);

    [DllImport(Lib, EntryPoint = "mdblib_delete_array")]
    internal static extern void DeleteArray(void* p);

    [DllImport(Lib, EntryPoint = "mdblib_db_open")]
    internal static extern CMdbLibDatabase* mdb_db_open(char* fileName);

    [DllImport(Lib, EntryPoint = "mdblib_db_close")]
    internal static extern void mdb_db_close(CMdbLibDatabase* database);

    [DllImport(Lib, EntryPoint = "mdblib_db_free")]
    internal static extern void mdb_db_free(CMdbLibDatabase* database);

    [DllImport(Lib, EntryPoint = "mdblib_load_tables")]
    internal static extern void mdb_load_tables(CMdbLibDatabase* database);

    [DllImport(Lib, EntryPoint = "mdblib_next_table")]
    internal static extern int mdb_next_table(CMdbLibDatabase* database, std.DatabaseCursor* cursor);

    [DllImport(Lib, EntryPoint = "mdblib_read_columns")]
    internal static extern void mdb_read_columns(CMdbLibTable* table);

    [DllImport(Lib, EntryPoint = "mdblib_clear_columns")]
    internal static extern void mdb_clear_columns(CMdbLibTable* table);

    [DllImport(Lib, EntryPoint = "mdblib_next_column")]
    internal static extern int mdb_next_column(CMdbLibTable* table, std.TableCursor* cursor);

    [DllImport(Lib, EntryPoint = "mdblib_rewind_table")]
    internal static extern void mdb_rewind_table(CMdbLibTable* table);

    [DllImport(Lib, EntryPoint = "mdblib_fetch_row")]
    internal static extern int mdb_fetch_row(CMdbLibTable* table);

    [DllImport(Lib, EntryPoint = "mdblib_value_int")]
    internal static extern int mdb_value_int(CMdbLibValue* value);

    [DllImport(Lib, EntryPoint = "mdblib_value_double")]
    internal static extern double mdb_value_double(CMdbLibValue* value);
}

namespace std
{
    // std::map<long, CMdbLibTable>::iterator: one node pointer, its item at node + 40
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal unsafe struct DatabaseCursor
    {
        /// <summary>
        /// Holds the iterator's node pointer. Zero is the start position written by
        /// CursorMoveFirst.
        /// </summary>
        private long data;
    }

    // std::map<long, CMdbLibColumn>::iterator
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal unsafe struct TableCursor
    {
        /// <summary>
        /// GetValue dereferences this node pointer and reads the current column's value pointer at
        /// node + 48.
        /// </summary>
        private long data;
    }
}
