using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using TelveTra.Desktop.Remote;

namespace TelveTra.Interops.Remote
{
    class ApiCommunicationClient
    {
        /// <summary>
        /// Client and host must use the same pipe name on the local machine (".").
        /// </summary>
        private static readonly string PIPE_NAME = "TaldaLorAPIPipe";
        /// <summary>
        /// Values containing "::" cannot be told apart from the separator, because nothing is
        /// escaped.
        /// </summary>
        static readonly string KEY_VALUE_SEPARATOR = "::";

        static readonly string GETTER_IDENTIFIER = "Get";
        static readonly string SETTER_IDENTIFIER = "Set";

        static readonly string MUTE_IDENTIFIER = "Mute";
        static readonly string UNMUTE_IDENTIFIER = "UnMute";
        static readonly string SHOW_IDENTIFIER = "Show";

        public ApiCommunicationClient()
        {
           
        }

        /// <summary>
        /// Sets the given property name on the interface. If property does not exist,
        /// then property is created.
        /// </summary>
        /// <param name="propertyName">the name of the property</param>
        /// <param name="value">the value of the property</param>
        public void SetProperty(string propertyName, string value)
        {
            String message = null;
            try
            {
                NamedPipeClientStream pipeStream = CreateConnection();
                try
                {
                    ApiProtocol protocol = new ApiProtocol(pipeStream);

                    //send setter message
                    message = SETTER_IDENTIFIER + propertyName + KEY_VALUE_SEPARATOR + value;
                    protocol.WriteString(message);
                }
                finally
                {
                    pipeStream.Close();
                }

            } catch (TimeoutException ex) {
                throw ex;
            }
        }

        /// <summary>
        /// Executes the mute command
        /// </summary>
        public void Mute()
        {
            SendSimpleCommand(MUTE_IDENTIFIER);
        }

        /// <summary>
        /// Executes the unmute command
        /// </summary>
        public void UnMute()
        {
            SendSimpleCommand(UNMUTE_IDENTIFIER);
        }

        /// <summary>
        /// Executes the show command
        /// </summary>
        public void Show()
        {
            SendSimpleCommand(SHOW_IDENTIFIER);
        }

        /// <summary>
        /// One connection per command; the host is sent the bare command word and nothing is read
        /// back.
        /// </summary>
        private void SendSimpleCommand(string command)
        {
            NamedPipeClientStream pipeStream = CreateConnection();
            try
            {
                ApiProtocol protocol = new ApiProtocol(pipeStream);
                protocol.WriteString(command);
            }
            finally
            {
                pipeStream.Close();
            }
        }

        /// <summary>
        /// Method to execute complex calls to the interface (returns the method return value if any)
        /// </summary>
        /// <param name="command">the name of the method/command</param>
        /// <param name="param">an array with method parameters</param>
        /// <returns>the return value of the method if any</returns>
        private string SendComplexCommand(string command, string[] param) {
            String message = null;
            NamedPipeClientStream pipeStream = CreateConnection();
            try
            {
                ApiProtocol protocol = new ApiProtocol(pipeStream);

                StringBuilder messageBuilder = new StringBuilder();
                messageBuilder.Append(command).Append(KEY_VALUE_SEPARATOR);
                foreach (string p in param) {
                    messageBuilder.Append(p).Append(KEY_VALUE_SEPARATOR);
                }
                //remove trailing :: seperator
                message = messageBuilder.ToString().Substring(0, messageBuilder.Length - KEY_VALUE_SEPARATOR.Length);
                // Length counts characters, not encoded bytes, so this check assumes the protocol
                // frames strings within a 16-bit length.
                if (message.Length > UInt16.MaxValue) {
                    throw new NotSupportedException("Message too long for named Pipe: "+message);
                }
                protocol.WriteString(message);

                //read return value
                message = protocol.ReadString();
            }
            finally
            {
                pipeStream.Close();
            }
            return message;
        }

        /// <summary>
        /// Gets the given property name from the interface.
        /// </summary>
        /// <param name="propertyName">the name of the property</param>
        /// <returns>the property of type value</returns>
        public string GetProperty(string propertyName)
        {
            String message = null;
            String stringvalue = null;
            try
            {
                NamedPipeClientStream pipeStream = CreateConnection();
                try
                {
                    ApiProtocol protocol = new ApiProtocol(pipeStream);

                    //send getter message
                    message = GETTER_IDENTIFIER + propertyName;
                    protocol.WriteString(message);

                    //read return message
                    stringvalue = protocol.ReadString();
                }
                finally
                {
                    pipeStream.Close();
                }
            }
            catch (TimeoutException ex)
            {
                throw ex;
            }

            return stringvalue;
        }

        private NamedPipeClientStream CreateConnection()
        {
            NamedPipeClientStream pipeStream = null;
            try
            {
                pipeStream = new NamedPipeClientStream(".", PIPE_NAME, PipeDirection.InOut,
                            PipeOptions.None, TokenImpersonationLevel.Impersonation);

                //someone has to connect, wait half a second   
                pipeStream.Connect(500);
            }
            catch (TimeoutException ex)
            {
                throw ex;
            }
            return pipeStream;
        }
      
    }
}
