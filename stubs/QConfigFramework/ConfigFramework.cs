// Stand-in for the plug-in framework of QConfig, the configuration program of the home-automation
// server (namespace de.oblavio_ha.config_framework). That framework belongs to the host program and
// is served nowhere; this file holds only the types and members that the plug-ins qctv_config and
// qcexe_config call, so that they build and run under the example host (examples/QConfigHost).
using System.Collections.Generic;
using System.Xml;

namespace de.oblavio_ha.config_framework
{
    /// <summary>
    /// A plug-in as QConfig drives it: created, initialised, handed its project data, shown in the
    /// grid and the tree, and saved.
    /// </summary>
    public interface IPlugin
    {
        void Init(string _defaultLang, XmlReader _configXml, CPluginImageManager _pim);
        void LoadFromArray(byte[] _data);
        void SaveToArray(out byte[] _data);
        void GetLinks(ref List<CPluginLink> _lst);
        CPluginListItems GetChilds();
        void OnSelectChild(CPluginListItem _child, CGridFields cfg);
        CPluginListItem CreateChild();
        bool DeleteChild(CPluginListItem _child);
        void OnItemChanged(CHsBase _item, ItemChangedTypes _type);
        bool Validate(ref List<CPluginErrorItem> _lst);
        void Free();
        void MoveChildUp(CPluginListItem _child);
        void MoveChildDown(CPluginListItem _child);
        void OnSelectNode(CGridFields _fields);
        void OnGridChanged();
        bool CanAddChilds();
        bool CanDeleteChilds();
        bool CanMoveChilds();
        bool CanDrop(DragDropDestination _destination, CHsBase _item, int _fieldID);
        void DropOverGrid(CHsBase _item, int _fieldID);
        CPluginListItem DropOverList(CHsBase _item);
    }

    /// <summary>
    /// A link from a plug-in to an item of the project.
    /// </summary>
    public class CPluginLink
    {
    }

    /// <summary>
    /// A link to a group object, held by its id (0: none).
    /// </summary>
    public class CPluginLinkCObject : CPluginLink
    {
        private int _id;

        public int ID
        {
            get { return _id; }
        }

        public void SetID(int _id)
        {
            this._id = _id;
        }
    }

    /// <summary>
    /// The children that a plug-in shows in QConfig's tree.
    /// </summary>
    public class CPluginListItems
    {
        public bool Sort = true;
        public List<CPluginListItem> Items = new List<CPluginListItem>();
    }

    /// <summary>
    /// One child in the tree: its id and the plug-in's own object behind it.
    /// </summary>
    public class CPluginListItem
    {
        public int id;
        public object Tag;

        public CPluginListItem(int _id, object _tag)
        {
            id = _id;
            Tag = _tag;
        }
    }

    /// <summary>
    /// The grid of a selected node or child: its fields and the help page.
    /// </summary>
    public class CGridFields
    {
        public string HelpTopic;
        public List<CGridField> Fields = new List<CGridField>();
    }

    /// <summary>
    /// A grid field bound to a property (by name) of an object; QConfig writes the user's edits
    /// straight into that property.
    /// </summary>
    public abstract class CGridField
    {
        public int ID;
        public string Caption;
        public string Comment;
        public object Object;
        public string PropertyName;

        protected CGridField(int _id, string _caption, string _comment, object _object, string _propertyName)
        {
            ID = _id;
            Caption = _caption;
            Comment = _comment;
            Object = _object;
            PropertyName = _propertyName;
        }
    }

    /// <summary>
    /// A text field.
    /// </summary>
    public class CGridFieldStandard : CGridField
    {
        public CGridFieldStandard(int _id, string _caption, string _comment, object _object, string _propertyName)
            : base(_id, _caption, _comment, _object, _propertyName)
        {
        }
    }

    /// <summary>
    /// A check box bound to a bool property.
    /// </summary>
    public class CGridFieldCheckbox : CGridField
    {
        public CGridFieldCheckbox(int _id, string _caption, string _comment, object _object, string _propertyName)
            : base(_id, _caption, _comment, _object, _propertyName)
        {
        }
    }

    /// <summary>
    /// A group-object field bound to a CPluginLinkCObject property.
    /// </summary>
    public class CGridFieldCobject : CGridField
    {
        public CGridFieldCobject(int _id, string _caption, string _comment, object _object, string _propertyName)
            : base(_id, _caption, _comment, _object, _propertyName)
        {
        }
    }

    /// <summary>
    /// QConfig itself, as the plug-ins reach it.
    /// </summary>
    public class CQConfig
    {
        public static readonly CQConfig FW = new CQConfig();

        /// <summary>
        /// QConfig looks the key up in its language files; this stand-in has none and hands the
        /// key back.
        /// </summary>
        public string Translate(string _key)
        {
            return _key;
        }
    }

    /// <summary>
    /// An item of the project, such as a group object (item type 16300).
    /// </summary>
    public class CHsBase
    {
        public int ItemType;
    }

    public class CPluginImageManager
    {
    }

    public class CPluginErrorItem
    {
    }

    public enum ItemChangedTypes
    {
    }

    /// <summary>
    /// Where an item is dropped: on the grid at the mouse position, or on the list of children.
    /// </summary>
    public enum DragDropDestination
    {
        grid_at_mouse_pos,
        OnList
    }
}
