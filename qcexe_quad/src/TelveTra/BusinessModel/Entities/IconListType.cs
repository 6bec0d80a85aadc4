/*
 * Holds a list of IconListTypeIcon entries and renders it as text, each entry under its own "Icon:
 * " heading line.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    /// <summary>
    /// This class is used to represent a iconlist_type set object from UPnP framework
    /// </summary>
    public class IconListType
    {
        private List<IconListTypeIcon> m_Icon;

        public List<IconListTypeIcon> icon 
        {
            get { return m_Icon; }
            set { m_Icon = value; }
        }

        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            // The icon list must be assigned before this runs, since a null list throws here; an
            // empty list returns an empty string.
            foreach (IconListTypeIcon tempIcon in icon)
            {
                output.Append("Icon: ").Append("\r\n");
                output.Append(tempIcon.ToString()).Append("\r\n");
            }
            return output.ToString();
        }
    }
}
