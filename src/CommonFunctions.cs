using System;
using System.Data;
using System.Web;

/// <summary>
/// Helpers shared by the pages.
/// </summary>
public class CommonFunctions
{
    #region encode / decode
    /// <summary>HTML-encodes every string value of every table, before the data is saved.</summary>
    public static void encodeData(DataSet ds)
    {
        // Encoding is not idempotent: '&' becomes '&amp;' and then '&amp;amp;', so each value
        // should pass through once.
        foreach (DataTable dt in ds.Tables)
            convertData(dt, true);
    }

    /// <summary>HTML-decodes every string value of the table, when saved data is loaded.</summary>
    public static void decodeData(DataTable dt)
    {
        convertData(dt, false);
    }

    private static void convertData(DataTable dt, bool encode)
    {
        foreach (DataColumn dc in dt.Columns)
        {
            // Only writable text columns change; assigning to a read-only column would throw.
            if (dc.DataType != typeof(string) || dc.ReadOnly)
                continue;
            foreach (DataRow dr in dt.Rows)
            {
                // A deleted row's values can't be read, and a NULL stays NULL.
                if (dr.RowState == DataRowState.Deleted || dr[dc] == DBNull.Value)
                    continue;
                dr[dc] = encode ? HttpUtility.HtmlEncode((string)dr[dc]) : HttpUtility.HtmlDecode((string)dr[dc]);
            }
        }
    }
    #endregion
}
