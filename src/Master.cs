using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Writes a page set's input to its tables and loads a record back into a form.
/// </summary>
public class Master
{
    private string strErrorMessage = "";

    /// <summary>Why the last operation failed (the database's message).</summary>
    public string ErrorMessage
    {
        get { return strErrorMessage; }
    }

    #region ProcessOperation
    /// <summary>
    /// For each Page row of pageInfo: the input table named by its page_id is written to its page_table_name,
    /// columns = the control_attrib_id of its controls. INSERT inserts every row. UPDATE updates the rows whose
    /// af_row_id exists, inserts the others, and deletes the rows of a detail page that belong to the same
    /// master record (its PageKeys tie) but are no longer in the input. All or nothing; false with ErrorMessage
    /// on failure.
    /// </summary>
    public bool ProcessOperation(DataSet pageInfo, DataSet input, string operation)
    {
        // Cleared first so a success doesn't report an older failure.
        strErrorMessage = "";
        // Any operation other than UPDATE (case and outer blanks ignored) behaves as INSERT.
        bool isUpdate = operation.Trim().ToUpper() == "UPDATE";
        HDDatabase db = new HDDatabase();
        // Commands are collected over all pages and run together at the end, so a failing page
        // leaves every table as it was.
        ArrayList commands = new ArrayList();
        try
        {
            DataTable page = pageInfo.Tables["Page"];
            DataTable pageCtrl = pageInfo.Tables["PageCtrl"];
            DataTable pageKeys = pageInfo.Tables["PageKeys"];
            foreach (DataRow pageRow in page.Rows)
            {
                string pageId = pageRow["page_id"].ToString();
                string table = pageRow["page_table_name"].ToString();
                DataTable dt = input.Tables[pageId];
                // A page without input or without a table is skipped and is not an error.
                if (dt == null || table == "")
                    continue;

                // the columns: the page's controls that the input holds
                ArrayList columns = new ArrayList();
                // PageCtrl rows name the page by its af_row_id, not by its page_id.
                foreach (DataRow ctrl in pageCtrl.Select("page_id = '" + pageRow["af_row_id"].ToString().Replace("'", "''") + "'"))
                {
                    string column = ctrl["control_attrib_id"].ToString();
                    // A control_attrib_id that repeats gives one column, and only columns the
                    // input holds are written.
                    if (column != "" && dt.Columns.Contains(column) && !columns.Contains(column))
                        columns.Add(column);
                }
                // A page whose input lacks af_row_id is skipped, since its rows couldn't be
                // matched to records.
                if (!columns.Contains("af_row_id"))
                    continue;

                // Only the schema is read: ToDbValue takes the column types from it.
                DataTable dbTable = db.GetDataTable("select * from [" + table + "] where 1 = 0");
                ArrayList existing = new ArrayList();
                if (isUpdate)
                {
                    // Keys are read before any command runs, so rows this call inserts are never
                    // counted as existing.
                    existing = ExistingKeys(db, table, dt);
                    // Deletes are queued ahead of this page's inserts and updates, so the
                    // transaction deletes first and writes after.
                    DeleteRemovedRows(commands, db, page, pageRow, pageKeys, input, table, dt);
                }
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr.RowState == DataRowState.Deleted)
                        continue;
                    // A row missing from the table is inserted even on UPDATE, e.g. a detail row
                    // added on the edit page. A found row with no value besides af_row_id gets no
                    // command.
                    if (!isUpdate || !existing.Contains(dr["af_row_id"].ToString()))
                        commands.Add(InsertCommand(table, columns, dr, dbTable));
                    else if (HasValues(columns, dr))
                        commands.Add(UpdateCommand(table, columns, dr, dbTable));
                }
            }
            // This runs even when no command was built; a failure throws, and the catch sets
            // ErrorMessage.
            db.ExecuteCmdObjs(commands);
            return true;
        }
        catch (Exception ex)
        {
            strErrorMessage = ex.Message;
            LogWriter.WriteLog("Master.ProcessOperation " + operation + ": " + ex.Message);
            return false;
        }
    }

    // af_row_id values of the input that the table already holds
    private ArrayList ExistingKeys(HDDatabase db, string table, DataTable dt)
    {
        ArrayList keys = new ArrayList();
        // Empty input sends no query, since "in ()" is not valid SQL.
        string list = KeyList(dt, "af_row_id");
        if (list == "")
            return keys;
        foreach (DataRow dr in db.GetDataTable("select af_row_id from [" + table + "] where af_row_id in (" + list + ")").Rows)
            keys.Add(dr["af_row_id"].ToString());
        return keys;
    }

    // A detail page: delete the rows of the same master record(s) that the input no longer holds, and the rows
    // of master records that the update itself deletes (a page set's removed mode takes its fields with it)
    private void DeleteRemovedRows(ArrayList commands, HDDatabase db, DataTable page, DataRow pageRow, DataTable pageKeys, DataSet input, string table, DataTable dt)
    {
        // Without a PageKeys table no page has a master, so nothing is deleted.
        if (pageKeys == null)
            return;
        foreach (DataRow key in pageKeys.Select("page_id = '" + pageRow["af_row_id"].ToString().Replace("'", "''") + "'"))
        {
            string tieColumn = key["key_column"].ToString();
            string masterPage = key["master_page_id"].ToString();
            string masterColumn = key["master_column"].ToString();
            if (tieColumn == "" || masterColumn == "")
                continue;

            // the master records: the master page's input rows, else the ones the detail rows name
            string masters = "";
            // When the master page's rows are in this input, its keys are used, plus the master
            // records that this update itself deletes.
            if (input.Tables.Contains(masterPage) && input.Tables[masterPage].Columns.Contains(masterColumn))
            {
                masters = KeyList(input.Tables[masterPage], masterColumn);
                string dropped = RecordsOfMasters(db, page, pageKeys, input, masterPage, masterColumn);
                // The comma is added only when both parts are non-empty, e.g. 'a' and 'b','c' give
                // 'a','b','c'.
                masters += (masters == "" || dropped == "" ? "" : ",") + dropped;
            }
            else if (dt.Columns.Contains(tieColumn))
                masters = KeyList(dt, tieColumn);
            // With no master key known, nothing is deleted rather than every row of the table.
            if (masters == "")
                continue;

            // If no input row holds an af_row_id, the not in clause is left off and every row of
            // those masters is deleted.
            string kept = KeyList(dt, "af_row_id");
            commands.Add(new SqlCommand("delete from [" + table + "] where [" + tieColumn + "] in (" + masters + ")" +
                (kept == "" ? "" : " and af_row_id not in (" + kept + ")")));
        }
    }

    // A master page that is itself a detail page: its records (as the table holds them before this update)
    // under the master records of the input, so that the ones the update deletes are known
    private static string RecordsOfMasters(HDDatabase db, DataTable page, DataTable pageKeys, DataSet input, string masterPage, string masterColumn)
    {
        string list = "";
        // The master page is matched on page_id here, while PageKeys rows name a page by its
        // af_row_id.
        foreach (DataRow master in page.Select("page_id = '" + masterPage.Replace("'", "''") + "'"))
        {
            foreach (DataRow key in pageKeys.Select("page_id = '" + master["af_row_id"].ToString().Replace("'", "''") + "'"))
            {
                string upper = key["master_page_id"].ToString();
                if (key["key_column"].ToString() == "" || !input.Tables.Contains(upper) || !input.Tables[upper].Columns.Contains(key["master_column"].ToString()))
                    continue;
                string uppers = KeyList(input.Tables[upper], key["master_column"].ToString());
                if (uppers == "")
                    continue;
                // Read from the table as it stands before the transaction runs, so records this
                // update deletes are still found.
                string records = KeyList(db.GetDataTable("select [" + masterColumn + "] from [" + master["page_table_name"].ToString() + "] where [" + key["key_column"].ToString() + "] in (" + uppers + ")"), masterColumn);
                list += (list == "" || records == "" ? "" : ",") + records;
            }
        }
        return list;
    }

    // 'a','b',... of the distinct non-empty values of a column
    private static string KeyList(DataTable dt, string column)
    {
        ArrayList seen = new ArrayList();
        string list = "";
        foreach (DataRow dr in dt.Rows)
        {
            // A deleted row's values can't be read.
            if (dr.RowState == DataRowState.Deleted)
                continue;
            // e.g. the values a, b'c, a and "" give 'a','b''c'.
            string v = dr[column].ToString();
            if (v == "" || seen.Contains(v))
                continue;
            seen.Add(v);
            list += (list == "" ? "" : ",") + "'" + v.Replace("'", "''") + "'";
        }
        return list;
    }

    // Inserts the columns that hold a value (an empty one takes the column's default)
    private SqlCommand InsertCommand(string table, ArrayList columns, DataRow dr, DataTable dbTable)
    {
        SqlCommand cmd = new SqlCommand();
        string names = "";
        string values = "";
        for (int i = 0; i < columns.Count; i++)
        {
            string column = (string)columns[i];
            object value = ToDbValue(dr[column], column, dbTable);
            // A NULL is left out of the insert so the column takes its default.
            if (value == DBNull.Value)
                continue;
            names += (names == "" ? "" : ", ") + "[" + column + "]";
            // Parameter names follow the column index, so skipped columns leave gaps, e.g. @p0,
            // @p2.
            values += (values == "" ? "" : ", ") + "@p" + i;
            cmd.Parameters.AddWithValue("@p" + i, value);
        }
        cmd.CommandText = "insert into [" + table + "] (" + names + ") values (" + values + ")";
        return cmd;
    }

    // Whether the row holds a value to update
    private static bool HasValues(ArrayList columns, DataRow dr)
    {
        foreach (string column in columns)
        {
            // af_row_id doesn't count: it only names the record.
            if (column != "af_row_id" && dr[column] != DBNull.Value)
                return true;
        }
        return false;
    }

    // Sets the columns the input holds a value for (an unset column keeps what the record has)
    private SqlCommand UpdateCommand(string table, ArrayList columns, DataRow dr, DataTable dbTable)
    {
        SqlCommand cmd = new SqlCommand();
        string sets = "";
        for (int i = 0; i < columns.Count; i++)
        {
            string column = (string)columns[i];
            // Only DBNull input is left out. An empty string for a non-text column still reaches
            // the update, and ToDbValue turns it into NULL.
            if (column == "af_row_id" || dr[column] == DBNull.Value)
                continue;
            sets += (sets == "" ? "" : ", ") + "[" + column + "] = @p" + i;
            cmd.Parameters.AddWithValue("@p" + i, ToDbValue(dr[column], column, dbTable));
        }
        // The key always goes as a string parameter.
        cmd.Parameters.AddWithValue("@key", dr["af_row_id"].ToString());
        cmd.CommandText = "update [" + table + "] set " + sets + " where af_row_id = @key";
        return cmd;
    }

    /// <summary>
    /// An input value as the table's column wants it: flags 'True'/'False' as 1/0, numbers and dates parsed,
    /// an empty value of a non-text column as NULL. A value that doesn't convert goes as it is, for the
    /// database to judge.
    /// </summary>
    private static object ToDbValue(object value, string column, DataTable dbTable)
    {
        if (value == null || value == DBNull.Value)
            return DBNull.Value;
        if (!dbTable.Columns.Contains(column))
            return value;
        Type type = dbTable.Columns[column].DataType;
        // A text column takes any value as it is, so an empty string stays "" rather than NULL.
        if (type == typeof(string) || type == value.GetType())
            return value;
        string text = value.ToString().Trim();
        if (text == "")
            return DBNull.Value;
        if (type == typeof(bool))
        {
            // e.g. 'True', 'TRUE' and '1' all give true.
            string v = text.ToLower();
            if (v == "true" || v == "1")
                return true;
            if (v == "false" || v == "0")
                return false;
            return text;
        }
        try
        {
            // Dates parse in the server's current culture, so 03/04 reads differently under en-US
            // and en-GB. Numbers use the invariant culture, where '.' is the decimal point.
            if (type == typeof(DateTime))
                return DateTime.Parse(text, CultureInfo.CurrentCulture);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
            return text;
        }
        catch (OverflowException)
        {
            return text;
        }
    }
    #endregion

    #region EditOperation
    /// <summary>
    /// Loads the master page's record af_row_id = pageKey into the form's &lt;page_id&gt;_&lt;control_id&gt; controls;
    /// false with ErrorMessage when there is no such record.
    /// </summary>
    public bool EditOperation(DataSet pageInfo, HtmlForm form, string pageKey)
    {
        strErrorMessage = "";
        try
        {
            DataTable page = pageInfo.Tables["Page"];
            // the master page: the member marked is_master, else the first one
            DataRow pageRow = page.Rows.Count > 0 ? page.Rows[0] : null;
            foreach (DataRow dr in page.Rows)
            {
                // is_master may come as a bool ('True') or as a number ('1').
                string isMaster = dr["is_master"].ToString().ToLower();
                if (isMaster == "true" || isMaster == "1")
                {
                    pageRow = dr;
                    break;
                }
            }
            if (pageRow == null)
            {
                strErrorMessage = "The page set has no page.";
                return false;
            }
            string pageId = pageRow["page_id"].ToString();
            HDDatabase db = new HDDatabase();
            DataTable record = db.GetDataTable("select * from [" + pageRow["page_table_name"].ToString() + "] where af_row_id = '" + pageKey.Replace("'", "''") + "'");
            if (record.Rows.Count == 0)
            {
                strErrorMessage = "The record " + pageKey + " does not exist.";
                return false;
            }

            DynamicDisplayI ddi = new DynamicDisplayI();
            DataRow values = record.Rows[0];
            foreach (DataRow ctrl in pageInfo.Tables["PageCtrl"].Select("page_id = '" + pageRow["af_row_id"].ToString().Replace("'", "''") + "'"))
            {
                string column = ctrl["control_attrib_id"].ToString();
                // Controls for columns that the table lacks are left untouched.
                if (!record.Columns.Contains(column))
                    continue;
                // e.g. page p1 and control name give the id p1_name.
                Control c = ddi.FindControl(form.Controls, pageId + "_" + ctrl["control_id"].ToString());
                // A NULL shows as an empty value.
                SetControlValue(c, values[column] == DBNull.Value ? "" : values[column].ToString());
            }
            return true;
        }
        catch (Exception ex)
        {
            strErrorMessage = ex.Message;
            LogWriter.WriteLog("Master.EditOperation: " + ex.Message);
            return false;
        }
    }

    private static void SetControlValue(Control c, string value)
    {
        // A control that wasn't found (null) matches no branch and is skipped.
        if (c is TextBox)
            ((TextBox)c).Text = value;
        else if (c is CheckBox)
            ((CheckBox)c).Checked = value.ToLower() == "true" || value == "1";
        else if (c is ListControl)
        {
            ListControl list = (ListControl)c;
            // A value that none of the items holds leaves the selection as it was, since setting
            // it would throw.
            if (list.Items.FindByValue(value) != null)
                list.SelectedValue = value;
        }
        else if (c is HiddenField)
            ((HiddenField)c).Value = value;
        else if (c is HtmlInputControl)
            ((HtmlInputControl)c).Value = value;
    }
    #endregion
}
