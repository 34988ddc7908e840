/*
 * Opens a MySQL connection from the "POSMySQL" connection string, then runs SQL text on it, either
 * filling a DataTable or executing without returning results.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection objCon = new MySqlConnection(ConfigurationManager.ConnectionStrings["POSMySQL"].ConnectionString);
            // Returned open, so the caller must close or dispose it.
            objCon.Open();
            return objCon;
        }

        public DataTable List(string sql, MySqlConnection objCon)
        {
            DataTable db = new DataTable();
            new MySqlDataAdapter(sql, objCon).Fill(db);
            return db;
        }

        public void sqlExecute(string sql, MySqlConnection objCon)
        {
            // The affected-row count is discarded.
            new MySqlCommand(sql, objCon).ExecuteNonQuery();
        }
    }
}
