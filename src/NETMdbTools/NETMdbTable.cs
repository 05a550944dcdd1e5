/*
 * Wraps one native table. It forwards column loading, row fetching and rewinding to native calls
 * on the table pointer, which must be assigned, as GetTable does, before any method is used. It
 * hands out a single reused NETMdbColumn located through an 8-byte native cursor that this object
 * allocates and frees on Dispose.
 */
using System;

namespace NETMdbTools
{
    public partial class NETMdbTable : IDisposable
    {
        #region Public Members


        /// <summary>
        /// Public field Name
        /// </summary>
        public string Name;

        public bool IsSystem;
        #endregion

        #region private vars
        unsafe public CMdbLibTable* table;   

        NETMdbColumn column = new NETMdbColumn();

        unsafe std.TableCursor* itr;

        NETMdbValue value = new NETMdbValue();
        #endregion
        #region Constructors
        unsafe public NETMdbTable()
        {
            // Allocates 8 bytes natively and zeroes them, so the cursor starts holding a null
            // pointer; a null allocation is stored as it is.
            std.TableCursor* cursor = (std.TableCursor*)NativeMethods.@new(8ul);
            if (cursor != null)
                *(long*)cursor = 0L;
            this.itr = cursor;
        }


        #endregion Constructors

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
        protected virtual unsafe void Dispose(bool disposing)
        {
            if(disposing)
            {
                (column as IDisposable)?.Dispose();
                NativeMethods.delete(this.itr);
                this.itr = null;
                (value as IDisposable)?.Dispose();
            }
        }
        #endregion
        #region Methods
        public unsafe void ClearTableColumns()
        {
            NativeMethods.mdb_clear_columns(this.table);
            
        }
        public unsafe void LoadTableColumns()
        {
            NativeMethods.mdb_read_columns(this.table);
        }
        public unsafe bool CursorNextItem()
        {
            // A nonzero return counts as a row read; a caller moves first with CursorMoveFirst,
            // then calls this until it returns false.
            return NativeMethods.mdb_fetch_row(this.table) != 0;
        }
        public unsafe void CursorMoveFirst()
        {
            NativeMethods.mdb_rewind_table(this.table);
        }
        public unsafe NETMdbColumn GetCol()
        {
            // The pointer held in itr plus 40 bytes becomes the column address, and the one shared
            // column object is overwritten on each call.
            this.column.column = (CMdbLibColumn*)(*(long*)this.itr + 40L);
            this.column.LoadFromLib();
            return this.column;
        }
        #endregion Methods
    }
}
