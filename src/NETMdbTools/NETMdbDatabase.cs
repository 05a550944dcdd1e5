/*
 * Declares fixed-size structs for native library objects and a managed class around the native
 * database handle. NETMdbDatabase passes libdatabase to native calls and takes its first 8 bytes
 * as the open marker. It hands out one shared NETMdbTable whose pointer comes from the database
 * cursor, so each GetTable call overwrites what earlier calls returned.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

#region Unmanaged
/// <summary>
/// Size gives the struct 24 bytes although only the first 8 are named; the rest is reached only
/// through pointers and offsets.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal unsafe struct CMdbLibDatabase
{
    private long data;
};

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
public unsafe struct CMdbLibTable
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
public unsafe struct CMdbLibColumn
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
public unsafe struct CMdbLibValue
{
    private long data;
}
#endregion

namespace NETMdbTools
{
    public partial class NETMdbDatabase : IDisposable
    {
        unsafe std.DatabaseCursor* itr;
        NETMdbTable table = new NETMdbTable();
        unsafe CMdbLibDatabase* libdatabase = null;

        #region Dispose

        /// <summary>
        /// Implements IDispose interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Provides a Dispose method.
        /// </summary>
        /// <param name="disposing">
        /// If disposing, deallocate managed objects.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Resources are released only on the explicit Dispose path.
                ReleaseResources();
            }
        }
        #endregion
        #region Methods
        public unsafe void Close()
        {
            // A nonzero first 8 bytes counts as open, the same test IsOpen uses, and only then is
            // the close call made.
            if (*(long*)this.libdatabase != 0L)
                NativeMethods.mdb_db_close(this.libdatabase);

        }
        public unsafe void LoadTables()
        {
            NativeMethods.mdb_load_tables(this.libdatabase);
        }

        public unsafe bool IsOpen()
        {
            return *(long*)this.libdatabase != 0L;
        }

        public unsafe NETMdbTable GetTable()
        {
            // Reads the pointer stored in the cursor, adds 40 bytes and treats that address as the
            // native table, then refreshes the table's fields from it.
            this.table.table = (CMdbLibTable*)(*(long*)this.itr + 40L);
            this.table.LoadFromLib();
            return table;

        }
        #endregion Methods
    }
}
