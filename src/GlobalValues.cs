using System.Web;

/// <summary>
/// Flags of the Page Wizard: which of its steps has been built once (the step then reloads its rows from the
/// session's DataSets instead of the database). Each is held in the user's session, so that two users of the
/// wizard at once don't share them.
/// </summary>
public class GlobalValues
{
    #region wizard steps
    public static bool loadwizard { get { return getFlag("loadwizard"); } set { setFlag("loadwizard", value); } }                        // step 1: controls grid
    public static bool loadeventwizard { get { return getFlag("loadeventwizard"); } set { setFlag("loadeventwizard", value); } }          // step 3: page events
    public static bool loadchildwizard { get { return getFlag("loadchildwizard"); } set { setFlag("loadchildwizard", value); } }          // step 2: master fields
    public static bool loadpagemodewizard { get { return getFlag("loadpagemodewizard"); } set { setFlag("loadpagemodewizard", value); } } // step 4: page modes
    #endregion

    private static bool getFlag(string name)
    {
        // This works only inside a request with session state, since HttpContext.Current is null
        // elsewhere. The prefix keeps these keys apart from other session entries.
        object flag = HttpContext.Current.Session["GlobalValues." + name];
        // A flag never set in this session reads false; any stored value must be a bool or the
        // cast throws.
        return flag != null && (bool)flag;
    }

    private static void setFlag(string name, bool value)
    {
        HttpContext.Current.Session["GlobalValues." + name] = value;
    }
}
