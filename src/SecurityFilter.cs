using System;
using System.Web;

/// <summary>
/// SQL conditions that limit lists to the records the session's user may see.
/// </summary>
public class SecurityFilter
{
    // af_row_id of the administrator, who sees every record
    private const string AdminRowId = "e51e0327224a2eb9";

    private static string SessionUser()
    {
        HttpContext context = HttpContext.Current;
        // With no HTTP context, no session or no stored user, the user is "".
        if (context == null || context.Session == null || context.Session["user_afrowid"] == null)
            return "";
        return context.Session["user_afrowid"].ToString();
    }

    #region filters
    /// <summary>"" for the administrator; the user's own rows for everyone else.</summary>
    public string QueryForAFAdmin()
    {
        string user = SessionUser();
        if (user == AdminRowId)
            return "";
        // An empty user yields owner_id = '', which matches only rows whose owner_id is empty.
        return "owner_id = '" + user.Replace("'", "''") + "'";
    }

    /// <summary>
    /// The rows of the users the session's user is custodian of (sy_usr.custodian_id), as "or owner_id in (...)";
    /// "" when there are none, and for the administrator (who sees everything already).
    /// </summary>
    public string QueryForCustodianFilter()
    {
        string user = SessionUser();
        if (user == AdminRowId || user == "")
            return "";
        string users = "select af_row_id from sy_usr where custodian_id = '" + user.Replace("'", "''") + "'";
        HDDatabase db = new HDDatabase();
        // When the user is custodian of no one, the caller's condition stays unchanged. The result
        // starts with "or", so it only fits after an existing condition.
        if (db.GetColumnValue("select count(*) from (" + users + ") u") == "0")
            return "";
        return "or owner_id in (" + users + ")";
    }
    #endregion
}
