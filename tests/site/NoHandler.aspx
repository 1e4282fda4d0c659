<%@ Page Language="C#" %>
<%@ Register Assembly="GUI.Controls" Namespace="GUI.Controls" TagPrefix="x" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // A grid with no RowInserting handler and no DataSourceID: its Insert has nowhere to go.
    protected void Page_Load(object sender, EventArgs e) {
        DataTable table = new DataTable();
        table.Columns.Add("Name");
        table.Rows.Add("Ann");
        Grid.DataSource = table;
        Grid.DataBind();
    }
</script>
<html>
<body>
<form runat="server">
    <x:XGrid ID="Grid" runat="server" AutoGenerateColumns="false" AllowInserting="true">
        <Columns>
            <asp:CommandField ShowInsertButton="true" />
            <asp:BoundField DataField="Name" HeaderText="Name" />
        </Columns>
    </x:XGrid>
</form>
</body>
</html>
