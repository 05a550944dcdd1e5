/*
 * Exposes the name of one native column by reading a string pointer out of the native column
 * structure.
 */
namespace NETMdbTools
{
    public class NETMdbColumn
    {
        #region Public Members

        /// <summary>
        /// Public field Name
        /// </summary>
        public string Name;
        #endregion

        #region private vars
        unsafe public CMdbLibColumn* column;        
        #endregion

        #region Methods 
        public unsafe void LoadFromLib()
        {
            // Reads the first 8 bytes of the struct as a pointer to null-terminated UTF-16 text
            // and copies it; column must be set first.
            this.Name = new string((char*)*(long*)this.column);
        }
        #endregion Methods
    }
}
