/*
 * Opens the database named by the first argument and prints every table name, tagging system
 * tables. For the table named by the optional second argument, it loads the columns, prints their
 * names as a header, then prints each row's values tab-separated. Each cursor loop begins with a
 * MoveFirst call, because NextItem only advances from where the cursor was left. Returns 1 when
 * the file cannot be opened.
 */
using System;
using System.Collections.Generic;
using NETMdbTools;

// Usage: Example FILE.mdb [TABLE]
// Lists the tables of FILE.mdb; with TABLE, also dumps its columns and rows, tab-separated.
using (NETMdbDatabase database = new NETMdbDatabase(args[0]))
{
    if (!database.IsOpen())
    {
        Console.WriteLine($"Cannot open {args[0]}");
        return 1;
    }
    database.LoadTables();
    database.CursorMoveFirst();
    while (database.CursorNextItem())
    {
        NETMdbTable table = database.GetTable();
        Console.WriteLine(table.IsSystem ? $"{table.Name} (system)" : table.Name);
        if (args.Length < 2 || table.Name != args[1])
            continue;

        table.LoadTableColumns();
        List<string> names = new List<string>();
        table.ColumnMoveFirst();
        while (table.ColumnNextItem())
            names.Add(table.GetCol().Name);
        Console.WriteLine(string.Join("\t", names));

        table.CursorMoveFirst();
        while (table.CursorNextItem())
        {
            List<string> values = new List<string>();
            // The column cursor is left at its end after each row, so it is rewound here;
            // otherwise rows after the first would print empty.
            table.ColumnMoveFirst();
            while (table.ColumnNextItem())
                values.Add(table.GetValue().Value);
            Console.WriteLine(string.Join("\t", values));
        }
        table.ClearTableColumns();
    }
    database.Close();
}
return 0;
