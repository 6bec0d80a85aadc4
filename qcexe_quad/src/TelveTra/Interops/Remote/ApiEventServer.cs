/*
 * Listens on a named pipe for single-message notifications from another process and raises a
 * matching .NET event for each one. The constructor starts an asynchronous wait. When a client
 * connects, OnConnection reads one string, checks its prefix, picks an event from the second field
 * and parses up to two payload fields. It then closes the pipe and opens a fresh one for the next
 * client. The shared state is the current pipe, which is replaced after every connection, and a
 * key-to-code table that is built when the first keyed message arrives.
 */
namespace TelveTra.Interops.Remote
{
    using App.Resources;
    using TelveTra.BusinessModel.Entities;
    using TelveTra.Interops.EventArgs;
    using System;
    using System.Collections.Generic;
    using System.IO.Pipes;

    public class ApiEventServer
    {
        /// <summary>
        /// These strings are read from resources once, when the class is first used, so the client
        /// must send the same prefix and separator on the same pipe name.
        /// </summary>
        private static readonly string pipeName = ResourceStrings.LookupString(17024);
        private static readonly string[] separators = new string[] { ResourceStrings.LookupString(16509) };
        private static readonly string messagePrefix = ResourceStrings.LookupString(17043);
        /// <summary>
        /// Maps each message key to a case of the switch in OnConnection. It stays null until the
        /// first message with a key arrives, and is then shared by every instance.
        /// </summary>
        private static Dictionary<string, int> eventCodes;
        /// <summary>
        /// The pipe that is currently waiting or connected; OnConnection replaces it after each
        /// client.
        /// </summary>
        private NamedPipeServerStream pipeServer;

        public event EventHandler<VolumeChangedEventArgs> VolumeChanged;

        public event EventHandler<CurrentChannelChangedEventArgs> CurrentChannelChanged;

        public event EventHandler<FavouritesChangedEventArgs> FavouritesChanged;

        public event EventHandler Muted;

        public event EventHandler UnMuted;

        public event EventHandler ApplicationStarted;

        public ApiEventServer()
        {
            // Creates a single-instance, byte-mode, asynchronous pipe and starts waiting at once,
            // so the object listens from construction with no further call.
            this.pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            this.pipeServer.BeginWaitForConnection(new AsyncCallback(this.OnConnection), this.pipeServer);
        }

        /// <summary>
        /// Runs on the thread that completes the wait, handles exactly one message, and then
        /// re-arms the listener; every event is raised on that thread.
        /// </summary>
        private void OnConnection(IAsyncResult ar)
        {
            TextStreamCodec reader = new TextStreamCodec(this.pipeServer);
            NamedPipeServerStream pipe = this.pipeServer;
            try
            {
                pipe.EndWaitForConnection(ar);
                string message = reader.ReadString();
                if (message != null && message.StartsWith(messagePrefix))
                {
                    // Empty entries are dropped, so indexes count only non-empty pieces. For
                    // example, prefix, key, 10 and 20 joined by the separator give four fields,
                    // with the key in fields[1] and the payload in fields[2] and fields[3]. If the
                    // old value were empty, the new one would shift into fields[2] and the length
                    // check below would fail.
                    string[] fields = message.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    string key = fields.Length > 1 ? fields[1] : null;
                    if (key != null)
                    {
                        int eventCode;
                        if (eventCodes == null)
                        {
                            eventCodes = new Dictionary<string, int>(6) {
                                { 
                                    ResourceStrings.LookupString(16656),
                                    0
                                },
                                { 
                                    ResourceStrings.LookupString(16675),
                                    1
                                },
                                { 
                                    ResourceStrings.LookupString(16698),
                                    2
                                },
                                { 
                                    ResourceStrings.LookupString(17117),
                                    3
                                },
                                { 
                                    ResourceStrings.LookupString(17120),
                                    4
                                },
                                { 
                                    ResourceStrings.LookupString(17141),
                                    5
                                }
                            };
                        }
                        // A key that is not in the table is ignored, and no event is raised.
                        if (eventCodes.TryGetValue(key, out eventCode))
                        {
                            switch (eventCode)
                            {
                                case 0:
                                    {
                                        int oldVolume;
                                        int newVolume;
                                        // Both volumes must parse as integers, old then new; if
                                        // either fails, nothing is raised.
                                        if (fields.Length > 3 && int.TryParse(fields[2], out oldVolume) && int.TryParse(fields[3], out newVolume))
                                        {
                                            this.OnVolumeChanged(new VolumeChangedEventArgs(oldVolume, newVolume));
                                        }
                                    }
                                    break;

                                case 1:
                                    if (fields.Length > 3)
                                    {
                                        // Both payloads are XML text, old then new. A
                                        // deserialization failure jumps to the catch below without
                                        // raising anything.
                                        this.OnFavouritesChanged(new FavouritesChangedEventArgs(XmlConverter<Channel[]>.Deserialize(fields[2]), XmlConverter<Channel[]>.Deserialize(fields[3])));
                                    }
                                    break;

                                case 2:
                                    if (fields.Length > 3)
                                    {
                                        this.OnCurrentChannelChanged(new CurrentChannelChangedEventArgs(XmlConverter<Channel>.Deserialize(fields[2]), XmlConverter<Channel>.Deserialize(fields[3])));
                                    }
                                    break;

                                case 3:
                                    // Mute, unmute and start messages carry no payload, so any
                                    // extra fields are ignored.
                                    this.OnMuted();
                                    break;

                                case 4:
                                    this.OnUnMuted();
                                    break;

                                case 5:
                                    this.OnApplicationStarted();
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A client that leaves early or sends a message that can't be read is dropped
                // like an unknown key, and the pipe below waits for the next one.
            }
            // Reached after every connection, handled or not. This includes a subscriber that
            // throws, because that exception is also caught above. The old pipe is closed before
            // the new one is created, since only one instance of the name is allowed.
            this.pipeServer.Close();
            this.pipeServer = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            this.pipeServer.BeginWaitForConnection(new AsyncCallback(this.OnConnection), this.pipeServer);
        }

        private void OnVolumeChanged(VolumeChangedEventArgs e)
        {
            // The delegate is copied to a local before the null check, so an unsubscribe on
            // another thread cannot null it between the check and the call. Every raiser below
            // uses the same pattern.
            EventHandler<VolumeChangedEventArgs> handler = this.VolumeChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCurrentChannelChanged(CurrentChannelChangedEventArgs e)
        {
            EventHandler<CurrentChannelChangedEventArgs> handler = this.CurrentChannelChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnFavouritesChanged(FavouritesChangedEventArgs e)
        {
            EventHandler<FavouritesChangedEventArgs> handler = this.FavouritesChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnMuted()
        {
            EventHandler handler = this.Muted;
            if (handler != null)
            {
                // Events without data get a new empty argument object on each call.
                handler(this, new System.EventArgs());
            }
        }

        private void OnUnMuted()
        {
            EventHandler handler = this.UnMuted;
            if (handler != null)
            {
                handler(this, new System.EventArgs());
            }
        }

        private void OnApplicationStarted()
        {
            EventHandler handler = this.ApplicationStarted;
            if (handler != null)
            {
                handler(this, new System.EventArgs());
            }
        }
    }
}
