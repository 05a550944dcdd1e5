/*
 * Native side of NETMdbDatabase. The constructor marshals the file name to an unmanaged wide
 * string, opens the database through the native library and allocates an 8-byte table cursor. The
 * cursor methods reset or advance that cursor in place, and ReleaseResources frees the database
 * handle and cursor and disposes the current table.
 */
using msclr.interop;

namespace NETMdbTools
{
    public partial class NETMdbDatabase
    {
        #region Constructors
        public unsafe NETMdbDatabase(string fileName)
        {
            using (marshal_context context = new marshal_context())
            {
                char* name;
                // The unmanaged copy is registered on the context's clean-up list, so it is only
                // meant to be used inside this using block, which is where mdb_db_open reads it.
                context._clean_up_list.AddLast(new UnmanagedUnicodeString(&name, fileName));
                this.libdatabase = NativeMethods.mdb_db_open(name);
            }
            std.DatabaseCursor* cursor = (std.DatabaseCursor*)NativeMethods.@new(8ul);
            if (cursor != null)
                *(long*)cursor = 0L;
            this.itr = cursor;
        }
        #endregion Constructors

        #region Methods
        public unsafe void CursorMoveFirst()
        {
            *(long*)this.itr = 0L;
        }
        public unsafe bool CursorNextItem()
        {
            return NativeMethods.mdb_next_table(this.libdatabase, this.itr) != 0;
        }
        unsafe void ReleaseResources()
        {
            NativeMethods.mdb_db_free(this.libdatabase);
            this.libdatabase = null;
            NativeMethods.delete(this.itr);
            this.itr = null;
            this.table.Dispose();
        }
        #endregion Methods
    }
}
