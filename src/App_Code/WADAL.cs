/*
 * Runs SQLite queries and maps rows to model objects by reflection. DbHelper.Query binds each
 * public property of an argument object as a named parameter. DalBase<T> builds select, insert and
 * update statements from T's property names, using a table named after T and leaving an optional
 * key column out of writes.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using Mono.Data.Sqlite;

namespace QuasaLia.WADAL
{
    public static class DbHelper
    {
        /// <summary>
        /// Inserts and updates also go through here, because Fill runs any statement and returns
        /// whatever rows it selects.
        /// </summary>
        public static DataSet Query(string sql, object args)
        {
            SqliteDataAdapter adapter = new SqliteDataAdapter(sql, ConfigurationManager.ConnectionStrings["Site"].ConnectionString);
            foreach (var p in args.GetType().GetProperties())
                adapter.SelectCommand.Parameters.AddWithValue("@" + p.Name, p.GetValue(args, null));
            DataSet ds = new DataSet();
            adapter.Fill(ds);
            return ds;
        }
    }

    public class DalBase<T> where T : new()
    {
        /// <summary>
        /// For WAModel.Projects.ProjectUpdate this is [ProjectUpdate], so the name comes from the
        /// model type rather than from the DAL class.
        /// </summary>
        string table = "[" + typeof(T).Name + "]";
        string key;

        public DalBase(string key = null)
        {
            this.key = key;
        }

        public DataSet GetList(string strWhere)
        {
            // strWhere goes into the SQL as raw text and must be a complete condition.
            return DbHelper.Query("select * from " + table + " where " + strWhere, new { });
        }

        public T GetModel(int id)
        {
            DataRowCollection rows = DbHelper.Query("select * from " + table + " where " + key + "=@id", new { id }).Tables[0].Rows;
            if (rows.Count == 0)
                return default(T);
            T model = new T();
            // Each property of T needs a column of the same name in the result. A DBNull value
            // leaves the property at its default, and a nullable type converts to its underlying
            // type, so int? ProjectID receives an int.
            foreach (var p in typeof(T).GetProperties())
                if (rows[0][p.Name] != DBNull.Value)
                    p.SetValue(model, Convert.ChangeType(rows[0][p.Name], Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
            return model;
        }

        public int Add(T model)
        {
            // For ProjectUpdate the columns are every property except UpdateID, so the database
            // assigns the key and last_insert_rowid returns it.
            string sql = "insert into " + table + " (" + string.Join(",", Columns()) + ") values (@" + string.Join(",@", Columns()) + "); select last_insert_rowid()";
            return Convert.ToInt32(DbHelper.Query(sql, model).Tables[0].Rows[0][0]);
        }

        public void Update(T model)
        {
            DbHelper.Query("update " + table + " set " + string.Join(",", Columns().Select(c => c + "=@" + c)) + " where " + key + "=@" + key, model);
        }

        string[] Columns()
        {
            // With a null key no name is excluded, so every property counts as a column.
            return typeof(T).GetProperties().Select(p => p.Name).Where(n => n != key).ToArray();
        }
    }
}

namespace QuasaLia.WADAL.Projects
{
    public class ProjectUpdate : DalBase<WAModel.Projects.ProjectUpdate>
    {
        public ProjectUpdate() : base("UpdateID") { }

        public DataSet GetUpdateList(string strWhere)
        {
            return GetList(strWhere + " order by UpdateID desc");
        }

        public int GetMaxSequnce(int projectId)
        {
            // ifnull makes a project with no updates return 0 instead of NULL.
            return Convert.ToInt32(DbHelper.Query("select ifnull(max(Sequnce), 0) from ProjectUpdate where ProjectID=@projectId", new { projectId }).Tables[0].Rows[0][0]);
        }
    }

    public class ProjectNoticeSubscribe : DalBase<WAModel.Projects.ProjectNoticeSubscribe> { }

    public class ProjectNoticeInfo : DalBase<WAModel.Projects.ProjectNoticeInfo> { }

    public class Project : DalBase<WAModel.Projects.Project>
    {
        public Project() : base("ProjectID") { }
    }
}

namespace QuasaLia.WADAL.Users
{
    public class Active : DalBase<WAModel.Users.Active> { }

    public class User : DalBase<WAModel.Users.User>
    {
        public User() : base("UserID") { }
    }
}
