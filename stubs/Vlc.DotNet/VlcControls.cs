// Stand-in for Vlc.DotNet, the VLC player controls that TalroNex shows its stream in. The real
// controls drive the native VLC library, a renderer that NuGet does not serve here; this one plays
// nothing. It keeps what it is told (playing after Play until Stop, the options, the volume) and
// asks for the library folder at EndInit as the real one does, so that TalroNex's code runs.
using System;
using System.IO;
using System.Windows.Forms.Integration;

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayerVideoOutChangedEventArgs : EventArgs
    {
    }
}

namespace Vlc.DotNet.Forms
{
    public class VlcLibDirectoryNeededEventArgs : EventArgs
    {
        public DirectoryInfo VlcLibDirectory { get; set; }
    }

    public class VlcAudio
    {
        public int Volume { get; set; }
    }

    /// <summary>
    /// The WinForms player control.
    /// </summary>
    public class VlcControl : System.Windows.Forms.Control
    {
        public VlcControl()
        {
            Audio = new VlcAudio();
        }

        public string[] VlcMediaplayerOptions { get; set; }

        public VlcAudio Audio { get; private set; }

        public bool IsPlaying { get; private set; }

        public event EventHandler<VlcLibDirectoryNeededEventArgs> VlcLibDirectoryNeeded;

        /// <summary>
        /// Raised by the real player when a stream's video output appears; nothing plays here.
        /// </summary>
#pragma warning disable 67
        public event EventHandler<Vlc.DotNet.Core.VlcMediaPlayerVideoOutChangedEventArgs> VideoOutChanged;
#pragma warning restore 67

        public void EndInit()
        {
            if (VlcLibDirectoryNeeded != null)
            {
                VlcLibDirectoryNeeded(this, new VlcLibDirectoryNeededEventArgs());
            }
        }

        public void Play(Uri media, params string[] options)
        {
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }
    }
}

namespace Vlc.DotNet.Wpf
{
    /// <summary>
    /// The WPF control, which hosts the WinForms player as its MediaPlayer.
    /// </summary>
    public class VlcControl : WindowsFormsHost
    {
        public VlcControl()
        {
            MediaPlayer = new Vlc.DotNet.Forms.VlcControl();
            Child = MediaPlayer;
        }

        public Vlc.DotNet.Forms.VlcControl MediaPlayer { get; private set; }
    }
}
