/*
 * Helpers for moving data between managed and native memory, each released through the usual
 * Dispose(bool) pattern. marshal_context keeps a list of intermediates and disposes each one that
 * implements IDisposable. UnmanagedUnicodeString copies a managed string into global memory and
 * hands its address to the caller. NativeBuffer releases its native sbyte buffer through
 * NativeMethods.DeleteArray.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        /// <summary>
        /// Static, so one flag is shared by every subclass; it starts true and nothing here changes
        /// it.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        // Clean up list of the marshalled intermediates
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void cleanup_clean_up_list()
        {
            // The as-cast makes entries that are not IDisposable be skipped; the list is left as
            // it is after the loop.
            foreach (object item in _clean_up_list)
            {
                (item as IDisposable)?.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose call reaches the list; the false path does nothing.
            if (disposing)
            {
                cleanup_clean_up_list();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public class CleanUpToken
        {
            public CleanUpToken()
            {
            }
        }
    }

    internal class NativeBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        private unsafe void FreeBuffer()
        {
            NativeMethods.DeleteArray(_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual unsafe void Dispose(bool disposing)
        {
            if (disposing)
            {
                NativeMethods.DeleteArray(_ptr);
            }
            else
            {
                FreeBuffer();
            }
            // Clearing the pointer after release means a later call passes null to DeleteArray
            // rather than the freed address.
            _ptr = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class UnmanagedUnicodeString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe UnmanagedUnicodeString(char** _to_object, string _from_object)
        {
            // The copy ends with a null character, so the caller's char* reads as a C-style wide
            // string until this object is disposed; a null string gives IntPtr.Zero, so
            // *_to_object becomes null.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        private void FreeString()
        {
            // The zero check and reset mean repeated calls free the block only once.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            FreeString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
