/*
 * Pairs a theme's display name with its file name, either filled in by the two-argument
 * constructor or set later through the properties.
 */
namespace TelveTra.BusinessModel.Entities
{
    public class ThemeData
    {
        private string m_ThemeName;
        private string m_ThemeFile;

        public string ThemeName
        {
            get { return m_ThemeName; }
            set { m_ThemeName = value; }
        }

        public string ThemeFile
        {
            get { return m_ThemeFile; }
            set { m_ThemeFile = value; }
        }

        /// <summary>
        /// Constructor for ThemeData
        /// </summary>
        public ThemeData(string themeName, string themeFile)
        {
            this.m_ThemeName = themeName;
            this.m_ThemeFile = themeFile;
        }

        /// <summary>
        /// Leaves both fields null until the properties are set.
        /// </summary>
        public ThemeData() { ; }
    }
}
