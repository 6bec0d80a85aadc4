namespace TelveTra.BusinessModel.Entities
{
	/// <summary>
	/// Pairs a display name with a theme file name.
	/// </summary>
	public class ThemeData
	{
    #region Member Variables

    private string _themeName;
    private string _themeFile;

    #endregion //Member Variables

    #region Public Members

    /// <summary>
    /// Display Name for the Theme
    /// </summary>
    public string ThemeName
    {
      get { return _themeName; }
      set{_themeName = value;}
    }

    /// <summary>
    /// File Name of the Theme
    /// </summary>
    public string ThemeFile
    {
      get { return _themeFile; }
      set{_themeFile = value;}
    }

    #endregion //Public Members

    #region Constructor

    /// <summary>
    /// Parameterized Constructor
    /// </summary>
    /// <param name="themeName"></param>
    /// <param name="themeFile"></param>
    public ThemeData(string themeName, string themeFile)
    {
      _themeFile = themeFile;
      _themeName = themeName;
    }

    /// <summary>
    /// Parameterless Constructor
    /// </summary>
    public ThemeData()
    {
    }

    #endregion //Constructor
  }
}
