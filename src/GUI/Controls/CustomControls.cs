/*
 * XGrid extends GridView with an insert row above the data rows on the first page, a pager of
 * first, previous, next and last links, a "Showing records" summary, header sort images and
 * per-cell formatting of bound data. Sort expression, sort direction and the insert flags live in
 * ViewState, while a per-grid page size lives in session state keyed by the control ID. An
 * "Insert" command validates the page, extracts values from the insert row and raises
 * RowInserting. A grid bound through DataSourceID then inserts through its data source view, whose
 * callback raises RowInserted. Sorting and paging either let the data source sort or wrap a
 * DataTable in a sorted DataView and rebind.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

namespace GUI.Controls {
    [DefaultProperty("Text"),
     ToolboxData("<{0}:XGrid runat=server></{0}:XGrid>")]
    public class XGrid : GridView {
        #region Variables

         /// <summary>
         /// Total item count from the PagedDataSource, captured in InitializePager; DataSourceCount
         /// returns it only while paging is on and rows exist.
         /// </summary>
         private int _dataSourceCount;
         /// <summary>
         /// Row for entering a new record, built in CreateChildControls and null until then;
         /// InitializeRow compares rows to it by reference to choose which buttons stay visible.
         /// </summary>
         private GridViewRow _insertRow;
         /// <summary>
         /// Header built by CreateChildControls only when the base call produced no child controls;
         /// otherwise it is set to null so HeaderRow falls back to the base header.
         /// </summary>
         private GridViewRow _myHeaderRow;
         /// <summary>
         /// Backing delegates for RowInserting and RowInserted; the event accessors below add and
         /// remove handlers here.
         /// </summary>
         private EventHandler<GridViewInsertEventArgs> RowInsertingHandler;
         private EventHandler<GridViewInsertedEventArgs> RowInsertedHandler;
         /// <summary>
         /// Values extracted from the insert row when an Insert command runs, kept so
         /// HandleInsertCallback hands the same dictionary to RowInserted.
         /// </summary>
         private IOrderedDictionary _insertValues;
        
        #endregion

        #region Constructors

         public XGrid() {}

        #endregion

        #region Properties

         /// <summary>
         /// Stored under "GvPageSize" plus the control ID, so each grid has its own entry that
         /// persists across requests of a session; a missing entry reads as 3.
         /// </summary>
         private int GvPageSize {
             get {
                 if (HttpContext.Current.Session["GvPageSize" + this.ID] == null) {
                     Utils.Debugger.WriteIf("GvPageSize is null ");
                     return 3;
                 }
                 else {
                     Utils.Debugger.WriteIf("GvPageSize is  " + System.Convert.ToString(HttpContext.Current.Session["GvPageSize" + this.ID] ));
                     return Convert.ToInt32(HttpContext.Current.Session["GvPageSize" + this.ID]);
                 }
             }
             set {
                 try {
                     HttpContext.Current.Session["GvPageSize" + this.ID] = value;
                     // Values at or above the row count, or negative, are replaced by the count
                     // and the page index goes back to 0; with 25 rows, 10 is kept while 40 or -1
                     // store 25.
                     if (value >= this.DataSourceCount || value < 0) {
                         HttpContext.Current.Session["GvPageSize" + this.ID] = this.DataSourceCount;
                         Utils.Debugger.WriteIf("The DataSourceCount is " + System.Convert.ToString(DataSourceCount));
                         this.PageIndex = 0;
                     }
                     else {
                         HttpContext.Current.Session["GvPageSize" + this.ID] = value;
                     }
                 }
                 catch (FormatException) {
                     HttpContext.Current.Session["GvPageSize" + this.ID] = 13;
                 }
             }
         }

         /// <summary>
         /// Each call flips the stored direction between ASC and DESC and returns the new value, so
         /// it must be called once per user sort; any other stored value is returned unchanged.
         /// </summary>
         private string GetSortDirection() {
             switch (this.GridViewSortDirection) {
                 case "ASC":
                     this.GridViewSortDirection = "DESC";
                     break;

                 case "DESC":
                     this.GridViewSortDirection = "ASC";
                     break;
             }
             return this.GridViewSortDirection;
         }

         private string GridViewSortDirection {
             // A missing entry reads as DESC. The first call to GetSortDirection therefore yields
             // ASC.
             get { return ViewState["SortDirection"] as string ?? "DESC"; }
             set { ViewState["SortDirection"] = value; }
         }

         /// <summary>
         /// Empty until a sort is chosen; SortDataTable and InitializeRow skip sorting and sort
         /// images while it is empty.
         /// </summary>
         private string GridViewSortExpression {
             get { return ViewState["SortExpression"] as string ?? string.Empty; }
             set { ViewState["SortExpression"] = value; }
         }

         /// <summary>
         /// get the custom DataSourceCount of the type int
         /// </summary>        
         [Browsable(false)]
         public int DataSourceCount {
             // No rows gives 0. With paging on, Rows holds only the current page, so the total
             // from the last InitializePager call is used; without paging the visible rows are the
             // total.
             get { return Rows.Count == 0 ? 0 : AllowPaging ? _dataSourceCount : Rows.Count; }
         }
        
         [DefaultValue(true),
         Category("Appearance"),
         Description("Whether the results summary should be shown.")]
         public bool ShowResultSummary {
             // A missing entry reads as true, as the designer attribute says.
             get {
                 if (ViewState["ShowResultSummary"] == null)
                 return true; 
                 return (bool)ViewState["ShowResultSummary"];
             }
             set { ViewState["ShowResultSummary"] = value; }
         }
        
         [Category("Behavior"),
         DefaultValue(false),
         Description("Whether the GridView will allow rows to be inserted.")]
         public bool AllowInserting {
             get {
                 if (ViewState["AllowInserting"] == null)
                 return false;
                 return (bool)(ViewState["AllowInserting"]);
             }
             set {
                 // Changing the flag forces a rebind so the insert row is added or dropped on the
                 // next build.
                 if (AllowInserting != value)
                 RequiresDataBinding = true;
                 ViewState["AllowInserting"] = value;
             }
         }
        
         [Description("Whether the insert row is active."),
         Category("Appearance"),
         DefaultValue(true)]
         public bool InsertRowActive {
             get {
                 if (ViewState["InsertRowActive"] == null)
                     return true;
                 return (bool)(ViewState["InsertRowActive"]);
             }
             set {
                 // A rebind is needed so the insert row is recreated in the other row state.
                 if (InsertRowActive != value)
                     RequiresDataBinding = true;
                 ViewState["InsertRowActive"] = value;
             }
         }
        
         [Browsable(false)]
         public GridViewRow InsertRow {
             get { return _insertRow; }
         }
        
         [Browsable(false)]
         public override GridViewRow HeaderRow {
             // Prefers the header built for a grid without data rows; CreateSummaryRow and the
             // insert-row placement rely on this to find a header in that case.
             get { return _myHeaderRow ?? base.HeaderRow; }
         }
        
         [Description("Image that is displayed when SortDirection is ascending."),
         Category("Appearance")]
         public string AscendingImageUrl {
             // InitializeRow adds a sort image only when this is set, and uses DescendingImageUrl
             // for any direction other than ASC.
             get { return ViewState["AscendingImageUrl"] as string; }
             set { ViewState["AscendingImageUrl"] = value; }
         }
        
         [Category("Appearance"),
         Description("Image that is displayed when SortDirection is descending.")]
         public string DescendingImageUrl {
             get { return ViewState["DescendingImageUrl"] as string; }
             set { ViewState["DescendingImageUrl"] = value; }
         }
                
         [Bindable(true),
         Category("Appearance"),
         DefaultValue(""),
         Localizable(true)]
         public string Text {
             get {
                 String s = (String)ViewState["Text"];
                 // Without a stored value the text is the control ID in brackets, e.g. "[grid1]"
                 // for ID grid1.
                 return ((s == null) ? ("[" + this.ID + "]") : s);
             }
           
             set {
                 ViewState["Text"] = value;
             }
         }

         [Bindable(true),
         Category("Appearance"),
         DefaultValue(""),
         Localizable(true)]
         public string FirstRowColor {
             get {
                 return (string)ViewState["FirstRowColor"];
             }
             set {
                 ViewState["FirstRowColor"] = value;
             }
         }

         #endregion

         #region Events

         [Description("Fires before a row is inserted."),
         Category("Action")]
         public event EventHandler<GridViewInsertEventArgs> RowInserting {
             // Synchronized accessors lock on the instance while handlers are combined or removed.
             [MethodImpl(MethodImplOptions.Synchronized)]
             add { RowInsertingHandler += value; }
             [MethodImpl(MethodImplOptions.Synchronized)]
             remove { RowInsertingHandler -= value; }
         }

         [Description("Fires after a row has been inserted."),
         Category("Action")]
         public event EventHandler<GridViewInsertedEventArgs> RowInserted {
             [MethodImpl(MethodImplOptions.Synchronized)]
             add { RowInsertedHandler += value; }
             [MethodImpl(MethodImplOptions.Synchronized)]
             remove { RowInsertedHandler -= value; }
         }

        #endregion

         #region Methods

         /// <summary>
         /// With no handler and no DataSourceID binding nothing would perform an uncancelled
         /// insert, so an HttpException is thrown; with DataSourceID the data source inserts
         /// afterwards in OnRowCommand.
         /// </summary>
         protected virtual void OnRowInserting(GridViewInsertEventArgs e) {
             if (RowInsertingHandler != null) {
                 RowInsertingHandler(this, e);
             }
             else if (!IsBoundUsingDataSourceID && !e.Cancel) {
                 throw new HttpException(
                     string.Format("The GridView '{0}' fired event RowInserting which wasn't handled.", ID));
             }
         }

         /// <summary>
         /// Raised from HandleInsertCallback once the data source finishes; having no handler is
         /// allowed here.
         /// </summary>
         protected virtual void OnRowInserted(GridViewInsertedEventArgs e) {
             if (RowInsertedHandler != null) {
                 RowInsertedHandler(this, e);
             }
         }

         protected override void OnSorting(GridViewSortEventArgs e) {
             Utils.Debugger.WriteIf("OnSorting START");
             // Stored before any rebind so InitializeRow can put the sort image on the matching
             // header cell.
             GridViewSortExpression = e.SortExpression;
             Utils.Debugger.WriteIf("From OnSorting");
             
             // A grid bound through DataSourceID is sorted by its data source, in the direction
             // GetSortDirection gives. Otherwise SortDataTable only sorts a DataTable source, and
             // any other source becomes an empty DataView.
             if (IsBoundUsingDataSourceID) {
                 // The direction flips on every sort event, also when the sort moves to another
                 // column.
                 e.SortDirection = GetSortDirection() == "ASC" ? SortDirection.Ascending : SortDirection.Descending;
             }
             else {
                 // SortDataTable with false flips the direction through GetSortDirection, and the
                 // sorted view is bound at once.
                 DataSource = this.SortDataTable(DataSource as DataTable, false);
                 DataBind();
             }
         }




         protected override void OnDataBinding(EventArgs e) {
             Utils.Debugger.WriteIf("OnDataBionding start ");
             Utils.Debugger.WriteIf("From OnDataBinding");
             base.OnDataBinding(e);
         }
 
        /// <summary>
        /// Rather important and overriden method.
        /// Initializes the Pager row
        /// </summary>
        protected override void InitializePager(GridViewRow row,
                                                int columnSpan,
                                                PagedDataSource pagedDataSource) {
            Utils.Debugger.WriteIf("Initialize Pager START");
           // PagedDataSource is only available here, so the total count is captured for
           // DataSourceCount and the summary text.
           _dataSourceCount = pagedDataSource.DataSourceCount;

           // One cell spans every column; CreateBottomSummary later adds its summary div to cell 0
           // of the pager rows.
           TableCell pagerCell = new TableCell();
           pagerCell.ColumnSpan = columnSpan;
           pagerCell.Controls.Clear();

           HtmlGenericControl controlContainer = new HtmlGenericControl("div");
           controlContainer.Style.Add(HtmlTextWriterStyle.FontSize, "medium"); 
           controlContainer.Style.Add("float", "right");

           // Every link uses CommandName "Page" with argument First, Prev, Next or Last, which
           // GridView turns into a page change handled by OnPageIndexChanging.
           LinkButton lnkFirst = new LinkButton();
           lnkFirst.ID = "lnkFirst";
            
           lnkFirst.ToolTip = "First page";
           lnkFirst.CausesValidation = false;
           lnkFirst.Text = "first";
           lnkFirst.CommandName = "Page";
           lnkFirst.CommandArgument = "First";
           // With PageCount 4, page 0 disables first and previous, page 3 disables next and last,
           // and pages 1 and 2 enable all four.
           lnkFirst.Enabled = !(this.PageIndex == 0);
           controlContainer.Controls.Add(lnkFirst);
           controlContainer.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

           LinkButton lnkPrevious = new LinkButton();
           lnkPrevious.ID = "lnkPrevious";
            
           lnkPrevious.ToolTip = "Previous page";
           lnkPrevious.CausesValidation = false;
           lnkPrevious.Text = "<<";
           lnkPrevious.CommandName = "Page";
           lnkPrevious.CommandArgument = "Prev";
           lnkPrevious.Enabled = lnkFirst.Enabled;
           controlContainer.Controls.Add(lnkPrevious);
           controlContainer.Controls.Add(new LiteralControl("&nbsp;"));

           LinkButton lnkNext = new LinkButton();
           lnkNext.ID = "lnkNext";
            
           lnkNext.ToolTip = "Next page";
           lnkNext.CausesValidation = false;
           lnkNext.Text = ">>";
           lnkNext.CommandName = "Page";
           lnkNext.CommandArgument = "Next";
           lnkNext.Enabled = (this.PageIndex < (this.PageCount - 1));
           controlContainer.Controls.Add(lnkNext);
           controlContainer.Controls.Add(new LiteralControl("&nbsp;&nbsp;"));

           LinkButton lnkLast = new LinkButton();
           lnkLast.ID = "lnkLast";
             
           lnkLast.ToolTip = "Last page";
           lnkLast.CausesValidation = false;
           lnkLast.Text = "last";
           lnkLast.CommandName = "Page";
           lnkLast.CommandArgument = "Last";
           lnkLast.Enabled = lnkNext.Enabled;
           controlContainer.Controls.Add(lnkLast);            

           pagerCell.Controls.Add(controlContainer);
           row.Cells.Add(pagerCell);
        }

        protected override void OnInit(EventArgs e) {
            
            base.OnInit(e);
            Utils.Debugger.WriteIf("XGrid.cs OnInit START");        
            // No rows exist yet during OnInit, so DataSourceCount is 0, the setter stores 0 and
            // PageIndex is reset to 0.
            GvPageSize = 10;

        }

        protected override void LoadControlState(object savedState) {
            base.LoadControlState(savedState);
        }
        
        /// <summary>
        /// Creates the bottom summary pager if ShowResultSummary is true
        /// </summary>
        private void CreateBottomSummary() {
            Utils.Debugger.WriteIf("XGrid.cs CreateBottomSummary START");
            // Without pages there is nothing to summarize and no rows are added.
            if (ShowResultSummary && PageCount != 0) {
                Utils.Debugger.WriteIf(" after if ");
                // With PageIndex 2, PageSize 10, 7 rows shown and 27 records, the text reads from
                // 21 to 27 out of 27.
                int rowIndex = this.PageIndex * this.PageSize;
                
                Utils.Debugger.WriteIf("From CreateBottomSummary");
                HtmlGenericControl divTop = new HtmlGenericControl("div");                
                divTop.Style.Add("float", "left");
                divTop.InnerHtml = string.Format("Showing records <strong> from </strong>{0} <strong> to </strong> {1} out of {2}   ",
                    rowIndex + 1, rowIndex + Rows.Count, DataSourceCount);

                HtmlGenericControl divBottom = new HtmlGenericControl("div");
                divBottom.Style.Add("float", "left");
                // A second div with the same HTML is needed because a control can have only one
                // parent.
                divBottom.InnerHtml = divTop.InnerHtml;
                // With one page the summary gets its own full-width rows, inserted first and
                // appended last in the grid's table (Controls[0]); otherwise it joins cell 0 of
                // each pager row that exists.
                if (PageCount == 1) {
                    this.Controls[0].Controls.AddAt(0, CreateSummaryRow(divTop));
                    this.Controls[0].Controls.Add(CreateSummaryRow(divBottom));
                }
                else {
                    if (TopPagerRow != null)
                    TopPagerRow.Cells[0].Controls.Add(divTop);
                    if (BottomPagerRow != null)
                    BottomPagerRow.Cells[0].Controls.Add(divBottom);
                }
            }
        }

        /// <summary>
        /// A very important overriden method.
        /// Through this method among other things we create the 
        /// insert row for our custom gridview
        /// It also makes sure that on a call for DataBind the
        /// header and insert rows are not overwritten
        /// </summary>
        protected override int CreateChildControls(System.Collections.IEnumerable dataSource, bool dataBinding) {
            // The base builds its table and rows first; the header and insert row are then added
            // into that table.
            int ret = base.CreateChildControls(dataSource, dataBinding);
          
            if (DisplayInsertRow) {
                // Fields are built without a data source so the insert row has the same columns as
                // data rows.
                ICollection columns = CreateColumns(null, false);
                DataControlField[] fields = new DataControlField[columns.Count];
                columns.CopyTo(fields, 0);

                // No child controls after the base call means no table was built, so one is
                // created with its own header to give the insert row a place.
                if (Controls.Count == 0) {
                    Table table = new Table();
                    if (ShowHeader) {
                        _myHeaderRow = CreateRow(-1, -1, DataControlRowType.Header, DataControlRowState.Normal);
                        InitializeRow(_myHeaderRow, fields);
                        GridViewRowEventArgs e = new GridViewRowEventArgs(_myHeaderRow);
                        OnRowCreated(e);
                        table.Rows.Add(_myHeaderRow);
                        if (dataBinding)
                            OnRowDataBound(e);
                    }
                    Controls.Add(table);
                }
                else {
                    // The base built a table with its own header, so HeaderRow falls back to
                    // base.HeaderRow.
                    _myHeaderRow = null;
                }

                // Insert state shows editable fields; Normal state leaves only the Insert and New
                // buttons visible, as InitializeRow decides.
                _insertRow = CreateRow(-1, -1, DataControlRowType.DataRow, InsertRowActive ? DataControlRowState.Insert : DataControlRowState.Normal);
                _insertRow.ControlStyle.MergeWith(AlternatingRowStyle);
                InitializeRow(_insertRow, fields);

                GridViewRowEventArgs args = new GridViewRowEventArgs(_insertRow);
                OnRowCreated(args);
                // Placed right after the header; when the header is not in the table, IndexOf
                // gives -1 and the row goes first.
                this.Controls[0].Controls.AddAt(Controls[0].Controls.IndexOf(HeaderRow) + 1, _insertRow);
                if (dataBinding)
                    OnRowDataBound(args);
                
            }
            // Runs on every build, with or without an insert row, after the table is complete.
            CreateBottomSummary();
            return ret;
        }
        
        /// <summary>
        /// Creates sort images and hides the insert row
        /// </summary>
        protected override void InitializeRow(GridViewRow row, DataControlField[] fields) {
            base.InitializeRow(row, fields);
            // The image goes only to the first header cell whose field sort expression equals the
            // stored one.
            if (row.RowType == DataControlRowType.Header && AscendingImageUrl != null) {
                for (int i = 0; i < fields.Length;i++) {
                    if(GridViewSortExpression.Length > 0 && fields[i].SortExpression == GridViewSortExpression) {
                        Image img = new Image();
                        img.ImageUrl = (GridViewSortDirection == "ASC") ? AscendingImageUrl : DescendingImageUrl;
                        img.Style.Add(HtmlTextWriterStyle.VerticalAlign, "TextTop");
                        row.Cells[i].Controls.Add(img);
                        break;
                    }
                }
            }
            // In the insert row in Normal state every control except Insert and New buttons is
            // hidden; in Insert state only Cancel buttons are hidden; in any other row New buttons
            // are hidden.
            foreach (TableCell cell in row.Cells) {
                foreach (Control ctl in cell.Controls) {
                    IButtonControl button = ctl as IButtonControl;
                    if (row == _insertRow) {
                        if (row.RowState == DataControlRowState.Normal){
                            ctl.Visible = false;
                            if (button != null && (button.CommandName == "Insert" || button.CommandName == "New")) {
                                ctl.Visible = true;
                            }
                        }
                        else {
                            if (button != null && button.CommandName == "Cancel") {
                                ctl.Visible = false;
                            }
                        }
                    }
                    else {
                        if (button != null && button.CommandName == "New") {
                            ctl.Visible = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Callback for DataSourceView.Insert; returning false with an unhandled exception lets the
        /// data source rethrow it, otherwise the grid rebinds to show the new record.
        /// </summary>
        private bool HandleInsertCallback(int affectedRows, Exception ex) {
            GridViewInsertedEventArgs e = new GridViewInsertedEventArgs(_insertValues, ex);
            OnRowInserted(e);
            if (ex != null && !e.ExceptionHandled) {
                return false;
            }
            RequiresDataBinding = true;
            return true;
        }

        protected override void OnRowCommand(GridViewCommandEventArgs e) {
            base.OnRowCommand(e);
            // New opens the insert row and leaves edit mode, and Edit closes the insert row, so at
            // most one of the two is active.
            if (e.CommandName == "New") {
                InsertRowActive = true;
                EditIndex = -1;
                RequiresDataBinding = true;
            }
            else if (e.CommandName == "Edit") {
                InsertRowActive = false;
            }
            else if (e.CommandName == "Insert") {

                // A command source that is not a button, or does not cause validation, counts as
                // valid.
                bool causesValidation = true;
                IButtonControl ctl = e.CommandSource as IButtonControl;
                if (ctl != null) {
                    if (ctl.CausesValidation) {
                        Page.Validate(ctl.ValidationGroup);
                        causesValidation = Page.IsValid;
                    }
                }
                if (causesValidation) {
                    _insertValues = new OrderedDictionary();
                    // Read-only fields are included and key fields left out of the extracted
                    // values.
                    ExtractRowValues(_insertValues, _insertRow, true, false);
                    GridViewInsertEventArgs ee = new GridViewInsertEventArgs(_insertRow, _insertValues);
                    OnRowInserting(ee);
                    // Only DataSourceID-bound grids insert here; other grids depend on a
                    // RowInserting handler to store the values.
                    if (!ee.Cancel && IsBoundUsingDataSourceID) {
                        DataSourceView view = GetData();
                        view.Insert(_insertValues, new DataSourceViewOperationCallback(HandleInsertCallback));
                    }
                }
            }
        }

        /// <summary>
        /// Sorts the data after a paging request has been issued, the dataview is then stored in 
        /// DataSource and DataBind() is called
        /// </summary>
        protected override void OnPageIndexChanging(GridViewPageEventArgs e) {
            // The current sort direction is reapplied without flipping it, so changing page keeps
            // the order the user chose. A grid bound through DataSourceID keeps its data source.
            if (!IsBoundUsingDataSourceID)
                DataSource = this.SortDataTable(DataSource as DataTable, true);
            // Set after the sort so the rebind below shows the requested page of the sorted view.
            PageIndex = e.NewPageIndex;
            Utils.Debugger.WriteIf("From OnPageIndexChanging");
            DataBind();
        }

        protected override void DataBind(bool raiseOnDataBinding) {
            base.DataBind(raiseOnDataBinding);
        }

        protected override void RenderContents(HtmlTextWriter writer) {
            base.RenderContents(writer);
        }

        /// <summary>
        /// Creates a summary row in order to show the users
        /// how many entities are actually stored in the Database,
        /// or returned in the query
        /// </summary>
        private GridViewRow CreateSummaryRow(Control summaryControl) {
            // A full-width row spanning the header's cell count, so HeaderRow must be non-null
            // when this is called.
            GridViewRow row = new GridViewRow(0, 0, DataControlRowType.EmptyDataRow, DataControlRowState.Normal);
            TableCell cell = new TableCell();
            cell.ColumnSpan = HeaderRow.Cells.Count;            
            row.Cells.Add(cell);
            cell.Controls.Add(summaryControl);
            return row;
        }

        protected override void OnRowCreated(GridViewRowEventArgs e) {
            base.OnRowCreated(e);
        }
        
        protected override void OnRowDataBound(GridViewRowEventArgs e) {
            base.OnRowDataBound(e);
            
            // Data rows get a fixed-width first cell with a right border and gray background;
            // other cells are shaded on odd indexes, text over 50 characters moves into a link
            // title shown on hover, and numeric text is reformatted and right aligned.
            if (e.Row.RowType == DataControlRowType.DataRow) {
                if (e.Row.RowIndex == 0) {
                    //Header / First element
                    TableCell cell = e.Row.Cells[0];
                    cell.Width = new Unit("120px");
                    cell.Style["border-right"] = "3px solid #666666";
                    cell.BackColor = System.Drawing.Color.LightGray;

                    //Other cells
                    for (int index = 1; index < e.Row.Cells.Count; index++) {
                        cell = e.Row.Cells[index];
                        cell.HorizontalAlign = HorizontalAlign.Left;
                        cell.Width = new Unit("120px");
                        // Cells 1, 3, 5 and so on are shaded.
                        if ((index % 2) == 1)
                        cell.BackColor = System.Drawing.ColorTranslator.FromHtml("#EFEFEF");
                        
                        
                        if (cell.Text.Length > 50) {
                            string anchorMessage = cell.Text;
                            cell.Controls.Clear();
                            cell.Text = "<a href=\"#\" title=\"" + anchorMessage + "\">long text hold you mouse over to read</a>";
                        }
                        else {                            
                            string originalValue = cell.Text;
                            // FormatDecimalNum turns "1234,5" into "1 234.500"; only on success is
                            // the cell right aligned and given the new text.
                            if (Utils.Str.Formatter.FormatDecimalNum(ref originalValue)) {
                                cell.HorizontalAlign = HorizontalAlign.Right;
                                cell.Text = originalValue;
                            }
                            else {
                                cell.HorizontalAlign = HorizontalAlign.Left;
                            }
                        }
                    }
                }
                else {
                    TableCell cell = e.Row.Cells[0];
                    cell.Width = new Unit("120px");
                    cell.Style["border-right"] = "3px solid #666666";
                    cell.BackColor = System.Drawing.Color.LightGray;

                   
                    //Other cells
                    for (int index = 1; index < e.Row.Cells.Count; index++) {
                        cell = e.Row.Cells[index];
                        cell.HorizontalAlign = HorizontalAlign.Left;
                        cell.Width = new Unit("120px");
                        if ((index % 2) == 1)
                            cell.BackColor = System.Drawing.ColorTranslator.FromHtml("#EFEFEF");

                        string originalValue = cell.Text;
                        if (cell.Text.Length > 50) {
                            string anchorMessage = cell.Text;
                            cell.Controls.Clear();
                            cell.Text = "<a href=\"#\" title=\"" + anchorMessage + "\">long text hold you mouse over to read</a>";
                        }
                        else {
                            if (Utils.Str.Formatter.FormatDecimalNum(ref originalValue)) {
                                cell.HorizontalAlign = HorizontalAlign.Right;
                                cell.Text = originalValue;
                            }
                            else {
                                cell.HorizontalAlign = HorizontalAlign.Left;
                            }
                        }
                    }
                }
            }
            else if (e.Row.RowType == DataControlRowType.Header) {
                // Header cells get a bottom border, gray background and blue text.
                foreach (TableCell cell in e.Row.Cells) {
                    cell.Style["border-bottom"] = "3px solid #666666";
                    cell.BackColor = System.Drawing.Color.LightGray;
                    cell.ForeColor = System.Drawing.Color.Blue;
                }
            }
        }

        /// <summary>
        /// Helper property
        /// </summary>
        private bool DisplayInsertRow {
            // The insert row appears only on the first page while inserting is allowed.
            get { return AllowInserting && PageIndex == 0; }
        }



        /// <summary>
        /// The second slot of the pair is null; LoadViewState reads only First, so both must keep
        /// the Pair shape.
        /// </summary>
        protected override object SaveViewState() {
            return new Pair(base.SaveViewState(),
                            null);
        }

        protected override void LoadViewState(object savedState) {
            base.LoadViewState(((Pair)savedState).First);
            // Rebuilds the child controls, insert row included, right after state is restored, so
            // posted commands from those rows can be routed. OnInit has already created them
            // empty (GvPageSize reads Rows), so they are marked as not created first.
            ChildControlsCreated = false;
            this.EnsureChildControls();
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();           

        }

        private Control FindControlRecursively(Control root, string id) {
            try {
                if (root.ID == id) {
                    return root;
                }
                foreach (Control ctl in root.Controls) {
                    Control foundCtl = FindControlRecursively(ctl, id);
                    if (foundCtl != null) {
                        return foundCtl;
                    }
                }
            }
            catch (Exception ex) {
                Utils.Debugger.WriteIf("The following Exception occured : \n" + ex.Message);
                return null;                
            }
            return null;
        }

        /// <summary>
        /// The sort string is expression then direction, e.g. "Name ASC"; a page change reuses the
        /// stored direction, while a sort request flips it through GetSortDirection.
        /// </summary>
        protected DataView SortDataTable(DataTable dataTable, bool isPageIndexChanging) {

            if (dataTable != null) {
                DataView dataView = new DataView(dataTable);
                if (GridViewSortExpression != string.Empty) {

                    if (isPageIndexChanging) {
                        dataView.Sort = string.Format("{0} {1}", GridViewSortExpression, GridViewSortDirection);
                    }
                    else {
                        dataView.Sort = string.Format("{0} {1}", GridViewSortExpression, GetSortDirection());
                    }
                }
                return dataView;
            }
            else {
                return new DataView();
       
            }
        }

        #endregion
    }

    /// <summary>
    /// Cancelable arguments for RowInserting carrying the insert row and extracted values; setting
    /// Cancel skips the data source insert in OnRowCommand.
    /// </summary>
    public class GridViewInsertEventArgs : System.ComponentModel.CancelEventArgs {
        private GridViewRow _row;
        private IOrderedDictionary _values;

        public GridViewInsertEventArgs(GridViewRow row, IOrderedDictionary newValues) {
            _row = row;
            _values = newValues;
        }

        public GridViewRow Row {
            get { return _row; }
        }

        public IOrderedDictionary NewValues {
            get { return _values; }
        }
    }

    /// <summary>
    /// Arguments for RowInserted; setting ExceptionHandled to true makes HandleInsertCallback treat
    /// an insert exception as handled.
    /// </summary>
    public class GridViewInsertedEventArgs : EventArgs {
       private IOrderedDictionary _values;
       private Exception _exception;
       private bool _exceptionHandled;

        public GridViewInsertedEventArgs(IOrderedDictionary newValues, Exception ex) {
            _values = newValues;
            _exception = ex;
        }

        public IOrderedDictionary NewValues {
            get { return _values; }
        }

        public Exception Exception {
            get { return _exception; }
        }

        public bool ExceptionHandled {
            get { return _exceptionHandled; }
            set { _exceptionHandled = value; }
        }
    }

    
}
