using System;
using System.Text;
using System.Xml.Serialization;

using System.IO;

using System.Drawing;

namespace TelveTra.BusinessModel.Entities
{
  /// <summary>
  /// Channel Info
  /// </summary>
  public class Channel
  {
    private static readonly string APPLICATION_DIRECTORY = "TelveTra";
    private static readonly string LOGO_DIRECTORY = "ChannelLogos";
    private static readonly string FOLDER_SEPARATOR = "\\";

    /// <summary>
    /// Channel Number
    /// </summary>
    private int _number;
    /// <summary>
    /// Gets/Sets the Channel Number
    /// </summary>
    public int Number
    {
      get { return _number; }
      set { _number = value; }
    }

    /// <summary>
    /// Channel Name
    /// </summary>
    private string _name;
    /// <summary>
    /// Gets/Sets the CHannel Name
    /// </summary>
    public string Name
    {
      get { return _name; }
      set { _name = value; }
    }

    /// <summary>
    /// Requst for the Channel
    /// </summary>
    private string _request;
    /// <summary>
    /// Gets/Sets the Request for the Channel
    /// </summary>
    public string Request
    {
      get { return _request; }
      set { _request = value; }
    }

    /// <summary>
    /// Returns the Channel Logo as Image
    /// </summary>
    [XmlIgnore()]
    public Image ChannelLogo
    {
      get
      {
        StringBuilder sb = new StringBuilder();
        sb.Append(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).Append(FOLDER_SEPARATOR);
        sb.Append(APPLICATION_DIRECTORY).Append(FOLDER_SEPARATOR);
        sb.Append(LOGO_DIRECTORY).Append(FOLDER_SEPARATOR);
        // The file name is the channel name lower-cased, with spaces as underscores and slashes as
        // tildes; "BBC One/HD" becomes "bbc_one~hd.png". A null Name throws here.
        sb.Append(Name.Replace(' ','_').Replace('/','~').ToLower());
        sb.Append(".png");

        // A missing logo file yields null rather than an exception, so callers must handle null.
        if (!File.Exists(sb.ToString()))
          return null;

        // Image.FromFile keeps the file open until the returned image is disposed, and each get
        // loads a new image.
        return Image.FromFile(sb.ToString());
      }
    }

    /// <summary>
    /// Channel Logo Image
    /// </summary>
    private Image _channelLogoImage;
    /// <summary>
    /// Gets/Sets the Channels Logo
    /// </summary>
    [XmlIgnore()]
    public Image ChannelLogoImage
    {
      get { return _channelLogoImage; }
      set { _channelLogoImage = value; }
    }


    /// <summary>
    /// Equality uses Name alone, so two channels with different numbers but the same name are
    /// equal. GetHashCode uses Name alone to match.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null)
        return false;

      // An exact type check, so a subclass instance never equals a Channel.
      if (obj.GetType() != typeof(Channel))
        return false;

      Channel channel = (Channel)obj;

      return channel.Name == this.Name;
    }

    public override int GetHashCode()
    {
      return Name == null ? 0 : Name.GetHashCode();
    }
  }
}
