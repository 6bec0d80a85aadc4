/*
 * Sends text commands to a named-pipe server on the local machine and, for queries, reads a reply
 * back. Every call opens its own connection through CreateClient, wraps it in a TextStreamCodec,
 * writes one string and possibly reads one string. The pipe is then closed in a finally block, so
 * the connection is released even when writing or reading throws. Requests are plain
 * concatenations of the static prefix and separator strings with caller text. No connection is
 * kept between calls, so the calls have no required order.
 */
using System;
using System.IO.Pipes;
using System.Text;

namespace App.Resources
{
    internal class PipeClient
    {
        /// <summary>
        /// The client connects to this name on ".", the local machine.
        /// </summary>
        private static readonly string pipeName;

        /// <summary>
        /// Placed between the parts of multi-part requests in SendMessage(text, message) and
        /// SendReceiveMessage.
        /// </summary>
        private static readonly string SEPARATOR;
        private static readonly string QUERY_PREFIX;
        private static readonly string MESSAGE_PREFIX;
        private static readonly string SEND_START_MESSAGE;
        private static readonly string SEND_STOP_MESSAGE;
        private static readonly string SEND_RESET_MESSAGE;

        /// <summary>
        /// Each of the seven strings is assigned once, before any member is used; none depends on
        /// another, so their order does not matter.
        /// </summary>
        static PipeClient()
        {
            pipeName = "pea-knx-tv-server";
            SEND_START_MESSAGE = "pea-knx-tv_schedule_message";
            SEPARATOR = "pea-knx-tv-sep";
            MESSAGE_PREFIX = "tv-client-message";
            SEND_RESET_MESSAGE = "pea-knx-tv_restart_message";
            QUERY_PREFIX = "tv-client-query";
            SEND_STOP_MESSAGE = "pea-knx-tv_reboot_message";
        }

        public PipeClient()
        {
        }

        /// <summary>
        /// MESSAGE_PREFIX is joined to text with no separator between them, so text "a" and message
        /// "b" give MESSAGE_PREFIX, "a", SEPARATOR, "b". A connect timeout from CreateClient
        /// reaches the caller as a TimeoutException.
        /// </summary>
        public void SendMessage(string text, string message)
        {
            TextStreamCodec codec = null;

            try
            {
                NamedPipeClientStream pipe = CreateClient();
                try
                {
                    codec = new TextStreamCodec(pipe);

                    codec.WriteString(MESSAGE_PREFIX + text + SEPARATOR + message);
                }
                finally
                {
                    pipe.Close();
                }
            }
            catch (TimeoutException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The fixed command string is written with no prefix or separator, unlike the two-argument
        /// SendMessage.
        /// </summary>
        public void SendStart()
        {
            SendMessage(SEND_START_MESSAGE);
        }

        public void SendStop()
        {
            SendMessage(SEND_STOP_MESSAGE);
        }

        public void SendReset()
        {
            SendMessage(SEND_RESET_MESSAGE);
        }

        /// <summary>
        /// Text is written exactly as given over a fresh connection, and a connect timeout is not
        /// caught here.
        /// </summary>
        private void SendMessage(string text)
        {
            NamedPipeClientStream streamPipe = default(NamedPipeClientStream);
            TextStreamCodec codec = null;

            streamPipe = CreateClient();
            try
            {
                codec = new TextStreamCodec(streamPipe);

                codec.WriteString(text);
            }
            finally
            {
                streamPipe.Close();
            }
        }

        private string SendReceiveMessage(string message, string[] arg)
        {
            string messageRequest = null;

            NamedPipeClientStream pipe = CreateClient();
            try
            {
                TextStreamCodec codec = new TextStreamCodec(pipe);
                StringBuilder requestBuilder = new StringBuilder();

                // Each part is followed by SEPARATOR. For message "m" and arg {"x","y"}, the
                // builder holds m, SEP, x, SEP, y, SEP before the last SEP is cut off. An empty
                // arg array leaves just the message, and a null arg throws before anything is
                // written.
                requestBuilder.Append(message).Append(SEPARATOR);
                foreach (string text in arg)
                {
                    requestBuilder.Append(text).Append(SEPARATOR);
                }

                // The trailing separator is removed whole.
                string request = requestBuilder.ToString()
                                               .Substring(0, requestBuilder.Length - SEPARATOR.Length);

                // Requests over 4096 characters are rejected before anything is written; the
                // connection already open is closed below.
                if (request.Length > 4096)
                {
                    throw new NotSupportedException("Pipe Request > 4096 characters: " + request);
                }

                // The reply is read on the same connection that carried the request, before the
                // finally closes it.
                codec.WriteString(request);
                messageRequest = codec.ReadString();
            }
            finally
            {
                pipe.Close();
            }

            return messageRequest;
        }

        public string QueryValue(string type)
        {
            string message = null;

            try
            {
                NamedPipeClientStream pipe = CreateClient();
                try
                {
                    // QUERY_PREFIX is joined directly to type with no SEPARATOR.
                    string request = QUERY_PREFIX + type;
                    TextStreamCodec codec = new TextStreamCodec(pipe);

                    codec.WriteString(request);
                    message = codec.ReadString();
                }
                finally
                {
                    pipe.Close();
                }
            }
            catch (TimeoutException ex)
            {
                throw ex;
            }

            return message;
        }

        private NamedPipeClientStream CreateClient()
        {
            NamedPipeClientStream pipe = null;

            try
            {
                // InOut allows both writing the request and reading the reply. Impersonation lets
                // the server act under this client's identity.
                pipe = new NamedPipeClientStream(".",
                                                 pipeName,
                                                 PipeDirection.InOut,
                                                 PipeOptions.None,
                                                 System.Security.Principal.TokenImpersonationLevel.Impersonation);
                // Waits up to 5000 ms for the server. If no server accepts in time, a
                // TimeoutException propagates to every public caller.
                pipe.Connect(5000);
            }
            catch (TimeoutException e)
            {
                throw e;
            }

            return pipe;
        }
    }
}
