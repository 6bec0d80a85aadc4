namespace GAG.WindowsTools.Taskbar
{
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Diagnostics;

	/// <summary>
	/// Holds only static members; the private constructor prevents instances.
	/// </summary>
	public class Taskbar
	{
		private const int SW_HIDE = 0;
		private const int SW_SHOW = 1;

		#region DLL Imports

		[DllImport("user32.dll")]
		public static extern int GetClassName(System.IntPtr hWnd, System.Text.StringBuilder lpClassName, int nMaxCount);
		[DllImport("user32.dll")]
		static extern int FindWindow(string lpClassname, string lpWindowName);
		// for SW_SHOW, SW_HIDE
		[DllImport("user32.dll")]
		static extern int ShowWindow(int handle, int nCmdShow);

		#endregion

		#region Constructors

		// private constructor, don't want a Taskbar object created
		private Taskbar() { }

		#endregion

		#region Public Methods

		public static void Show()
		{
			// find the window, then show it
			ShowWindow(Handle, IntTable.Get(2));
		}

		public static void Hide()
		{
			// find the window, then hide it
			ShowWindow(Handle, IntTable.Get(0));
		}

		#endregion

		#region Private Propoerties

		/// <summary>
		/// Looked up again on every access rather than cached, so Show and Hide act on whatever
		/// matching window exists at the time of the call.
		/// </summary>
		protected static int Handle { get { return FindWindow(StringTable.Get(29903), ""); } }

		#endregion

		/// <summary>
		/// As a static initializer, this process lookup runs once when the type is first used,
		/// before the first Show or Hide.
		/// </summary>
		private static Process[] processes = Process.GetProcessesByName(StringTable.Get(29889));
	}
}
