/*
 * Lists the active payment types for the session language as an HTML table, and soft-deletes one
 * when the page is opened with an action and a paytypeid in the query string. Page_Load opens one
 * connection in objCon, which BindTable, DeletePayType and HasCancanPaymentSetting all reuse, and
 * Page_Unload closes it. On first load BindPayType turns BindTable's rows into markup for
 * resultHTML, any delete runs after that, and the spCancanConfig element is then shown only when
 * some pay type has EDCType 110.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

public partial class Preferences_manage_paymenttype : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{

    /// <summary>
    /// Replaced in Page_Load with the connection from objDB, which every query on this page then
    /// shares until Page_Unload closes it.
    /// </summary>
    MySqlConnection objCon = new MySqlConnection();
    POSMySQL.POSControl.CDBUtil objDB = new POSMySQL.POSControl.CDBUtil();

    protected void Page_Load(object sender, EventArgs e)
    {
        objCon = objDB.EstablishConnection();
        if (Session["LangID"] == null)
        {
            // Defaulting to 1 keeps the LangID filter in BindTable from being built with an empty
            // value.
            Session["LangID"] = 1;
        }
        if (!IsPostBack)
        {
              BindPayType(BindTable());
            // Any non-empty action value triggers the delete, because the value is never compared
            // with "delete". A missing paytypeid converts to 0.
            if (!string.IsNullOrEmpty(Request.QueryString["action"]))
            {
                 int id = Convert.ToInt32(Request.QueryString["paytypeid"]);
                 DeletePayType(id);
            }
            CheckVisibleLink();
        }
    }

    #region "Function/Method

    public DataTable BindTable()
    {
        // The inner join drops pay types whose group has no row for the session language. The
        // self-join finds the name of the pay type this one converts to, and is skipped when
        // ConvertPayTypeTo is 0. The EDC filter keeps rows with no matching EDC type (NULL) or
        // with one that is not deleted.
        string sql = "SELECT p.*, pg.PayTypeGroupName, p2.DisplayName as ConvertToDisplayName, et.EDCTypeName FROM paytype p " +
                    "INNER JOIN paytypegroup pg ON p.payTypeGroupID=pg.PayTypeGroupID AND pg.LangID=" +
                    Convert.ToString(Session["LangID"]) +
                    " " +
                    " LEFT OUTER JOIN PayType p2 ON p.ConvertPayTypeTo = p2.TypeID AND p.ConvertPayTypeTo <> 0 " + 
                    " LEFT OUTER JOIN EDC_TypeName et ON p.EDCType = et.EDCTypeID " + 
                    " WHERE p.Deleted=0 AND (et.Deleted = 0 OR et.Deleted IS NULL) " + 
                    " Order By p.TypeID;";

        return objDB.List(sql, objCon);
    }

    public void BindPayType(DataTable db)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        string strIsVat = "No";
        string strIsRequire = "No";
        string strIsOpenDrawer = "No";
        string strReceiptPayType = "No";
        string strDNPayType = "No";
        sb.Append("<table class=\"report\" border=\"1\">");
        sb.Append("<tr><th>ID</th><th>Code</th><th>Payment Name</th><th>Group Name</th><th>Display Name</th><th>% Revenue Discount</th><th>IsVAT</th><th>Require</th><th>Drawer</th><th>Stock Only</th><th>Convert To</th><th>Group Same Pay Type</th><th>No. Copy</th><th>Ordering</th><th>Apply To Shop(s)</th><th colspan=\"2\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;Action&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</th></tr>");
        if (db.Rows.Count > 0)
        {
            #region "Manage Pay Type with Loop"
            // If a row throws, for example on a DBNull flag, the rows already appended stay, one
            // error row is added and the remaining rows are not rendered.
            try
            {
                for (int i = 0; i < db.Rows.Count; i++)
                {
                    // The "-" is written into the DataTable itself, so the encoded Convert To cell
                    // shows a dash instead of an empty string.
                    if (db.Rows[i]["ConvertToDisplayName"] == DBNull.Value)
                    {
                        db.Rows[i]["ConvertToDisplayName"] = "-";
                    }

                    // Only the value 1 reads as Yes, so 0, 2 or any other number shows No.
                    strIsVat = Convert.ToInt32(db.Rows[i]["IsVAT"]) == 1 ? "Yes" : "No";

                    strIsRequire = Convert.ToInt32(db.Rows[i]["IsRequire"]) == 1 ? "Yes" : "No";

                    strIsOpenDrawer = Convert.ToInt32(db.Rows[i]["IsOpenDrawer"]) == 1 ? "Yes" : "No";

                    strReceiptPayType = Convert.ToInt32(db.Rows[i]["IsOtherReceipt"]) == 1 ? "Yes" : "No";

                    strDNPayType = Convert.ToInt32(db.Rows[i]["IsDisplayNameByOriginalPayType"]) == 1 ? "Yes" : "No";

                    // TypeIDs 1 and 2 get a dash instead of a delete link, so this list offers no
                    // way to remove them.
                    string deleteString = Convert.ToString(db.Rows[i]["TypeID"]) == "1" || Convert.ToString(db.Rows[i]["TypeID"]) == "2" ? "-" : "<a class=\"del\" onclick=\"DeleteConfirm('manage_paymenttype.aspx?action=delete&paytypeid=" + Convert.ToString(db.Rows[i]["TypeID"]) + "')\">delete</a>";

                    // The discount is formatted with two decimals and group separators, so under
                    // an en-US culture 1234.5 shows as "1,234.50 %".
                    sb.Append("<tr>" +
                                "<td style=\"text-align:center;\">" + Convert.ToString(db.Rows[i]["TypeID"]) + "</td>" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(db.Rows[i]["PayTypeCode"])) + "</td>" +
                                "<td style=\"width:170px;\">" + HttpUtility.HtmlEncode(Convert.ToString(db.Rows[i]["PayType"])) + "</td>" +
                                "<td>" + HttpUtility.HtmlEncode(Convert.ToString(db.Rows[i]["PayTypeGroupName"])) + "</td>" +
                                "<td style=\"width:250px;\">" + HttpUtility.HtmlEncode(Convert.ToString(db.Rows[i]["DisplayName"])) + "</td>" +
                                "<td style=\"text-align:right;\">" + Convert.ToDouble(db.Rows[i]["PrepaidDiscountPercent"]).ToString("#,##0.00") + " %</td>" +
                                "<td style=\"text-align:center;\">" + strIsVat + "</td>" +
                                "<td style=\"text-align:center;\">" + strIsRequire + "</td>" +
                                "<td style=\"text-align:center;\">" + strIsOpenDrawer + "</td>" +
                                "<td style=\"text-align:center;\">" + strReceiptPayType + "</td>" +
                                "<td style=\"text-align:center;\">" + HttpUtility.HtmlEncode(Convert.ToString(db.Rows[i]["ConvertToDisplayName"])) + "</td>" +
                                "<td style=\"text-align:center;\">" + strDNPayType + "</td>" +
                                "<td style=\"text-align:center;\">" + Convert.ToString(db.Rows[i]["NoPrintReceiptCopy"]) + "</td>" +
                                "<td style=\"text-align:center;\">" + Convert.ToString(db.Rows[i]["PayTypeOrdering"]) + "</td>" +
                                "<td style=\"text-align:center; width:150px;\"><a href=\"JavaScript: newWindow = window.open('ApplyPayTypeToShop.aspx?PayTypeID=" + Convert.ToString(db.Rows[i]["TypeID"]) + "', '', 'width=630,height=450,toolbar=0,location=0,directories=0,status=0,menuBar=0,scrollBars=0,resizable=0' ); newWindow.focus();\">Click To Apply</a></td>" +
                                "<td style=\"text-align:center; width:30px;\"><a href=\"edit_paymenttype.aspx?action=edit&keyid=" + Convert.ToString(db.Rows[i]["TypeID"]) + "\">edit</a></td>" +
                                "<td style=\"text-align:center; width:40px;\">" + deleteString + "</td>" +
                                "</tr>");
                }
            }
            catch (Exception ex)
            {
                sb.Append("<tr><td colspan=\"17\">" + ex.ToString() + "</td></tr>");
            }
            #endregion
        }
        else
        {
            sb.Append("<tr><td colspan=\"17\" align=\"center\">-</td></tr>");
        }

        sb.Append("</table>");

        resultHTML.InnerHtml = sb.ToString();
    }

    public void DeletePayType(int id)
    {
        try
        {
            // Setting Deleted to 1 keeps the row in the table, and BindTable's Deleted=0 filter
            // then hides it.
            string sql = "UPDATE paytype SET Deleted=1 WHERE TypeID=" + id + ";";
            objDB.sqlExecute(sql, objCon);
            // The redirect target has no query string, so reloading the page after a delete does
            // not repeat it.
            Response.Redirect("manage_paymenttype.aspx");
        }
        catch (Exception)
        {
            // A failed update adds nothing to the response and leaves the earlier rendered table
            // as it is.
            Response.Write("");
        }
    }

    #endregion

    protected void Page_Unload(object sender, EventArgs e)
    {
        objCon.Close();
    }


    protected void btnaddpaymenttype_Click(object sender, EventArgs e)
    {
        Response.Redirect("edit_paymenttype.aspx?action=add");
    }

    public void CheckVisibleLink()
    {
        // The link is shown or hidden on the first load only, and ASP.NET keeps that state across
        // postbacks.
        spCancanConfig.Visible = HasCancanPaymentSetting();
    }

    public bool HasCancanPaymentSetting()
    {
        // There is no Deleted filter here, so a soft-deleted pay type with EDCType 110 still makes
        // the link visible.
        DataTable dt = objDB.List("SELECT * From PayType Where EDCType = 110", objCon);

        if (dt.Rows.Count == 0)
        {
            return false;
        }
        else {
            return true;
        }
    }
}
