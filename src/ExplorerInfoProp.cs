namespace Siemens.Welrator.Hmi.Utah.Library
{
using System.ComponentModel;

/// <summary>
/// Provides the number of included objects of a category for the property explorer.
/// </summary>
[DefaultProperty("Path")]
class SubCategoryProperties
{
    /// <summary>
    /// The three counts stay zero when the constructor receives no category, so the grid then shows
    /// zeros rather than failing.
    /// </summary>
    int			_numberOfItems;
    int			_numberOfCategories;
    int			_numberOfAllCategories;

    #region Reflection functions

    /// <summary>
    /// Total number of items within the category (recursive).
    /// </summary>
    [ReadOnly(true)]
    [Category("Count")]
    [Description("Total number of items contained in the library.")]
    public int NumberOfItems
    {
        get {return _numberOfItems;}
    }

    /// <summary>
    /// Number of categories within the root folder.
    /// </summary>
    [ReadOnly(true)]
    [Category("Count")]
    [Description("Number of categories within the root folder.")]
    public int NumberOfCategories
    {
        get {return _numberOfCategories;}
    }

    /// <summary>
    /// Number of categories within the category (recursive)
    /// </summary>
    [ReadOnly(true)]
    [Category("Count")]
    [Description("Number of categories within the library (recursive)")]
    public int NumberOfAllCategories
    {
        get {return _numberOfAllCategories;}
    }
    #endregion

    /// <summary>
    /// Construtor.
    /// </summary>
    /// <param name="subCategory">Category.</param>
    public SubCategoryProperties(SubCategory subCategory)
    {
        // A null category is accepted and leaves every count at zero.
        if (subCategory!=null)
        {
            // Items are counted recursively, while the first category count covers only the direct
            // children and the second covers the whole subtree.
            _numberOfItems = subCategory.GetItemCount(true);
            _numberOfCategories = subCategory.GetSubCategoryCount(false);
            _numberOfAllCategories = subCategory.GetSubCategoryCount(true);
        }
    }
}

/// <summary>
/// Provides Name and Path information together with number of included objects
/// for the property explorer.
/// </summary>
[DefaultProperty("Path")]
class LibraryProperties
{
    /// <summary>
    /// Defaults apply when no library is given: empty path and culture, consistent state, not
    /// read-only and not modified.
    /// </summary>
    string			_path=string.Empty;
	int			_numberOfItems;
	int			_numberOfCategories;
	int			_numberOfAllCategories;
    LibraryStates _state=LibraryStates.stConsistent;
    string _culture=string.Empty;
    bool _readOnly=false;
    bool _modified=false;

    #region Reflection functions

    /// <summary>
    /// Gets an indicator that tells if the library is modified. This property belongs to category "Library State"
    /// </summary>
    [Category("Library State")]
    [DescriptionAttribute("Determines if the library is modified.")]
    [ReadOnly(true)]
    public bool Modified
    {
        get {return _modified;}
    }


    /// <summary>
    /// Gets the state of the library. This property belongs to category "Library State"
    /// </summary>
	[Category("Library State")]
    [DescriptionAttribute("Determines if the library is modified.")]
    [ReadOnly(true)]
    public string LibraryState
    {
        // The enum name is shown as text, so renaming an enum member changes what the grid
        // displays.
        get {return _state.ToString();}
    }

    /// <summary>
    /// Gets the culture used by the library. This property belongs to category "Global".
    /// </summary>
    [Category("Global")]
    [Description("Current UI culture of the library.")]
    [ReadOnly(true)]
    public string UICulture
    {
        get {return _culture;}
    }

    /// <summary>
    /// File reference of the library. This property belongs to category "Global"
    /// </summary>
    [Category("Global")]
    [ReadOnly(true)]
    [Description("File path of the library")]
    public string Path
    {
        get {return _path;}
    }

    /// <summary>
    /// Determines if the library is read-only. This property belongs to category "Library State"
    /// </summary>
	[Category("Library State")]
    [Description("Determines if the library is read-only.")]
    [ReadOnly(true)]
    public bool ReadOnly
    {
        get {return _readOnly;}
    }

    /// <summary>
    /// Total number of items in library. This property belongs to category "Count"
    /// </summary>
    [Category("Count")]
    [Description("Total number of items contained in the library.")]
    [ReadOnly(true)]
    public int NumberOfItems
    {
        get {return _numberOfItems;}
    }

    /// <summary>
    /// Number of categories within the root folder. This property belongs to category "Count"
    /// </summary>
    [ReadOnly(true)]
    [Category("Count")]
    [Description("Number of categories within the root folder.")]
    public int NumberOfCategories
    {
        get {return _numberOfCategories;}
    }

    /// <summary>
    /// Number of all categories recursive. This property belongs to category "Count"
    /// </summary>
    [Category("Count")]
    [ReadOnly(true)]
    [Description("Number of categories within the library (recursive)")]
    public int NumberOfAllCategories
    {
        get {return _numberOfAllCategories;}
    }
    #endregion

    /// <summary>
    /// Construtor.
    /// </summary>
    /// <param name="library">Library.</param>
    public LibraryProperties(Library library)
    {
        // With a null library every property keeps its default value.
        if (library!=null)
        {
            _numberOfItems = library.GetItemCount(true);
			_numberOfCategories = library.GetSubCategoryCount(false);
			_numberOfAllCategories = library.GetSubCategoryCount(true);
            // A local library has no link to a file, so a fixed label is shown in place of a file
            // path.
            if (library.LibraryType==LibraryTypes.ltLocal)
                _path="Project library";
            else
                _path=library.LibraryLink.PathName;
            _readOnly=library.Readonly;
            _state=library.State;
            // This dereferences the culture without a null check, so a library with no culture set
            // throws here.
            _culture=library.Culture.ToString();
            _modified = library.Modified;
        }
    }
}

}
