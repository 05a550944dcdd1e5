/*
 * Wraps one native value: the integer and double forms come from native calls, the string form
 * from the pointer stored at its start.
 */
using System;

namespace NETMdbTools
{
    public class NETMdbValue
    {
        #region Public Members
  
        /// <summary>
        /// Public field Value
        /// </summary>
        public string Value;

        public IntPtr ptrvalue;
        #endregion

        #region private vars

        unsafe public CMdbLibValue* value;

        #endregion

        #region Methods
        public unsafe int GetIntValue()
        {
            return NativeMethods.mdb_value_int(this.value);
        }
        public unsafe double GetDoubleValue()
        {
            return NativeMethods.mdb_value_double(this.value);
        }
        public unsafe void LoadFromLib()
        {
            // Both fields come from the same first 8 bytes: Value gets a managed copy of the
            // UTF-16 text there, and ptrvalue keeps the raw address.
            this.Value = new string((char*)*(long*)this.value);
            this.ptrvalue = (IntPtr)(*(long*)this.value);
        }
        #endregion Methods
    }
}
