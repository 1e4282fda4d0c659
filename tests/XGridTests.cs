/*
 * Drives XGrid through pages served by the Site fixture, which IClassFixture starts once and
 * shares across every test in the class. Each test opens a page with a fresh Browser, so it has
 * its own cookie container and session. It then clicks postback links and asserts on the returned
 * HTML or status. Names inserted through Source.aspx stay for the rest of the run because Store
 * keeps them in a static list.
 */
using System.Net;
using Xunit;

/// <summary>XGrid's jobs, driven through the example page and the test pages over HTTP.</summary>
public class XGridTests : IClassFixture<Site> {
    /// <summary>
    /// An empty page name requests Site.Url itself.
    /// </summary>
    static Browser Open(string page = "") {
        return new Browser(Site.Url + page);
    }

    /// <summary>
    /// from and to are 1-based record positions on the current page and count is the total; the
    /// second page of 25 rows reads 11 to 20 out of 25.
    /// </summary>
    static void ShowsRecords(Browser grid, int from, int to, int count) {
        Assert.Contains(string.Format("<strong> from </strong>{0} <strong> to </strong> {1} out of {2}", from, to, count), grid.Html);
    }

    /// <summary>
    /// Fails if first is absent, since IndexOf gives -1. Also fails if first comes at or after
    /// second's first occurrence, and if second is missing, because -1 is below any position.
    /// </summary>
    static void Before(Browser grid, string first, string second) {
        int at = grid.Html.IndexOf(first);
        Assert.True(at >= 0 && at < grid.Html.IndexOf(second), first + " is not shown before " + second);
    }

    [Fact]
    public void CellsAreStyledAndDatabaseNumbersShownInDisplayFormat() {
        string html = Open().Html;
        Assert.Contains("<td align=\"right\" style=\"width:120px;\">1 234.500</td>", html);
        Assert.Contains("<td align=\"left\" style=\"background-color:#EFEFEF;width:120px;\">Item 01</td>", html);
        Assert.Contains("<a href=\"#\" title=\"" + new string('x', 60) + "\">long text hold you mouse over to read</a>", html);
        Assert.Contains("<th scope=\"col\" style=\"background-color:LightGrey;color:Blue;border-bottom:3px solid #666666;\">", html);
    }

    [Fact]
    public void PagerMovesBetweenPagesAndDisablesWhatLeadsNowhere() {
        Browser grid = Open();
        ShowsRecords(grid, 1, 10, 25);
        // Link matches only links rendering __doPostBack, so on page one the disabled first and <<
        // links give no match.
        Assert.False(grid.Link("first").Success);
        Assert.False(grid.Link("<<").Success);
        grid.Click(">>");
        ShowsRecords(grid, 11, 20, 25);
        Before(grid, ">Item 11<", ">Item 20<");
        Assert.DoesNotContain(">Item 10<", grid.Html);
        Assert.DoesNotContain(">Item 21<", grid.Html);
        grid.Click("last");
        // The last page holds the remaining five of the 25 records.
        ShowsRecords(grid, 21, 25, 25);
        Assert.False(grid.Link(">>").Success);
        Assert.False(grid.Link("last").Success);
        grid.Click("<<");
        ShowsRecords(grid, 11, 20, 25);
        grid.Click("first");
        ShowsRecords(grid, 1, 10, 25);

        Browser source = Open("Sorted.aspx");
        source.Click(">>");
        Assert.Contains(">Bob<", source.Html);
        Assert.DoesNotContain(">Ann<", source.Html);
    }

    [Fact]
    public void HeaderClickSortsAscendingThenDescendingAndPagingKeepsTheOrder() {
        Browser grid = Open();
        grid.Click("Name");
        Assert.Contains(">Name</a><img src=\"asc.gif\"", grid.Html);
        Before(grid, ">Item 01<", ">Item 02<");
        grid.Click("Name");
        Assert.Contains(">Name</a><img src=\"desc.gif\"", grid.Html);
        Before(grid, ">Item 25<", ">Item 24<");
        grid.Click(">>");
        // Sorted descending, page one holds Item 25 down to Item 16, so page two starts at Item 15
        // and ends at Item 06.
        Before(grid, ">Item 15<", ">Item 06<");
        Assert.DoesNotContain(">Item 16<", grid.Html);

        Browser source = Open("Sorted.aspx");
        source.Click("Name");
        Assert.Contains(">Name</a><img src=\"asc.gif\"", source.Html);
        source.Click("Name");
        Assert.Contains(">Name</a><img src=\"desc.gif\"", source.Html);
        Assert.DoesNotContain(">Ann<", source.Html);
    }

    [Fact]
    public void SummaryStandsAboveAndBelowAGridOfOnePage() {
        string html = Open("Source.aspx").Html;
        // The summary must come before the first header cell and after the last Edit link.
        Assert.True(html.IndexOf("Showing records") < html.IndexOf("<th"));
        Assert.True(html.LastIndexOf("Showing records") > html.LastIndexOf(">Edit</a>"));
    }

    [Fact]
    public void InsertRowSitsUnderTheHeaderOnTheFirstPageOnly() {
        Browser grid = Open();
        Before(grid, "</th>", "$NameBox");
        Before(grid, "$NameBox", ">Item 01<");
        grid.Click(">>");
        Assert.DoesNotContain("$NameBox", grid.Html);
    }

    [Fact]
    public void InsertedValueReachesRowInsertingAndShowsInTheGrid() {
        Browser grid = Open();
        // NameBox is found as the posted field whose name ends in $NameBox; 25 records plus Zed
        // makes 26.
        grid.Click("Insert", "NameBox", "Zed");
        ShowsRecords(grid, 1, 10, 26);
        grid.Click("last");
        Assert.Contains(">Zed<", grid.Html);
    }

    [Fact]
    public void InsertThroughTheDataSourceRaisesRowInsertedWithTheNewValues() {
        Browser grid = Open("Source.aspx");
        grid.Click("Insert", "NameBox", "Cid");
        Assert.Contains("Inserted Cid", grid.Html);
        Assert.Contains(">Cid<", grid.Html);
    }

    [Fact]
    public void InsertErrorsAreReportedAndInsertNothing() {
        Browser grid = Open();
        grid.Click("Insert");
        Assert.Contains("Name is required</span>", grid.Html);
        // Reloading through a sort shows that the failed insert left the count at 25.
        grid.Click("Name");
        ShowsRecords(grid, 1, 10, 25);

        Browser unhandled = Open("NoHandler.aspx");
        unhandled.Click("Insert");
        Assert.Equal(HttpStatusCode.InternalServerError, unhandled.Status);
        // The page is decoded before matching so that encoded quotes compare as plain text.
        Assert.Contains("The GridView 'Grid' fired event RowInserting which wasn't handled.", WebUtility.HtmlDecode(unhandled.Html));

        Browser source = Open("Source.aspx");
        source.Click("Insert", "NameBox", "fail");
        Assert.Equal(HttpStatusCode.OK, source.Status);
        // The text comes from the exception Store.Insert throws for the name fail.
        Assert.Contains("Insert failed: the store refuses fail", source.Html);
    }

    [Fact]
    public void EditLeavesOnlyNewInTheInsertRowAndNewEndsTheEdit() {
        Browser grid = Open("Source.aspx");
        // Click takes the first Edit link in the HTML, so the first row enters edit mode.
        grid.Click("Edit");
        Assert.True(grid.Link("New").Success);
        Assert.False(grid.Link("Insert").Success);
        grid.Click("New");
        Assert.True(grid.Link("Insert").Success);
        Assert.False(grid.Link("Update").Success);
    }
}
