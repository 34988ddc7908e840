<%@ Page Language="C#" AutoEventWireup="true" CodeFile="manage_paymenttype.aspx.cs" Inherits="Preferences_manage_paymenttype" %>
<!DOCTYPE html>
<html>
<head>
    <title>Payment Type</title>
    <script type="text/javascript">
        function DeleteConfirm(url) {
            if (confirm("Delete this payment type?")) window.location = url;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Button ID="btnaddpaymenttype" runat="server" Text="Add Payment Type" OnClick="btnaddpaymenttype_Click" />
        <span id="spCancanConfig" runat="server"><a href="cancan_payment_setting.aspx">Cancan Payment Setting</a></span>
        <div id="resultHTML" runat="server"></div>
    </form>
</body>
</html>
