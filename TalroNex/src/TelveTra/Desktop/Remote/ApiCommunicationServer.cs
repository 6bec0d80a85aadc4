/*
 * Serves remote-control commands over a named pipe that allows a single instance, and passes them
 * on to an ApiBridge. The constructor opens the pipe and waits for a client asynchronously.
 * ResolveCommand handles each connection: it reads one length-prefixed string through ApiProtocol
 * and routes it by prefix to a getter, setter, mute, unmute or show call. Only a getter writes a
 * value back. After every command, whether it failed or not, the pipe is closed and a fresh
 * instance waits for the next client, so each connection carries exactly one command.
 */
using log4net;
using TalroNex.Remote;
using System;
using System.IO.Pipes;

namespace TelveTra.Desktop.Remote
{
    public class ApiCommunicationServer
    {
        private static readonly string PIPE_NAME = "TaldaLorAPIPipe";
        /// <summary>
        /// Separates "Set&lt;Name&gt;" from the value, as in "SetVolume::40".
        /// </summary>
        private static readonly String[] KEY_VALUE_SEPARATOR = { "::" };

        private static readonly string GETTER_IDENTIFIER = "Get";
        private static readonly string SETTER_IDENTIFIER = "Set";
        private static readonly string MUTE_IDENTIFIER = "Mute";
        private static readonly string UNMUTE_IDENTIFIER = "UnMute";
        private static readonly string SHOW_IDENTIFIER = "Show";

        /// <summary>
        /// Static, so all instances share it and each constructor replaces it.
        /// </summary>
        private static ApiBridge _apiBridge;

        private NamedPipeServerStream _pipeServer;
        private static readonly ILog _log = LogManager.GetLogger(typeof(ApiCommunicationServer));

        public ApiCommunicationServer(ApiBridge apiBridge)
        {
            _log.Debug("Waiting for client connect...");
            _apiBridge = apiBridge;
            // Allowing only one instance means only one client can be connected at a time.
            _pipeServer = new NamedPipeServerStream(PIPE_NAME, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _pipeServer.BeginWaitForConnection(ResolveCommand, _pipeServer);
        }

        /// <summary>
        /// Runs as the callback of the asynchronous wait, on a thread-pool thread rather than the
        /// UI thread.
        /// </summary>
        private void ResolveCommand(IAsyncResult iar)
        {
            ApiProtocol protocol = new ApiProtocol(_pipeServer);
            try
            {
                _pipeServer.EndWaitForConnection(iar);
                string command = protocol.ReadString();
                // Prefixes are tested in order; "UnMute" does not begin with "Mute", so it reaches
                // its own branch. Any other command is read and ignored, with no reply.
                if (command.StartsWith(GETTER_IDENTIFIER))
                {
                    protocol.WriteString(GetApplicationProperty(command));
                }
                else if (command.StartsWith(SETTER_IDENTIFIER))
                {
                    // "SetVolume::40" splits into "SetVolume" and "40". "SetVolume::" yields one
                    // entry, so nothing is set, and any parts after the value are dropped.
                    String[] keyValue = command.Split(KEY_VALUE_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
                    if (keyValue.Length > 1)
                    {
                        String key = keyValue[0];
                        String value = keyValue[1];
                        SetApplicationProperty(key, value);
                    }
                }
                else if(command.StartsWith(MUTE_IDENTIFIER))
                {
                    Mute();
                }
                else if(command.StartsWith(UNMUTE_IDENTIFIER))
                {
                    UnMute();
                }
                else if (command.StartsWith(SHOW_IDENTIFIER))
                {
                    Show();
                }
            }
            catch (Exception ex)
            {
                // A client that leaves early or a failing read or write ends this command only.
                _log.Error("Pipe command failed", ex);
            }
            finally
            {
                // Closing ends this client's connection; a new instance with the same name is then
                // opened and re-armed for the next command.
                _pipeServer.Close();
                _pipeServer = new NamedPipeServerStream(PIPE_NAME, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                _pipeServer.BeginWaitForConnection(ResolveCommand, _pipeServer);
            }
        }

        private string GetApplicationProperty(string command)
        {
            string output = "";
            // Strips the "Get" prefix, e.g. "GetFavourites" becomes "Favourites".
            // Unknown names return an empty string.
            string property = command.Substring(GETTER_IDENTIFIER.Length);
            
            switch(property)
            {
                case "Volume":
                    output = _apiBridge.Volume;
                    break;
                case "Favourites":
                    output = _apiBridge.Favourites;
                    break;
                case "CurrentChannel":
                    output = _apiBridge.CurrentChannel;
                    break;
                case "SupportedChannels":
                    output = _apiBridge.SupportedChannels;
                    break;
                case "Receiver":
                    output = _apiBridge.Receiver;
                    break;
                case "Frameless":
                    output = _apiBridge.Frameless;
                    break;
            }
            return output;
        }

        /// <summary>
        /// Gets the full key, e.g. "SetVolume". Only Volume, Favourites, CurrentChannel and
        /// Frameless can be set; SupportedChannels and Receiver are read-only here, and unknown
        /// names are ignored.
        /// </summary>
        private void SetApplicationProperty(string command, string value)
        {
            string property = command.Substring(SETTER_IDENTIFIER.Length);

            switch (property)
            {
                case "Volume":
                   _apiBridge.Volume = value;
                    break;
                case "Favourites":
                    _apiBridge.Favourites = value;
                    break;
                case "CurrentChannel":
                    _apiBridge.CurrentChannel = value;
                    break;
                case "Frameless":
                    _apiBridge.Frameless = value;
                    break;
            }
        }

        private void Mute()
        {
            _apiBridge.Mute();
        }

        private void UnMute()
        {
            _apiBridge.UnMute();
        }

        private void Show()
        {
            // A "Show" command brings the application window to the front.
            _apiBridge.BringToFront();
        }
    }
}
