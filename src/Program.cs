/*
 * Starts the app as a single instance per version. If another instance already owns the mutex, it
 * shows a toast and exits. Otherwise it sets up configuration, creates the connector and runs a
 * message loop with no main form. Startup exceptions are logged, and the mutex is always released
 * and the logger flushed.
 */
using System;
using System.Windows.Forms;
using SolriVia.common;
using System.Threading;

namespace SolriVia
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The name includes the version, so different versions can run side by side.
            System.Threading.Mutex mutex = new System.Threading.Mutex(
                false, "OBMETEC_002_" + Constants.version);

            // A zero timeout returns at once; false means another running instance holds the
            // mutex.
            bool hasHandle = mutex.WaitOne(0, false);
            if (!hasHandle)
            {
                Nortification msg = new Nortification();
                msg.InfoToast("既に起動しています。");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                ConfigSetUp.initialize();
                new WorkLogPCConnector();
                // With no form, the loop keeps running until Application.Exit or ExitThread is
                // called elsewhere.
                Application.Run();

            }
            catch (Exception ex)
            {
                Constants.logger.Error("Main Exception Message:" + ex.Message + " StackTrace:" + ex.StackTrace);
                return;
            }
            finally
            {
                // Always true here, since the early return happens before the try block; the
                // release runs on the same thread that acquired the mutex, as ReleaseMutex
                // requires.
                if (hasHandle)
                {
                    mutex.ReleaseMutex();
                }
                mutex.Close();
                Constants.logger.Flush();
            }
        }
    }
}
