/*
 * Drives the launcher and TV configuration plug-ins through the same calls QConfig makes:
 * selecting a node or child fills grid fields, the test writes values into the objects those
 * fields point at, and save and load go through byte arrays. Values are read back by reflection on
 * each field's property name, so the saved and loaded plug-ins can be compared field by field.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using de.oblavio_ha.config_framework;
using qcexe_config;
using qctv_config;
using Xunit;

namespace TelveTra.Tests
{
    /// <summary>
    /// Both plug-ins driven as QConfig drives them: through their grid fields, children and project
    /// data. One class, so that the apps' shared id counter is never raced.
    /// </summary>
    public class QConfigPluginTests
    {
        /// <summary>
        /// A null child asks for the plug-in's own fields, and any other child asks for that app's
        /// fields, in the order the plug-in adds them.
        /// </summary>
        private static List<CGridField> Fields(IPlugin plugin, CPluginListItem child = null)
        {
            var fields = new CGridFields();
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

        private static object Value(CGridField field)
        {
            object value = field.Object.GetType().GetProperty(field.PropertyName).GetValue(field.Object);
            // Link objects are separate instances in each plug-in, so their IDs stand in for them
            // when two plug-ins are compared.
            return value is CPluginLinkCObject ? ((CPluginLinkCObject)value).ID : value;
        }

        private static void Set(IPlugin plugin, CPluginListItem child, string property, object value)
        {
            // Single throws unless exactly one field carries the name, so a misspelt or duplicated
            // property fails the test here.
            CGridField field = Fields(plugin, child).Single(f => f.PropertyName == property);
            // The value is written into the object the grid field edits, as a grid edit would, and
            // later reads of the plug-in see it, which the last test relies on.
            field.Object.GetType().GetProperty(property).SetValue(field.Object, value);
        }

        private static void Link(CGridField field, int id)
        {
            ((CPluginLinkCObject)field.Object.GetType().GetProperty(field.PropertyName).GetValue(field.Object)).SetID(id);
        }

        private static List<int> Links(IPlugin plugin)
        {
            var links = new List<CPluginLink>();
            // GetLinks appends every link the plug-in holds into the list passed by reference, and
            // for the launcher that is one per app.
            plugin.GetLinks(ref links);
            return links.Select(l => ((CPluginLinkCObject)l).ID).ToList();
        }

        private static T Reload<T>(IPlugin saved) where T : IPlugin, new()
        {
            byte[] data;
            // Reload saves to bytes and loads into a fresh instance, so nothing is shared but the
            // array.
            saved.SaveToArray(out data);
            var loaded = new T();
            loaded.LoadFromArray(data);
            return loaded;
        }

        private static List<CPluginListItem> Apps(IPlugin plugin)
        {
            return plugin.GetChilds().Items;
        }

        [Fact]
        public void TVSettingsAndAll22LinksSurviveSaveAndLoad()
        {
            var plugin = new QCTV_Config();
            Set(plugin, null, "licence_key", "KEY-1");
            Set(plugin, null, "debug", true);
            Set(plugin, null, "volume_step", "5");
            Set(plugin, null, "volume", "45");
            // Every CGridFieldCobject field is a link, and each gets its own ID from 1000 upward
            // so a lost or swapped link shows.
            List<CGridField> linkFields = Fields(plugin).Where(f => f is CGridFieldCobject).ToList();
            for (int i = 0; i < linkFields.Count; i++)
            {
                Link(linkFields[i], 1000 + i);
            }

            var loaded = Reload<QCTV_Config>(plugin);

            // Twenty-two distinct IDs of 1000 or more must survive, one for each link field set
            // above.
            Assert.Equal(22, Links(loaded).Distinct().Count(id => id >= 1000));
            Assert.Equal(Links(plugin), Links(loaded));
            Assert.Equal(Fields(plugin).Select(Value), Fields(loaded).Select(Value));
        }

        [Fact]
        public void AppsWithTheirSettingsAndStartLinksSurviveSaveAndLoad()
        {
            var plugin = new QCExe_Config();
            Set(plugin, null, "hide_taskbar", true);
            Set(plugin, null, "communicator_port", 50000);
            CPluginListItem editor = plugin.CreateChild();
            Set(plugin, editor, "appName", "Editor");
            Set(plugin, editor, "appPath", @"C:\Tools\editor.exe");
            Set(plugin, editor, "appParameter", "/new");
            Set(plugin, editor, "autostart", true);
            Link(Fields(plugin, editor).Single(f => f is CGridFieldCobject), 2101);
            CPluginListItem mail = plugin.CreateChild();
            Set(plugin, mail, "appName", "Mail");
            Set(plugin, mail, "isMetroApp", true);

            var loaded = Reload<QCExe_Config>(plugin);

            Assert.Equal(Fields(plugin).Select(Value), Fields(loaded).Select(Value));
            Assert.Equal(Apps(plugin).Select(a => a.id), Apps(loaded).Select(a => a.id));
            Assert.Equal(Apps(plugin).SelectMany(a => Fields(plugin, a)).Select(Value),
                Apps(loaded).SelectMany(a => Fields(loaded, a)).Select(Value));
            // The mail app was never linked, so its link reads back as 0 while keeping its place
            // after the editor's.
            Assert.Equal(new[] { 2101, 0 }, Links(loaded));
        }

        [Fact]
        public void LauncherReadsTheAppsAsTheConfigPluginSavesThem()
        {
            var plugin = new QCExe_Config();
            CPluginListItem app = plugin.CreateChild();
            Set(plugin, app, "appName", "Editor");
            Set(plugin, app, "appPath", @"C:\Tools\editor.exe");
            Set(plugin, app, "appParameter", "/new");
            Set(plugin, app, "isMetroApp", true);
            Set(plugin, app, "autostart", true);
            Link(Fields(plugin, app).Single(f => f is CGridFieldCobject), 2101);
            byte[] data;
            plugin.SaveToArray(out data);

            // The client hands each saved app on to the launcher as an "item" element.
            XmlReader reader = XmlReader.Create(new MemoryStream(data));
            // The saved data is XML, and the reader is placed on the first app element, the
            // editor, before QuadApp reads it.
            reader.ReadToFollowing("app");
            var quadApp = new qcexe_quad.QuadApp();
            quadApp.readItem(reader);

            // The launcher maps isMetroApp to IsAppId and the start link's ID to TagId, and
            // Available is expected true.
            Assert.Equal(new object[] { "Editor", @"C:\Tools\editor.exe", "/new", true, true, 2101, true },
                new object[] { quadApp.Title, quadApp.Path, quadApp.Arguments, quadApp.IsAppId, quadApp.AutoStart, quadApp.TagId, quadApp.Available });
        }

        [Fact]
        public void AppCreatedAfterLoadingGetsAnIdPastTheLoadedOnes()
        {
            var plugin = new QCExe_Config();
            // The largest id, 90000, comes first, so the new id must exceed every loaded id, not
            // just the last one read.
            plugin.LoadFromArray(Encoding.UTF8.GetBytes("<project><config communicator_port=\"1\" />"
                + "<app id=\"90000\" app_name=\"A\" start_id=\"3\" /><app id=\"40\" app_name=\"B\" /></project>"));

            CPluginListItem created = plugin.CreateChild();

            // Loaded ids keep their file order and values.
            Assert.Equal(new[] { 90000, 40 }, Apps(plugin).Take(2).Select(a => a.id));
            Assert.True(created.id > 90000);
        }

        [Fact]
        public void MovingTheFirstUpOrTheLastDownChangesNothing()
        {
            var plugin = new QCExe_Config();
            CPluginListItem first = plugin.CreateChild();
            CPluginListItem second = plugin.CreateChild();
            CPluginListItem third = plugin.CreateChild();

            // Moving the first up or the last down is a no-op, leaving first, second, third.
            plugin.MoveChildUp(first);
            plugin.MoveChildDown(third);
            Assert.Equal(new[] { first.id, second.id, third.id }, Apps(plugin).Select(a => a.id));

            // First down gives second, first, third, and third up then gives second, third, first.
            plugin.MoveChildDown(first);
            plugin.MoveChildUp(third);
            Assert.Equal(new[] { second.id, third.id, first.id }, Apps(plugin).Select(a => a.id));
        }

        [Fact]
        public void DeletingAnAppThatIsNotInTheListAnswersFalse()
        {
            var plugin = new QCExe_Config();
            CPluginListItem app = plugin.CreateChild();
            // A child made by another plug-in is not in this list, so deleting it answers false,
            // as null does.
            CPluginListItem foreign = new QCExe_Config().CreateChild();

            Assert.False(plugin.DeleteChild(foreign));
            Assert.False(plugin.DeleteChild(null));
            Assert.True(plugin.DeleteChild(app));
            // A second delete of the same app finds nothing and answers false.
            Assert.False(plugin.DeleteChild(app));
            Assert.Empty(Apps(plugin));
        }

        [Fact]
        public void EachPluginTakesGroupObjectsOnlyWhereItsDropRuleSays()
        {
            // Both plug-ins accept ItemType 16300 and reject 16301, and they differ only in the
            // drop destination.
            var groupObject = new CHsBase { ItemType = 16300 };
            var other = new CHsBase { ItemType = 16301 };
            IPlugin tv = new QCTV_Config();
            IPlugin launcher = new QCExe_Config();

            // The TV plug-in takes the object only on the grid at the mouse position, the launcher
            // only on the list, and neither takes null.
            Assert.True(tv.CanDrop(DragDropDestination.grid_at_mouse_pos, groupObject, 0));
            Assert.False(tv.CanDrop(DragDropDestination.OnList, groupObject, 0));
            Assert.False(tv.CanDrop(DragDropDestination.grid_at_mouse_pos, other, 0));
            Assert.False(tv.CanDrop(DragDropDestination.grid_at_mouse_pos, null, 0));
            Assert.True(launcher.CanDrop(DragDropDestination.OnList, groupObject, 0));
            Assert.False(launcher.CanDrop(DragDropDestination.grid_at_mouse_pos, groupObject, 0));
            Assert.False(launcher.CanDrop(DragDropDestination.OnList, other, 0));
            Assert.False(launcher.CanDrop(DragDropDestination.OnList, null, 0));
        }

        [Fact]
        public void EveryGridFieldNamesAPropertyOfItsObject()
        {
            var launcher = new QCExe_Config();
            IEnumerable<CGridField> fields = Fields(new QCTV_Config()).Concat(Fields(launcher)).Concat(Fields(launcher, launcher.CreateChild()));

            // A field naming a missing property would make Value and Set fail with a null
            // reference, so every field is checked against its object.
            Assert.All(fields, f => Assert.NotNull(f.Object.GetType().GetProperty(f.PropertyName)));
        }

        [Fact]
        public void LoadingNothingOrAnEmptyRootKeepsTheCurrentValues()
        {
            var tv = new QCTV_Config();
            Set(tv, null, "volume", "45");
            Link(Fields(tv).First(f => f is CGridFieldCobject), 7);
            var launcher = new QCExe_Config();
            Set(launcher, null, "communicator_port", 50000);
            launcher.CreateChild();

            foreach (IPlugin plugin in new IPlugin[] { tv, launcher })
            {
                // Null data and a root without children both leave every value, link and app as it
                // was.
                plugin.LoadFromArray(null);
                plugin.LoadFromArray(Encoding.UTF8.GetBytes("<project/>"));
            }

            Assert.Equal("45", tv.volume);
            Assert.Equal(7, Links(tv)[0]);
            Assert.Equal(50000, launcher.communicator_port);
            Assert.Single(Apps(launcher));
        }
    }
}
