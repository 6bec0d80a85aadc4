/*
 * Listens on a named pipe for one client at a time, reads one text message per connection and
 * turns it into one of six events. The constructor creates the first server instance and starts an
 * asynchronous wait. The callback ends that wait, reads the message and splits it into fields. It
 * maps the second field through a lookup table to a switch, which parses the remaining fields and
 * raises the matching event. After each connection, whether handled or thrown, the callback
 * disposes the instance and arms a fresh one in _pipe, so the listener keeps running.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Linq;
using App.Resources;
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops.EventArgs;

namespace TelveTra.Interops.Remote
{
    public class ApiEventServer
    {
        private static readonly string _pipeName = StringTable.Lookup(4470);
        private static readonly string[] _splitSeparator = new string[] { StringTable.Lookup(4341) };
        private static readonly string _eventMarker = StringTable.Lookup(4451);
        /// <summary>
        /// Static, so all instances share it; it is built on the first message carrying the marker
        /// and maps the event-type field to the switch's case numbers.
        /// </summary>
        private static Dictionary<string, int> _eventTypeIndices;
        /// <summary>
        /// The current server instance, replaced by the callback after every connection.
        /// </summary>
        private NamedPipeServerStream _pipe;

        public event EventHandler<VolumeChangedEventArgs> VolumeChanged;

        public event EventHandler<CurrentChannelChangedEventArgs> CurrentChannelChanged;

        public event EventHandler<FavouritesChangedEventArgs> FavouritesChanged;

        public event EventHandler Muted;

        public event EventHandler UnMuted;

        public event EventHandler ApplicationStarted;

        public ApiEventServer()
        {
            // A limit of one instance means no second server with this name can exist while this
            // one is open; Asynchronous is needed for the Begin/End wait pattern.
            _pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _pipe.BeginWaitForConnection(WaitForConnectionCallback, _pipe);
        }

        private void WaitForConnectionCallback(IAsyncResult result)
        {
            try
            {
                // Disposing here closes the client connection and frees the single instance slot
                // before the re-arm below.
                using (var pipe = _pipe)
                {
                    var reader = new PipeMessageReader(pipe);
                    // If the client has already gone, this throws and control skips straight to
                    // the catch and the re-arm.
                    pipe.EndWaitForConnection(result);
                    string data = reader.ReadMessage();

                    if (data.StartsWith(_eventMarker))
                    {
                        // RemoveEmptyEntries drops empty fields, which shifts later ones left.
                        // Field 0 is expected to be the marker, field 1 the type and fields 2 and
                        // 3 the payload. For example, fields M, T, 5, 7 give a length of 4, and a
                        // volume type yields VolumeChangedEventArgs(5, 7).
                        string[] eventData = data.Split(_splitSeparator, StringSplitOptions.RemoveEmptyEntries);
                        string eventType = eventData.Length > 1 ? eventData[1] : null;
                        if (eventType != null)
                        {
                            if (_eventTypeIndices == null)
                            {
                                _eventTypeIndices = new Dictionary<string, int>
                                {
                                    { StringTable.Lookup(4582), 0 },
                                    { StringTable.Lookup(4371), 1 },
                                    { StringTable.Lookup(4408), 2 },
                                    { StringTable.Lookup(4445), 3 },
                                    { StringTable.Lookup(4438), 4 },
                                    { StringTable.Lookup(4421), 5 }
                                };
                            }
                            int eventTypeIndex;
                            // An unknown type becomes -1, which matches no case, so the message is
                            // ignored.
                            if (!_eventTypeIndices.TryGetValue(eventType, out eventTypeIndex))
                                eventTypeIndex = -1;
                            switch (eventTypeIndex)
                            {
                                case 0:
                                    int oldVolume, newVolume;
                                    // At least four fields are needed, and if either number fails
                                    // to parse, no event is raised.
                                    if (eventData.Length > 3 && int.TryParse(eventData[2], out oldVolume) && int.TryParse(eventData[3], out newVolume))
                                        OnVolumeChanged(new VolumeChangedEventArgs(oldVolume, newVolume));
                                    break;
                                case 1:
                                    // Fields 2 and 3 hold XML for the old and new lists; any
                                    // exception from deserializing them ends in the catch below.
                                    if (eventData.Length > 3)
                                        OnFavouritesChanged(new FavouritesChangedEventArgs(XmlConverter<Channel[]>.Deserialize(eventData[2]), XmlConverter<Channel[]>.Deserialize(eventData[3])));
                                    break;
                                case 2:
                                    if (eventData.Length > 3)
                                        OnCurrentChannelChanged(new CurrentChannelChangedEventArgs(XmlConverter<Channel>.Deserialize(eventData[2]), XmlConverter<Channel>.Deserialize(eventData[3])));
                                    break;
                                case 3:
                                    // Mute, unmute and start carry no payload, so any extra fields
                                    // are ignored.
                                    OnMuted();
                                    break;
                                case 4:
                                    OnUnMuted();
                                    break;
                                case 5:
                                    OnApplicationStarted();
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A client that leaves early or sends a notice that can't be read is dropped like
                // an unknown event, and the listener below is re-armed for the next one.
            }
            // The next server instance is created only after the previous one is disposed, because
            // the pipe allows one instance at a time.
            _pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            _pipe.BeginWaitForConnection(WaitForConnectionCallback, _pipe);
        }

        /// <summary>
        /// Handlers run inside the callback's try, so a handler that throws stops later handlers on
        /// the same delegate, and the exception is swallowed there.
        /// </summary>
        private void OnVolumeChanged(VolumeChangedEventArgs e)
        {
            if (VolumeChanged != null)
                VolumeChanged(this, e);
        }

        private void OnCurrentChannelChanged(CurrentChannelChangedEventArgs e)
        {
            if (CurrentChannelChanged != null)
                CurrentChannelChanged(this, e);
        }

        private void OnFavouritesChanged(FavouritesChangedEventArgs e)
        {
            if (FavouritesChanged != null)
                FavouritesChanged(this, e);
        }

        /// <summary>
        /// System.EventArgs is written in full because, inside this namespace, the bare name
        /// EventArgs resolves to the TelveTra.Interops.EventArgs namespace.
        /// </summary>
        private void OnMuted()
        {
            if (Muted != null)
                Muted(this, new System.EventArgs());
        }

        private void OnUnMuted()
        {
            if (UnMuted != null)
                UnMuted(this, new System.EventArgs());
        }

        private void OnApplicationStarted()
        {
            if (ApplicationStarted != null)
                ApplicationStarted(this, new System.EventArgs());
        }
    }
}
