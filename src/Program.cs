using System;
using System.Windows.Forms;

namespace GSMModemTest
{
	/// <summary>
	/// The program's start.
	/// </summary>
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
			Application.Run(new Form1());
		}
	}//end of class
}//end of namespace
