// MdbLib: the native half of NETMdbTools, over libmdb (mdbtools).
// The managed classes read these structs directly: keep their first fields
// and the std::map<long, ...> containers (node + 40 is the item).
#include <glib.h>
#include <mdbtools.h>
#include <cstdlib>
#include <map>
#include <new>

struct CMdbLibValue
{
    gunichar2* text;   // the current row's value as UTF-16
    char* bound;       // libmdb's bind buffer (UTF-8)
};

struct CMdbLibColumn
{
    gunichar2* name;
    CMdbLibValue* value;
};

struct CMdbLibTable
{
    gunichar2* name;
    int is_system;
    MdbCatalogEntry* entry;
    MdbTableDef* def;
    std::map<long, CMdbLibColumn> columns;
};

struct CMdbLibDatabase
{
    MdbHandle* mdb;
    std::map<long, CMdbLibTable> tables;
};

static gunichar2* to_utf16(const char* text)
{
    return g_utf8_to_utf16(text, -1, nullptr, nullptr, nullptr);
}

// A cursor holding a null node is before the first item.
template <class M>
static int next_item(M& items, typename M::iterator* it)
{
    if (*it == typename M::iterator())
        *it = items.begin();
    else if (*it != items.end())
        ++*it;
    return *it != items.end();
}

extern "C" {

void* mdblib_new(size_t size) { return ::operator new(size); }
void mdblib_delete(void* p) { ::operator delete(p); }
void mdblib_delete_array(void* p) { ::operator delete[](p); }

CMdbLibDatabase* mdblib_db_open(const gunichar2* fileName)
{
    gchar* name = g_utf16_to_utf8(fileName, -1, nullptr, nullptr, nullptr);
    CMdbLibDatabase* db = new CMdbLibDatabase();
    db->mdb = mdb_open(name, MDB_NOFLAGS);
    g_free(name);
    return db;
}

void mdblib_clear_columns(CMdbLibTable* table)
{
    for (auto& c : table->columns)
    {
        g_free(c.second.name);
        g_free(c.second.value->text);
        g_free(c.second.value->bound);
        delete c.second.value;
    }
    table->columns.clear();
    if (table->def)
        mdb_free_tabledef(table->def);
    table->def = nullptr;
}

static void clear_tables(CMdbLibDatabase* db)
{
    for (auto& t : db->tables)
    {
        mdblib_clear_columns(&t.second);
        g_free(t.second.name);
    }
    db->tables.clear();
}

void mdblib_db_close(CMdbLibDatabase* db)
{
    clear_tables(db);
    mdb_close(db->mdb);
    db->mdb = nullptr;
}

void mdblib_db_free(CMdbLibDatabase* db)
{
    if (db && db->mdb)
        mdblib_db_close(db);
    delete db;
}

void mdblib_load_tables(CMdbLibDatabase* db)
{
    clear_tables(db);
    GPtrArray* catalog = mdb_read_catalog(db->mdb, MDB_TABLE);
    for (guint i = 0; i < catalog->len; i++)
    {
        MdbCatalogEntry* entry = (MdbCatalogEntry*)g_ptr_array_index(catalog, i);
        CMdbLibTable& table = db->tables[i];
        table.name = to_utf16(entry->object_name);
        table.is_system = mdb_is_system_table(entry);
        table.entry = entry;
    }
}

int mdblib_next_table(CMdbLibDatabase* db, std::map<long, CMdbLibTable>::iterator* it)
{
    return next_item(db->tables, it);
}

// libmdb's mdb_read_columns reads the page that mdb_read_table has just left in the buffer.
void mdblib_read_columns(CMdbLibTable* table)
{
    mdblib_clear_columns(table);
    table->def = mdb_read_table(table->entry);
    mdb_read_columns(table->def);
    for (guint i = 0; i < table->def->num_cols; i++)
    {
        MdbColumn* col = (MdbColumn*)g_ptr_array_index(table->def->columns, i);
        CMdbLibColumn& column = table->columns[i];
        column.name = to_utf16(col->name);
        column.value = new CMdbLibValue{ nullptr, (char*)g_malloc0(table->entry->mdb->bind_size) };
        mdb_bind_column(table->def, i + 1, column.value->bound, nullptr);
    }
}

int mdblib_next_column(CMdbLibTable* table, std::map<long, CMdbLibColumn>::iterator* it)
{
    return next_item(table->columns, it);
}

void mdblib_rewind_table(CMdbLibTable* table)
{
    mdb_rewind_table(table->def);
}

int mdblib_fetch_row(CMdbLibTable* table)
{
    if (!mdb_fetch_row(table->def))
        return 0;
    for (auto& c : table->columns)
    {
        g_free(c.second.value->text);
        c.second.value->text = to_utf16(c.second.value->bound);
    }
    return 1;
}

int mdblib_value_int(CMdbLibValue* value) { return atoi(value->bound); }
double mdblib_value_double(CMdbLibValue* value) { return g_ascii_strtod(value->bound, nullptr); }

}
