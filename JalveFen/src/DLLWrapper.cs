/*
 * Thin interop helpers that load native libraries through kernel32 and turn exported function
 * addresses into managed delegates. When the lookup or the address comes back empty, they return
 * null instead of throwing. A caller loads a module with LoadLibrary and passes the handle, an
 * export name and a delegate type to GetFunctionAddress. It releases the module with FreeLibrary
 * when finished.
 */
using System;
using System.Runtime.InteropServices;

namespace JalveFen
{
    public class DLLWrapper
    {
        [DllImport("kernel32")]
        public static extern IntPtr LoadLibrary(String funcname);

        [DllImport("kernel32")]
        public static extern IntPtr GetProcAddress(IntPtr handle, String funcname);

        [DllImport("kernel32")]
        public static extern Int32 FreeLibrary(IntPtr handle);

        static public Delegate GetFunctionAddress(IntPtr dllModule, String
            functionName, Type t)
        {
            // GetProcAddress yields IntPtr.Zero when the module has no export with this name, and
            // that becomes a null result below rather than an exception.
            IntPtr address = GetProcAddress(dllModule, functionName);
            if (address == IntPtr.Zero)
                return null;
            else
                return Marshal.GetDelegateForFunctionPointer(address, t);
        } 
        /// <summary>
        /// 将IntPtr值转换为函数指针
        /// </summary>
        /// <param name="address">函数地址,可用GetProcAddress返回值</param>
        /// <param name="t">转换的类型必须是一个委托(delegate)</param>
        /// <returns>委托实例,失败时返回null(t类型错误时还可能返回null)</returns>
        static public Delegate GetDelegateFromIntPtr(IntPtr address, Type t)
        {
            if (address == IntPtr.Zero)
                return null;
            else
                return Marshal.GetDelegateForFunctionPointer(address, t);
        }
        /// <summary>
        /// 将int值转换为函数指针
        /// </summary>
        /// <param name="address">函数地址,仅32位进程</param>
        /// <param name="t">转换的类型必须是一个委托(delegate)</param>
        /// <returns>委托实例,失败时返回null(t类型错误时还可能返回null)</returns>
        static public Delegate GetDelegateFromIntPtr(int address, Type t)
        {
            if (address == 0)
                return null;
            else
                return Marshal.GetDelegateForFunctionPointer(new IntPtr(address), t);
        }
    }
}
