using System;
using System.Windows.Forms;

namespace MoveUserfiles
{
    static class Program
    {
        /// <summary>
        /// Moves the user files from the installation folder to the program data folder and shows
        /// what was moved; Next closes the program.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MoveUserfilesForm());
        }
    }
}
