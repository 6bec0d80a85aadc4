using hs_client_framework.UI;
using System.IO;
using System.Windows.Controls;
using System.Xml;

namespace qcexe_quad
{
    /// <summary>
    /// One tile, on a canvas of its own that the panel manager puts into a slot of the grid. It is
    /// built from the design data's "panel" element whose mode attribute is the tile's mode (4: an
    /// app's tile, 5: an empty one), whose "button", "statusIcon" and "caption" elements place its
    /// controls. An empty tile, given no click delegate, has no button.
    /// </summary>
    public class QuadPanel
    {
        public Canvas canvas = new Canvas();
        public CButton button;
        public CIconVector statusIcon;
        public CText caption;

        public QuadPanel(byte[] _designData, int _mode, bool _enabled, CButton.DelegateOnClick _onClick)
        {
            canvas.IsEnabled = _enabled;
            XmlReader reader = XmlReader.Create(new MemoryStream(_designData));
            bool inPanel = false;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "panel")
                {
                    inPanel = false;
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "panel")
                {
                    inPanel = !reader.IsEmptyElement && reader.GetAttribute("mode") == _mode.ToString();
                }
                else if (inPanel && reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case "button":
                            if (_onClick != null)
                            {
                                button = CButton.create(new CButtonData(reader), canvas, _onClick);
                            }
                            break;
                        case "statusIcon":
                            statusIcon = CIconVector.create(new CIconVectorData(reader), canvas);
                            break;
                        case "caption":
                            caption = CText.create(new CTextData(reader), canvas);
                            break;
                    }
                }
            }
        }
    }
}
