/*
 * Provides one shared HaspObject and reads from the local machine registry which license server
 * address to use. GetServerLockIp returns "localhost" for mode 1 or an empty Mode value, the
 * Server value for mode 2, and an empty string for any other mode or error.
 */
using System;
using Microsoft.Win32;

namespace HaspLockDll
{
    public class HaspFactory
    {
        public static HaspObject context=null;

        public static HaspObject GetHaspContext(string ip,string productid, int featureid)
        {
            // Only the first call creates the object; later calls return it unchanged and ignore
            // their arguments.
            if( context==null)
            {
                context=new HaspObject(ip, productid, featureid);
            }
            return context;
        }

        public static string GetServerLockIp()
        {
            string ip="";
            try
            {
                string keyPath = @"SOFTWARE\Tangent\TRArch\1.0\License\";
                RegistryKey key = Registry.LocalMachine;
                RegistryKey subkey = key.OpenSubKey(keyPath, false);

                string type = "Mode";
                int mode = 0;
                string tmode = subkey.GetValue(type).ToString();
                if (!String.IsNullOrEmpty(tmode))
                {
                    mode = Convert.ToInt32(tmode);
                }
                else
                {
                    mode = 1;//本机模式
                }
                string key1 = "Server";
                if (mode == 2)
                {
                    ip = subkey.GetValue(key1).ToString();
                }
                else if(mode==1)
                {
                    ip="localhost";
                }
            }
            catch (Exception ex)
            {      
                // A missing key or value, or a non-numeric Mode, ends up here and yields an empty
                // string.
                return "";
            }
            return ip;
        }
    }
}
