/*
 * Holds a TV channel's number, name and request string, which XmlSerializer can write, plus two
 * images it skips. The logo is looked up on disk from the name each time ChannelLogo is read,
 * while ChannelLogoImage only stores whatever the caller sets. Equality and hashing use Name
 * alone.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    public class Channel
    {
        private static readonly string APPLICATION_DIRECTORY = @"TelveTra";
        private static readonly string LOGO_DIRECTORY = @"Channels\Logos";
        /// <summary>
        /// The backslash separator builds Windows-style paths, and LOGO_DIRECTORY carries its own
        /// inner backslash.
        /// </summary>
        private static readonly string FOLDER_SEPARATOR = @"\";

        private int number;
        private string name;
        private string request;
        private Image channelLogoImage;

        public int Number 
        { 
            get
            {
                return number;
            }
            set
            {
                number = value;
            }
        }
        
        public string Name 
        { 
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Request 
        { 
            get
            {
                return request;
            }
            set
            {
                request = value;
            }
        }

        /// <summary>
        /// Images stay out of the XML, so only Number, Name and Request are written and read.
        /// </summary>
        [XmlIgnore]
        public Image ChannelLogo 
        { 
            get 
            {
                StringBuilder logoFileName = new StringBuilder();
                Image channelLogo = null;

                // Name must be set before reading this. Spaces and dots are removed and it is
                // lowercased, so "BBC One 2." looks for "bbcone2.png" under the user's
                // application-data folder, in TelveTra\Channels\Logos.
                logoFileName.Append(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).Append(FOLDER_SEPARATOR).Append(APPLICATION_DIRECTORY).Append(FOLDER_SEPARATOR).Append(LOGO_DIRECTORY).Append(FOLDER_SEPARATOR).Append(Name.Replace(" ", "").Replace(".", "").ToLower()).Append(".png");

                // A missing file gives null, not an exception. Each read that finds the file loads
                // a new Image, which the caller should dispose, because Image.FromFile keeps the
                // file open until then.
                if (File.Exists(logoFileName.ToString()))
                {
                    channelLogo = Image.FromFile(logoFileName.ToString());
                }

                return channelLogo; 
            }
        }

        /// <summary>
        /// This is not filled from ChannelLogo. It holds only what the caller assigns.
        /// </summary>
        [XmlIgnore]
        public Image ChannelLogoImage
        {
            get
            {
                return channelLogoImage;
            }
            set
            {
                channelLogoImage = value;
            }
        }

        #region CTOR
        /// <summary>
        /// Default constructor
        /// </summary>
        public Channel()
        {
        }
        #endregion

        #region METHOD OVERRIDES
        //Channel equals
        public override bool Equals(object obj)
        {
            // Only an object whose runtime type is exactly Channel can be equal, so a subclass
            // instance gives false.
            if(obj == null)
            {
                return false;
            }
            else if(obj.GetType() != (typeof(Channel)))
            {
                return false;
            }
            else
            {
                Channel _channel = (Channel)obj;
                // The comparison is ordinal and case-sensitive, so "BBC One" and "bbc one" differ
                // even though both map to the same logo file.
                if(_channel.Name.Equals(this.Name))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        // Name alone, as in Equals.
        public override int GetHashCode()
        {
            return Name == null ? 0 : Name.GetHashCode();
        }
        #endregion
    }
}
