/*
 * Runs DataHelper's insert, query, update and delete calls against a fresh SQLite file per test,
 * using the Product entity below, and checks that the MySQL connection string keeps TLS on.
 */
using System;
using System.IO;
using FreeSql;
using FreeSql.DataAnnotations;
using JalleTo;
using Xunit;

namespace JalleTo.Tests
{
    public class Product : IBaseInfo
    {
        /// <summary>
        /// The database assigns id on insert, and note is marked ignored so it gets no column.
        /// </summary>
        [Column(IsIdentity = true, IsPrimary = true)]
        public int id { get; set; }
        public string name { get; set; }
        public double price { get; set; }
        [Column(IsIgnore = true)]
        public string note { get; set; }
    }

    public class DataHelperTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".db");
        private readonly DataHelper _data = new DataHelper();

        public DataHelperTests()
        {
            _data.Initialize(DataType.Sqlite, DataHelper.GetSqliteConnectionString(_file), true);
        }

        public void Dispose()
        {
            // The helper is disposed first so the database file is released before it is deleted.
            _data.Dispose();
            File.Delete(_file);
        }

        [Fact]
        public void AddsSelectsUpdatesAndDeletes()
        {
            var id = _data.AddDataInfo(new Product { name = "apple", price = 1.5 });
            _data.AddDataInfos(new[] { new Product { name = "pear", price = 2 }, new Product { name = "fig", price = 3 } });

            var apple = _data.SelectByID<Product>(id);
            Assert.Equal("apple", apple.name);
            apple.price = 9;
            _data.UpdateDataInfo(apple);

            // After the update the prices are apple 9, fig 3 and pear 2, so the expected order
            // shows the true flag sorts descending.
            Assert.Equal(new[] { "apple", "fig", "pear" }, _data.SelectAll<Product, double>(s => s.price, true).ConvertAll(s => s.name));
            // Of the rows under 5, pear at 2 comes first, so this ordering is ascending.
            Assert.Equal("pear", _data.First<Product, double>(s => s.price < 5, s => s.price).name);
            Assert.True(_data.Any<Product>(s => s.name == "fig"));
            // Only apple, now at 9, is above 5.
            Assert.Single(_data.SelectBySql<Product>("SELECT * FROM Product WHERE price > 5"));

            _data.DeleteDataInfo(apple);
            _data.DeleteDataInfos<Product>(s => s.name == "fig");
            Assert.Equal(new[] { "pear" }, _data.SelectAll<Product>().ConvertAll(s => s.name));
            // First gives null when no row matches.
            Assert.Null(_data.First<Product>(s => s.name == "apple"));
        }

        [Fact]
        public void MySqlConnectionsDoNotTurnTlsOff()
        {
            var builder = new MySqlConnector.MySqlConnectionStringBuilder(DataHelper.GetMySqlConnectionString("db", 3306, "u", "p", "d"));
            Assert.NotEqual(MySqlConnector.MySqlSslMode.None, builder.SslMode);
        }
    }
}
