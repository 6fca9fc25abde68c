using System;

/// <summary>
/// Values an edit page shows in place of stored keys.
/// </summary>
public class LoadEditPage
{
    #region GetUserIDFromAfrowid
    /// <summary>The user id (sy_usr.user_id) of the user row afrowid; "" when there is none.</summary>
    public string GetUserIDFromAfrowid(string afrowid)
    {
        HDDatabase db = new HDDatabase();
        // Quotes are doubled so the id stays one string literal; no matching row gives "".
        return db.GetColumnValue("select user_id from sy_usr where af_row_id = '" + afrowid.Replace("'", "''") + "'");
    }
    #endregion
}
