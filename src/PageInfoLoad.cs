using System;
using System.Data;

/// <summary>
/// Loads the definition of a page set from the sy_* tables.
/// </summary>
public class PageInfoLoad
{
    #region GetPageSetPageCtrlInfo
    /// <summary>
    /// Tables of the page set pagesetId (sy_pgs.pageset_id):
    /// PageSet  - its sy_pgs row;
    /// Page     - its member pages (sy_pg, with sy_pgs_mem.page_seq and is_master) by page_seq;
    /// PageCtrl - the controls of those pages (sy_pg_ctr, page_id = sy_pg.af_row_id) by control_seq;
    /// PageKeys - the keys of those pages (sy_pg_key, page_id = sy_pg.af_row_id).
    /// </summary>
    public DataSet GetPageSetPageCtrlInfo(string pagesetId)
    {
        HDDatabase db = new HDDatabase();
        DataSet ds = new DataSet();
        // Quotes are doubled once here, and every query below embeds id inside single quotes.
        string id = pagesetId.Replace("'", "''");
        // Subquery of the af_row_id keys of the member pages. sy_pg_ctr and sy_pg_key refer to
        // pages by af_row_id, while sy_pgs_mem joins on page_id.
        string pageIds = "select sy_pg.af_row_id from sy_pg" +
            " inner join sy_pgs_mem on sy_pgs_mem.page_id = sy_pg.page_id" +
            " inner join sy_pgs on sy_pgs.af_row_id = sy_pgs_mem.pageset_id" +
            " where sy_pgs.pageset_id = '" + id + "'";

        AddTable(ds, "PageSet", db.GetDataTable("select * from sy_pgs where pageset_id = '" + id + "'"));
        AddTable(ds, "Page", db.GetDataTable("select sy_pg.*, sy_pgs_mem.page_seq, sy_pgs_mem.is_master from sy_pg" +
            " inner join sy_pgs_mem on sy_pgs_mem.page_id = sy_pg.page_id" +
            " inner join sy_pgs on sy_pgs.af_row_id = sy_pgs_mem.pageset_id" +
            " where sy_pgs.pageset_id = '" + id + "' order by sy_pgs_mem.page_seq"));
        // Ordered by page_id, then control_seq, so each page's controls are contiguous and in
        // display order.
        AddTable(ds, "PageCtrl", db.GetDataTable("select * from sy_pg_ctr where page_id in (" + pageIds + ") order by page_id, control_seq"));
        AddTable(ds, "PageKeys", db.GetDataTable("select * from sy_pg_key where page_id in (" + pageIds + ")"));
        return ds;
    }

    private static void AddTable(DataSet ds, string name, DataTable dt)
    {
        // Callers look tables up by these names, and Tables.Add throws if the name is already
        // taken.
        dt.TableName = name;
        ds.Tables.Add(dt);
    }
    #endregion
}
