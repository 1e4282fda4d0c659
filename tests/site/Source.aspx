<%@ Page Language="C#" %>
<%@ Register Assembly="GUI.Controls" Namespace="GUI.Controls" TagPrefix="x" %>
<script runat="server">
    protected void Grid_RowInserted(object sender, GUI.Controls.GridViewInsertedEventArgs e) {
        Message.Text = e.Exception == null ? "Inserted " + e.NewValues["Name"] : "Insert failed: " + e.Exception.GetBaseException().Message;
        e.ExceptionHandled = true;
    }
</script>
<html>
<body>
<form runat="server">
    <asp:Label ID="Message" runat="server" EnableViewState="false" />
    <asp:ObjectDataSource ID="Source" runat="server" TypeName="Store" SelectMethod="Select" InsertMethod="Insert" />
    <x:XGrid ID="Grid" runat="server" DataSourceID="Source" AutoGenerateColumns="false" AllowInserting="true"
        OnRowInserted="Grid_RowInserted">
        <Columns>
            <asp:CommandField ShowInsertButton="true" ShowEditButton="true" />
            <asp:TemplateField HeaderText="Name">
                <ItemTemplate><%# Eval("Name") %></ItemTemplate>
                <InsertItemTemplate><asp:TextBox ID="NameBox" runat="server" Text='<%# Bind("Name") %>' /></InsertItemTemplate>
            </asp:TemplateField>
        </Columns>
    </x:XGrid>
</form>
</body>
</html>
