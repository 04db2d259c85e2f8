using System;
using System.Data;
using Calnelia.CommonMethod;

namespace Calnelia.CommonMethod.Example
{
    /// <summary>
    /// Runs the SQL statement given as the argument, prints each row's fields joined by commas,
    /// then the database server's time, and records the statement in the rolling log.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            DBConnection db = new DBConnection();
            DataSet ds = db.DataSet(args[0]);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                Console.WriteLine(string.Join(",", row.ItemArray));
            }
            Console.WriteLine("Server time: " + db.GetDBServerTime("MYSQL"));
            WriteReadFile.WriteLog(args[0]);
        }
    }
}
