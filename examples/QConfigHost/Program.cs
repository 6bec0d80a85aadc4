/*
 * Loads the first IPlugin type found in the given assembly and feeds it the project bytes. It then
 * replays the edit arguments in order, keeping a selected child that later set and link edits
 * target. Fields asks the plug-in to fill a grid field list for the node or for a child. Both the
 * edits and Print reach each value through reflection on the field's object and property name.
 * Exit code 2 means bad usage or an edit not carried out, 1 means nothing was saved, and 0 means
 * the file was written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using de.oblavio_ha.config_framework;

namespace QConfigHost
{
    /// <summary>
    /// Does QConfig's part for one plug-in against one project file: loads the project data, applies
    /// the edits the way QConfig's grid and tree would, prints the fields, children, links and
    /// Validate's answer, and saves the project data back.
    /// Edits: set:PROPERTY=VALUE, link:PROPERTY=GROUP_OBJECT_ID, add, delete:ID, up:ID, down:ID,
    /// select:ID (the following set and link edits apply to that child; select:node goes back).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono QConfigHost.exe PLUGIN.dll PROJECT.xml [EDIT ...]");
                return 2;
            }
            Type type = Assembly.LoadFrom(args[0]).GetTypes().First(t => typeof(IPlugin).IsAssignableFrom(t));
            IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
            plugin.Init("de-de", null, new CPluginImageManager());
            // A missing project file is passed as null instead of failing, so the save at the end
            // can create the file.
            plugin.LoadFromArray(File.Exists(args[1]) ? File.ReadAllBytes(args[1]) : null);

            CPluginListItem selected = null;
            foreach (string edit in args.Skip(2))
            {
                string verb = edit.Split(':')[0];
                // For "set:Name=a:b" the verb is "set" and the value is "Name=a:b"; only the first
                // colon separates them. For "add" the value is empty.
                string value = edit.Substring(verb.Length).TrimStart(':');
                if (verb == "add" && plugin.CanAddChilds())
                {
                    // The new child becomes the selection, so following set and link edits apply
                    // to it.
                    selected = plugin.CreateChild();
                }
                else if (verb == "select")
                {
                    selected = value == "node" ? null : Child(plugin, value);
                }
                else if (verb == "delete" && plugin.CanDeleteChilds())
                {
                    Console.WriteLine("delete " + value + ": " + plugin.DeleteChild(Child(plugin, value)));
                    // The deleted child may have been the selection, so later edits fall back to
                    // the node.
                    selected = null;
                }
                else if (verb == "up" && plugin.CanMoveChilds())
                {
                    plugin.MoveChildUp(Child(plugin, value));
                }
                else if (verb == "down" && plugin.CanMoveChilds())
                {
                    plugin.MoveChildDown(Child(plugin, value));
                }
                else if (verb == "set" || verb == "link")
                {
                    // The limit of two keeps further '=' in the value, so "Note=a=b" gives "Note"
                    // and "a=b".
                    string[] pair = value.Split(new[] { '=' }, 2);
                    // The field list is rebuilt for each edit from the current selection; First
                    // throws if no field has that property name.
                    CGridField field = Fields(plugin, selected).First(f => f.PropertyName == pair[0]);
                    PropertyInfo property = field.Object.GetType().GetProperty(field.PropertyName);
                    if (verb == "link")
                    {
                        ((CPluginLinkCObject)property.GetValue(field.Object)).SetID(int.Parse(pair[1]));
                    }
                    else
                    {
                        // Invariant culture means "1.5" parses the same way although the plug-in
                        // was initialised with "de-de".
                        property.SetValue(field.Object, Convert.ChangeType(pair[1], property.PropertyType, CultureInfo.InvariantCulture));
                    }
                    // The plug-in is told after every single change, one call per edit.
                    plugin.OnGridChanged();
                }
                else
                {
                    // Reached by unknown verbs and also by add, delete, up or down when the
                    // plug-in reports it cannot do them.
                    Console.Error.WriteLine("not done: " + edit);
                    return 2;
                }
            }

            Console.WriteLine("node:");
            Print(Fields(plugin, null));
            CPluginListItems children = plugin.GetChilds();
            // A null child list is printed as no children.
            foreach (CPluginListItem child in children == null ? new List<CPluginListItem>() : children.Items)
            {
                Console.WriteLine("child " + child.id + ": " + child.Tag);
                Print(Fields(plugin, child));
            }
            List<CPluginLink> links = new List<CPluginLink>();
            plugin.GetLinks(ref links);
            Console.WriteLine("links: " + string.Join(" ", links.Select(l => ((CPluginLinkCObject)l).ID)));
            List<CPluginErrorItem> errors = new List<CPluginErrorItem>();
            Console.WriteLine("valid: " + plugin.Validate(ref errors) + " (" + errors.Count + " errors)");

            byte[] data;
            plugin.SaveToArray(out data);
            // Writing is skipped so the existing file is not replaced by nothing.
            if (data == null)
            {
                Console.Error.WriteLine("SaveToArray gave no data; " + args[1] + " is left as it was");
                return 1;
            }
            File.WriteAllBytes(args[1], data);
            plugin.Free();
            return 0;
        }

        private static CPluginListItem Child(IPlugin plugin, string id)
        {
            // The id is compared in its string form, so "3" matches the child with id 3.
            return plugin.GetChilds().Items.First(i => i.id.ToString() == id);
        }

        private static List<CGridField> Fields(IPlugin plugin, CPluginListItem child)
        {
            CGridFields fields = new CGridFields();
            if (child == null)
            {
                plugin.OnSelectNode(fields);
            }
            else
            {
                plugin.OnSelectChild(child, fields);
            }
            return fields.Fields;
        }

        private static void Print(List<CGridField> fields)
        {
            foreach (CGridField field in fields)
            {
                object value = field.Object.GetType().GetProperty(field.PropertyName).GetValue(field.Object);
                CPluginLinkCObject link = value as CPluginLinkCObject;
                // Link properties are shown by their ID.
                Console.WriteLine("  " + field.Caption + " [" + field.PropertyName + "] = " + (link != null ? link.ID : value));
            }
        }
    }
}
