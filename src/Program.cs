using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JALTAVIK
{
    /// <summary>
    /// Main class of application
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Main function builds data and interface and runs the application
        /// </summary>
        [STAThread]
        static void Main()
        {
            /// =======================================================
            /// This is what actually starts the entire program
            /// =======================================================
            
            // make sure the user has the required DLL
            if (!NetCDF.CheckDll())
            {
                System.Windows.Forms.MessageBox.Show("The netCDF DLL, required for this application,\n"
                    + "was not found.  Please ensure that you have\n"
                    + "this DLL installed.", "netCDF DLL not found", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return; 
            }

            // determines visual appearance of interface... defaults to false, so don't remove
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // lets the user choose what is loaded
            List<TimeSeries> series = new List<TimeSeries>();
            List<Progress> progress = new List<Progress>();
            DialogResult dr = DialogResult.OK;
            // One dialog instance is reused on every pass; its lists gain entries only on a
            // successful load.
            LoadingForm loadingForm = new LoadingForm(series, progress);
            loadingForm.StartPosition = FormStartPosition.CenterScreen;
            
            // contains all scenarios
            while (series.Count < 2)
            {

                dr = loadingForm.ShowDialog();

                // cancel
                if (dr != DialogResult.OK)
                {
                    return;
                }
            }

            // generate the form the user will use for navigation
            Application.Run(new MainForm(series, progress[0]));
        }
    }
}
