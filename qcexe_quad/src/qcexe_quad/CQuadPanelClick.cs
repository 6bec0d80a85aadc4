/*
 * Launches or brings forward the program behind a clicked panel. The constructor only stores the
 * panel's settings. click() may first send a UDP "hide" message to a local communicator. An app
 * flagged isMetroApp is then activated. Otherwise an existing file is started, unless a process of
 * the same name already runs, in which case that process's window is restored and focused. Errors
 * go to the client's writeError.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;


namespace qcexe_quad
{
	public class CQuadPanelClick
	{
		// Store administrate panel information

		public string appPath;
		public string appParameter;
		public bool isMetroApp;
		public bool fileExists;
		public QCExe_Client instanz;
		public bool hide_communicator;
		/// <summary>
		/// Port on the loopback address that receives the hide message when hide_communicator is
		/// set.
		/// </summary>
		public int communicator_port;

		// Constructor: Store panel data ********************
		public CQuadPanelClick(string _appPath, string _appParameter, bool _fileExists, bool _isMetroApp, QCExe_Client _instanz, bool _hide_communicator, int _communicator_port)
		{
			appPath = _appPath;
			appParameter = _appParameter;
			fileExists = _fileExists;
			isMetroApp = _isMetroApp;
			instanz = _instanz;
			hide_communicator = _hide_communicator;
			communicator_port = _communicator_port;
		}

		// switch to window ===========
		[DllImport("USER32.DLL")]
		public static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport( "User32.Dll" )]
		public static extern bool ShowWindow(IntPtr hWnd, int wFlags);
		// switch to window -----------

		// on mouse click
		public void click()
		{
			try
			{			
				// send to communicater *********************************************
				if (hide_communicator)
				{
					byte[] messageBytes;
					System.Net.IPAddress receiver;
					System.Net.IPEndPoint localIpep;
					String message;
					System.Net.Sockets.Socket socket;
					
					message = "hide";
					receiver = IPAddress.Parse ("127.0.0.1");
					localIpep = new IPEndPoint (receiver, communicator_port); 
					// A new UDP socket is opened for each click and closed after sending one
					// datagram; no reply is awaited.
					socket = new Socket (AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
					messageBytes = Encoding.ASCII.GetBytes (message);
					socket.SendTo (messageBytes, localIpep);
					socket.Close ();
				}
				// send to communicater ********************			
				
				if (isMetroApp)
                {
					// Fehler in wpdtx		
					if (appPath.Contains("wpdtx"))
					{
						// Paths containing wpdtx are started as a plain process instead of through
						// the activation manager.
						System.Diagnostics.Process proc;
						
						proc = new Process();
						proc.StartInfo.FileName = appPath;
						proc.Start();
					}
					// Fehler in wpdtx --------
					else
					{
						ApplicationActivationManager activationManager;
						uint processId;

						activationManager = new ApplicationActivationManager();
						activationManager.ActivateApplication(appPath, null, ActivateOptions.None, out processId);
					}

					// Flagged apps return here, so the fileExists check and process lookup below
					// never apply to them.
					return;
                }

				if (!fileExists )
				{
					// A missing file starts nothing and logs nothing.
					return;
				}
				
				FileInfo file = new FileInfo (appPath);

				System.Diagnostics.Process startProc;
				Process[] procs;
				
				startProc = new Process();
				// The file name without its extension names the process to look for, so
				// "my.tool.exe" searches for "my.tool" and any running process of that name counts
				// as already open.
				procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(file.Name));

				if (procs.Length <= 0)
				{					
					// The program runs in its own folder with the stored parameters, and the
					// client panel is then reset with clear_active and show(0).
					startProc.StartInfo.WorkingDirectory = file.Directory.ToString();
					startProc.StartInfo.FileName = appPath;
					startProc.StartInfo.Arguments = appParameter;
					startProc.Start();

					this.instanz.clear_active();	
					this.instanz.show(0);
				}
				else
				{
					// 9 is SW_RESTORE, so a minimized window is restored before focusing; only the
					// first matching process is used.
					ShowWindow(procs[0].MainWindowHandle, 9);
					SetForegroundWindow(procs[0].MainWindowHandle);
				}
			} 
			catch (Exception ex)
			{
				// Failures from sending, starting or activating are logged as full exception text,
				// not rethrown.
				this.instanz.writeError (ex.ToString());
			}			
		}
	}
}
