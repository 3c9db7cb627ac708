/*
 * Defines the managed mirror of the native per-item record that GetItemInfo fills through a
 * by-reference call. Sequential layout, Unicode strings and fixed-size inline buffers make the
 * field order and sizes match the native struct one-to-one.
 */
using System;
using System.Runtime.InteropServices;

namespace AsInsWiz_CSharp
{
    class ItemInfo
    {			 
        /// <summary>
        /// Fields must stay in this order and keep their types, because marshalling copies them by
        /// position: 17 strings of 2048 bytes, 4 Int32 and 10 bools of 4 bytes each give 34816 + 16
        /// + 40 = 34872 bytes in total.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)] 
        public struct  ITEM_INFO 
        {
	        public Int32 ItemIndex;
	        public Int32 ItemNumber;
	        /// <summary>
	        /// ByValTStr with SizeConst 1024 embeds a 1024-wchar buffer inline. Reading stops at
	        /// the first null, and a longer string written from managed code is cut to 1023
	        /// characters plus the terminator.
	        /// </summary>
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
	        public string wszDisplayName;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)] 
	        public string wszDisplayVersion;																//https://msdn.microsoft.com/zh-cn/library/System.Runtime.InteropServices.MarshalAsAttribute(v=vs.90).aspx
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string wszDescription;
	        /// <summary>
	        /// Each bool is marshalled as a 4-byte BOOL, so the native struct must use a 4-byte
	        /// boolean type here, not a 1-byte one.
	        /// </summary>
	        public bool   bIsInstallFailed;
	        public bool   bIsSelected;
	        public bool   bIsInstalled;
	        public bool   bNeedUninstall;
	        public bool   bRebootAfterPrePatch;
	        public bool   bRebootAfterUninstall;
	        public bool   bRebootAfterInstall;
	        public bool   bRebootAfterPostPatch;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]	
	        public string wszItemType;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]	
	        public string wszCatalog;
	        /// <summary>
	        /// As a signed Int32, sizes above 2147483647 appear negative on the managed side.
	        /// </summary>
	        public Int32  dwFileSize;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]	
	        public string  wszInstallCmd;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string  wszUninstallCmd;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string  wszInstallFile;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string  wszInstallParameter;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string  wszUninstallFile;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string  wszUninstallParameter;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string  wszPreExecute;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public string  wszPostExecute;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]	
	        public string wszHardwareID;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]	
	        public string wszDate;
	        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]		
	        public  string  wszVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
	        public string wszVersionPath;
	        public Int32  dwWaitTime;
	        /// <summary>
	        /// The two trailing flags close the struct, so any field added on the native side must
	        /// be added here in the same position.
	        /// </summary>
	        public bool   bIgnoreHardwareCheck;
	        public bool   bIgnoreVersionCheck;
        }
    }
}
