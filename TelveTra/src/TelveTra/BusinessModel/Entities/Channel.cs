/*
 * Describes a channel by number, name and request string, and locates its logo as a PNG named
 * after the channel under the common application data folder. XmlIgnore keeps both image
 * properties out of XML serialization. Equality and hashing use only Name.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    public class Channel
    {
        private static readonly string APPLICATION_DIRECTORY = "TVLauncher45";
        private static readonly string LOGO_DIRECTORY = "TVAppResources";
        private static readonly string FOLDER_SEPARATOR = Path.DirectorySeparatorChar.ToString();
        private int _number;
        private string _name;
        private string _request;
        private  System.Drawing.Image _logo;

        
        public int Number
        {
            get { return _number; }
            set { _number = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Request
        {
            get { return _request; }
            set { _request = value; }
        }

        [XmlIgnore]
        public System.Drawing.Image ChannelLogo
        {
            get 
            {
                StringBuilder sb = new StringBuilder();
                System.Drawing.Image newImage;
           
                sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).Append(FOLDER_SEPARATOR);
                sb.Append(APPLICATION_DIRECTORY).Append(FOLDER_SEPARATOR);
                sb.Append(LOGO_DIRECTORY).Append(FOLDER_SEPARATOR);
                // Spaces are removed, "+" becomes "plus" and the result is lowercased, so "My
                // Channel+" maps to "mychannelplus.png"; a null Name throws here.
                sb.Append(Name.Replace(" ", "").Replace("+","plus").ToLower()).Append(".png");

                // A missing file yields null instead of an exception, and each get loads a new
                // Image from disk, so callers receive a fresh instance.
                if (File.Exists(sb.ToString()))
                {
                     newImage = System.Drawing.Image.FromFile(sb.ToString());
                    
                }
                else
                {
                   newImage = null;
                }
                    return newImage;
            }
        }

        /// <summary>
        /// Unlike ChannelLogo, this holds only what a caller stored; nothing here loads or fills
        /// it.
        /// </summary>
        [XmlIgnore]
        public System.Drawing.Image ChannelLogoImage
        {
            get { return this._logo; }
            set { this._logo = value; }
        }
        
        public override bool Equals(object o)
        {
            bool result;
            if (o == null)
            {
                result = false;
            }
            else
            {
                // Requires an exact type match, so an instance of a subclass never equals a
                // Channel.
                if (o.GetType() != typeof(Channel))
                {
                    result = false;
                }
                else
                {
                    Channel channel = (Channel)o;
                    result = channel.Name == Name;
                }
            }
            return result;
        }

        // Name alone, as in Equals.
        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }
    }
}
