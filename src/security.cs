using System;
using System.Data;
using System.Web;

/// <summary>
/// Access checks of the session's user (Session["user_afrowid"]) and role (Session["roleid"]).
/// </summary>
public class security
{
    #region session
    /// <summary>The page a request without a session is sent to: the login page.</summary>
    public string SessionExpiryURL
    {
        get { return "Login.aspx"; }
    }

    /// <summary>
    /// Gives "" when there is no request context, no session or no value, so callers treat "" as no
    /// user or no role.
    /// </summary>
    private static string SessionValue(string name)
    {
        HttpContext context = HttpContext.Current;
        if (context == null || context.Session == null || context.Session[name] == null)
            return "";
        return context.Session[name].ToString();
    }
    #endregion

    #region menu access
    /// <summary>Whether the session's role may open the menu mn (sy_rol_acc.is_accessible).</summary>
    public bool checkObjectMenuAccess(string mn)
    {
        string role = SessionValue("roleid");
        // An empty role or a null menu id denies access without querying.
        if (role == "" || mn == null)
            return false;
        HDDatabase db = new HDDatabase();
        // Quotes are doubled so an id holding ' stays inside the literal; any matching row grants
        // access.
        return db.GetColumnValue("select count(*) from sy_rol_acc where role_id = '" + role.Replace("'", "''") +
            "' and menu_id = '" + mn.Replace("'", "''") + "' and is_accessible = 1") != "0";
    }
    #endregion

    #region record access
    /// <summary>
    /// Whether the user may open the record pk of the page set pgs_id: the record is the user's own (owner_id),
    /// or the role may edit the page set's object (sy_obj_acc.edit).
    /// </summary>
    public bool checkRecordAccess(string pk, string pgs_id)
    {
        string user = SessionValue("user_afrowid");
        if (user == "")
            return false;
        DataRow page = MasterPage(pgs_id);
        if (page == null)
            return false;
        HDDatabase db = new HDDatabase();
        // The owner is "" when no row has the key pk or its owner_id is NULL.
        string owner = db.GetColumnValue("select owner_id from [" + page["page_table_name"].ToString() + "] where af_row_id = '" + pk.Replace("'", "''") + "'");
        // A record of another owner, or with none, falls through to the role's edit right.
        if (owner != "" && owner == user)
            return true;
        return HasObjectRight(page["object_id"].ToString(), "edit");
    }

    /// <summary>Whether the session's role holds the right named (a column of sy_obj_acc, e.g. change_owner) on the page set's object.</summary>
    public bool getRightsForMRUObjects(string pgs_id, string right)
    {
        DataRow page = MasterPage(pgs_id);
        if (page == null)
            return false;
        return HasObjectRight(page["object_id"].ToString(), right);
    }

    private bool HasObjectRight(string objectId, string right)
    {
        string role = SessionValue("roleid");
        // An empty role holds no right.
        if (role == "")
            return false;
        HDDatabase db = new HDDatabase();
        return db.GetColumnValue("select count(*) from sy_obj_acc where role_id = '" + role.Replace("'", "''") +
            "' and object_id = '" + objectId.Replace("'", "''") + "' and [" + right + "] = 1") != "0";
    }

    // The master page (table and object) of a page set, null when there is no such page set
    private DataRow MasterPage(string pgs_id)
    {
        if (pgs_id == null)
            return null;
        HDDatabase db = new HDDatabase();
        DataTable dt = db.GetDataTable("select sy_pg.page_table_name, sy_pg.object_id from sy_pg" +
            " inner join sy_pgs_mem on sy_pgs_mem.page_id = sy_pg.page_id" +
            " inner join sy_pgs on sy_pgs.af_row_id = sy_pgs_mem.pageset_id" +
            " where sy_pgs.pageset_id = '" + pgs_id.Replace("'", "''") + "' order by sy_pgs_mem.is_master desc, sy_pgs_mem.page_seq");
        // Rows are ordered master first, then by page_seq, so the first row is the master page, or
        // the first page by sequence when none is marked.
        return dt.Rows.Count > 0 ? dt.Rows[0] : null;
    }
    #endregion
}
