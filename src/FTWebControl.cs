using System.Web.UI.WebControls;

namespace FTWebControl
{
    #region WEB CONTROLS
    public class FTWebLiteral : Literal
    {
    }

    public class FTWebLabel : Label
    {
    }

    // A link that posts back and raises Click.
    public class FTWebHyperLink : LinkButton
    {
    }
    #endregion
}
