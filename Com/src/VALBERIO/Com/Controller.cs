/*
 * Starts the application's UI, at most one instance at a time, and only for one product value.
 * When product equals a fixed resolved value, it creates a named mutex from product plus a suffix.
 * If this call created it, it runs MainForm on the current thread until the form closes; a second
 * instance only logs. Any exception is shown in an error box, and only the instance that created
 * the mutex releases it.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace VALBERIO.Com
{
    public static class Controller
    {
        public static void Run(string product)
        {
            Logger.Write(StringResolver.DecodeString(-951329563));

            bool createdNew = false;
            Mutex mutex = null;
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Any other product value, including null, skips straight to the final log.
                if (product != null && product == StringResolver.DecodeString(-951329547))
                {
                    // Requesting initial ownership means the creating instance holds the mutex for
                    // as long as the form runs.
                    mutex = new Mutex(true, product + StringResolver.DecodeString(-951329591), out createdNew);
                    if (createdNew)
                    {
                        Logger.Write(StringResolver.DecodeString(-951329580));
                        Application.Run(new MainForm());
                    }
                    else
                    {
                        Logger.Write(StringResolver.DecodeString(-951329621));
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, StringResolver.DecodeString(-951329641), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // ReleaseMutex is called only when this call created and therefore owns the mutex;
                // it runs on the same thread that acquired it.
                if (createdNew)
                    mutex.ReleaseMutex();

                Logger.Write(StringResolver.DecodeString(-951329687));
            }
        }
    }
}
