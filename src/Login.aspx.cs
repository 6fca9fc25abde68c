/*
 * Logs a user in against sy_usr and ends the session on a logout request. Page_PreInit applies the
 * session's theme, Page_Load handles logout=1, and btnLogin_Click reads the rows for the typed
 * user ID. It checks the typed password against each row's stored hash with checkPassword, stores
 * userid, user_afrowid and roleid in the session, and redirects to the grid of the role's first
 * menu row. Any failure is logged and shown in lblMessage.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// The start page (security.SessionExpiryURL): checks a user of sy_usr, fills the session
/// (userid, user_afrowid, roleid) and opens the grid of the role's first menu entry.
/// </summary>
public class Login : System.Web.UI.Page
{
    protected HtmlForm Form1;
    protected Label lblMessage;
    protected TextBox txtUserId;
    protected TextBox txtPassword;
    protected Button btnLogin;

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Global.Session_Start puts at least "" into Session["Theme"], so ToString has a value
        // here.
        Theme = Session["Theme"].ToString();
        Title = "MaxBlox";
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only a first GET with logout=1 logs out; the redirect drops the query string, so the
        // page then loads in a fresh session.
        if (!IsPostBack && Request.QueryString["logout"] == "1")
        {
            Session.Abandon();
            Response.Redirect("Login.aspx");
        }
    }

    #region login
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        string url = "";
        try
        {
            HDDatabase hddb = new HDDatabase();
            DataTable dt = hddb.GetDataTable("select af_row_id, user_id, user_password, role_id from sy_usr where user_id = '" +
                txtUserId.Text.Trim().Replace("'", "''") + "'");
            // the password typed is checked against the salted hash kept
            DataRow user = null;
            // Every row with that user ID is checked with no early exit, so when more than one
            // matches, the last matching row is used.
            foreach (DataRow dr in dt.Rows)
            {
                if (checkPassword(dr["user_password"].ToString(), txtPassword.Text))
                    user = dr;
            }
            if (user == null)
            {
                lblMessage.Text = wrapItAsMessage("<img src=\"Images/error.gif\" alt=\"\" />&nbsp;Invalid user ID or password.", true);
                return;
            }
            Session["userid"] = user["user_id"].ToString();
            Session["user_afrowid"] = user["af_row_id"].ToString();
            Session["roleid"] = user["role_id"].ToString();

            // the role's first menu entry
            DataTable dtMenu = app_frame_master.getMenuRows(Session["roleid"].ToString());
            hddb = null;
            if (dtMenu.Rows.Count == 0)
            {
                lblMessage.Text = wrapItAsMessage("<img src=\"Images/info.gif\" alt=\"\" />&nbsp;No menu is open to your role.", true);
                return;
            }
            // Both values are URL-encoded so that characters such as & in a menu or page set ID
            // can't break the query string.
            url = "DisplayGrid.aspx?mn=" + HttpUtility.UrlEncode(dtMenu.Rows[0]["menu_id"].ToString()) +
                "&pgs_id=" + HttpUtility.UrlEncode(dtMenu.Rows[0]["pageset_id"].ToString());
        }
        catch (Exception err)
        {
            LogWriter.WriteLog("Error in Login.aspx:btnLogin_Click: " + err.Message);
            lblMessage.Text = wrapItAsMessage("<img src=\"Images/error.gif\" alt=\"\" />&nbsp;Login failed: " + HttpUtility.HtmlEncode(err.Message), true);
            return;
        }
        // Outside the try, because Response.Redirect ends the response by throwing, and the catch
        // would otherwise report that as a failed login.
        Response.Redirect(url);
    }
    #endregion

    #region password
    // stored: "<iterations>:<salt>:<hash>", PBKDF2 (HMAC-SHA256) of the password, salt and hash in base64
    private static bool checkPassword(string stored, string password)
    {
        string[] parts = stored.Split(':');
        // A malformed count or base64 part throws instead, and btnLogin_Click shows it as "Login
        // failed".
        if (parts.Length != 3)
            return false;
        byte[] hash = Convert.FromBase64String(parts[2]);
        byte[] typed;
        using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, Convert.FromBase64String(parts[1]), int.Parse(parts[0]), HashAlgorithmName.SHA256))
            typed = kdf.GetBytes(hash.Length);
        // Every byte pair is XORed into diff with no early exit; e.g. 0x3A against 0x3B sets bit
        // 1, so the check fails.
        int diff = 0;
        for (int i = 0; i < hash.Length; i++)
            diff |= hash[i] ^ typed[i];
        return diff == 0;
    }
    #endregion

    #region message
    private string wrapItAsMessage(string msg, bool isError)
    {
        return "<div class=\"" + (isError ? "mbErrorMessage" : "mbMessage") + "\">" + msg + "</div>";
    }
    #endregion
}
