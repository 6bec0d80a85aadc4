/*
 * Holds the settings of one configuration plugin and moves them between memory, an XML byte array
 * and a property grid. The host fills the fields with LoadFromArray, reads them back with
 * SaveToArray, takes the linked objects from GetLinks and shows them through OnSelectNode. The
 * simple settings are a licence key, a debug flag and two volume strings. The other 22 settings
 * are CPluginLinkCObject links, of which only the integer ID is stored. The XML written by
 * SaveToArray has the shape LoadFromArray expects: a project root with one config element whose
 * attributes carry every value. The child, validation and drop members mostly return fixed values,
 * so the plugin has no children of its own.
 */
namespace qctv_config
{

    using System;
    using System.IO;
    using System.Xml;
    using de.oblavio_ha.config_framework;
    using System.Collections.Generic;

    /// <summary>
    /// Implements the host's IPlugin contract. All state is in the private fields below, and each
    /// public property reads or replaces its field directly, with no checks.
    /// </summary>
    public class QCTV_Config : IPlugin
    {
        #region Variablen
        /* einfache Variable => wird mit Get()/Set() verwaltet */
        private String _licence_key = "";
        /// <summary>
        /// Changes only when LoadFromArray finds the exact text "True" or "False", the two strings
        /// that bool.ToString writes in SaveToArray.
        /// </summary>
        private bool _debug = false;

        /// <summary>
        /// Can become null after LoadFromArray if the config element has no licence_key attribute,
        /// because GetAttribute returns null for a missing attribute.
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



        /* Objektvariable => wird mit Get()/Set() verwaltet
         * Speichert nur die Verknüpfungen.
         */
        private CPluginLinkCObject _ko_favourite = new CPluginLinkCObject(); //group object address_in_of_telegram_on
        /// <summary>
        /// Every link field starts with its own object, so LoadFromArray can call SetID and
        /// SaveToArray can read ID before anything has been loaded. A setter that replaces the
        /// object changes what both methods and GetLinks use.
        /// </summary>
        public CPluginLinkCObject ko_favourite
        {
            get { return _ko_favourite; }
            set { _ko_favourite = value; }
        }


        /* standard variables */
        private string _volume_step = "2";
        /// <summary>
        /// Kept as a string and never parsed in this class, so any text the grid or the XML
        /// supplies is stored unchanged. Defaults to "2" until a load overwrites it, and it becomes
        /// null when the attribute is missing.
        /// </summary>
        public string volume_step
        {
            get { return _volume_step; }
            set { _volume_step = value; }
        }

        /// <summary>
        /// Like volume_step, this is a string that starts as "30" and takes the raw volume
        /// attribute on load, or null if that attribute is missing.
        /// </summary>
        private String _volume = "30";
        public string volume
        {
            get { return _volume; }
            set { _volume = value; }
        }



        /// <summary>
        /// The six numbered favourite links are saved as favourite1_id to favourite6_id. Each one
        /// is paired in the grid with the matching status link further down.
        /// </summary>
        private CPluginLinkCObject _ko_favourite1 = new CPluginLinkCObject(); //group object address_favourite_1
        public CPluginLinkCObject ko_favourite1
        {
            get { return _ko_favourite1; }
            set { _ko_favourite1 = value; }
        }

        private CPluginLinkCObject _ko_favourite2 = new CPluginLinkCObject(); //group object address_favourite_2
        public CPluginLinkCObject ko_favourite2
        {
            get { return _ko_favourite2; }
            set { _ko_favourite2 = value; }
        }

        private CPluginLinkCObject _ko_favourite3 = new CPluginLinkCObject(); //group object address_favourite_3
        public CPluginLinkCObject ko_favourite3
        {
            get { return _ko_favourite3; }
            set { _ko_favourite3 = value; }
        }

        private CPluginLinkCObject _ko_favourite4 = new CPluginLinkCObject(); //group object address_favourite_4
        public CPluginLinkCObject ko_favourite4
        {
            get { return _ko_favourite4; }
            set { _ko_favourite4 = value; }
        }

        private CPluginLinkCObject _ko_favourite5 = new CPluginLinkCObject(); //group object address_favourite_5
        public CPluginLinkCObject ko_favourite5
        {
            get { return _ko_favourite5; }
            set { _ko_favourite5 = value; }
        }

        private CPluginLinkCObject _ko_favourite6 = new CPluginLinkCObject(); //group object address_favourite_6
        public CPluginLinkCObject ko_favourite6
        {
            get { return _ko_favourite6; }
            set { _ko_favourite6 = value; }
        }

        private CPluginLinkCObject _ko_closeTV = new CPluginLinkCObject(); //group object address_close_tv
        public CPluginLinkCObject ko_closeTV
        {
            get { return _ko_closeTV; }
            set { _ko_closeTV = value; }
        }

        private CPluginLinkCObject _ko_volume_up = new CPluginLinkCObject(); //group object address_volume_up
        public CPluginLinkCObject ko_volume_up
        {
            get { return _ko_volume_up; }
            set { _ko_volume_up = value; }
        }

        private CPluginLinkCObject _ko_volume_down = new CPluginLinkCObject(); //group object address_volume_down
        public CPluginLinkCObject ko_volume_down
        {
            get { return _ko_volume_down; }
            set { _ko_volume_down = value; }
        }

        /// <summary>
        /// The two _con links are saved under their own attributes, volume_up_con_id and
        /// volume_down_con_id, separate from the plain volume up and down links.
        /// </summary>
        private CPluginLinkCObject _ko_volume_up_con = new CPluginLinkCObject(); //group object address_volume_up_con
        public CPluginLinkCObject ko_volume_up_con
        {
            get { return _ko_volume_up_con; }
            set { _ko_volume_up_con = value; }
        }

        private CPluginLinkCObject _ko_volume_down_con = new CPluginLinkCObject(); //group object address_volume_down_con
        public CPluginLinkCObject ko_volume_down_con
        {
            get { return _ko_volume_down_con; }
            set { _ko_volume_down_con = value; }
        }

        private CPluginLinkCObject _ko_mute = new CPluginLinkCObject(); //group object address_mute
        public CPluginLinkCObject ko_mute
        {
            get { return _ko_mute; }
            set { _ko_mute = value; }
        }

        private CPluginLinkCObject _ko_mute_status = new CPluginLinkCObject(); //group object address_mute_status
        public CPluginLinkCObject ko_mute_status
        {
            get { return _ko_mute_status; }
            set { _ko_mute_status = value; }
        }
        private CPluginLinkCObject _ko_volume = new CPluginLinkCObject(); //group object address_volume
        public CPluginLinkCObject ko_volume
        {
            get { return _ko_volume; }
            set { _ko_volume = value; }
        }

        private CPluginLinkCObject _ko_volume_status = new CPluginLinkCObject(); //group object address_volume_status
        public CPluginLinkCObject ko_volume_status
        {
            get { return _ko_volume_status; }
            set { _ko_volume_status = value; }
        }

        /// <summary>
        /// The six status links are saved as favouriteN_status_id. They are added last in GetLinks,
        /// but in OnSelectNode each one is placed directly after its favourite.
        /// </summary>
        private CPluginLinkCObject _ko_favourite1_status = new CPluginLinkCObject(); //group object address_favourite1_status
        public CPluginLinkCObject ko_favourite1_status
        {
            get { return _ko_favourite1_status; }
            set { _ko_favourite1_status = value; }
        }

        private CPluginLinkCObject _ko_favourite2_status = new CPluginLinkCObject(); //group object address_favourite2_status
        public CPluginLinkCObject ko_favourite2_status
        {
            get { return _ko_favourite2_status; }
            set { _ko_favourite2_status = value; }
        }

        private CPluginLinkCObject _ko_favourite3_status = new CPluginLinkCObject(); //group object address_favourite3_status
        public CPluginLinkCObject ko_favourite3_status
        {
            get { return _ko_favourite3_status; }
            set { _ko_favourite3_status = value; }
        }

        private CPluginLinkCObject _ko_favourite4_status = new CPluginLinkCObject(); //group object address_favourite4_status
        public CPluginLinkCObject ko_favourite4_status
        {
            get { return _ko_favourite4_status; }
            set { _ko_favourite4_status = value; }
        }

        private CPluginLinkCObject _ko_favourite5_status = new CPluginLinkCObject(); //group object address_favourite5_status
        public CPluginLinkCObject ko_favourite5_status
        {
            get { return _ko_favourite5_status; }
            set { _ko_favourite5_status = value; }
        }

        private CPluginLinkCObject _ko_favourite6_status = new CPluginLinkCObject(); //group object address_favourite6_status
        public CPluginLinkCObject ko_favourite6_status
        {
            get { return _ko_favourite6_status; }
            set { _ko_favourite6_status = value; }
        }


        #endregion


        #region Member Functions

        #region Initialisierung

        /* Wird einmalig vom QConfig aufgerufen.
         * Hier werden die allgemeinen, xml fremden Optionen gesetzt.
         * Nicht jedoch die xml werte mit denen das Plugin initialisiert wird.
         */
        public void Init(
             String _defaultLang,               // z.B. "de-de"
             XmlReader _configXml,              // Configuration Part der Configuration.xml
             CPluginImageManager _pim           // Zugriff auf das Image Mangement
        )
        {
        }


        /////////////////////////////////////////////////////////////////////
        /* Wird einmalig vor Programmstart vom qconfig aufgerufen,
         * hier müssen alle Parameter des Plugins gelesen werden
         */
        // read all parameters of this plugin
        public void LoadFromArray(byte[] _data)
        {

            // SaveToArray hands back null when writing fails. A null array here skips the whole
            // load, so every field keeps the value it already had.
            if (_data != null)                         // wurde überhaupt was eingelesen ?
            {
                try
                {
                    // Malformed XML does not fail here. It throws later from Read or
                    // MoveToContent, and the catch below handles it.
                    XmlReader reader = XmlReader.Create(new MemoryStream(_data));
                    // This moves the reader past the declaration onto the root element. The loop's
                    // first Read then steps past the root, so a config element is only found below
                    // the root, as in the project wrapper that SaveToArray writes.
                    reader.MoveToContent();
                    // A single variable is reused for every link. Each TryParse overwrites it, so
                    // no value carries over from one attribute to the next.
                    int id = 0;

                    // A self-closing root such as an empty project element has no children, so
                    // nothing is read and all defaults stay.
                    if (reader.IsEmptyElement == false)
                    {
                        // Read walks every node in document order at any depth, so a config
                        // element nested deeper than the root is still found.
                        while (reader.Read())
                        {

                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    {
                                        // Elements with any other name are passed over. If the
                                        // data held several config elements, each later one would
                                        // overwrite the values set by the earlier ones.
                                        switch (reader.Name)
                                        {
                                            case "config":
                                                // Licence key, volume_step and volume take the
                                                // attribute text as it is, including null when the
                                                // attribute is absent.
                                                _licence_key = reader.GetAttribute("licence_key");
                                                // The comparison is case sensitive, so "true" or a
                                                // missing attribute matches neither branch and
                                                // leaves _debug unchanged.
                                                if (reader.GetAttribute("debug") == "True")
                                                {
                                                    _debug = true;
                                                }
                                                else if (reader.GetAttribute("debug") == "False")
                                                {
                                                    _debug = false;
                                                }

                                                _volume_step = reader.GetAttribute("volume_step");
                                                _volume = reader.GetAttribute("volume");

                                                // TryParse sets id to 0 when the attribute is
                                                // missing or not an integer, so that link's ID is
                                                // reset to 0 rather than kept. For example, "17"
                                                // gives 17, while "abc" or no attribute gives 0.
                                                int.TryParse(reader.GetAttribute("favourite_id"), out id);
                                                ko_favourite.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite1_id"), out id);
                                                ko_favourite1.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite2_id"), out id);
                                                ko_favourite2.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite3_id"), out id);
                                                ko_favourite3.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite4_id"), out id);
                                                ko_favourite4.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite5_id"), out id);
                                                ko_favourite5.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite6_id"), out id);
                                                ko_favourite6.SetID(id);

                                                // The remaining links follow the same pattern. Each
                                                // attribute name here must match the one SaveToArray
                                                // writes, or that link comes back as 0 after a round
                                                // trip.
                                                int.TryParse(reader.GetAttribute("closeTV_id"), out id);
                                                ko_closeTV.SetID(id);

                                                int.TryParse(reader.GetAttribute("volume_up_id"), out id);
                                                ko_volume_up.SetID(id);

                                                int.TryParse(reader.GetAttribute("volume_down_id"), out id);
                                                ko_volume_down.SetID(id);

                                                int.TryParse(reader.GetAttribute("volume_up_con_id"), out id);
                                                ko_volume_up_con.SetID(id);

                                                int.TryParse(reader.GetAttribute("volume_down_con_id"), out id);
                                                ko_volume_down_con.SetID(id);

                                                int.TryParse(reader.GetAttribute("mute_id"), out id);
                                                ko_mute.SetID(id);

                                                int.TryParse(reader.GetAttribute("mute_status_id"), out id);
                                                ko_mute_status.SetID(id);

                                                int.TryParse(reader.GetAttribute("volume_id"), out id);
                                                ko_volume.SetID(id);

                                                int.TryParse(reader.GetAttribute("volume_status_id"), out id);
                                                ko_volume_status.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite1_status_id"), out id);
                                                ko_favourite1_status.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite2_status_id"), out id);
                                                ko_favourite2_status.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite3_status_id"), out id);
                                                ko_favourite3_status.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite4_status_id"), out id);
                                                ko_favourite4_status.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite5_status_id"), out id);
                                                ko_favourite5_status.SetID(id);

                                                int.TryParse(reader.GetAttribute("favourite6_status_id"), out id);
                                                ko_favourite6_status.SetID(id);
                                                // Ends the config case. The outer break below ends
                                                // the Element case, and all other node types are
                                                // ignored.
                                                break;
                                        }

                                        break;
                                    }

                            }
                        }
                    }
                    // If an exception is thrown earlier, this line is skipped and the catch below
                    // reports the error. The settings read before the failure stay applied, and
                    // the rest keep their previous values.
                    reader.Close();
                }
                catch (Exception ex)
                {
                    // The error is only written to the console and not rethrown, so the caller
                    // gets no sign that the load stopped partway.
                    Console.WriteLine("LoadFromArray() " + ex.Message);
                }
            }
        }




        /////////////////////////////////////////////////////////////////////
        /* Hier werden alle internen Parameter in das
         * XML geschrieben
         */

        // save all parameters of this plugin
        public void SaveToArray(out byte[] _data)
        {
            // Collects the XML in memory so the finished bytes can be returned through the out
            // parameter.
            MemoryStream stream = new MemoryStream();

            // Created before the try block, so an exception thrown while creating the writer is
            // not caught here.
            XmlWriter writer = XmlWriter.Create(stream);

            try
            {

                // The project wrapper is required, because LoadFromArray never examines the root
                // element itself and finds config only as a child.
                writer.WriteStartElement("project");

                /* einfache Daten ABlegen */
                writer.WriteStartElement("config");
                // All settings are written as attributes of one config element, 26 in total, and
                // LoadFromArray reads them back by name, so their order does not matter.
                writer.WriteAttributeString("licence_key", _licence_key);
                // bool.ToString gives "True" or "False", the only two strings LoadFromArray
                // accepts for debug.
                writer.WriteAttributeString("debug", _debug.ToString());
                writer.WriteAttributeString("volume_step", _volume_step);
                writer.WriteAttributeString("volume", _volume);
                // Each link is stored as the decimal text of its ID. int.TryParse in LoadFromArray
                // turns it back into the same number.
                writer.WriteAttributeString("favourite_id", ko_favourite.ID.ToString()); //group object address_in_of_telegram_on id
                writer.WriteAttributeString("favourite1_id", ko_favourite1.ID.ToString()); //group object address_favourite_1 id
                writer.WriteAttributeString("favourite2_id", ko_favourite2.ID.ToString()); //group object address_favourite_2 id
                writer.WriteAttributeString("favourite3_id", ko_favourite3.ID.ToString()); //group object address_favourite_3 id
                writer.WriteAttributeString("favourite4_id", ko_favourite4.ID.ToString()); //group object address_favourite_4 id
                writer.WriteAttributeString("favourite5_id", ko_favourite5.ID.ToString()); //group object address_favourite_5 id
                writer.WriteAttributeString("favourite6_id", ko_favourite6.ID.ToString()); //group object address_favourite_6 id
                writer.WriteAttributeString("closeTV_id", ko_closeTV.ID.ToString()); //group object address_close_tv id
                writer.WriteAttributeString("volume_up_id", ko_volume_up.ID.ToString()); //group object address_volume_up id
                writer.WriteAttributeString("volume_down_id", ko_volume_down.ID.ToString()); //group object address_volume_down id
                writer.WriteAttributeString("volume_up_con_id", ko_volume_up_con.ID.ToString()); //group object address_volume_up_con id
                writer.WriteAttributeString("volume_down_con_id", ko_volume_down_con.ID.ToString()); //group object address_volume_down_con id
                writer.WriteAttributeString("mute_id", ko_mute.ID.ToString()); //group object address_mute id
                writer.WriteAttributeString("mute_status_id", ko_mute_status.ID.ToString()); //group object address_mute_status id
                writer.WriteAttributeString("volume_id", ko_volume.ID.ToString()); //group object address_volume id
                writer.WriteAttributeString("volume_status_id", ko_volume_status.ID.ToString()); //group object address_volume_status id

                writer.WriteAttributeString("favourite1_status_id", ko_favourite1_status.ID.ToString()); //group object address_favourite1_status id
                writer.WriteAttributeString("favourite2_status_id", ko_favourite2_status.ID.ToString()); //group object address_favourite2_status id
                writer.WriteAttributeString("favourite3_status_id", ko_favourite3_status.ID.ToString()); //group object address_favourite3_status id
                writer.WriteAttributeString("favourite4_status_id", ko_favourite4_status.ID.ToString()); //group object address_favourite4_status id
                writer.WriteAttributeString("favourite5_status_id", ko_favourite5_status.ID.ToString()); //group object address_favourite5_status id
                writer.WriteAttributeString("favourite6_status_id", ko_favourite6_status.ID.ToString()); //group object address_favourite6_status id
                // Closes config. The next call closes project, so the document is complete before
                // it is flushed.
                writer.WriteEndElement();

                writer.WriteEndElement();
                // Flushing and closing push any buffered output into the stream. Without them,
                // ToArray could return an incomplete document.
                writer.Flush();
                writer.Close();

                // ToArray returns the full contents of the stream, independent of the stream's
                // current position.
                _data = stream.ToArray();
            }
            catch (Exception ex)
            {
                Console.WriteLine("SaveToArray() " + ex.Message);
                // An out parameter has to be assigned on every path. Null is what LoadFromArray
                // treats as nothing to load.
                _data = null;
            }
        }



        /* liste der verknüpften Objekte zurückgeben */
        // =>  es wird für jede einzelne Verknüpfung ein eigener Eintrag benötigt 
        public void GetLinks(ref List<CPluginLink> _lst)
        {
            // Appends all 22 link objects and never clears the list, so calling this twice with
            // the same list adds every link twice. The order here differs from the grid order:
            // volume_down comes before volume_up.
            _lst.Add(ko_favourite);
            _lst.Add(ko_favourite1);
            _lst.Add(ko_favourite2);
            _lst.Add(ko_favourite3);
            _lst.Add(ko_favourite4);
            _lst.Add(ko_favourite5);
            _lst.Add(ko_favourite6);
            _lst.Add(ko_closeTV);
            _lst.Add(ko_volume_down);
            _lst.Add(ko_volume_up);
            _lst.Add(ko_volume_down_con);
            _lst.Add(ko_volume_up_con);
            _lst.Add(ko_mute);
            _lst.Add(ko_mute_status);
            _lst.Add(ko_volume);
            _lst.Add(ko_volume_status);
            _lst.Add(ko_favourite1_status);
            _lst.Add(ko_favourite2_status);
            _lst.Add(ko_favourite3_status);
            _lst.Add(ko_favourite4_status);
            _lst.Add(ko_favourite5_status);
            _lst.Add(ko_favourite6_status);

        }
        #endregion


        #region Childhandling
        /////////////////////////////////////////////////////////////////////
        /* a plugin can have childs.
         * this plugin has none.
         */
        public CPluginListItems GetChilds()                         // get the dynamic childs from object
        {
            // Null, together with CanAddChilds and the other child flags returning false, tells
            // the host there are no child items.
            return null;
        }

        /// <summary>
        /// Left empty, because no child can be selected when GetChilds returns none.
        /// </summary>
        public void OnSelectChild(CPluginListItem _child, CGridFields cfg)      // called on child select => define fields 
        {

        }


        /// <summary>
        /// Returns null because children cannot be created. CanAddChilds returns false to match.
        /// </summary>
        public CPluginListItem CreateChild()
        {
            return null;
        }


        /// <summary>
        /// Always reports failure, since there are no children to delete.
        /// </summary>
        public bool DeleteChild(CPluginListItem _child) // deletes a item from the list and returns true on success
        {
            return false;
        }



        /// <summary>
        /// Changes to other items are ignored. No setting in this class depends on them.
        /// </summary>
        public void OnItemChanged(CHsBase _item, ItemChangedTypes _type)
        {
        }

        /// <summary>
        /// Always passes and adds nothing to the error list, so any values in the fields, including
        /// null strings, are accepted.
        /// </summary>
        public bool Validate(ref List<CPluginErrorItem> _lst)
        {
            return true;
        }

        /* Wird einmalig nach Beenden des Konfigurationsprogramms
         * aufgerufen. Hier können einmalig alle Referenzen auf das
         * QConfig gelöscht werden, um ein schnelles entladen des
         * Programms zu ermöglichen
         */
        public void Free()
        {

        }

        /// <summary>
        /// Both move methods do nothing. CanMoveChilds returns false, so the grid offers no up or
        /// down action.
        /// </summary>
        public void MoveChildUp(CPluginListItem _child)
        {

        }

        public void MoveChildDown(CPluginListItem _child)
        {

        }
        #endregion


        #region Gridhandling

        /////////////////////////////////////////////////////////////////////
        public void OnSelectNode(CGridFields _fields)   //called if plugin was selected => define fields
        {
            // Gives the grid a help topic path. Every field added below is bound to a property of
            // this object.
            _fields.HelpTopic = "/html/index.html";


            // Each field receives this object and a property name as a string. Those strings must
            // stay in step with the public property names above if either one is renamed. The
            // captions come from Translate keys built from the same name, with _comment added for
            // the description.
            _fields.Fields.Add(new CGridFieldStandard(0,
              CQConfig.FW.Translate("#3-14_licence_key"),
              CQConfig.FW.Translate("#3-14_licence_key_comment"),
              this, "licence_key"));

            // The checkbox field is used for the bool debug property, and standard fields are used
            // for the string properties.
            _fields.Fields.Add(new CGridFieldCheckbox(0,
              CQConfig.FW.Translate("#3-14_debug"),
              CQConfig.FW.Translate("#3-14_debug_comment"),
              this, "debug"));

            // Link properties use CGridFieldCobject. The general favourite link is listed before
            // the two volume strings.
            _fields.Fields.Add(new CGridFieldCobject(
                0,
                CQConfig.FW.Translate("#3-14_ko_favourite"),
                CQConfig.FW.Translate("#3-14_ko_favourite_comment"),
                this, "ko_favourite"));

            _fields.Fields.Add(new CGridFieldStandard(0,
              CQConfig.FW.Translate("#3-14_volume_step"),
              CQConfig.FW.Translate("#3-14_volume_step_comment"),
              this, "volume_step"));

            _fields.Fields.Add(new CGridFieldStandard(0,
              CQConfig.FW.Translate("#3-14_volume"),
              CQConfig.FW.Translate("#3-14_volume_comment"),
              this, "volume"));

            // Each numbered favourite is followed directly by its status link, giving six such
            // pairs.
            _fields.Fields.Add(new CGridFieldCobject(0,
               CQConfig.FW.Translate("#3-14_ko_favourite1"),
               CQConfig.FW.Translate("#3-14_ko_favourite1_comment"),
               this, "ko_favourite1"));

            _fields.Fields.Add(new CGridFieldCobject(0,
                CQConfig.FW.Translate("#3-14_ko_favourite1_status"),
                CQConfig.FW.Translate("#3-14_ko_favourite1_status_comment"),
                this, "ko_favourite1_status"));

            _fields.Fields.Add(new CGridFieldCobject(0,
               CQConfig.FW.Translate("#3-14_ko_favourite2"),
               CQConfig.FW.Translate("#3-14_ko_favourite2_comment"),
               this, "ko_favourite2"));

            _fields.Fields.Add(new CGridFieldCobject(0,
                CQConfig.FW.Translate("#3-14_ko_favourite2_status"),
                CQConfig.FW.Translate("#3-14_ko_favourite2_status_comment"),
                this, "ko_favourite2_status"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_favourite3"),
              CQConfig.FW.Translate("#3-14_ko_favourite3_comment"),
              this, "ko_favourite3"));

            _fields.Fields.Add(new CGridFieldCobject(0,
                CQConfig.FW.Translate("#3-14_ko_favourite3_status"),
                CQConfig.FW.Translate("#3-14_ko_favourite3_status_comment"),
                this, "ko_favourite3_status"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_favourite4"),
              CQConfig.FW.Translate("#3-14_ko_favourite4_comment"),
              this, "ko_favourite4"));

            _fields.Fields.Add(new CGridFieldCobject(0,
                CQConfig.FW.Translate("#3-14_ko_favourite4_status"),
                CQConfig.FW.Translate("#3-14_ko_favourite4_status_comment"),
                this, "ko_favourite4_status"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_favourite5"),
              CQConfig.FW.Translate("#3-14_ko_favourite5_comment"),
              this, "ko_favourite5"));

            _fields.Fields.Add(new CGridFieldCobject(0,
                CQConfig.FW.Translate("#3-14_ko_favourite5_status"),
                CQConfig.FW.Translate("#3-14_ko_favourite5_status_comment"),
                this, "ko_favourite5_status"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_favourite6"),
              CQConfig.FW.Translate("#3-14_ko_favourite6_comment"),
              this, "ko_favourite6"));

            _fields.Fields.Add(new CGridFieldCobject(0,
                CQConfig.FW.Translate("#3-14_ko_favourite6_status"),
                CQConfig.FW.Translate("#3-14_ko_favourite6_status_comment"),
                this, "ko_favourite6_status"));

            // After the favourites come closeTV and the volume and mute links, 26 grid fields in
            // total. Every link returned by GetLinks has a field here.
            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_closeTV"),
              CQConfig.FW.Translate("#3-14_ko_closeTV_comment"),
              this, "ko_closeTV"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_volume"),
              CQConfig.FW.Translate("#3-14_ko_volume_comment"),
              this, "ko_volume"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_volume_status"),
              CQConfig.FW.Translate("#3-14_ko_volume_status_comment"),
              this, "ko_volume_status"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_volume_up"),
              CQConfig.FW.Translate("#3-14_ko_volume_up_comment"),
              this, "ko_volume_up"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_volume_down"),
              CQConfig.FW.Translate("#3-14_ko_volume_down_comment"),
              this, "ko_volume_down"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_volume_up_con"),
              CQConfig.FW.Translate("#3-14_ko_volume_up_con_comment"),
              this, "ko_volume_up_con"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_volume_down_con"),
              CQConfig.FW.Translate("#3-14_ko_volume_down_con_comment"),
              this, "ko_volume_down_con"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_mute"),
              CQConfig.FW.Translate("#3-14_ko_mute_comment"),
              this, "ko_mute"));

            _fields.Fields.Add(new CGridFieldCobject(0,
              CQConfig.FW.Translate("#3-14_ko_mute_status"),
              CQConfig.FW.Translate("#3-14_ko_mute_status_comment"),
              this, "ko_mute_status"));

        }

        /// <summary>
        /// Nothing is done here, because the grid already writes edited values through the bound
        /// properties.
        /// </summary>
        public void OnGridChanged()
        {
            /*
                  all values are filed in correct object, so nothing to do here
            */
        }
        #endregion

        #region Api Childdrop support

        /* add childs? */
        public bool CanAddChilds()                      // add/remove childs
        {
            // All three child flags are false, matching the child methods that return null or
            // false.
            return false;
        }

        public bool CanDeleteChilds()
        {
            return false;
        }
        /* let user change childs (up/down button)*/
        public bool CanMoveChilds()
        {
            return false;
        }


        /// <summary>
        /// A drop is allowed only onto the grid at the mouse position, only for a non-null item,
        /// and only when its ItemType equals 16300. In every other case the method returns false.
        /// </summary>
        public bool CanDrop(DragDropDestination _destination, CHsBase _item, int _fieldID)
        {
            /* hier kommt der grüne Strich da irt) und es ist möglich was auf dem Grid zu droppen */
            if ((_destination == DragDropDestination.grid_at_mouse_pos) && (_item != null) && (_item.ItemType == 16300))
            {
                return true;
            }
            return false;
        }
        /* Item Droped on grid */
        public void DropOverGrid(CHsBase _item, int _fieldID)       //drop item on the grid
        {
        }

        /* Item Droped on list => new child */
        public CPluginListItem DropOverList(CHsBase _item)
        {
            // Returns null because no child can be created from a dropped item.
            return null;
        }
        #endregion

        #endregion
    }
}
