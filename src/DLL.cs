/*
 * Declares the exports of a native library through P/Invoke and wraps each one in a public static
 * method that callers use instead. The wrappers keep no state: the class has no fields, so any
 * state between calls lives in the native library. Each wrapper runs its import inside a try with
 * an empty catch and returns a preset default of false, 0 or nothing when the call throws. The
 * item calls share an integer index: GetVectorSize gives a count, GetItemInfo fills an ITEM_INFO
 * for one index, and SetCheckBox and InstallItems act on an index.
 */
using System;
using System.Runtime.InteropServices;
using ITEM_INFO = AsInsWiz_CSharp.ItemInfo.ITEM_INFO;

namespace AsInsWiz_CSharp
{
    class DLL
    {
        /// <summary>
        /// The library is loaded on the first call to any import, not at startup, so a missing file
        /// or export raises an exception only at that call; Cdecl must match how the native exports
        /// are built, or the stack is left unbalanced on 32-bit processes.
        /// </summary>
        [DllImport("\\Lib\\AsDriverCD.dll", EntryPoint = "Dll_Initialize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool Initialize();

        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_UnInitialize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool UnInitialize();

        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_GetIsContinue", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetIsContinue();

        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_GetIsReboot", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool GetIsReboot();

        /// <summary>
        /// The native side receives the index as a 32-bit integer, and the bool result comes back
        /// as a 4-byte Win32 BOOL, which is the default marshalling for bool.
        /// </summary>
        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_InstallItems", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool InstallItems(Int32 iItemIndex);

        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_GetVectorSize", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern int GetVectorSize();

        /// <summary>
        /// The struct is passed by reference, so its fields are copied to native memory before the
        /// call and copied back after it.
        /// </summary>
        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_GetItemInfo", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern void GetItemInfo(Int32 iItemIndex, ref ITEM_INFO item_info);

        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_SetCheckBox", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern void SetCheckBox(Int32 iItemIndex, bool bIsSelected);
         
        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_SystemPower", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern void SystemPower(bool bIsShutdown);

        /// <summary>
        /// With no EntryPoint, the export must be named exactly WriteLogFile; the same holds for
        /// the three logging imports below. StringBuilder arguments are passed as writable
        /// wide-char buffers because of CharSet.Unicode.
        /// </summary>
        [DllImport(@"\Lib\AsDriverCD.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool WriteLogFile(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true);

        [DllImport(@"\Lib\AsDriverCD.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool WriteLogFileN(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true);

        [DllImport(@"\Lib\AsDriverCD.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool WriteLogFileReturnCode(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, Int32 dwRet, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true);

        [DllImport(@"\Lib\AsDriverCD.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool WriteLogFileReturnCodeN(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, Int32 dwRet, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true);

        [DllImport(@"\Lib\AsDriverCD.dll", EntryPoint = "Dll_SnapshotDesktop", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        static extern bool SnapshotDesktop(System.Text.StringBuilder lpwszFileName);

        /// <summary>
        /// Every wrapper below follows this pattern: bRet starts false and is overwritten only if
        /// the import returns, so false also covers a library that could not be loaded or an export
        /// that was not found.
        /// </summary>
        public static bool Dll_Initialize()
        {
            bool bRet = false;
            try
            {
                bRet = Initialize();
            }
            catch { }
            return bRet;
        }

        public static bool Dll_UnInitialize()
        {
            bool bRet = false;
            try
            {
                bRet = UnInitialize();
            }
            catch { }
            return bRet;
        }

        public static bool Dll_GetIsContinue()
        {
            bool bRet = false;
            try
            {
                bRet = GetIsContinue();
            }
            catch { }
            return bRet;
        }

        public static bool Dll_GetIsReboot()
        {
            bool bRet = false;
            try
            {
                bRet = GetIsReboot();
            }
            catch { }
            return bRet;
        }

        public static bool Dll_InstallItems(Int32 iItemIndex)
        {
            bool bRet = false;
            try
            {
                bRet = InstallItems(iItemIndex);
            }
            catch { }
            return bRet;
        }

        /// <summary>
        /// Returns 0 when the call throws, so a caller that loops from 0 to the size minus one does
        /// no work in that case.
        /// </summary>
        public static int Dll_GetVectorSize()
        {
            int iRet = 0;
            try
            {
                iRet = GetVectorSize();
            }
            catch { }
            return iRet;
        }

        /// <summary>
        /// If the import throws before the native call runs, for example because the library cannot
        /// be loaded, item_info keeps the values the caller passed in.
        /// </summary>
        public static void Dll_GetItemInfo(Int32 iItemIndex, ref ITEM_INFO item_info)
        {
            try
            {
                GetItemInfo(iItemIndex, ref item_info);
            }
            catch { }
        }

        /// <summary>
        /// This passes the selection state for one item index to the native side and returns
        /// nothing, so the caller gets no sign of whether it took effect.
        /// </summary>
        public static void Dll_SetCheckBox(Int32 iItemIndex, bool bIsSelected) 
        {
            try
            {
                SetCheckBox(iItemIndex, bIsSelected);
            }
            catch { }
        }

        /// <summary>
        /// Whatever the native call does, any exception it raises is swallowed and the caller
        /// continues.
        /// </summary>
        public static void Dll_SystemPower(bool bIsShutdown)
        {
            try
            {
                SystemPower(bIsShutdown);
            }
            catch { }
        }

        /// <summary>
        /// The optional function name and timestamp flag are C# defaults, so omitting them passes
        /// null and true to the native function.
        /// </summary>
        public static bool Dll_WriteLogFile(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true)
        {
            bool bRet = false;
            try
            {
                bRet = WriteLogFile(lpcwszPath, lpcwszString, lpcwszFunctionName, bTime);
            }
            catch { }
            return bRet;
        }

        public static bool Dll_WriteLogFileN(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true)
        {
            bool bRet = false;
            try
            {
                bRet = WriteLogFileN(lpcwszPath, lpcwszString, lpcwszFunctionName, bTime);
            }
            catch { }
            return bRet;
        }

        /// <summary>
        /// dwRet is passed as a signed 32-bit value next to the message text.
        /// </summary>
        public static bool Dll_WriteLogFileReturnCode(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, Int32 dwRet, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true)
        {
            bool bRet = false;
            try
            {
                bRet = WriteLogFileReturnCode(lpcwszPath, lpcwszString, dwRet, lpcwszFunctionName, bTime);
            }
            catch { }
            return bRet;
        }

        public static bool Dll_WriteLogFileReturnCodeN(System.Text.StringBuilder lpcwszPath, System.Text.StringBuilder lpcwszString, Int32 dwRet, System.Text.StringBuilder lpcwszFunctionName = null, bool bTime = true)
        {
            bool bRet = false;
            try
            {
                bRet = WriteLogFileReturnCodeN(lpcwszPath, lpcwszString, dwRet, lpcwszFunctionName, bTime);
            }
            catch { }
            return bRet;
        }

        /// <summary>
        /// The file name goes to the native side as a wide-char buffer, and false is returned both
        /// when the native call reports false and when it throws.
        /// </summary>
        public static bool Dll_SnapshotDesktop(System.Text.StringBuilder lpwszFileName)
        {
            bool bRet = false;

            try
            {
                bRet = SnapshotDesktop(lpwszFileName);
            }
            catch { }
            return bRet;
        }
    }
}
