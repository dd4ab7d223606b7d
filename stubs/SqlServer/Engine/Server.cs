// Stand-in for SQL Server (a host program): the server and its databases. Each database is one
// SQLite file in the data folder; master.db lists the databases. A database's own table
// __objects holds its catalog: tables (as the T-SQL that makes them), key constraints, indexes,
// procedures and functions (as their text).
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn.Engine;

public sealed class Server : ISqlEngine
{
    private readonly string login, password;
    private readonly Dictionary<string, Database> databases = new(StringComparer.OrdinalIgnoreCase);
    private readonly Database master;

    public Server(string dataFolder, string login, string password)
    {
        DataFolder = Path.GetFullPath(dataFolder);
        Directory.CreateDirectory(DataFolder);
        this.login = login;
        this.password = password;
        master = new Database("master", 1, Path.Combine(DataFolder, "master.db"));
        using (var c = master.Open())
        {
            Sql.Run(c, "CREATE TABLE IF NOT EXISTS __databases (database_id INTEGER PRIMARY KEY, name TEXT NOT NULL UNIQUE COLLATE NOCASE, create_date TEXT NOT NULL)");
            // Only master is listed when the folder is new; SQL Server also lists tempdb, model
            // and msdb as databases 2 to 4, which this stub never makes.
            Sql.Run(c, "INSERT OR IGNORE INTO __databases VALUES (1, 'master', @d)", ("@d", Values.ToStorage(DateTime.Now)));
            using var cmd = c.CreateCommand();
            cmd.CommandText = "SELECT database_id, name, create_date FROM __databases";
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                var db = r.GetInt32(0) == 1 ? master : new Database(r.GetString(1), r.GetInt32(0), FileOf(r.GetString(1)));
                db.Created = Values.ToDateTime(r.GetString(2));
                databases[db.Name] = db;
            }
        }
        foreach (var db in databases.Values) db.Load();
    }

    public string DataFolder { get; }
    public string ServerName { get; } = Environment.MachineName;
    public Version Version { get; } = new Version(10, 50, 1600);

    private string FileOf(string name) => Path.Combine(DataFolder, name + ".db");

    /// <summary>
    /// Only the single login given to the constructor is accepted, and its name is matched without
    /// regard to case; SQL Server keeps a list of many logins.
    /// </summary>
    public bool CheckLogin(string user, string password) =>
        string.Equals(user, login, StringComparison.OrdinalIgnoreCase) && password == this.password;

    public ISqlSession OpenSession(string database)
    {
        var db = Find(string.IsNullOrEmpty(database) ? "master" : database)
            ?? throw new SqlError(4060, $"Cannot open database \"{database}\" requested by the login. The login failed.", 11);
        return new Session(this, db);
    }

    public Database Find(string name)
    {
        lock (databases) return databases.TryGetValue(name, out var db) ? db : null;
    }

    public List<Database> Databases()
    {
        lock (databases) return databases.Values.OrderBy(d => d.Id).ToList();
    }

    /// <summary>CREATE DATABASE: an empty SQLite file with its catalog, listed in master.</summary>
    public void CreateDatabase(string name)
    {
        lock (databases)
        {
            if (databases.ContainsKey(name))
                throw new SqlError(1801, $"Database '{name}' already exists. Choose a different database name.");
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Length == 0)
                throw new SqlError(5105, $"A file activation error occurred. The physical file name '{name}' may be incorrect.");
            int id = Math.Max(5, databases.Values.Max(d => d.Id) + 1);
            var db = new Database(name, id, FileOf(name)) { Created = Values.RoundDateTime(DateTime.Now) };
            File.Delete(db.File);
            db.Load();
            using (var c = master.Open())
                Sql.Run(c, "INSERT INTO __databases VALUES (@id, @name, @d)", ("@id", id), ("@name", name), ("@d", Values.ToStorage(db.Created)));
            databases[name] = db;
        }
    }
}

public sealed class Database
{
    public readonly string Name, File;
    public readonly int Id;
    public DateTime Created;
    /// <summary>Held by a session for each request, or from BEGIN TRANSACTION to its end: one writer at a time, as SQLite allows.</summary>
    public readonly SemaphoreSlim Lock = new(1, 1);

    private readonly object catalogLock = new();
    private Dictionary<string, TableDef> tables;
    private Dictionary<string, Routine> routines;
    private Dictionary<string, IndexDef> indexes;

    public Database(string name, int id, string file)
    {
        Name = name; Id = id; File = file;
    }

    public SqliteConnection Open()
    {
        var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = File, Pooling = false }.ToString());
        c.Open();
        Sql.Run(c, "PRAGMA journal_mode=WAL");
        Sql.Run(c, "PRAGMA synchronous=NORMAL");
        Sql.Run(c, "PRAGMA busy_timeout=60000");
        return c;
    }


    /// <summary>Reads the catalog from the file, making the file's catalog table when it is new.</summary>
    public void Load()
    {
        using var c = Open();
        Load(c);
    }

    public void Load(SqliteConnection c)
    {
        Sql.Run(c, "CREATE TABLE IF NOT EXISTS __objects (object_id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL COLLATE NOCASE, type TEXT NOT NULL, parent TEXT COLLATE NOCASE, definition TEXT, create_date TEXT NOT NULL, modify_date TEXT NOT NULL)");
        var t = new Dictionary<string, TableDef>(StringComparer.OrdinalIgnoreCase);
        var r = new Dictionary<string, Routine>(StringComparer.OrdinalIgnoreCase);
        var ix = new Dictionary<string, IndexDef>(StringComparer.OrdinalIgnoreCase);
        using (var cmd = c.CreateCommand())
        {
            cmd.CommandText = "SELECT object_id, name, type, parent, definition, create_date, modify_date FROM __objects";
            using var reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                int id = reader.GetInt32(0);
                string name = reader.GetString(1), type = reader.GetString(2);
                switch (type)
                {
                    case "U":
                        var table = TableDef.From(name, ((Microsoft.SqlServer.TransactSql.ScriptDom.CreateTableStatement)Sql.ParseSingle(reader.GetString(4))).Definition);
                        table.ObjectId = id;
                        t[name] = table;
                        break;
                    case "IX":
                        ix[name] = new IndexDef { ObjectId = id, Name = name, Table = reader.GetString(3), Unique = reader.GetString(4) == "UNIQUE" };
                        break;
                    case "P": case "FN": case "IF": case "TF":
                        r[name] = new Routine
                        {
                            ObjectId = id, Name = name, Type = type, Definition = reader.GetString(4),
                            Created = Values.ToDateTime(reader.GetString(5)), Modified = Values.ToDateTime(reader.GetString(6)),
                        };
                        break;
                }
            }
        }
        lock (catalogLock)
        {
            tables = t; routines = r; indexes = ix;
        }
    }

    public TableDef Table(string name) { lock (catalogLock) return tables.TryGetValue(name, out var t) ? t : null; }
    public Routine Routine(string name) { lock (catalogLock) return routines.TryGetValue(name, out var r) ? r : null; }

    /// <summary>The object of that name and (when given) type: its id, or null.</summary>
    public int? ObjectId(string name, string type)
    {
        lock (catalogLock)
        {
            if ((type == null || type == "U") && tables.TryGetValue(name, out var t)) return t.ObjectId;
            if (routines.TryGetValue(name, out var r) && (type == null || type == r.Type)) return r.ObjectId;
            if (type == null || type is "PK" or "UQ")
                foreach (var table in tables.Values)
                {
                    // Constraint ids are computed from the table's id rather than stored. A table
                    // with id 3 gives its primary key 49 and its first unique constraint 50,
                    // whereas SQL Server gives each constraint its own row and id in sys.objects.
                    if (string.Equals(table.PrimaryKeyName, name, StringComparison.OrdinalIgnoreCase) && type != "UQ") return table.ObjectId * 16 + 1;
                    int u = table.Uniques.FindIndex(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (u >= 0 && type != "PK") return table.ObjectId * 16 + 2 + u;
                }
            return null;
        }
    }

    public string ObjectName(int id)
    {
        lock (catalogLock)
            return tables.Values.FirstOrDefault(t => t.ObjectId == id)?.Name ?? routines.Values.FirstOrDefault(r => r.ObjectId == id)?.Name;
    }

    private void CheckNew(string name)
    {
        // Index names are checked against every table, routine and index in the database, whereas
        // SQL Server only needs an index name to be unique within its own table.
        if (tables.ContainsKey(name) || routines.ContainsKey(name) || indexes.ContainsKey(name))
            throw new SqlError(2714, $"There is already an object named '{name}' in the database.");
    }

    private int Insert(SqliteConnection c, string name, string type, string parent, string definition)
    {
        string now = (string)Values.ToStorage(DateTime.Now);
        Sql.Run(c, "INSERT INTO __objects (name, type, parent, definition, create_date, modify_date) VALUES (@n, @t, @p, @d, @now, @now)",
            ("@n", name), ("@t", type), ("@p", parent), ("@d", definition), ("@now", now));
        using var cmd = c.CreateCommand();
        cmd.CommandText = "SELECT last_insert_rowid()";
        return Convert.ToInt32(cmd.ExecuteScalar());
    }

    public void CreateTable(SqliteConnection c, TableDef table)
    {
        lock (catalogLock)
        {
            CheckNew(table.Name);
            Sql.Run(c, table.SqliteCreate());
            table.ObjectId = Insert(c, table.Name, "U", null, table.Script());
            tables[table.Name] = table;
        }
    }

    /// <summary>ALTER TABLE ... ADD: a NOT NULL column takes its default in the rows already there.</summary>
    public void AddColumn(SqliteConnection c, TableDef table, ColumnDef column, object defaultValue)
    {
        lock (catalogLock)
        {
            if (table.Column(column.Name) != null)
                throw new SqlError(2705, $"Column names in each table must be unique. Column name '{column.Name}' in table '{table.Name}' is specified more than once.");
            // This error is raised even when the table has no rows, whereas SQL Server, as its
            // message says, lets such a column be added to an empty table.
            if (!column.Nullable && defaultValue == null)
                throw new SqlError(4901, $"ALTER TABLE only allows columns to be added that can contain nulls, or have a DEFAULT definition specified, or the column being added is an identity or timestamp column, or alternatively if none of the previous conditions are satisfied the table must be empty to allow addition of this column. Column '{column.Name}' cannot be added to non-empty table '{table.Name}' because it does not satisfy these conditions.");
            string decl = $"{Sql.Quote(column.Name)} {TableDef.StorageType(column.Type)}"
                + (defaultValue != null ? " DEFAULT " + (defaultValue is string s ? Sql.Literal(s) : Convert.ToString(defaultValue, System.Globalization.CultureInfo.InvariantCulture)) : "")
                + (!column.Nullable ? " NOT NULL" : "") + (column.Type.IsString || column.Type.Kind == SqlTypeKind.UniqueIdentifier ? " COLLATE NOCASE" : "");
            Sql.Run(c, $"ALTER TABLE {Sql.Quote(table.StoreName)} ADD COLUMN {decl}");
            table.Columns.Add(column);
            Sql.Run(c, "UPDATE __objects SET definition = @d, modify_date = @now WHERE object_id = @id",
                ("@d", table.Script()), ("@now", Values.ToStorage(DateTime.Now)), ("@id", table.ObjectId));
        }
    }

    public void CreateIndex(SqliteConnection c, IndexDef index, IEnumerable<string> columns)
    {
        lock (catalogLock)
        {
            CheckNew(index.Name);
            var table = tables.TryGetValue(index.Table, out var t) ? t : throw new SqlError(1088, $"Cannot find the object \"{index.Table}\" because it does not exist or you do not have permissions.");
            Sql.Run(c, $"CREATE {(index.Unique ? "UNIQUE " : "")}INDEX {Sql.Quote(index.Name)} ON {Sql.Quote(table.StoreName)} ({string.Join(", ", columns.Select(Sql.Quote))})");
            index.ObjectId = Insert(c, index.Name, "IX", table.Name, index.Unique ? "UNIQUE" : "");
            indexes[index.Name] = index;
        }
    }

    /// <summary>CREATE or ALTER of a procedure or function: its text is kept and parsed when first run.</summary>
    public void SaveRoutine(SqliteConnection c, string name, string type, string definition, bool alter)
    {
        lock (catalogLock)
        {
            var now = DateTime.Now;
            // The text is stored here without being parsed, and ALTER may change the routine's
            // type. SQL Server rejects a syntax error at CREATE or ALTER, and it does not let
            // ALTER turn a procedure into a function.
            if (alter)
            {
                if (!routines.TryGetValue(name, out var old))
                    throw new SqlError(208, $"Invalid object name '{name}'.");
                Sql.Run(c, "UPDATE __objects SET definition = @d, type = @t, modify_date = @now WHERE object_id = @id",
                    ("@d", definition), ("@t", type), ("@now", Values.ToStorage(now)), ("@id", old.ObjectId));
                routines[name] = new Routine { ObjectId = old.ObjectId, Name = old.Name, Type = type, Definition = definition, Created = old.Created, Modified = now };
            }
            else
            {
                CheckNew(name);
                int id = Insert(c, name, type, null, definition);
                routines[name] = new Routine { ObjectId = id, Name = name, Type = type, Definition = definition, Created = now, Modified = now };
            }
        }
    }

    public void DropTable(SqliteConnection c, string name)
    {
        lock (catalogLock)
        {
            if (!tables.Remove(name, out var t)) throw new SqlError(3701, $"Cannot drop the table '{name}', because it does not exist or you do not have permission.");
            Sql.Run(c, $"DROP TABLE {Sql.Quote(t.StoreName)}");
            foreach (var i in indexes.Values.Where(i => string.Equals(i.Table, name, StringComparison.OrdinalIgnoreCase)).ToList()) indexes.Remove(i.Name);
            Sql.Run(c, "DELETE FROM __objects WHERE name = @n OR (type = 'IX' AND parent = @n)", ("@n", name));
        }
    }
}
