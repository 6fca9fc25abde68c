using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

/// <summary>
/// Helpers over the control tree of the dynamically built pages.
/// </summary>
public class DynamicDisplayI
{
    #region FindControl
    /// <summary>
    /// The first control, depth first, whose ID is the one given (compared without case, as ASP.NET's own
    /// FindControl does); null when there is none.
    /// </summary>
    public Control FindControl(ControlCollection controls, string id)
    {
        // Depth first: a match inside an earlier control wins over a later sibling.
        foreach (Control c in controls)
        {
            // A control without an ID is skipped, but its children are still searched.
            if (c.ID != null && String.Equals(c.ID, id, StringComparison.OrdinalIgnoreCase))
                return c;
            Control found = FindControl(c.Controls, id);
            if (found != null)
                return found;
        }
        return null;
    }
    #endregion

    #region disableControls
    /// <summary>View mode: every input control of the page disabled.</summary>
    public void disableControls(Page page)
    {
        disableControls(page.Controls);
    }

    private void disableControls(ControlCollection controls)
    {
        foreach (Control c in controls)
        {
            // Order matters: HtmlInputHidden is itself an HtmlInputControl, so it is matched
            // before the generic HTML branch and stays enabled. The WebControl test comes first so
            // the cast below always holds.
            if (c is WebControl && (c is TextBox || c is CheckBox || c is ListControl || c is IButtonControl || c is FileUpload))
            {
                ((WebControl)c).Enabled = false;
                // Mono renders a disabled select with the class aspNetDisabled only
                if (c is DropDownList || c is ListBox)
                    ((ListControl)c).Attributes["disabled"] = "disabled";
            }
            else if (c is HtmlInputHidden)
            {
                // hidden fields carry the page's state, they are no input
            }
            else if (c is HtmlInputControl || c is HtmlSelect || c is HtmlTextArea || c is HtmlButton)
                ((HtmlControl)c).Disabled = true;
            // Recurses into every control, disabled or not, so inputs inside panels and grids are
            // reached too.
            disableControls(c.Controls);
        }
    }
    #endregion
}
