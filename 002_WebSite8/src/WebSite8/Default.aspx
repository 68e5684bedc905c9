<%@ Page Language="C#" AutoEventWireup="true" Inherits="WebApplication1._Default" %>
<%@ Register Assembly="MyWebCtrls" Namespace="MyWebCtrls" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>ComboxTextBox</title>
</head>
<body>
    <form id="form1" runat="server">
        <cc1:ComboxTextBox ID="myCTB" runat="server" JQueryPath="/jquery/jquery.min.js"
            ComboxPluginPath="/stubs/jquery.combobox.js" CssPath="/stubs/jquery.combobox.css"
            SelectDatas="china|japan|usa|russia" ShowImage="true" DropdownImage="/stubs/dropdown.gif" />
        <asp:Button ID="btnClick" runat="server" Text="OK" />
        <asp:Label ID="lblTip" runat="server" />
    </form>
</body>
</html>
