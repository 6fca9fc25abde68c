using System;
using System.Data;
using System.Web.UI.WebControls;

/// <summary>
/// Data binds (sy_bnd): a table, its text column, its value column and an optional filter.
/// </summary>
public class BindControl
{
    #region GetBindSql
    /// <summary>
    /// SQL over the bind's table: columns fld (the text) and val (the value), ordered by the text;
    /// "" when there is no such bind.
    /// </summary>
    public string GetBindSql(string bindId)
    {
        HDDatabase db = new HDDatabase();
        // Quotes are doubled so the id stays one SQL string literal, e.g. a'b becomes 'a''b'.
        DataTable dt = db.GetDataTable("select bind_table, bind_text, bind_value, bind_parameter from sy_bnd where bind_id = '" + bindId.Replace("'", "''") + "'");
        if (dt.Rows.Count == 0)
            return "";
        DataRow bind = dt.Rows[0];
        string sql = "select " + bind["bind_text"].ToString() + " as fld, " + bind["bind_value"].ToString() + " as val from " + bind["bind_table"].ToString();
        // A filter of only blanks adds no where clause; any other filter is put in as it is
        // stored.
        if (bind["bind_parameter"].ToString().Trim() != "")
            sql += " where " + bind["bind_parameter"].ToString();
        // Ordered by the text column's own expression, not by the alias fld.
        return sql + " order by " + bind["bind_text"].ToString();
    }
    #endregion

    #region Bind
    /// <summary>Fills the list with the bind's rows (text fld, value val) and hands the rows back in dt.</summary>
    public void Bind(string bindId, DropDownList list, ref DataTable dt)
    {
        string sql = GetBindSql(bindId);
        // With no such bind, the list and dt keep what they had.
        if (sql == "")
            return;
        HDDatabase db = new HDDatabase();
        // The same table feeds the list and goes back to the caller through dt.
        dt = db.GetDataTable(sql);
        list.DataSource = dt;
        list.DataTextField = "fld";
        list.DataValueField = "val";
        list.DataBind();
    }
    #endregion
}
