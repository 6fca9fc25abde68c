using System;
using System.Data;
using System.Globalization;
using System.Security.Cryptography;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Reads a page set's input: the DataTables of its pages (one column per control) and the values of the
/// form's controls named &lt;page_id&gt;_&lt;control_id&gt;.
/// </summary>
public class ScreenReader
{
    private string strErrorMessage = "";

    /// <summary>Why the last CaptureData found the input invalid; "" when it was valid.</summary>
    public string errormessage
    {
        get { return strErrorMessage; }
    }

    #region getHashKey
    /// <summary>
    /// One generator shared by all instances; the lock serialises its use across concurrent
    /// requests.
    /// </summary>
    private static readonly RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();

    /// <summary>A new random row key (af_row_id): 16 lowercase hex digits.</summary>
    public string getHashKey()
    {
        byte[] bytes = new byte[8];
        lock (random)
        {
            random.GetBytes(bytes);
        }
        // Example: 8 bytes print as "0A-1B-2C-3D-4E-5F-60-71", and removing the dashes and
        // lowering gives "0a1b2c3d4e5f6071".
        return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
    }
    #endregion

    #region CreatePageDataTable
    /// <summary>
    /// Adds to ds one DataTable per page row, named by its page_id, with one column per control_attrib_id of
    /// the page's controls (pageCtrl.page_id = page.af_row_id). A checkbox control (CB) gives a Boolean column
    /// (so filters such as "list_flag = True" work), every other control a string column.
    /// </summary>
    public void CreatePageDataTable(DataSet ds, DataTable page, DataTable pageCtrl)
    {
        foreach (DataRow pageRow in page.Rows)
        {
            string pageId = pageRow["page_id"].ToString();
            // A page_id listed twice keeps the table built for its first row.
            if (ds.Tables.Contains(pageId))
                continue;
            DataTable dt = new DataTable(pageId);
            foreach (DataRow ctrl in pageCtrl.Select("page_id = '" + pageRow["af_row_id"].ToString().Replace("'", "''") + "'"))
            {
                string column = ctrl["control_attrib_id"].ToString();
                // A control without an attribute, or a second control bound to the same attribute,
                // adds no column.
                if (column == "" || dt.Columns.Contains(column))
                    continue;
                dt.Columns.Add(column, IsCheckBox(ctrl) ? typeof(bool) : typeof(string));
            }
            ds.Tables.Add(dt);
        }
    }

    private static bool IsCheckBox(DataRow ctrl)
    {
        return ctrl["control_html"].ToString().Trim().ToUpper() == "CB";
    }
    #endregion

    #region CaptureData
    /// <summary>
    /// One table per page of the page set, each with one row read from the form's controls named
    /// &lt;page_id&gt;_&lt;control_id&gt;. af_row_id is a new key on insert, the form's &lt;page_id&gt;_af_row_id on update.
    /// A value that doesn't fit its control's data type sets errormessage.
    /// </summary>
    public DataSet CaptureData(string pagesetId, HtmlForm form, DataSet pageInfo, bool isInsert)
    {
        // Reset, so errors from a previous call don't carry over. Within a call, messages
        // accumulate.
        strErrorMessage = "";
        DataSet ds = new DataSet(pagesetId);
        DataTable page = pageInfo.Tables["Page"];
        DataTable pageCtrl = pageInfo.Tables["PageCtrl"];
        CreatePageDataTable(ds, page, pageCtrl);
        DynamicDisplayI ddi = new DynamicDisplayI();

        foreach (DataRow pageRow in page.Rows)
        {
            string pageId = pageRow["page_id"].ToString();
            // CreatePageDataTable made one table per distinct page_id, so this lookup finds it. A
            // repeated page_id adds a second row to the same table.
            DataTable dt = ds.Tables[pageId];
            DataRow dr = dt.NewRow();
            foreach (DataRow ctrl in pageCtrl.Select("page_id = '" + pageRow["af_row_id"].ToString().Replace("'", "''") + "'"))
            {
                string column = ctrl["control_attrib_id"].ToString();
                // Skips the controls that CreatePageDataTable gave no column.
                if (!dt.Columns.Contains(column))
                    continue;
                Control c = ddi.FindControl(form.Controls, pageId + "_" + ctrl["control_id"].ToString());

                // Handled before the null check: on insert no control is needed, and on update a
                // missing control yields "".
                if (column.ToLower() == "af_row_id")
                {
                    dr[column] = isInsert ? getHashKey() : ControlValue(c);
                    continue;
                }
                // A column whose control isn't on the form stays DBNull.
                if (c == null)
                    continue;

                if (dt.Columns[column].DataType == typeof(bool))
                {
                    bool flag;
                    // A real CheckBox is read directly. Any other control must post true, false or
                    // empty text.
                    if (c is CheckBox)
                        dr[column] = ((CheckBox)c).Checked;
                    else if (ToFlag(ControlValue(c), out flag))
                        dr[column] = flag;
                    else
                        AddError(ctrl, ControlValue(c));
                    continue;
                }

                // An invalid value is still stored, so callers must check errormessage before
                // using the row.
                string value = ControlValue(c);
                if (!FitsDataType(value, ctrl["control_attrib_type"].ToString()))
                    AddError(ctrl, value);
                dr[column] = value;
            }
            dt.Rows.Add(dr);
        }
        return ds;
    }

    // The value a control posts
    private static string ControlValue(Control c)
    {
        if (c is TextBox)
            return ((TextBox)c).Text;
        if (c is CheckBox)
            return ((CheckBox)c).Checked.ToString();
        if (c is ListControl)
            return ((ListControl)c).SelectedValue;
        if (c is HiddenField)
            return ((HiddenField)c).Value;
        if (c is HtmlInputControl)
            return ((HtmlInputControl)c).Value;
        if (c is HtmlSelect)
            return ((HtmlSelect)c).Value;
        if (c is HtmlTextArea)
            return ((HtmlTextArea)c).Value;
        // A null control or an unlisted control type posts "".
        return "";
    }

    private void AddError(DataRow ctrl, string value)
    {
        string name = ctrl["control_name"].ToString();
        if (name == "")
            name = ctrl["control_id"].ToString();
        strErrorMessage += "Invalid data for " + name + " : " + value + ". ";
    }
    #endregion

    #region data types
    // "True"/"False" (a checkbox's text)
    private static bool ToFlag(string value, out bool flag)
    {
        string v = value.Trim().ToLower();
        flag = (v == "true");
        // Case and surrounding spaces are ignored, and empty counts as a valid false. Any other
        // text fails.
        return flag || v == "false" || v == "";
    }

    /// <summary>Whether a form value fits a data type code of bind 54 (an empty value fits every type).</summary>
    private static bool FitsDataType(string value, string dataType)
    {
        string v = value.Trim();
        if (v == "")
            return true;
        switch (dataType.Trim().ToUpper())
        {
            case "IN":
                long l;
                // Numbers and dates parse with the current thread culture, so separators and date
                // order follow it.
                return long.TryParse(v, NumberStyles.Integer, CultureInfo.CurrentCulture, out l);
            case "NU":
                decimal d;
                return decimal.TryParse(v, NumberStyles.Number, CultureInfo.CurrentCulture, out d);
            case "DA":
            case "DT":
                DateTime dt;
                return DateTime.TryParse(v, CultureInfo.CurrentCulture, DateTimeStyles.None, out dt);
            case "BO":
                bool b;
                return ToFlag(v, out b);
            default:
                // Unknown type codes accept any value.
                return true;
        }
    }
    #endregion
}
