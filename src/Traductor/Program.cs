/*
 * Starts the program only when it is the single process named Traductor. The count includes this
 * process, so a length of 1 means it is alone; otherwise a message box is shown and Main returns.
 */
using System;
using System.Windows.Forms;

namespace Traductor
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            System.Diagnostics.Process[] proceso = System.Diagnostics.Process.GetProcessesByName("Traductor");
            if (proceso.Length <= 1)
            {
                Application.Run(new SocketServer());
            }
            else
            {
                MessageBox.Show("Wanda Traductor esta activa...");
            }       
        }
    }
}
