<%@ Page Language="C#" %>
<%@ Register Assembly="GUI.Controls" Namespace="GUI.Controls" TagPrefix="x" %>
<html>
<body>
<form runat="server">
    <asp:ObjectDataSource ID="Source" runat="server" TypeName="Store" SelectMethod="Select" />
    <x:XGrid ID="Grid" runat="server" DataSourceID="Source" AutoGenerateColumns="false" AllowSorting="true"
        AllowPaging="true" PageSize="1" AscendingImageUrl="asc.gif" DescendingImageUrl="desc.gif">
        <Columns>
            <asp:BoundField DataField="Name" HeaderText="Name" SortExpression="Name" />
        </Columns>
    </x:XGrid>
</form>
</body>
</html>
