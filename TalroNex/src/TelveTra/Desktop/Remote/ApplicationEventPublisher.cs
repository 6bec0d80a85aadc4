/*
 * Publishes application events to a local named pipe as one string per event, made of fields
 * joined by "::" that start with "Event" and the event name. Each public Send method opens a fresh
 * connection through CreateConnection, wraps it in ApiProtocol, writes a single string and closes
 * the stream in a finally block. Volume changes carry plain numbers, channel and favourites
 * changes carry text from ObjectSerializer, and the mute, unmute and start events carry no values
 * and share SendSimpleEvent. No state is kept between calls beyond the constant pipe name and
 * markers, so the methods need no call order.
 */
using TelveTra.BusinessModel.Entities;
using TelveTra.Interops;
using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;

namespace TelveTra.Desktop.Remote
{
    /// <summary>
    /// Pipe connection formatting:
    /// Event::FavouritesChangedEvent::serializedOldValue::serializedNewValue
    /// Event::CurrentChannelChangedEvent::serializedOldValue::serializedNewValue
    /// Event::VolumeChangedEvent::oldValue::newValue
    /// Event::MutedEvent
    /// Event::UnMutedEvent
    /// Event::ApplicationStarted
    /// </summary>
    public class ApplicationEventPublisher
    {
        /// <summary>
        /// Remote clients must listen on this exact pipe name on the local machine.
        /// </summary>
        private static readonly String PIPE_NAME = "TaldaLorAPIEventPipe";
        /// <summary>
        /// Values may not contain "::", because the receiver splits fields on it; serialized
        /// channels go out without escaping.
        /// </summary>
        private static readonly String VALUE_SEPARATOR = "::";
        /// <summary>
        /// Written first in every message, before the separator and the event name.
        /// </summary>
        private static readonly String EVENT_IDENTIFIER = "Event";

        /// <summary>
        /// The publisher holds no fields, so one instance can send any number of events.
        /// </summary>
        public ApplicationEventPublisher()
        {

        }

        public void SendVolumeChangedEvent(int oldValue, int newValue)
        {
            // Opens one connection for each event; if no server answers, the event is silently
            // dropped.
            var clientStream = CreateConnection();
            if (clientStream != null)
            {
                ApiProtocol protocol = new ApiProtocol(clientStream);

                StringBuilder stringBuilder = new StringBuilder();
                // The ints are appended in their default text form, so a change from 30 to 45 is
                // sent as "Event::VolumeChangedEvent::30::45".
                stringBuilder.Append(EVENT_IDENTIFIER).Append(VALUE_SEPARATOR).
                    Append("VolumeChangedEvent").Append(VALUE_SEPARATOR).
                    Append(oldValue).Append(VALUE_SEPARATOR).
                    Append(newValue);

                // If WriteString throws, the finally block still closes the pipe and the exception
                // then passes to the caller.
                try
                {
                    protocol.WriteString(stringBuilder.ToString());
                }
                finally
                {
                    // Closing right after the write ends the message; the receiver treats one
                    // connection as one event.
                    clientStream.Close();
                }
            }
        }


        public void SendCurrentChannelChanged(Channel oldValue, Channel newValue)
        {
            var clientStream = CreateConnection();
            if (clientStream != null)
            {
                ApiProtocol protocol = new ApiProtocol(clientStream);

                StringBuilder stringBuilder = new StringBuilder();
                // The old channel is serialized before the new one, so the receiver gets them in
                // that order as the third and fourth fields.
                stringBuilder.Append(EVENT_IDENTIFIER).Append(VALUE_SEPARATOR).
                    Append("CurrentChannelChangedEvent").Append(VALUE_SEPARATOR).
                    Append(ObjectSerializer<Channel>.SerializeObject(oldValue)).Append(VALUE_SEPARATOR).
                    Append(ObjectSerializer<Channel>.SerializeObject(newValue));

                try
                {
                    protocol.WriteString(stringBuilder.ToString());
                }
                finally
                {
                    clientStream.Close();
                }
            }
        }


        /// <summary>
        /// The full old and new arrays are sent, not just the difference, so the message grows with
        /// the length of the favourites list.
        /// </summary>
        public void SendFavouritesChanged(Channel[] oldValue, Channel[] newValue)
        {
            var clientStream = CreateConnection();
            if (clientStream != null)
            {
                ApiProtocol protocol = new ApiProtocol(clientStream);

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(EVENT_IDENTIFIER).Append(VALUE_SEPARATOR).
                    Append("FavouritesChangedEvent").Append(VALUE_SEPARATOR).
                    Append(ObjectSerializer<Channel[]>.SerializeObject(oldValue)).Append(VALUE_SEPARATOR).
                    Append(ObjectSerializer<Channel[]>.SerializeObject(newValue));

                try
                {
                    protocol.WriteString(stringBuilder.ToString());
                }
                finally
                {
                    clientStream.Close();
                }
            }
        }

        public void SendMuted()
        {
            SendSimpleEvent("MutedEvent");
        }

        public void SendUnMuted()
        {
            SendSimpleEvent("UnMutedEvent");
        }

        public void SendApplicationStarted()
        {
            SendSimpleEvent("ApplicationStarted");
        }

        /// <summary>
        /// The message is only the marker and the given name, for example
        /// "Event::ApplicationStarted", with no value fields.
        /// </summary>
        private void SendSimpleEvent(String eventIdentifier)
        {
            var clientStream = CreateConnection();
            if (clientStream != null)
            {
                ApiProtocol protocol = new ApiProtocol(clientStream);

                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(EVENT_IDENTIFIER).Append(VALUE_SEPARATOR).
                    Append(eventIdentifier);

                try
                {
                    protocol.WriteString(stringBuilder.ToString());
                }
                finally
                {
                    clientStream.Close();
                }
            }
        }

        private NamedPipeClientStream CreateConnection()
        {
            // The server name "." means the local machine, and the Impersonation level lets the
            // pipe server act under the client's identity on this computer.
            var clientStream = new NamedPipeClientStream(
                ".",
                PIPE_NAME,
                PipeDirection.InOut,
                PipeOptions.None,
                TokenImpersonationLevel.Impersonation);
            try
            {
                // Blocks the calling thread for up to 5 seconds when no server is listening. Only
                // a timeout is caught; other connect errors pass to the caller.
                clientStream.Connect(5000);
            }
            catch (TimeoutException)
            {
                // Returning null instead of throwing lets each Send method skip the write when no
                // server is listening.
                return null;
            }
            // The caller owns the connected stream and must close it, which each Send method does
            // in its finally block.
            return clientStream;
        }
    }

}
