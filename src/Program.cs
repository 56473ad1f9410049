/*
 * Starts the Windows Forms application with visual styles and GDI text rendering, then runs
 * OfficeTrigerForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace MSOffice
{
    internal static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new OfficeTrigerForm());
        }
    }
}
