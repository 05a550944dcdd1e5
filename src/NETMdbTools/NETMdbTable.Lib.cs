/*
 * Reads the native table record: a name pointer at offset 0 and a system flag at offset 8.
 * GetValue takes the value pointer at offset 48 of the current column node and reloads one shared
 * value object, so every call returns the same, overwritten instance.
 */
namespace NETMdbTools
{
    public partial class NETMdbTable
    {
        #region Methods
        public unsafe void LoadFromLib()
        {
            this.Name = new string((char*)*(long*)this.table);
            this.IsSystem = *(int*)((long)this.table + 8L) != 0;
        }
        public unsafe void ColumnMoveFirst()
        {
            *(long*)this.itr = 0L;
        }
        public unsafe bool ColumnNextItem()
        {
            return NativeMethods.mdb_next_column(this.table, this.itr) != 0;
        }
        public unsafe NETMdbValue GetValue()
        {
            this.value.value = (CMdbLibValue*)(*(long*)(*(long*)this.itr + 48L));
            this.value.LoadFromLib();
            return this.value;
        }
        #endregion Methods
    }
}
