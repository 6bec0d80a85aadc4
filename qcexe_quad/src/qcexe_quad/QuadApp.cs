using System.Xml;

namespace qcexe_quad
{
    /// <summary>
    /// One launcher entry, read from an "item" element of the project data. The client hands on
    /// what qcexe_config saves for each app, under the same attribute names.
    /// </summary>
    public class QuadApp
    {
        public string Title;
        public string Path;
        public string Arguments;
        /// <summary>
        /// Path holds a store app's id rather than a file.
        /// </summary>
        public bool IsAppId;
        public bool AutoStart;
        /// <summary>
        /// The tag whose value 1 starts or focuses the app; 0 links none.
        /// </summary>
        public int TagId;
        /// <summary>
        /// Cleared by run() when the app's file is missing.
        /// </summary>
        public bool Available = true;

        public void readItem(XmlReader _reader)
        {
            Title = _reader.GetAttribute("app_name");
            Path = _reader.GetAttribute("app_path");
            Arguments = _reader.GetAttribute("app_parameter");
            IsAppId = _reader.GetAttribute("is_metro_app") == "True";
            AutoStart = _reader.GetAttribute("autostart") == "True";
            int.TryParse(_reader.GetAttribute("start_id"), out TagId);
        }
    }
}
