/*
 * Holds a theme's name and file as two strings, set through the two-argument constructor or the
 * properties.
 */
namespace TelveTra.BusinessModel.Entities
{
    public class ThemeData
    {
        private string themeName;
        private string themeFile;

        public string ThemeName 
        {
            get { return this.themeName; } 
            set { this.themeName = value; }
        }
        public string ThemeFile
        {
            get { return this.themeFile; }
            set { this.themeFile = value; }
        }

        public ThemeData( string themeName, string themeFile)
        {
            this.themeName = themeName;
            this.themeFile = themeFile;
        }
        /// <summary>
        /// Leaves both name and file null until the properties are assigned.
        /// </summary>
        public ThemeData() { }
    }
}
