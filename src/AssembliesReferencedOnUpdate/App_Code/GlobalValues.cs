/// <summary>
/// Flags of the Page Wizard: which of its steps has been built once (the step then reloads its rows from the
/// session's DataSets instead of the database).
/// </summary>
public class GlobalValues
{
    #region wizard steps
    public static bool loadwizard = false;          // step 1: controls grid
    public static bool loadeventwizard = false;     // step 3: page events
    public static bool loadchildwizard = false;     // step 2: master fields
    public static bool loadpagemodewizard = false;  // step 4: page modes
    #endregion
}
