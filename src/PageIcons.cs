using System;
using System.Web;

/// <summary>
/// Icons of the page sets (sy_pg.page_icon: an image path relative to the site root).
/// </summary>
public class PageIcons
{
    /// <summary>The icon of a page set that names none.</summary>
    public static string strdefaulticon = "Images/PageIcons/default.gif";

    // pixel sizes of the icon: size 1, 2, 3
    private static readonly int[] pixels = { 16, 24, 32 };

    #region geticontextfrompageset
    /// <summary>HTML of the icon of the page set pgs_id (the page_icon of its master page) at size 1, 2 or 3.</summary>
    public string geticontextfrompageset(string pgs_id, int size)
    {
        string icon = "";
        if (pgs_id != null)
        {
            HDDatabase db = new HDDatabase();
            // The master member sorts first, then the lowest page_seq, so the master page's icon
            // comes first.
            icon = db.GetColumnValue("select sy_pg.page_icon from sy_pg" +
                " inner join sy_pgs_mem on sy_pgs_mem.page_id = sy_pg.page_id" +
                " inner join sy_pgs on sy_pgs.af_row_id = sy_pgs_mem.pageset_id" +
                " where sy_pgs.pageset_id = '" + pgs_id.Replace("'", "''") + "' order by sy_pgs_mem.is_master desc, sy_pgs_mem.page_seq");
        }
        // An empty or blank page_icon, an unknown pgs_id and a null pgs_id all fall back to the
        // default icon.
        if (icon.Trim() == "")
            icon = strdefaulticon;
        // Clamps size into 1..3 before indexing: 0 or a negative size gives 16 px, and 5 gives 32
        // px.
        int px = pixels[Math.Max(1, Math.Min(size, pixels.Length)) - 1];
        return "<img src=\"" + HttpUtility.HtmlAttributeEncode(icon.Trim()) + "\" width=\"" + px + "\" height=\"" + px + "\" alt=\"\" border=\"0\"></img>";
    }
    #endregion
}
