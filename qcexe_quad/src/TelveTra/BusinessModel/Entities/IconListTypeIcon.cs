/*
 * Holds one icon's MIME type, width, height, depth and URL behind plain get/set properties, and
 * formats them as labelled lines ending in CRLF.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace TelveTra.BusinessModel.Entities
{
    public class IconListTypeIcon
    {
        private string m_Mimetype;
        private Int32 m_Width;
        private Int32 m_Height;
        private Int32 m_Depth;
        private string m_Url;

        /// <summary>
        /// Leaves the three sizes at 0 and both strings null until the properties are set.
        /// </summary>
        public IconListTypeIcon() { }

        public string mimetype
        {
            get { return m_Mimetype; }
            set { m_Mimetype = value; }
        }

        public Int32 width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public Int32 height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public Int32 depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public string url
        {
            get { return m_Url; }
            set { m_Url = value; }
        }

        /// <summary>
        /// Each field becomes one "label: value" line, so a width of 48 gives "width: 48\r\n". A
        /// null string field is appended as nothing, which leaves just its label on that line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder output = new StringBuilder();
            output.Append("mimetype: ").Append(m_Mimetype).Append("\r\n");
            output.Append("width: ").Append(m_Width).Append("\r\n");
            output.Append("height: ").Append(m_Height).Append("\r\n");
            output.Append("depth: ").Append(m_Depth).Append("\r\n");
            output.Append("URL: ").Append(m_Url).Append("\r\n");
            return output.ToString();
        }
   }
}
