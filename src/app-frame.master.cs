using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// The site's master page: the form every page posts (Form1), the content place holder (ContentPlaceHolder3),
/// the menu of the session's role and the signed-in user with a logout link.
/// </summary>
public class app_frame_master : MasterPage
{
    protected HtmlForm Form1;
    protected ContentPlaceHolder ContentPlaceHolder3;
    protected Literal litMenu;
    protected Literal litUser;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["roleid"] == null || Session["userid"] == null)
            return;
        litUser.Text = HttpUtility.HtmlEncode(Session["userid"].ToString()) +
            "&nbsp;|&nbsp;<a href=\"Login.aspx?logout=1\">Logout</a>";
        litMenu.Text = getMenuHtml(Session["roleid"].ToString(), Request.QueryString["mn"]);
    }

    // Mono's writer puts the indentation of a text area's tag in front of its text, which the browser keeps as
    // part of the value (and posts back): the pages are written without indentation
    protected override void Render(HtmlTextWriter writer)
    {
        base.Render(new HtmlTextWriter(writer.InnerWriter, ""));
    }

    #region menu
    /// <summary>The active menu entries the role may open (menu_id, menu_name, pageset_id), in menu order.</summary>
    public static DataTable getMenuRows(string roleId)
    {
        HDDatabase hddb = new HDDatabase();
        return hddb.GetDataTable("select sy_mnu.menu_id, sy_mnu.menu_name, sy_mnu.pageset_id from sy_mnu " +
            "inner join sy_rol_acc on sy_rol_acc.menu_id = sy_mnu.menu_id " +
            "where sy_rol_acc.role_id = '" + roleId.Replace("'", "''") + "' and sy_rol_acc.is_accessible = 1 " +
            "and sy_mnu.is_active = 1 order by sy_mnu.menu_seq");
    }

    /// <summary>The active menu entries the role may open, as links to their grids.</summary>
    private string getMenuHtml(string roleId, string currentMenu)
    {
        StringBuilder sb = new StringBuilder();
        try
        {
            DataTable dt = getMenuRows(roleId);
            sb.Append("<ul>");
            foreach (DataRow dr in dt.Rows)
            {
                string menuId = dr["menu_id"].ToString();
                sb.Append("<li" + (menuId == currentMenu ? " class=\"mbMenuCurrent\"" : "") + "><a href=\"DisplayGrid.aspx?mn=" +
                    HttpUtility.UrlEncode(menuId) + "&amp;pgs_id=" + HttpUtility.UrlEncode(dr["pageset_id"].ToString()) + "\">" +
                    HttpUtility.HtmlEncode(dr["menu_name"].ToString()) + "</a></li>");
            }
            sb.Append("</ul>");
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in app-frame.master:getMenuHtml: " + err.Message);
        }
        return sb.ToString();
    }
    #endregion
}
