// The data object of the test page Source.aspx: names kept for the life of the test site.
using System;
using System.Collections.Generic;
using System.Data;

public class Store {
    static readonly List<string> names = new List<string> { "Ann", "Bob" };

    public DataTable Select() {
        DataTable table = new DataTable();
        table.Columns.Add("Name");
        lock (names)
            foreach (string name in names)
                table.Rows.Add(name);
        return table;
    }

    public void Insert(string Name) {
        if (Name == "fail")
            throw new InvalidOperationException("the store refuses " + Name);
        lock (names)
            names.Add(Name);
    }
}
