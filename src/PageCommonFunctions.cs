using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Pieces of HTML the pages share.
/// </summary>
public class PageCommonFunctions
{
    #region AddSearchLink
    /// <summary>
    /// Adds to the cell a picker of the bind's rows (a list beside the field): choosing a row puts its text
    /// in the text box textId and its value in the hidden field hiddenId. The ids are matched as given or as
    /// the end of the rendered client id (e.g. ctl00_ContentPlaceHolder3_pagewizard_owner_id).
    /// </summary>
    public void AddSearchLink(ref HtmlTableCell cell, string field, string hiddenId, string textId, string bindId)
    {
        BindControl bind = new BindControl();
        string sql = bind.GetBindSql(bindId);
        // With no such bind, nothing is added to the cell.
        if (sql == "")
            return;
        HDDatabase db = new HDDatabase();
        DataTable dt = db.GetDataTable(sql);

        StringBuilder html = new StringBuilder();
        // Each picker writes this script again; every copy defines the same function, so the last
        // definition is identical to the rest.
        html.Append("<script type=\"text/javascript\">\n");
        html.Append("function mbSearchPick(sel, hiddenId, textId) {\n");
        html.Append("  function find(id) {\n");
        html.Append("    var e = document.getElementById(id);\n");
        // An exact id is tried before any suffix match.
        html.Append("    if (e) return e;\n");
        // the shortest of the ids ending so: txt_p_function_register_owner_id also ends in _p_function_register_owner_id
        html.Append("    var all = document.getElementsByTagName('input'), best = null;\n");
        html.Append("    for (var i = 0; i < all.length; i++) {\n");
        html.Append("      var n = all[i].id || '';\n");
        // The id must follow an underscore, e.g. ctl00_x_owner_id matches owner_id but xowner_id
        // does not.
        html.Append("      if (n.length > id.length && n.substr(n.length - id.length - 1) == '_' + id && (best == null || n.length < best.id.length)) best = all[i];\n");
        html.Append("    }\n");
        html.Append("    return best;\n");
        html.Append("  }\n");
        // Index 0 is the "-- Search --" prompt, so choosing it changes nothing.
        html.Append("  if (sel.selectedIndex < 1) return;\n");
        html.Append("  var h = find(hiddenId), t = find(textId);\n");
        html.Append("  if (h) h.value = sel.options[sel.selectedIndex].value;\n");
        html.Append("  if (t) t.value = sel.options[sel.selectedIndex].text;\n");
        html.Append("}\n");
        html.Append("</script>");
        cell.Controls.Add(new LiteralControl(html.ToString()));
        // a control of the page (view mode disables it with the others); no view state, it is built on every request
        HtmlSelect list = new HtmlSelect();
        list.ID = "search_" + field;
        list.EnableViewState = false;
        list.Attributes["class"] = "controlfont";
        list.Attributes["title"] = "Search";
        // The ids are JavaScript-encoded so a quote in them can't end the string literal.
        list.Attributes["onchange"] = "mbSearchPick(this, '" + HttpUtility.JavaScriptStringEncode(hiddenId) + "', '" +
            HttpUtility.JavaScriptStringEncode(textId) + "');";
        // An empty first entry, so the picker never starts on a real row and picking any row fires
        // onchange.
        list.Items.Add(new ListItem("-- Search --", ""));
        foreach (DataRow dr in dt.Rows)
            list.Items.Add(new ListItem(dr["fld"].ToString(), dr["val"].ToString()));
        cell.Controls.Add(list);
    }
    #endregion
}
