using System;
using System.Configuration;
using System.Web;

/// <summary>
/// Application class of the site: a new session gets the theme named in web.config, so that every page's
/// Page_PreInit (Theme = Session["Theme"]) works before the login, up to its redirect to the login page.
/// </summary>
public class Global : HttpApplication
{
    #region Session_Start
    protected void Session_Start(object sender, EventArgs e)
    {
        string theme = ConfigurationManager.AppSettings["Theme"];
        Session["Theme"] = (theme == null) ? "" : theme;
    }
    #endregion
}
