using System.Collections.ObjectModel;
using System.Xml.Serialization;


namespace TelveTra.BusinessModel.Entities
{
  /// <summary>
  /// Wraps the channel list; the list starts null until it is assigned.
  /// </summary>
  internal class ChannelCollection
  {
    /// <summary>
    /// Channel Collection
    /// </summary>
    private Collection<Channel> _channels;
    /// <summary>
    /// Gets/Sets the Collection of Channels
    /// </summary>
    public Collection<Channel> Channels
    {
      get { return _channels; }
      set { _channels = value; }
    }

  }
}
