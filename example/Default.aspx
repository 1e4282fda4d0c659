<%@ Page Language="C#" %>
<%@ Register Assembly="GUI.Controls" Namespace="GUI.Controls" TagPrefix="x" %>
<%@ Import Namespace="System.Data" %>
<script runat="server">
    // The rows are kept in Session, so an inserted row stays for the next requests.
    DataTable Items {
        get {
            DataTable table = Session["Items"] as DataTable;
            if (table == null) {
                table = new DataTable();
                table.Columns.Add("Name");
                table.Columns.Add("Amount");
                table.Columns.Add("Note");
                for (int i = 1; i <= 25; i++)
                    table.Rows.Add("Item " + i.ToString("00"), (i * 1000 + 234) + ",5", i == 3 ? new string('x', 60) : "note " + i);
                Session["Items"] = table;
            }
            return table;
        }
    }

    // XGrid sorts and pages the DataTable in DataSource, so the grid gets it on every request.
    // Postbacks rebuild the rows from view state, so it is bound on the first request only.
    protected void Page_Load(object sender, EventArgs e) {
        Grid.DataSource = Items;
        if (!IsPostBack)
            Grid.DataBind();
    }

    protected void Grid_RowInserting(object sender, GUI.Controls.GridViewInsertEventArgs e) {
        DataRow row = Items.NewRow();
        foreach (DictionaryEntry value in e.NewValues)
            row[(string)value.Key] = value.Value;
        Items.Rows.Add(row);
        Grid.DataSource = Items;
        Grid.DataBind();
    }
</script>
<html>
<head><title>XGrid example</title></head>
<body>
<form runat="server">
    <x:XGrid ID="Grid" runat="server" AutoGenerateColumns="false" AllowPaging="true" AllowSorting="true"
        AllowInserting="true" AscendingImageUrl="asc.gif" DescendingImageUrl="desc.gif" OnRowInserting="Grid_RowInserting">
        <Columns>
            <asp:CommandField ShowInsertButton="true" />
            <asp:TemplateField HeaderText="Name" SortExpression="Name">
                <ItemTemplate><%# Eval("Name") %></ItemTemplate>
                <InsertItemTemplate>
                    <asp:TextBox ID="NameBox" runat="server" Text='<%# Bind("Name") %>' />
                    <asp:RequiredFieldValidator ID="NameRequired" runat="server" ControlToValidate="NameBox" Text="Name is required" />
                </InsertItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="Amount" HeaderText="Amount" SortExpression="Amount" />
            <asp:BoundField DataField="Note" HeaderText="Note" SortExpression="Note" />
        </Columns>
    </x:XGrid>
</form>
</body>
</html>
