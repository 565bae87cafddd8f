/*
 * Starts the program through the Visual Basic application framework. Main hands its arguments to
 * the single MyApplication held by MyProject, and the framework then calls OnCreateMainForm to
 * make Form1 the main form.
 */
namespace BingServer2012.My
{
    // Visual Basic's application framework: Main runs the application, which creates Form1 as its
    // main form.
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that runs the forms.
        /// </summary>
        [global::System.STAThread()]
        internal static void Main(string[] Args)
        {
            My.MyProject.Application.Run(Args);
        }

        protected override void OnCreateMainForm()
        {
            this.MainForm = new global::BingServer2012.Form1();
        }
    }

    internal static class MyProject
    {
        /// <summary>
        /// Created once, when MyProject is first used, so every read of Application returns this
        /// same instance.
        /// </summary>
        private static readonly MyApplication m_MyApplication = new MyApplication();

        internal static MyApplication Application
        {
            get
            {
                return m_MyApplication;
            }
        }
    }

    internal static class MySettingsProperty
    {
        internal static global::BingServer2012.My.MySettings Settings
        {
            get
            {
                return global::BingServer2012.My.MySettings.Default;
            }
        }
    }
}
