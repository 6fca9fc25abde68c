/*
 * Shows the records of a page set's table as an HTML grid, chosen by the mn and pgs_id query
 * values. Page_PreInit applies the session's theme, and Page_Load then requires a signed-in user,
 * both query values and menu access before it calls loadGrid. loadGrid reads the menu entry, then
 * the set's master page and its table, then that page's list fields, and builds a select of
 * af_row_id plus those fields. getGridHtml turns the result into table markup with row links to
 * the menu's page. Problems end in a message in lblMessage instead of a grid.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// The grid of a page set (?pgs_id=…&amp;mn=…): the records of its master page's table, columns = the page set's
/// list fields (sy_pgs_srh.list_flag), each with Edit / Copy / View links to the menu's page, and a New link.
/// </summary>
public class DisplayGrid : System.Web.UI.Page
{
    protected Label lblHeader;
    protected Label lblMessage;
    protected HtmlAnchor lnkNew;
    protected Literal litGrid;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Theme can only be set this early in the page cycle; Global's Session_Start fills
        // Session["Theme"] from the Theme app setting.
        Theme = Session["Theme"].ToString();
        Title = "MaxBlox";
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        security sec = new security();
        // Response.Redirect(url) ends the request, so nothing below runs for a session without a
        // user.
        if (Session["userid"] == null || Session["userid"].ToString() == "")
            Response.Redirect(sec.SessionExpiryURL);
        string menuId = Request.QueryString["mn"];
        string pagesetId = Request.QueryString["pgs_id"];
        if (String.IsNullOrEmpty(menuId) || String.IsNullOrEmpty(pagesetId))
        {
            // false selects the mbMessage class, so this reads as a hint and not as an error.
            lblMessage.Text = wrapItAsMessage("<img src=\"Images/info.gif\" alt=\"\" />&nbsp;Choose an entry of the menu.", false);
            return;
        }
        if (!sec.checkObjectMenuAccess(menuId))
        {
            lblMessage.Text = wrapItAsMessage("<img src=\"Images/info.gif\" alt=\"\" />&nbsp;You do not have sufficient access permission.", true);
            return;
        }
        // Any exception from reading or rendering is logged and shown with its message
        // HTML-encoded.
        try
        {
            loadGrid(menuId, pagesetId);
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in DisplayGrid.aspx:loadGrid: " + err.Message);
            lblMessage.Text = wrapItAsMessage("<img src=\"Images/error.gif\" alt=\"\" />&nbsp;The records could not be read: " +
                HttpUtility.HtmlEncode(err.Message), true);
        }
    }

    #region grid
    private void loadGrid(string menuId, string pagesetId)
    {
        HDDatabase hddb = new HDDatabase();
        // Single quotes are doubled so each value fits inside a quoted SQL literal, e.g. 7'a
        // becomes 7''a.
        string mn = menuId.Replace("'", "''");
        string pgs = pagesetId.Replace("'", "''");

        // the menu entry: its name and the page that edits the records
        DataTable dtMenu = hddb.GetDataTable("select menu_name, pageset_url from sy_mnu where menu_id = '" + mn +
            "' and pageset_id = '" + pgs + "'");
        if (dtMenu.Rows.Count == 0)
        {
            lblMessage.Text = wrapItAsMessage("<img src=\"Images/error.gif\" alt=\"\" />&nbsp;No such menu entry.", true);
            return;
        }
        string pageUrl = dtMenu.Rows[0]["pageset_url"].ToString().Trim();
        // For pageset_url Edit.aspx, pgs_id 12 and mn 7 this gives Edit.aspx?pgs_id=12&mn=7; rows
        // add &PK=… to it.
        string baseUrl = pageUrl + "?pgs_id=" + HttpUtility.UrlEncode(pagesetId) + "&mn=" + HttpUtility.UrlEncode(menuId);
        // Decoding before encoding keeps a name stored as A &amp; B from being encoded twice.
        lblHeader.Text = getIcon(pagesetId) + "&nbsp;" + HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(dtMenu.Rows[0]["menu_name"].ToString()));

        // the master page of the set and its table
        DataTable dtPage = hddb.GetDataTable("select sy_pgs.af_row_id as pgs_row_id, sy_pg.page_id, sy_pg.page_table_name from sy_pgs " +
            "inner join sy_pgs_mem on sy_pgs_mem.pageset_id = sy_pgs.af_row_id " +
            "inner join sy_pg on sy_pg.page_id = sy_pgs_mem.page_id " +
            "where sy_pgs.pageset_id = '" + pgs + "' order by sy_pgs_mem.is_master desc, sy_pgs_mem.page_seq");
        // The query sorts the master page first, then by page_seq, so row 0 is the master page, or
        // else the lowest-numbered page.
        if (dtPage.Rows.Count == 0 || dtPage.Rows[0]["page_table_name"].ToString().Trim() == "")
        {
            lblMessage.Text = wrapItAsMessage("<img src=\"Images/error.gif\" alt=\"\" />&nbsp;The page set has no page.", true);
            return;
        }
        string table = dtPage.Rows[0]["page_table_name"].ToString().Trim();

        // its list fields
        DataTable dtCols = hddb.GetDataTable("select search_attrib_id, search_attrib_name from sy_pgs_srh where pageset_id = '" +
            dtPage.Rows[0]["pgs_row_id"].ToString().Replace("'", "''") + "' and page_id = '" +
            dtPage.Rows[0]["page_id"].ToString().Replace("'", "''") + "' and list_flag = 1 order by search_seq");
        // af_row_id is always column 0; getGridHtml relies on this when it starts its cells at
        // column 1 and builds the PK links.
        string select = "select af_row_id";
        foreach (DataRow dr in dtCols.Rows)
            select += ", " + quoteName(dr["search_attrib_id"].ToString());
        select += " from " + quoteName(table);
        // Rows are sorted by the first list field; with no list fields there is no order by.
        if (dtCols.Rows.Count > 0)
            select += " order by " + quoteName(dtCols.Rows[0]["search_attrib_id"].ToString());
        DataTable dtData = hddb.GetDataTable(select);
        hddb = null;

        // An empty pageset_url leaves the New link unchanged and suppresses the Edit/Copy/View
        // column.
        if (pageUrl != "")
        {
            lnkNew.HRef = baseUrl;
            lnkNew.Visible = true;
        }
        litGrid.Text = getGridHtml(dtCols, dtData, pageUrl != "" ? baseUrl : "");
    }

    /// <summary>The records as a table; with a page to go to, each gets Edit, Copy and View links.</summary>
    private string getGridHtml(DataTable dtCols, DataTable dtData, string baseUrl)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<table cellpadding=\"0\" cellspacing=\"0\" width=\"100%\" class=\"defaultFont\"><tr class=\"Grid_Header\">");
        // Empty header cell above the link column.
        if (baseUrl != "")
            sb.Append("<td style=\"width: 1%;\"></td>");
        // With no list fields, af_row_id itself is shown as the only data column.
        if (dtCols.Rows.Count == 0)
            sb.Append("<td>Af Row Id</td>");
        foreach (DataRow dr in dtCols.Rows)
            sb.Append("<td>" + HttpUtility.HtmlEncode(dr["search_attrib_name"].ToString()) + "</td>");
        sb.Append("</tr>");
        int i = 0;
        foreach (DataRow dr in dtData.Rows)
        {
            // i % 2 alternates the classes Grid_Row0 and Grid_Row1.
            sb.Append("<tr class=\"Grid_Row" + (i % 2).ToString() + "\">");
            if (baseUrl != "")
            {
                // Attribute encoding turns each & into &amp;, which is why the suffixes below are
                // written as &amp;CPY=0 and &amp;VMODE=1.
                string editUrl = HttpUtility.HtmlAttributeEncode(baseUrl + "&PK=" + HttpUtility.UrlEncode(dr["af_row_id"].ToString()));
                sb.Append("<td nowrap=\"nowrap\"><a href=\"" + editUrl + "\">Edit</a> | <a href=\"" + editUrl + "&amp;CPY=0\">Copy</a> | <a href=\"" +
                    editUrl + "&amp;VMODE=1\">View</a></td>");
            }
            // Starts at 1 to skip af_row_id; values are decoded and then encoded for the same
            // reason as the header.
            for (int c = 1; c < dtData.Columns.Count; c++)
                sb.Append("<td>" + HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(dr[c].ToString())) + "</td>");
            if (dtCols.Rows.Count == 0)
                sb.Append("<td>" + HttpUtility.HtmlEncode(dr["af_row_id"].ToString()) + "</td>");
            sb.Append("</tr>");
            i++;
        }
        if (dtData.Rows.Count == 0)
            sb.Append("<tr class=\"Grid_Row0\"><td colspan=\"" + (dtCols.Rows.Count + 2).ToString() + "\">No records.</td></tr>");
        sb.Append("</table>");
        return sb.ToString();
    }

    private static string quoteName(string name)
    {
        // The name is bracketed, with any ] doubled, e.g. " my]col" becomes [my]]col].
        return "[" + name.Trim().Replace("]", "]]") + "]";
    }

    private string getIcon(string pagesetId)
    {
        try
        {
            PageIcons picon = new PageIcons();
            return picon.geticontextfrompageset(pagesetId, 2);
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in DisplayGrid.aspx:getIcon: " + err.Message);
            // On any failure the page set's icon is replaced by the default icon image.
            return "<img src=\"" + PageIcons.strdefaulticon + "\" alt=\"\" />";
        }
    }
    #endregion

    #region message
    private string wrapItAsMessage(string msg, bool isError)
    {
        // isError chooses between the mbErrorMessage and mbMessage classes; msg is inserted
        // unencoded, so callers pass ready HTML.
        return "<div class=\"" + (isError ? "mbErrorMessage" : "mbMessage") + "\">" + msg + "</div>";
    }
    #endregion
}
