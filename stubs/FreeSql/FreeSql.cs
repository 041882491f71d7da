// Stand-in for the FreeSql ORM (FreeSql is not served by the package feed here): only the
// builder chain and the Insert/Update/Delete/Select calls that JalleTo's DataHelper makes.
// It hands the work on to Microsoft.Data.Sqlite and MySqlConnector with parameterised SQL;
// Where/OrderBy expressions are evaluated over the loaded rows.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using FreeSql.DataAnnotations;
using Microsoft.Data.Sqlite;
using MySqlConnector;

namespace FreeSql
{
    public enum DataType
    {
        MySql,
        Sqlite
    }

    public class FreeSqlBuilder
    {
        private DataType _type;
        private string _connectionString;
        private Action<DbCommand> _monitor;
        private bool _autoSync;

        public FreeSqlBuilder UseConnectionString(DataType type, string connectionString)
        {
            _type = type;
            _connectionString = connectionString;
            return this;
        }

        /// <summary>
        /// The argument is ignored, so navigation properties are never lazy-loaded here, whereas
        /// FreeSql's lazy loading loads them on first access.
        /// </summary>
        public FreeSqlBuilder UseLazyLoading(bool value) => this;

        public FreeSqlBuilder UseMonitorCommand(Action<DbCommand> monitor)
        {
            _monitor = monitor;
            return this;
        }

        public FreeSqlBuilder UseAutoSyncStructure(bool value)
        {
            _autoSync = value;
            return this;
        }

        public IFreeSql Build() => new Database(_type, _connectionString, _monitor, _autoSync);
    }

    public interface IFreeSql : IDisposable
    {
        Insert<T> Insert<T>() where T : class;
        Update<T> Update<T>() where T : class;
        Delete<T> Delete<T>() where T : class;
        Select<T> Select<T>() where T : class;
    }

    internal class Column
    {
        public PropertyInfo Property;
        public bool IsPrimary;
        public bool IsIdentity;
        public bool CanUpdate;
    }

    internal class Database : IFreeSql
    {
        private readonly DataType _type;
        private readonly string _connectionString;
        private readonly Action<DbCommand> _monitor;
        private readonly bool _autoSync;
        private readonly HashSet<Type> _synced = new HashSet<Type>();

        public Database(DataType type, string connectionString, Action<DbCommand> monitor, bool autoSync)
        {
            _type = type;
            _connectionString = connectionString;
            _monitor = monitor;
            _autoSync = autoSync;
        }

        public Insert<T> Insert<T>() where T : class => new Insert<T>(this);
        public Update<T> Update<T>() where T : class => new Update<T>(this);
        public Delete<T> Delete<T>() where T : class => new Delete<T>(this);
        public Select<T> Select<T>() where T : class => new Select<T>(this);

        public void Dispose()
        {
            if (_type == DataType.Sqlite) SqliteConnection.ClearAllPools();
            else MySqlConnection.ClearAllPools();
        }

        public string Quote(string name) => _type == DataType.MySql ? $"`{name}`" : $"\"{name}\"";

        public static List<Column> Columns(Type type)
        {
            var columns = new List<Column>();
            foreach (var property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                var attribute = property.GetCustomAttribute<ColumnAttribute>();
                if (!property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0 ||
                    attribute?.IsIgnore == true)
                {
                    continue;
                }
                columns.Add(new Column
                {
                    Property = property,
                    IsPrimary = attribute?.IsPrimary == true,
                    IsIdentity = attribute?.IsIdentity == true,
                    CanUpdate = attribute?.CanUpdate != false
                });
            }
            if (!columns.Any(s => s.IsPrimary))
            {
                // As in FreeSql, a property named id is the key when none is marked.
                var id = columns.FirstOrDefault(s => string.Equals(s.Property.Name, "id", StringComparison.OrdinalIgnoreCase));
                if (id != null) id.IsPrimary = true;
            }
            return columns;
        }

        public DbConnection Open(Type entity)
        {
            DbConnection connection = _type == DataType.MySql
                ? new MySqlConnection(_connectionString)
                : new SqliteConnection(_connectionString);
            connection.Open();
            lock (_synced)
            {
                if (_autoSync && _synced.Add(entity))
                {
                    var columns = Columns(entity).Select(ColumnDefinition);
                    // Only creates a missing table. Unlike FreeSql's structure sync, properties
                    // added to an entity later are never added as columns to an existing table.
                    Execute(connection, $"CREATE TABLE IF NOT EXISTS {Quote(entity.Name)} ({string.Join(", ", columns)})");
                }
            }
            return connection;
        }

        private string ColumnDefinition(Column column)
        {
            var type = Nullable.GetUnderlyingType(column.Property.PropertyType) ?? column.Property.PropertyType;
            string sqlType;
            if (type == typeof(string)) sqlType = "TEXT";
            else if (type == typeof(float) || type == typeof(double) || type == typeof(decimal)) sqlType = _type == DataType.MySql ? "DOUBLE" : "REAL";
            else if (type == typeof(DateTime)) sqlType = _type == DataType.MySql ? "DATETIME" : "TEXT";
            else if (type == typeof(byte[])) sqlType = "BLOB";
            else sqlType = _type == DataType.MySql && type != typeof(long) ? "INT" : "INTEGER";
            var definition = $"{Quote(column.Property.Name)} {sqlType}";
            if (column.IsPrimary && column.IsIdentity)
            {
                return definition + (_type == DataType.MySql ? " NOT NULL AUTO_INCREMENT PRIMARY KEY" : " PRIMARY KEY AUTOINCREMENT");
            }
            return column.IsPrimary ? definition + " PRIMARY KEY" : definition;
        }

        public DbCommand Command(DbConnection connection, string sql, IEnumerable<object> values = null)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            int i = 0;
            foreach (var value in values ?? Enumerable.Empty<object>())
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i++;
                parameter.Value = value ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
            _monitor?.Invoke(command);
            return command;
        }

        public int Execute(DbConnection connection, string sql, IEnumerable<object> values = null)
        {
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        public long InsertRow(DbConnection connection, object row)
        {
            var columns = Columns(row.GetType()).Where(s => !s.IsIdentity).ToList();
            var names = string.Join(", ", columns.Select(s => Quote(s.Property.Name)));
            var values = string.Join(", ", columns.Select((s, i) => "@p" + i));
            var sql = $"INSERT INTO {Quote(row.GetType().Name)} ({names}) VALUES ({values})";
            Execute(connection, sql, columns.Select(s => s.Property.GetValue(row)));
            var lastId = _type == DataType.MySql ? "SELECT LAST_INSERT_ID()" : "SELECT last_insert_rowid()";
            using (var command = Command(connection, lastId))
            {
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        public List<T> Read<T>(DbConnection connection, string sql)
        {
            var columns = Columns(typeof(T)).ToDictionary(s => s.Property.Name, StringComparer.OrdinalIgnoreCase);
            var rows = new List<T>();
            using (var command = Command(connection, sql))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = Activator.CreateInstance<T>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        if (reader.IsDBNull(i) || !columns.TryGetValue(reader.GetName(i), out var column)) continue;
                        column.Property.SetValue(row, ToType(reader.GetValue(i), column.Property.PropertyType));
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static object ToType(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(value));
            if (type == typeof(DateTime)) return Convert.ToDateTime(value, System.Globalization.CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        public List<T> Load<T>(string sql = null) where T : class
        {
            using (var connection = Open(typeof(T)))
            {
                return Read<T>(connection, sql ?? $"SELECT * FROM {Quote(typeof(T).Name)}");
            }
        }

        public int DeleteRows<T>(IEnumerable<T> rows) where T : class
        {
            var keys = Columns(typeof(T)).Where(s => s.IsPrimary).ToList();
            var where = string.Join(" AND ", keys.Select((s, i) => $"{Quote(s.Property.Name)} = @p{i}"));
            int count = 0;
            using (var connection = Open(typeof(T)))
            {
                foreach (var row in rows)
                {
                    count += Execute(connection, $"DELETE FROM {Quote(typeof(T).Name)} WHERE {where}",
                        keys.Select(s => s.Property.GetValue(row)));
                }
            }
            return count;
        }

        public int UpdateRows<T>(IEnumerable<T> rows) where T : class
        {
            var columns = Columns(typeof(T));
            var keys = columns.Where(s => s.IsPrimary).ToList();
            var sets = columns.Where(s => !s.IsPrimary && s.CanUpdate).ToList();
            var set = string.Join(", ", sets.Select((s, i) => $"{Quote(s.Property.Name)} = @p{i}"));
            var where = string.Join(" AND ", keys.Select((s, i) => $"{Quote(s.Property.Name)} = @p{i + sets.Count}"));
            int count = 0;
            using (var connection = Open(typeof(T)))
            {
                foreach (var row in rows)
                {
                    count += Execute(connection, $"UPDATE {Quote(typeof(T).Name)} SET {set} WHERE {where}",
                        sets.Concat(keys).Select(s => s.Property.GetValue(row)));
                }
            }
            return count;
        }
    }

    public class Insert<T> where T : class
    {
        private readonly Database _db;
        private readonly List<T> _rows = new List<T>();

        internal Insert(Database db)
        {
            _db = db;
        }

        public Insert<T> AppendData(T row)
        {
            _rows.Add(row);
            return this;
        }

        public Insert<T> AppendData(IEnumerable<T> rows)
        {
            _rows.AddRange(rows);
            return this;
        }

        /// <summary>
        /// Inserts the rows and returns the identity of the last one.
        /// </summary>
        public long ExecuteIdentity()
        {
            long id = 0;
            using (var connection = _db.Open(typeof(T)))
            {
                foreach (var row in _rows)
                {
                    id = _db.InsertRow(connection, row);
                }
            }
            return id;
        }

        public int ExecuteAffrows()
        {
            ExecuteIdentity();
            // Returns the number of rows passed in, not a count reported by the database as
            // FreeSql does.
            return _rows.Count;
        }
    }

    public class Update<T> where T : class
    {
        private readonly Database _db;
        private readonly List<T> _rows = new List<T>();

        internal Update(Database db)
        {
            _db = db;
        }

        public Update<T> SetSource(T row)
        {
            _rows.Add(row);
            return this;
        }

        public Update<T> SetSource(IEnumerable<T> rows)
        {
            _rows.AddRange(rows);
            return this;
        }

        public int ExecuteAffrows() => _db.UpdateRows(_rows);
    }

    public class Delete<T> where T : class
    {
        private readonly Database _db;
        private readonly List<Func<T, bool>> _where = new List<Func<T, bool>>();

        internal Delete(Database db)
        {
            _db = db;
        }

        public Delete<T> Where(Expression<Func<T, bool>> exp)
        {
            _where.Add(exp.Compile());
            return this;
        }

        public int ExecuteAffrows() => _db.DeleteRows(_db.Load<T>().Where(s => _where.All(w => w(s))));
    }

    public class Select<T> where T : class
    {
        private readonly Database _db;
        private readonly List<Func<T, bool>> _where = new List<Func<T, bool>>();
        private Func<IEnumerable<T>, IEnumerable<T>> _order = s => s;
        private string _sql;

        internal Select(Database db)
        {
            _db = db;
        }

        public Select<T> Where(Expression<Func<T, bool>> exp)
        {
            _where.Add(exp.Compile());
            return this;
        }

        public Select<T> OrderBy<TKey>(Expression<Func<T, TKey>> column)
        {
            var key = column.Compile();
            _order = s => s.OrderBy(key);
            return this;
        }

        public Select<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> column)
        {
            var key = column.Compile();
            _order = s => s.OrderByDescending(key);
            return this;
        }

        /// <summary>
        /// The rows are read from the given SQL, run as it is.
        /// </summary>
        public Select<T> WithSql(string sql)
        {
            _sql = sql;
            return this;
        }

        public List<T> ToList() => _order(_db.Load<T>(_sql).Where(s => _where.All(w => w(s)))).ToList();

        public T First() => ToList().FirstOrDefault();

        public bool Any() => ToList().Count > 0;
    }
}

namespace FreeSql.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public bool IsIdentity { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsIgnore { get; set; }
        public bool CanUpdate { get; set; } = true;
        /// <summary>
        /// Never read in this stub; FreeSql fills such a column with the database server's time on
        /// insert.
        /// </summary>
        public DateTimeKind ServerTime { get; set; }
    }
}
