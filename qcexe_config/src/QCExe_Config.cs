/*
 * Holds a settings set made of a few global values and an ordered list of applications, each with
 * a name, path, parameters, two flags and a linked start object. LoadFromArray parses XML bytes
 * into the fields and appends apps to the list, and SaveToArray writes the same values back as a
 * "project" element with one "config" child and one "app" child per app. The grid and list
 * callbacks bind editors to properties by name and let the user add, delete and reorder apps. App
 * ids come from a static counter that all CApp instances share. Loading raises that counter above
 * the highest loaded id, so apps created afterwards get fresh ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using de.oblavio_ha.config_framework;
using System.Xml;

namespace qcexe_config
{
public class QCExe_Config : IPlugin
    {
        /// <summary>
        /// The order of this list is the order GetChilds shows and SaveToArray writes, and
        /// MoveChildUp and MoveChildDown change it.
        /// </summary>
        private List<CApp> appList = new List<CApp>();
        /// <summary>
        /// LoadFromArray assigns the raw attribute value, so a config element without licence_key
        /// leaves this null rather than empty.
        /// </summary>
        private string _licence_key = "";
        private bool _debug = false;
        private bool _hide_communicator = false;
        private bool _hide_taskbar = false;
        /// <summary>
        /// The default of 55555 stays unless a loaded config element carries a communicator_port
        /// attribute.
        /// </summary>
        private int _communicator_port = 55555;

        /// <summary>
        /// These property names match the strings that OnSelectNode passes to the grid fields.
        /// </summary>
        public string licence_key
        {
            get { return _licence_key; }
            set { _licence_key = value; }
        }
        public bool debug
        {
            get { return _debug; }
            set { _debug = value; }
        }
        public bool hide_communicator
        {
            get { return _hide_communicator; }
            set { _hide_communicator = value; }
        }
        public bool hide_taskbar
        {
            get { return _hide_taskbar; }
            set { _hide_taskbar = value; }
        }
        public int communicator_port
        {
            get { return _communicator_port; }
            set { _communicator_port = value; }
        }

        /// <summary>
        /// Does nothing with the language, XML reader or image manager it is given.
        /// </summary>
        public void Init(string _defaultLang, XmlReader _configXml, CPluginImageManager _pim)
        {
        }

        /// <summary>
        /// Null data does nothing. The list is never cleared here, so loading twice appends the
        /// second set of apps after the first.
        /// </summary>
        public void LoadFromArray(byte[] _data)
        {
            if (_data != null)
            {
                try
                {
                    XmlReader reader = XmlReader.Create(new System.IO.MemoryStream(_data));
                    // MoveToContent skips the declaration and whitespace to the root element. An
                    // empty root such as <project/> makes the loop below read nothing.
                    reader.MoveToContent();
                    if (!reader.IsEmptyElement)
                    {
                        // Every node is visited in document order and elements are matched by name
                        // at any depth. Unknown element names fall through the switch and are
                        // ignored.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                switch (reader.Name)
                                {
                                    case "config":
                                        _licence_key = reader.GetAttribute("licence_key");

                                        // Only the exact text "True" or "False", as bool.ToString
                                        // writes it in SaveToArray, changes the flag. "true" or a
                                        // missing attribute leaves the current value.
                                        if (reader.GetAttribute("debug") == "True")
                                        {
                                            _debug = true;
                                        }
                                        else if (reader.GetAttribute("debug") == "False")
                                        {
                                            _debug = false;
                                        }

                                        if (reader.GetAttribute("hide_taskbar") == "True")
                                        {
                                            _hide_taskbar = true;
                                        }
                                        else if (reader.GetAttribute("hide_taskbar") == "False")
                                        {
                                            _hide_taskbar = false;
                                        }

                                        if (reader.GetAttribute("hide_communicator") == "True")
                                        {
                                            _hide_communicator = true;
                                        }
                                        else if (reader.GetAttribute("hide_communicator") == "False")
                                        {
                                            _hide_communicator = false;
                                        }

                                        // A missing port attribute keeps the current port. Text
                                        // that is not a number throws, and the catch below ends
                                        // loading, so the rest of the file is not read.
                                        if (reader.GetAttribute("communicator_port") != null)
                                        {
                                            _communicator_port = Convert.ToInt32(reader.GetAttribute("communicator_port"));
                                        }
                                        break;
                                    case "app":
                                        // The constructor takes the next counter id. The line
                                        // after overwrites it, and a missing or non-numeric id
                                        // leaves 0 because TryParse sets its out value to 0 on
                                        // failure.
                                        CApp newApp = new CApp();
                                        int.TryParse(reader.GetAttribute("id"), out newApp.id);
                                        // A missing attribute gives null for each of these
                                        // strings.
                                        newApp.appName = reader.GetAttribute("app_name");
                                        newApp.appPath = reader.GetAttribute("app_path");
                                        newApp.appParameter = reader.GetAttribute("app_parameter");
                                        if (reader.GetAttribute("is_metro_app") == "True")
                                        {
                                            newApp.isMetroApp = true;
                                        }
                                        else if (reader.GetAttribute("is_metro_app") == "False")
                                        {
                                            newApp.isMetroApp = false;
                                        }
                                        if (reader.GetAttribute("autostart") == "True")
                                        {
                                            newApp.autostart = true;
                                        }
                                        else if (reader.GetAttribute("autostart") == "False")
                                        {
                                            newApp.autostart = false;
                                        }
                                        int ko_id = 0;
                                        // A missing or non-numeric start_id passes 0 to SetID.
                                        int.TryParse(reader.GetAttribute("start_id"), out ko_id);
                                        newApp.ko_start.SetID(ko_id);

                                        // Each app is added as soon as its element is read, so
                                        // apps read before an exception stay in the list.
                                        appList.Add(newApp);
                                        break;
                                }
                            }
                        }
                    }
                    reader.Close();

                    // Lifts the shared counter past the largest id in the list. For example, with
                    // loaded ids 3 and 7 the counter becomes 8, and the next CreateChild gets id
                    // 8.
                    foreach (CApp a in appList)
                    {
                        if (CApp.idCount <= a.id)
                        {
                            CApp.idCount = a.id + 1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure is only written to the console. The caller gets no signal, and
                    // the fields keep whatever was set before the error.
                    Console.WriteLine("LoadFromArray() " + ex.Message);
                }

            }
        }

        /// <summary>
        /// Writes a "project" root holding the config element and then the apps in list order. On
        /// any exception _data is null.
        /// </summary>
        public void SaveToArray(out byte[] _data)
        {
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            XmlWriter writer = XmlWriter.Create(ms);
            try
            {
                writer.WriteStartElement("project");

                writer.WriteStartElement("config");
                    writer.WriteAttributeString("licence_key", _licence_key);
                    // bool.ToString yields "True" or "False", exactly the strings LoadFromArray
                    // compares against.
                    writer.WriteAttributeString("debug", _debug.ToString());
                    writer.WriteAttributeString("hide_taskbar", _hide_taskbar.ToString());
                    writer.WriteAttributeString("hide_communicator", _hide_communicator.ToString());
                    writer.WriteAttributeString("communicator_port", communicator_port.ToString());
                writer.WriteEndElement();

                foreach (CApp a in appList)
                {
                    writer.WriteStartElement("app");
                        // The id is stored so that reloading restores it and lifts the counter
                        // past it.
                        writer.WriteAttributeString("id", a.id.ToString());
                        writer.WriteAttributeString("app_name", a.appName);
                        writer.WriteAttributeString("app_path", a.appPath);
                        writer.WriteAttributeString("app_parameter", a.appParameter);
                        writer.WriteAttributeString("is_metro_app", a.isMetroApp.ToString());
                        writer.WriteAttributeString("autostart", a.autostart.ToString());
                        // Writes the linked object's id. LoadFromArray reads it back through
                        // SetID.
                        writer.WriteAttributeString("start_id", a.ko_start.ID.ToString());
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                // Flush and Close come before ToArray so that buffered output reaches the memory
                // stream.
                writer.Flush();
                writer.Close();

                _data = ms.ToArray();
            }
            catch (Exception ex)
            {
                Console.WriteLine("SaveToArray() " + ex.Message);
                _data = null;
            }
        }

        /// <summary>
        /// Appends one link per app, the app's ko_start object, to the caller's list without
        /// clearing it.
        /// </summary>
        public void GetLinks(ref List<CPluginLink> _lst)
        {
            foreach (CApp a in appList)
            {
                a.GetLinks(ref _lst);
            }
        }

        public CPluginListItems GetChilds()
        {
            CPluginListItems items = new CPluginListItems();
            // Sort is set to false so the items stay in appList order and the moves made by
            // MoveChildUp and MoveChildDown show.
            items.Sort = false;
            foreach (CApp a in appList)
            {
                // The app itself is the item's Tag. OnSelectChild, DeleteChild and the move
                // methods cast the Tag back to CApp.
                items.Items.Add(new CPluginListItem(a.id, a));
            }
            return items;
        }

        public void OnSelectChild(CPluginListItem _child, CGridFields cfg)
        {
            // The help topic is set even when the Tag is not a CApp and no fields are added.
            cfg.HelpTopic = "/html/lines.html";
            CApp target = _child.Tag as CApp;
            if (target != null)
            {
                // Each field gets the edited object and the name of its property. Checkboxes serve
                // the two bool properties and a separate field type serves ko_start.
                cfg.Fields.Add(new CGridFieldStandard(0, CQConfig.FW.Translate("#3-4_app_name"), CQConfig.FW.Translate("#3-4_app_name_comment"), target, "appName"));
                cfg.Fields.Add(new CGridFieldStandard(0, CQConfig.FW.Translate("#3-4_app_path"), CQConfig.FW.Translate("#3-4_app_path_comment"), target, "appPath"));
                cfg.Fields.Add(new CGridFieldStandard(0, CQConfig.FW.Translate("#3-4_app_parameter"), CQConfig.FW.Translate("#3-4_app_parameter_comment"), target, "appParameter"));
                cfg.Fields.Add(new CGridFieldCheckbox(0, CQConfig.FW.Translate("#3-4_is_metro_app"), CQConfig.FW.Translate("#3-4_is_metro_app_comment"), target, "isMetroApp"));
                cfg.Fields.Add(new CGridFieldCheckbox(0, CQConfig.FW.Translate("#3-4_autostart"), CQConfig.FW.Translate("#3-4_autostart_comment"), target, "autostart"));
                cfg.Fields.Add(new CGridFieldCobject(0, CQConfig.FW.Translate("#3-4_ko_start"), CQConfig.FW.Translate("#3-4_ko_start_comment"), target, "ko_start"));
            }
        }

        /// <summary>
        /// The new app takes the next counter id and goes to the end of the list, so it is also
        /// written last.
        /// </summary>
        public CPluginListItem CreateChild()
        {
            CApp target = new CApp();
            appList.Add(target);
            return new CPluginListItem(target.id, target);
        }

        public bool DeleteChild(CPluginListItem _child)
        {
            // Returns false for a null child or Tag. A Tag that is not in the list also gives
            // false, because Remove finds nothing.
            if (_child != null && _child.Tag != null)
            {
                CApp target = _child.Tag as CApp;
                return appList.Remove(target);
            }
            return false;
        }

        public void OnItemChanged(CHsBase _item, ItemChangedTypes _type)
        {
        }

        public bool Validate(ref List<CPluginErrorItem> _lst)
        {
            // Adds no errors and always reports the configuration valid.
            return true;
        }

        public void Free()
        {
        }

        public void MoveChildUp(CPluginListItem _child)
        {
            // Swaps the app with its upper neighbour. For example, at index 2 it is removed and
            // reinserted at index 1, and the first app stays put.
            CApp target = _child.Tag as CApp;
            if (appList.Contains(target))
            {
                int index = appList.IndexOf(target);
                if (index > 0)
                {
                    appList.Remove(target);
                    appList.Insert(index - 1, target);
                }
            }
        }

        public void MoveChildDown(CPluginListItem _child)
        {
            CApp target = _child.Tag as CApp;
            if (appList.Contains(target))
            {
                int index = appList.IndexOf(target);
                // The last app stays where it is. After Remove the list is one shorter, so
                // inserting at index+1 puts the app just after its former next neighbour.
                if (index + 1 < appList.Count)
                {
                    appList.Remove(target);
                    appList.Insert(index + 1, target);
                }
            }
        }

        public void OnSelectNode(CGridFields _fields)
        {
            // Binds the root node's grid to this object's own properties.
            _fields.HelpTopic = "/html/index.html";
            _fields.Fields.Add(new CGridFieldStandard(0, CQConfig.FW.Translate("#3-4_licence_key"), CQConfig.FW.Translate("#3-4_licence_key_comment"), this, "licence_key"));
            _fields.Fields.Add(new CGridFieldCheckbox(0, CQConfig.FW.Translate("#3-4_debug"), CQConfig.FW.Translate("#3-4_debug_comment"), this, "debug"));
            _fields.Fields.Add(new CGridFieldCheckbox(0, CQConfig.FW.Translate("#3-4_hide_taskbar"), CQConfig.FW.Translate("#3-4_hide_taskbar_comment"), this, "hide_taskbar"));
            _fields.Fields.Add(new CGridFieldCheckbox(0, CQConfig.FW.Translate("#3-4_hide_communicator"), CQConfig.FW.Translate("#3-4_hide_communicator_comment"), this, "hide_communicator"));
            // The port uses a standard field, not a checkbox, like the licence key.
            _fields.Fields.Add(new CGridFieldStandard(0, CQConfig.FW.Translate("#3-4_communicator_port"), CQConfig.FW.Translate("#3-4_communicator_port_comment"), this, "communicator_port"));
        }

        public void OnGridChanged()
        {
        }

        /// <summary>
        /// Adding, deleting and moving apps are always allowed.
        /// </summary>
        public bool CanAddChilds()
        {
            return true;
        }

        public bool CanDeleteChilds()
        {
            return true;
        }

        public bool CanMoveChilds()
        {
            return true;
        }

        public bool CanDrop(DragDropDestination _destination, CHsBase _item, int _fieldID)
        {
            // Gives true only for a drop onto the list of an item whose ItemType is 16300. Every
            // other destination or item gives false.
            if (_destination == DragDropDestination.OnList)
            {
                if (_item != null && _item.ItemType == 16300)
                {
                    return true;
                }
            }
            return false;
        }

        public void DropOverGrid(CHsBase _item, int _fieldID)
        {

        }

        public CPluginListItem DropOverList(CHsBase _item)
        {
            return null;
        }

    }

    /// <summary>
    /// One application entry. Its public properties are bound by name to the grid fields in
    /// OnSelectChild.
    /// </summary>
    class CApp
    {
        /// <summary>
        /// This is a public field, so LoadFromArray can pass it straight to TryParse as an out
        /// argument.
        /// </summary>
        public int id;
        private string _appName = "";
        private string _appPath = "";
        private string _appParameter = "";
        private bool _isMetroApp = false;
        private bool _autostart = false;
        /// <summary>
        /// Each app gets its own link object, which GetLinks reports and SaveToArray reads the ID
        /// from.
        /// </summary>
        private CPluginLinkCObject _ko_start = new CPluginLinkCObject();

        /// <summary>
        /// Static, so all apps in all plugin instances share it. It starts at 1, and LoadFromArray
        /// raises it past loaded ids.
        /// </summary>
        public static int idCount = 1;

        public CApp()
        {
            // Post-increment: with the counter at 8 this app gets id 8 and the counter moves to 9.
            id = CApp.idCount++;
        }

        public string appName
        {
            get { return _appName; }
            set { _appName = value; }
        }

        public string appPath
        {
            get { return _appPath; }
            set { _appPath = value; }
        }

        public string appParameter
        {
            get { return _appParameter; }
            set { _appParameter = value; }
        }

        public bool isMetroApp
        {
            get { return _isMetroApp; }
            set { _isMetroApp = value; }
        }

        public bool autostart
        {
        	get { return _autostart; }
            set { _autostart = value; }
        }

        public CPluginLinkCObject ko_start
        {
            get { return _ko_start; }
            set { _ko_start = value; }
        }


        /// <summary>
        /// Returns the app name, which is null if it was loaded without an app_name attribute.
        /// </summary>
        public override string ToString()
        {
            return appName;
        }

        public void GetLinks(ref List<CPluginLink> links)
        {
            // Adds the app's own link object to the list, not a new one.
            links.Add(ko_start);
        }


    }

}
