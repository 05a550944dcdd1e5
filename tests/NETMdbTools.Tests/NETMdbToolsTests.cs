/*
 * xUnit tests against nwind.mdb. They cover opening, closing and a missing file, repeated Dispose,
 * table enumeration with system flags, loading and clearing columns, reading rows with a rewind,
 * and reading integer, double and non-ASCII text values. The helpers wrap the cursor loops. Rows
 * does not rewind the row cursor, so callers set its position first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NETMdbTools;
using Xunit;

public class NETMdbToolsTests
{
    // ../shared/data/nwind.mdb beside the project's root; never copied into it
    static readonly string NWind = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../../shared/data/nwind.mdb"));

    static NETMdbTable FindTable(NETMdbDatabase database, string name)
    {
        // Tables are reloaded and the cursor rewound on every call, so repeated lookups each scan
        // from the start. GetTable returns the table under the cursor.
        database.LoadTables();
        database.CursorMoveFirst();
        while (database.CursorNextItem())
            if (database.GetTable().Name == name)
                return database.GetTable();
        throw new Exception("no table " + name);
    }

    static List<string> ColumnNames(NETMdbTable table)
    {
        List<string> names = new List<string>();
        table.ColumnMoveFirst();
        while (table.ColumnNextItem())
            names.Add(table.GetCol().Name);
        return names;
    }

    /// <summary>
    /// Each row's values are joined with "|"; iteration continues from the current row position.
    /// </summary>
    static List<string> Rows(NETMdbTable table)
    {
        List<string> rows = new List<string>();
        while (table.CursorNextItem())
        {
            List<string> values = new List<string>();
            table.ColumnMoveFirst();
            while (table.ColumnNextItem())
                values.Add(table.GetValue().Value);
            rows.Add(string.Join("|", values));
        }
        return rows;
    }

    [Fact]
    public void OpensAndClosesAndFailsOnMissingFile()
    {
        using (NETMdbDatabase database = new NETMdbDatabase(NWind))
        {
            Assert.True(database.IsOpen());
            database.Close();
            Assert.False(database.IsOpen());
        }
        // A failed open still leaves an object whose Close and Dispose must run without throwing.
        NETMdbDatabase missing = new NETMdbDatabase(NWind + ".missing");
        Assert.False(missing.IsOpen());
        missing.Close();
        missing.Dispose();

        // a table disposed by its caller and again by its database, then a second Dispose
        NETMdbDatabase twice = new NETMdbDatabase(NWind);
        twice.LoadTables();
        twice.CursorMoveFirst();
        twice.CursorNextItem();
        twice.GetTable().Dispose();
        twice.Dispose();
        twice.Dispose();
    }

    [Fact]
    public void ListsTablesWithSystemFlags()
    {
        List<string> tables = new List<string>();
        using (NETMdbDatabase database = new NETMdbDatabase(NWind))
        {
            database.LoadTables();
            database.CursorMoveFirst();
            while (database.CursorNextItem())
                tables.Add(database.GetTable().Name + (database.GetTable().IsSystem ? " S" : ""));
            // Once exhausted, the table cursor stays at its end rather than wrapping around.
            Assert.False(database.CursorNextItem());
        }
        // The expected order is storage order, with system tables interleaved, not sorted by name.
        Assert.Equal(new[] { "MSysObjects S", "MSysACEs S", "MSysQueries S", "MSysRelationships S", "MSysIMEXColumns S",
            "MSysIMEXSpecs S", "MSysModules S", "Order Details", "Orders", "Products", "Shippers", "Categories",
            "Customers", "Employees", "MSysCmdbars S", "MSysModules2 S", "Suppliers" }, tables);
    }

    [Fact]
    public void ListsAndClearsColumnsOfEachTable()
    {
        using (NETMdbDatabase database = new NETMdbDatabase(NWind))
        {
            NETMdbTable table = FindTable(database, "Products");
            table.LoadTableColumns();
            Assert.Equal(10, ColumnNames(table).Count);
            table = FindTable(database, "Shippers");
            table.LoadTableColumns();
            Assert.Equal(new[] { "ShipperID", "CompanyName", "Phone" }, ColumnNames(table));
            table.ClearTableColumns();
            // After ClearTableColumns the column cursor yields nothing.
            Assert.Empty(ColumnNames(table));
        }
    }

    [Fact]
    public void ReadsRowsAndStartsOver()
    {
        using (NETMdbDatabase database = new NETMdbDatabase(NWind))
        {
            NETMdbTable table = FindTable(database, "Shippers");
            table.LoadTableColumns();
            table.CursorMoveFirst();
            string[] shippers = { "1|Speedy Express|(503) 555-9831", "2|United Package|(503) 555-3199", "3|Federal Shipping|(503) 555-9931" };
            Assert.Equal(shippers, Rows(table));
            // Rewinding the row cursor must reproduce the same three rows.
            table.CursorMoveFirst();
            Assert.Equal(shippers, Rows(table));
        }
    }

    [Fact]
    public void ReadsNumbersAndNonAsciiText()
    {
        using (NETMdbDatabase database = new NETMdbDatabase(NWind))
        {
            // Order Details, second row: 10248, 42, 9.8000, 10, 0
            NETMdbTable table = FindTable(database, "Order Details");
            table.LoadTableColumns();
            table.CursorMoveFirst();
            // Two advances from the start put the row cursor on the second row.
            table.CursorNextItem();
            table.CursorNextItem();
            table.ColumnMoveFirst();
            // One advance reaches the first column; two more below reach the third, whose value is
            // read as a double.
            table.ColumnNextItem();
            Assert.Equal(10248, table.GetValue().GetIntValue());
            table.ColumnNextItem();
            table.ColumnNextItem();
            Assert.Equal(9.8, table.GetValue().GetDoubleValue());

            table = FindTable(database, "Customers");
            table.LoadTableColumns();
            table.CursorMoveFirst();
            // Matching against the joined text makes the check independent of row position while
            // verifying that the accented character survives marshalling.
            Assert.Contains("BOLID|Bólido Comidas preparadas", string.Join("\n", Rows(table)));
        }
    }
}
