/*
 * Wraps an external TV application that runs as a separate process, and lets callers start, stop
 * and control it. Queries and commands go through a pipe client, and state changes come back from
 * an event server. Both are forwarded as this object's own events, with this object as sender.
 * Launch settings build up in a dictionary of startup options and are joined into one argument
 * string when the process is started. Favourites are kept in local configuration instead of being
 * asked of the running application.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.IO;
using System.Drawing;
using App.Resources;
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops.EventArgs;
using TelveTra.Interops.Remote;

namespace TelveTra.Interops
{
	[Serializable]
	public class TelveTraApi
	{
		public enum StartupOptions
		{
			License,
			Remoteable,
			Volume,
			Frameless,
			Mute,
			CurrentChannel
		}

		/// <summary>
		/// StartTV joins the startup options as key, separator, value, separator, then drops the
		/// last separator, giving for example "-Remoteable:api;CurrentChannel:7".
		/// </summary>
		private static readonly String APPLICATION_FILENAME = "TelveTra.exe";
		private static readonly String APPLICATION_PROCESS_NAME = "TelveTra";
		private static readonly String STARTUP_OPTION_REMOTE = "-Remoteable";
		private static readonly String KEY_VALUE_SEPARATOR = ":";
		private static readonly String OPTION_SEPARATOR = ";";
		private static readonly String APPLICATION_DIRECTORY = "SolteVex/telvetra";
		private static readonly String LOGO_DIRECTORY = "logos";
		private static readonly String FOLDER_SEPARATOR = "/";

		private PipeClient _apiClient;

		private ApiEventServer _eventServer;
		/// <summary>
		/// The constructor seeds this with the remote entry. Keys added through AddStartupOption
		/// are enum names without a dash, so StartupOptions.Remoteable adds a separate "Remoteable"
		/// entry rather than replacing "-Remoteable".
		/// </summary>
		private Dictionary<string, string> _startupOptions;
		private Process _applicationProcess;
		private string _licenseCode;

		public string LicenseCode
		{
			get { return _licenseCode; }
			set { _licenseCode = value; }
		}

		public Receiver Receiver
		{
			get { return XmlConverter<Receiver>.Deserialize(_apiClient.QueryValue("Receiver")); }
		}

		/// <summary>
		/// Returns null when the reply is null or empty; otherwise the channels are sorted by Name.
		/// </summary>
		public Channel[] SupportedChannels
		{
			get
			{
				var data = _apiClient.QueryValue("SupportedChannels");
				if (!String.IsNullOrEmpty(data))
				{
					Channel[] channels = XmlConverter<Channel[]>.Deserialize(data);
					return channels.OrderBy(c => c.Name).ToArray();
				}
				return null;
			}
		}

		public Channel[] FavouriteChannels
		{
			get
			{
				return XmlConverter<Channel[]>.Deserialize(ConfigurationService.Instance().GetConfigValue(ConfigurationService.FAVOURITES));
			}
			// Reads the favourites before and after writing, so the event carries what
			// configuration actually returns after the serialize round trip. Then it raises
			// FavouritesChanged locally.
			set
			{
				Channel[] oldFavourites = FavouriteChannels;
				ConfigurationService.Instance().SetConfigValue(ConfigurationService.FAVOURITES, XmlConverter<Channel[]>.Serialize(value));
				Channel[] newFavourites = FavouriteChannels;
				FavouritesChangedEventArgs favouritesChanged = new FavouritesChangedEventArgs(oldFavourites, newFavourites);
				OnFavouritesChanged(favouritesChanged);
			}
		}

		public Channel CurrentChannel
		{
			get { return XmlConverter<Channel>.Deserialize(_apiClient.QueryValue("CurrentChannel")); }
			// When the application runs, the serialized channel goes over the pipe. Otherwise only
			// the channel number is stored as a startup option, overwriting any earlier one, and
			// the application is launched so it opens on that channel.
			set
			{
				if (IsTVStarted)
				{
					_apiClient.SendMessage("CurrentChannel", XmlConverter<Channel>.Serialize(value));
				}
				else
				{
					AddStartupOption(StartupOptions.CurrentChannel, value.Number.ToString());
					StartTV();
				}
			}
		}

		public int Volume
		{
			// int.Parse throws if the reply is null or not a whole number.
			get { return int.Parse(_apiClient.QueryValue("Volume")); }
			set { _apiClient.SendMessage("Volume", value.ToString()); }
		}

		public bool Frameless
		{
			get { return bool.Parse(_apiClient.QueryValue("Frameless")); }
			// bool.ToString yields "True" or "False", which bool.Parse on the getter side accepts
			// back.
			set { _apiClient.SendMessage("Frameless", value.ToString()); }
		}

		public string InstallLocation
		{
			get
			{
				// Gives null, instead of throwing, when the registry check fails. StartTV appends
				// the file name directly, so the stored location must already end with a
				// separator.
				if (IsTVApplicationInstalled())
				{
					String installLocation;
					using (RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey(""))
					{
						installLocation = uninstallKey.GetValue("InstallLocation").ToString();
					}
					return installLocation;
				}
				return null;
			}
		}

		public bool IsTVApplicationInstalled()
		{
			// Counts as installed only when the subkey opens; the key is closed at once because
			// only its presence matters.
			RegistryKey uninstallKey = Registry.LocalMachine.OpenSubKey("");
			if (uninstallKey != null)
			{
				uninstallKey.Close();
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool IsTVStarted
		{
			// True if any process with the application's name is running, not only one started by
			// StartTV.
			get { return IsProcessStarted(); }
		}

		public Image GetChannelLogo(Channel channel)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).Append(FOLDER_SEPARATOR);
			sb.Append(APPLICATION_DIRECTORY).Append(FOLDER_SEPARATOR);
			sb.Append(LOGO_DIRECTORY).Append(FOLDER_SEPARATOR);
			// A channel named "Sport News" maps to "sport_news.png" in the shared logos folder. A
			// missing file yields null.
			sb.Append(channel.Name.Replace(' ', '_').ToLower()).Append(".png");
			if (!File.Exists(sb.ToString()))
			{
				return null;
			}
			Image image = Image.FromFile(sb.ToString());
			return image;
		}

		public TelveTraApi()
		{
			Console.WriteLine("echo TelveTraApi");

			// Fails early so no pipe client or event server is created without the application.
			// The remote option is added to every launch.
			if (!IsTVApplicationInstalled())
				throw new InvalidOperationException("It seems that kn TV isn't installed on this computer");
			_startupOptions = new Dictionary<string, string>();
			_eventServer = new ApiEventServer();
			_apiClient = new PipeClient();
			_startupOptions.Add(STARTUP_OPTION_REMOTE, "api");
			// Subscribes to the event server only after it exists; each handler below just
			// re-raises the matching public event.
			RegisterEvents();
		}

		private bool IsProcessStarted()
		{
			List<Process> processes = Process.GetProcessesByName(APPLICATION_PROCESS_NAME).ToList();
			return processes.Count > 0 ? true : false;
		}

		private void RegisterEvents()
		{
			_eventServer.Muted += muted;
			_eventServer.VolumeChanged += _eventServer_VolumeChanged;
			_eventServer.FavouritesChanged += _eventServer_FavouritesChanged;
			_eventServer.CurrentChannelChanged += _eventServer_CurrentChannelChanged;
			_eventServer.UnMuted += unMuted;
			_eventServer.ApplicationStarted += _eventServer_ApplicationStarted;
		}

		private void _eventServer_CurrentChannelChanged(object sender, CurrentChannelChangedEventArgs e)
		{
			OnCurrentChannelChanged(e);
		}

		private void unMuted(object sender, System.EventArgs e)
		{
			OnUnMuted();
		}

		private void muted(object sender, System.EventArgs e)
		{
			OnMuted();
		}

		private void _eventServer_FavouritesChanged(object sender, FavouritesChangedEventArgs e)
		{
			OnFavouritesChanged(e);
		}

		private void _eventServer_VolumeChanged(object sender, VolumeChangedEventArgs e)
		{
			OnVolumeChanged(e);
		}

		private void _eventServer_ApplicationStarted(object sender, System.EventArgs e)
		{
			OnApplicationStarted();
		}

		public void StartTV()
		{
			StringBuilder options = new StringBuilder();
			// InstallLocation can be null, leaving only the bare file name.
			ProcessStartInfo startInfo = new ProcessStartInfo(InstallLocation + APPLICATION_FILENAME);
			foreach (var pair in _startupOptions)
			{
				options.Append(pair.Key).Append(KEY_VALUE_SEPARATOR).Append(pair.Value).Append(OPTION_SEPARATOR);
			}
			// Safe to trim one character because the dictionary always holds at least the remote
			// entry added in the constructor.
			options = options.Remove(options.Length - 1, 1);
			startInfo.Arguments = options.ToString();
			// The handle is stored, but the running state is still judged by process name in
			// IsProcessStarted.
			_applicationProcess = System.Diagnostics.Process.Start(startInfo);
		}

		public void StopTV()
		{
			List<Process> processToKill = Process.GetProcessesByName(APPLICATION_PROCESS_NAME).ToList();
			if (processToKill.Count > 0)
			{
				foreach (Process appProcess in processToKill)
				{
					// CloseMainWindow only asks each matching process to close; a process with no
					// main window or one that refuses keeps running.
					appProcess.CloseMainWindow();
				}
			}
		}

		public void Mute()
		{
			// Mute, UnMute and ShowApplication each map to one pipe client call: start, stop and
			// reset.
			_apiClient.SendStart();
		}

		public void UnMute()
		{
			_apiClient.SendStop();
		}

		public void ShowApplication()
		{
			_apiClient.SendReset();
		}

		public void AddStartupOption(StartupOptions key, string value)
		{
			// Overwrites an existing value, so the last call for a key wins at the next StartTV.
			if (_startupOptions.ContainsKey(key.ToString()))
			{
				_startupOptions[key.ToString()] = value;
			}
			else
			{
				_startupOptions.Add(key.ToString(), value);
			}
		}

		private void OnVolumeChanged(VolumeChangedEventArgs e)
		{
			// The delegate is copied to a local before the null check, so an unsubscribe between
			// the check and the call cannot leave it null.
			EventHandler<TelveTra.Interops.EventArgs.VolumeChangedEventArgs> handler = VolumeChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnCurrentChannelChanged(CurrentChannelChangedEventArgs e)
		{
			EventHandler<TelveTra.Interops.EventArgs.CurrentChannelChangedEventArgs> handler = CurrentChannelChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnFavouritesChanged(FavouritesChangedEventArgs e)
		{
			EventHandler<TelveTra.Interops.EventArgs.FavouritesChangedEventArgs> handler = FavouritesChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnMuted()
		{
			EventHandler handler = Muted;
			if (handler != null)
				handler(this, new System.EventArgs());
		}

		private void OnUnMuted()
		{
			EventHandler handler = UnMuted;
			if (handler != null)
				handler(this, new System.EventArgs());
		}

		private void OnApplicationStarted()
		{
			EventHandler handler = ApplicationStarted;
			if (handler != null)
				handler(this, new System.EventArgs());
		}

		public event EventHandler<TelveTra.Interops.EventArgs.VolumeChangedEventArgs> VolumeChanged;
		public event EventHandler<TelveTra.Interops.EventArgs.CurrentChannelChangedEventArgs> CurrentChannelChanged;
		public event EventHandler<TelveTra.Interops.EventArgs.FavouritesChangedEventArgs> FavouritesChanged;
		public event EventHandler Muted;
		public event EventHandler UnMuted;
		public event EventHandler ApplicationStarted;
	}
}
