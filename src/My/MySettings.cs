/*
 * Holds the application's settings as one shared, synchronized instance and saves them when the
 * application shuts down. The first read of Default attaches AutoSaveSettings to the application's
 * Shutdown event. A lock guards this step, so the handler is added once even when several threads
 * read Default at the same time. AutoSaveSettings then saves only when SaveMySettingsOnExit is
 * set.
 */
namespace BingServer2012.My
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class MySettings : global::System.Configuration.ApplicationSettingsBase
    {
        
        /// <summary>
        /// Set once the Shutdown handler is attached. It is read outside the lock as a fast path
        /// and read again inside the lock before attaching.
        /// </summary>
        private static bool addedHandler;
        
        private static object addedHandlerLockObject = new object();

        public MySettings()
        {
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        private static void AutoSaveSettings(global::System.Object sender, global::System.EventArgs e)
        {
            if (My.MyProject.Application.SaveMySettingsOnExit)
            {
                My.MySettingsProperty.Settings.Save();
            }
        }
        
        public static MySettings Default
        {
            get
            {
                if ((addedHandler == false))
                {
                    object obj = addedHandlerLockObject;
                    global::Microsoft.VisualBasic.CompilerServices.ObjectFlowControl.CheckForSyncLockOnValueType(obj);
                    bool lockTaken = false;
                    try
                    {
                        // lockTaken records whether Enter succeeded, so the finally block releases
                        // only a lock that is actually held.
                        global::System.Threading.Monitor.Enter(obj, ref lockTaken);
                        if ((addedHandler == false))
                        {
                            global::BingServer2012.My.MyProject.Application.Shutdown += AutoSaveSettings;
                            addedHandler = true;
                        }
                    }
                    finally
                    {
                        if (lockTaken) { global::System.Threading.Monitor.Exit(obj); }
                    }
                }
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Created when the type initializes and wrapped by Synchronized, so access to its
        /// properties is synchronized across threads.
        /// </summary>
        private static MySettings defaultInstance = ((MySettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MySettings())));
    }
}
