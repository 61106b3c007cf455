/*
 * Starts the form only if no other instance holds the named mutex; otherwise it shows a message
 * and exits.
 */
using System;
using System.Windows.Forms;

namespace DragonHealth
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            bool createdNew;
            System.Threading.Mutex m = new System.Threading.Mutex(true,"aoelrgadrbeuaid9gpbnjkx9peieiebeucgesutdbaelcuutadbeurs",out createdNew);
            if (!createdNew) { MessageBox.Show("Another instance is already running!","DragonHealth"); return; }

            Application.Run(new Form1());
            // Keeps the mutex from being collected, and so released, while the form runs.
            GC.KeepAlive(m);
		}
	}
}
