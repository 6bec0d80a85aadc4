/*
 * Sends text messages to a named pipe server, and separately converts values to and from XML text
 * with XmlSerializer. Each send or query in PipeClient opens a new connection through Connect,
 * wraps the stream in a PipeMessageReader, writes one message, reads one reply only for queries
 * and requests, and closes the pipe in a finally block. Message text is built from prefixes and a
 * separator that the static constructor loads once from StringTable. No state is shared between
 * calls apart from those static strings.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.IO.Pipes;

namespace App.Resources
{
    internal static class XmlConverter<T>
    {
        /// <summary>
        /// A null value gives an empty string rather than XML. Otherwise the output is indented XML
        /// with no declaration. Disposing the writer at the end of the using block flushes it, so
        /// the builder holds the whole document before ToString is called.
        /// </summary>
        public static string Serialize(T value)
        {
            StringBuilder builder = null;
            XmlWriterSettings settings = null;

            if(value == null)
            {
                return string.Empty;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            builder = new StringBuilder();
            settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;

            using (XmlWriter writer = XmlWriter.Create(builder, settings))
            {
                serializer.Serialize(writer, value);
            }

           return builder.ToString();    
        }

        /// <summary>
        /// A null or empty string gives default(T), which is null for reference types and zero for
        /// numeric types. Text that XmlSerializer cannot read makes Deserialize throw instead of
        /// returning default.
        /// </summary>
        public static T Deserialize(string xml)
        {
            T result = default(T);

            if (string.IsNullOrEmpty(xml))
            {
                 return default(T);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(T));

            using (StringReader reader = new StringReader(xml))
            {
                object deserialized = serializer.Deserialize(reader);

                result = (T)deserialized;
            }

            return result;
        }
    }

    internal class PipeClient
    {
        private static readonly string PipeName;
        private static readonly string Separator;

        private static readonly string QueryPrefix;
        private static readonly string CommandPrefix;

        private static readonly string DefaultCommand;
        private static readonly string StatusCommand;
        private static readonly string ResetCommand;

        /// <summary>
        /// Runs once, before the first use of PipeClient, so every message built later uses the
        /// same prefixes and separator.
        /// </summary>
        static PipeClient()
        {
            PipeName = StringTable.Lookup(4304);
            Separator = StringTable.Lookup(4341);
            QueryPrefix = StringTable.Lookup(4349);
            CommandPrefix = StringTable.Lookup(4345);
            DefaultCommand = StringTable.Lookup(4335);
            StatusCommand = StringTable.Lookup(4342);
            ResetCommand = StringTable.Lookup(4294);
        }

        public PipeClient()
        {     
        }

        #region Public APIs

        /// <summary>
        /// With name "mode" and value "on", the message is CommandPrefix + "mode" + Separator +
        /// "on". No reply is read. If Connect times out, the TimeoutException reaches the caller. A
        /// failed write still closes the pipe through the finally block.
        /// </summary>
        public void SendCommand(string name, string value)
        {
            PipeMessageReader reader = default(PipeMessageReader);
            string message = null;

            try
            {
                NamedPipeClientStream pipe = Connect();
                try
                {
                    reader = new PipeMessageReader(pipe);
                    message = CommandPrefix + name + Separator + value;
                    reader.WriteMessage(message);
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

        public void SendDefault()
        {
            Send(DefaultCommand);
        }

        public void SendStatus()
        {
            Send(StatusCommand);
        }

        public void SendReset()
        {
            Send(ResetCommand);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Writes the command as it is, with no prefix, and does not wait for a reply. This is the
        /// path taken by SendDefault, SendStatus and SendReset.
        /// </summary>
        private void Send(string cmd)
        {
            NamedPipeClientStream pipe = null;
            PipeMessageReader reader = default(PipeMessageReader);

            pipe = Connect();
            try
            {
                reader = new PipeMessageReader(pipe);
                reader.WriteMessage(cmd);
            }
            finally
            {
                pipe.Close();
            }
        }

        /// <summary>
        /// Joins cmd and every option with Separator, writes the result and returns the single
        /// reply. The pipe is connected before the try block, so an exception from a null opts
        /// array is raised inside it and the pipe is still closed.
        /// </summary>
        private string Request(string cmd, string[] opts)
        {
            string response = null;
            NamedPipeClientStream pipe = null;
            PipeMessageReader reader = default(PipeMessageReader);

            StringBuilder builder = null;
            int index = 0;

            pipe = Connect();
            try
            {
                reader = new PipeMessageReader(pipe);
                builder = new StringBuilder();

                builder.Append(cmd).Append(Separator);
                for (; index < opts.Length; index++)
                {
                    builder.Append(opts[index]).Append(Separator);
                }

                // Drops the trailing Separator added by the loop, whatever its length. With no
                // opts, "cmd|" becomes "cmd".
                string message = builder.ToString().Substring(0, builder.Length - Separator.Length);

                // A message longer than the limit is refused before anything is written; the pipe
                // already connected is closed below.
                if (message.Length > BitMask.kl(32))
                {
                    throw new NotSupportedException(StringTable.Lookup(4276) + message);
                }

                reader.WriteMessage(message);
                // Blocks until the server writes a reply on the same connection.
                response = reader.ReadMessage();
            }
            finally
            {
                pipe.Close();
            }

            return response;
        }

        /// <summary>
        /// Prepends QueryPrefix, writes the message and returns the server's reply. The finally
        /// block closes the pipe only after the reply has been read.
        /// </summary>
        public string Query(string query)
        {
            PipeMessageReader reader = default(PipeMessageReader);
            string message = null;

            message = QueryPrefix + query;

            try
            {
                NamedPipeClientStream pipe = Connect();
                try
                {
                    reader = new PipeMessageReader(pipe);
                    reader.WriteMessage(message);

                    return reader.ReadMessage();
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
        /// Creates a two-way client stream to the server and pipe names taken from StringTable. It
        /// lets the server impersonate the caller's identity. Connect waits up to BitMask.kl(33)
        /// milliseconds, and a timeout reaches the caller as a TimeoutException.
        /// </summary>
        private NamedPipeClientStream Connect()
        {
            NamedPipeClientStream pipe = null;

            pipe = new NamedPipeClientStream(StringTable.Lookup(4310), PipeName,
                                                PipeDirection.InOut, PipeOptions.None,
                                                System.Security.Principal.TokenImpersonationLevel.Impersonation);

            try
            {
                pipe.Connect(BitMask.kl(33));

                return pipe;
            }
            catch (TimeoutException ex)
            {
                throw ex;
            }
        }

        #endregion
    }
}
