/*
 * Wraps one FreeSql connection behind a shared instance and offers generic insert, update, delete
 * and query helpers for entity types that implement IBaseInfo and are matched by their id.
 * Initialize builds the connection and must run before any other instance method, since each of
 * them goes through freeSql. Calling Initialize again disposes the previous connection first. The
 * static DB property exposes the shared instance's connection, the static string builders produce
 * connection strings for Initialize, and SynchronousData copies one table from one helper to
 * another.
 */
using System;
using System.Data;
using System.Data.OleDb;
using FreeSql;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;

namespace JalleTo
{
    public class DataHelper : IDisposable
    {
        private static DataHelper _instance = null;
        public static DataHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DataHelper();
                }
                return _instance;
            }
        }
        public DataHelper()
        {
        }

        /// <summary>
        /// Returns the shared instance's connection, which stays null until Initialize has run on
        /// Instance.
        /// </summary>
        public static IFreeSql DB
        {
            get
            {
                return Instance.freeSql;
            }
        }

        private IFreeSql freeSql;
        /// <summary>
        /// Releasing first lets the helper be pointed at another database. autoSyncStructure turns
        /// on FreeSql's creation and alteration of tables from entity types, and the command
        /// monitor callback does nothing.
        /// </summary>
        public void Initialize(DataType type, string connectionString, bool autoSyncStructure)
        {
            ReleaseResources();
            freeSql = new FreeSqlBuilder()
                .UseConnectionString(type, connectionString)
                .UseLazyLoading(true)
                .UseMonitorCommand(cmd => { })
                .UseAutoSyncStructure(autoSyncStructure)
                .Build();
        }

        public int AddDataInfo<T>(T info) where T : class, IBaseInfo
        {
            // ExecuteIdentity gives the generated identity as a long, which is narrowed here to
            // int.
            return (int)freeSql.Insert<T>().AppendData(info).ExecuteIdentity();
        }
        public void AddDataInfos<T>(IEnumerable<T> items) where T : class, IBaseInfo
        {
            freeSql.Insert<T>().AppendData(items).ExecuteAffrows();
        }
        public void UpdateDataInfo<T>(T info) where T : class, IBaseInfo
        {
            // SetSource matches the row to update by the entity's primary key.
            freeSql.Update<T>().SetSource(info).ExecuteAffrows();
        }
        public void UpdateDataInfos<T>(IEnumerable<T> items) where T : class, IBaseInfo
        {
            freeSql.Update<T>().SetSource(items).ExecuteAffrows();
        }
        public void DeleteDataInfo<T>(T info) where T : class,IBaseInfo
        {
            // Only info.id decides which row is removed. The other fields are ignored.
            freeSql.Delete<T>().Where(s => s.id == info.id).ExecuteAffrows();
        }

        public void DeleteDataInfos<T>(IEnumerable<T> items) where T : class, IBaseInfo
        {
            // The ids are copied to an array first, so the predicate can be translated into one IN
            // over those values.
            var ids = items.Select(s => s.id).ToArray();
            freeSql.Delete<T>().Where(s => ids.Contains(s.id)).ExecuteAffrows();
        }

        public void DeleteDataInfos<T>(Expression<Func<T, bool>> exp) where T : class, IBaseInfo
        {
            freeSql.Delete<T>().Where(exp).ExecuteAffrows();
        }

        public List<T> SelectAll<T>() where T : class, IBaseInfo
        {
            return freeSql.Select<T>().ToList();
        }
        /// <summary>
        /// column picks the sort key, and descending reverses the order.
        /// </summary>
        public List<T> SelectAll<T, TKey>(Expression<Func<T, TKey>> column, bool descending = false) where T : class, IBaseInfo
        {
            if (!descending)
            {
                return freeSql.Select<T>().OrderBy(column).ToList();
            }
            else
            {
                return freeSql.Select<T>().OrderByDescending(column).ToList();
            }
        }

        public List<T> Select<T>(Expression<Func<T, bool>> exp) where T : class, IBaseInfo
        {
            return freeSql.Select<T>().Where(exp).ToList();
        }

        /// <summary>
        /// A null exp returns the first row in whatever order the database yields.
        /// </summary>
        public T First<T>(Expression<Func<T, bool>> exp = null) where T : class, IBaseInfo
        {
            if (exp != null)
            {
                return freeSql.Select<T>().Where(exp).First();
            }
            else
            {
                return freeSql.Select<T>().First();
            }
        }

        /// <summary>
        /// Filters, sorts and then takes one row. For example, a date column with descending true
        /// picks the newest match.
        /// </summary>
        public T First<T, TKey>(Expression<Func<T, bool>> exp, Expression<Func<T, TKey>> column, bool descending = false) where T : class, IBaseInfo
        {
            if (exp != null)
            {
                if (!descending)
                {
                    return freeSql.Select<T>().Where(exp).OrderBy(column).First();
                }
                else
                {
                    return freeSql.Select<T>().Where(exp).OrderByDescending(column).First();
                }
            }
            else
            {
                if (!descending)
                {
                    return freeSql.Select<T>().OrderBy(column).First();
                }
                else
                {
                    return freeSql.Select<T>().OrderByDescending(column).First();
                }
            }
        }

        public List<T> Select<T, TKey>(Expression<Func<T, bool>> exp, Expression<Func<T, TKey>> column, bool descending = false) where T : class, IBaseInfo
        {
            if (!descending)
            {
                return freeSql.Select<T>().Where(exp).OrderBy(column).ToList();
            }
            else
            {
                return freeSql.Select<T>().Where(exp).OrderByDescending(column).ToList();
            }
        }
        public T SelectByID<T>(int id) where T : class, IBaseInfo
        {
            return freeSql.Select<T>().Where(s => s.id.Equals(id)).First();
        }

        public List<T> SelectBySql<T>(string sqlText) where T : class,IBaseInfo
        {
            // sqlText is used as the row source in place of the table, so the columns it returns
            // must map to T.
            return freeSql.Select<T>().WithSql(sqlText).ToList();
        }

        public void Dispose()
        {
            ReleaseResources();
        }
        /// <summary>
        /// Exceptions from disposing are logged, not rethrown, so a failing dispose doesn't stop
        /// Initialize from building the new connection.
        /// </summary>
        private void ReleaseResources()
        {
            try
            {
                if (freeSql != null)
                {
                    freeSql.Dispose();
                }
            }
            catch (Exception e)
            {
                LogHelper.Error(e);
            }
        }

        public bool Any<T>(Expression<Func<T, bool>> exp) where T : class, IBaseInfo
        {
            return freeSql.Select<T>().Where(exp).Any();
        }

        /// <summary>
        /// 获取MySql的连接字符串
        /// </summary>
        /// <returns>连接字符串</returns>
        public static string GetMySqlConnectionString(string address, int port, string username, string password, string databaseName)
        {
            return $@"Data Source={address};Port={port};User ID={username};Password={password};Initial Catalog={databaseName};Charset=utf8;SslMode=Preferred;Min pool size=1";
        }

        /// <summary>
        /// 获取SQLite的连接字符串
        /// </summary>
        /// <returns>连接字符串</returns>
        public static string GetSqliteConnectionString(string filePath)
        {
            // Example: C:\data\app.db gives Data Source=C:\data\app.db.
            return @"Data Source=" + filePath;
        }


        /// <summary>
        /// 同步数据，src是来源的数据库,dst是目标存储的数据库
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="src">数据来源</param>
        /// <param name="dst">存储数据库</param>
        public static void SynchronousData<T>(DataHelper src, DataHelper dst) where T : class, IBaseInfo
        {
            // Reads every row of T from src and, when HadItems reports any, inserts them all into
            // dst without checking dst for rows it already has.
            var items = src.SelectAll<T>();
            if (items.HadItems())
            {
                dst.AddDataInfos<T>(items);
            }
        }

    }
}
