using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace TUInstall
{
    static class InstallComDriver
    {
        /// <summary>
        /// Reports a result through msg and icon instead of throwing. msg is left untouched on
        /// success or when the step is skipped.
        /// </summary>
        public static void Run(ref string msg, ref System.Windows.Forms.MessageBoxIcon icon)
        {  
            // On Windows 10 the bundled drivers are not registered at all.
            if(IsWindows10())
                return;
            try
            {            
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase).Replace("file:\\", "");
                string[] fileNames = { Path.Combine(path, "VALBERIOComDriver.inf"), Path.Combine(path, "VALBERIOComDriver2.inf")};
                foreach(string fileName in fileNames)
                {
                    // Files are checked one at a time, so the first file may already be registered
                    // when the second is found missing.
                    if (!File.Exists(fileName))
                        throw new Exception("Missing installation file:\r\n\r\n" + fileName);
 
                    msg=SetupAPI.InstallInfFile(fileName);      
                    if(!string.IsNullOrEmpty(msg))
                    {
                        icon=System.Windows.Forms.MessageBoxIcon.Error; 
                        // Stops at the first failed registration; later files are not attempted.
                        return;
                    }    
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                icon = System.Windows.Forms.MessageBoxIcon.Error;
            }           
        }

        /// <summary>
        /// Any exception, including a missing key, ends in the catch and falls through to true, so
        /// registration is then skipped.
        /// </summary>
        private static bool IsWindows10()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\" + "Microsoft\\" + "Windows NT\\" + "CurrentVersion"))
                {
                    Object value = key.GetValue("ProductName");
                    // A product name starting with "Windows 10" decides at once.
                    if (value != null && ((string)value).StartsWith("Windows 10"))
                        return true;
                    value=key.GetValue("CurrentVersion");
                    if (value != null)
                    {
                        Version v = new Version((string)value);
                        // Versions below 6.3 are treated as older than Windows 10.
                        if (v.Major < 6)
                            return false;
                        if (v.Major == 6 && v.Minor < 3)
                            return false;
                        // CurrentMajorVersionNumber is only consulted from 6.3 upward. Its
                        // absence alongside a reported major below 10 means an older system.
                        value = key.GetValue("CurrentMajorVersionNumber");
                        if (value == null && v.Major < 10)
                            return false;
                    }
                }
            }
            catch
            {
            }
            return true;
        }

      }
   }
