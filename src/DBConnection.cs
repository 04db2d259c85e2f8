/*
 * Runs SQL against a database whose ADO.NET provider is chosen at run time. The ConnectionType
 * setter passes the type name to GetObjectType, which records the connection class, the data
 * adapter class and the assembly name. ActivateConnection later loads that assembly, then creates
 * and opens the connection by reflection. The constructor reads both ConnectionType and
 * ConnectionString from appSettings. The query and execute methods each open their own connection
 * and pass it to CloseConnection in finally. The overloads that take a type string overwrite the
 * shared provider fields for all later calls as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Reflection;
namespace Calnelia.CommonMethod
{
    public class DBConnection
    {
        #region Field
        //database connction type
        private string m_strConnectionString;
        /// <summary>
        /// Holds the raw ConnectionType value as given. GetDBServerTime switches on it, and
        /// ResolveConnectionType names it in its error message.
        /// </summary>
        private string m_strConnectionType;
        /// <summary>
        /// Full name of the connection class to create, set by GetObjectType. AssemblyFileName must
        /// name the assembly that holds this class.
        /// </summary>
        private string m_strConnectionObject;
        /// <summary>
        /// Full name of the matching data adapter class, which the DataSet methods create from the
        /// same assembly.
        /// </summary>
        private string m_strDataAdapterObject;
        /// <summary>
        /// Partial assembly name passed to Assembly.LoadWithPartialName before either class is
        /// created.
        /// </summary>
        private string AssemblyFileName;
        #endregion

        #region Constructors
        public DBConnection()
        {
            try
            {
                ConnectionType = ConfigurationManager.AppSettings["ConnectionType"];
                ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to load parameters from config file." + ex.Message);
            }
        }
        #endregion

        #region Property
        public string ConnectionType
        {
            get { return m_strConnectionType; }
            // A null value skips GetObjectType, which would otherwise throw on Trim. A missing
            // appSettings key therefore leaves the provider fields null until a type is set.
            set { m_strConnectionType = value; if (value != null) GetObjectType(value); }
        }

        public string ConnectionString
        {
            get { return m_strConnectionString; }
            set { m_strConnectionString = value; }
        }
        #endregion

        #region Methods

        #region Public Method
        /// <summary>
        /// 啟用連線
        /// </summary>
        /// <param name="pstrConnectionType"></param>
        /// <returns></returns>
        public IDbConnection ActivateConnection(string pstrConnectionType)
        {
            try
            {
                // Resets the shared provider fields but not ConnectionType. Later parameterless
                // calls use this provider, while GetDBServerTime still switches on the configured
                // type.
                GetObjectType(pstrConnectionType);
                return ActivateConnection();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 啟用連線
        /// </summary>
        /// <returns></returns>
        public IDbConnection ActivateConnection()
        {
            // The returned connection is already open and belongs to the caller, who should pass
            // it to CloseConnection.
            IDbConnection idbConn;
            try
            {
                // CreateInstance returns null when the class is not in the loaded assembly. The
                // cast then yields null, and setting ConnectionString throws, which the catch
                // below reports.
                Assembly ass = System.Reflection.Assembly.LoadWithPartialName(AssemblyFileName);
                object obj = ass.CreateInstance(m_strConnectionObject);
                idbConn = (IDbConnection)obj;
                idbConn.ConnectionString = m_strConnectionString;
                idbConn.Open();
                return idbConn;
            }
            catch (Exception ex)
            {
                // The connection string is left out of the message, as it may hold a password.
                throw new Exception("Could not open database connection." + ex.Message);
            }
        }

        /// <summary>
        /// 查詢
        /// 會自動Close Connection
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public DataSet DataSet(string strSql)
        {
            IDbConnection idbConn = null;
            try
            {
                // Uses the parameterless ActivateConnection, so the provider is the one chosen by
                // the last ConnectionType assignment or type-taking overload.
                idbConn = this.ActivateConnection();
                //建立該資料連線的DataAdapter Object
                Assembly ass = System.Reflection.Assembly.LoadWithPartialName(AssemblyFileName);
                // The adapter comes from the same provider as the connection because its
                // SelectCommand is created by that connection.
                object obj = ass.CreateInstance(m_strDataAdapterObject);
                IDbDataAdapter idbAdapter;
                //將物件轉成可用的DataAdapter類型
                idbAdapter = (IDbDataAdapter)obj;
                //設定SQL 語法＝命令物件
                IDbCommand idbCommand = idbConn.CreateCommand();
                idbCommand.CommandText = strSql;
                //填入命令物件
                idbAdapter.SelectCommand = idbCommand;
                //填入資料於集合物件
                DataSet dataSet = new DataSet();
                // Fill runs on the already open connection and leaves it open, so the finally
                // block does the closing. Each result set becomes one table in the DataSet.
                idbAdapter.Fill(dataSet);
                //回傳
                return dataSet;
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to fill dataset." + ex.Message);
            }
            finally
            {
                CloseConnection(idbConn);
            }
        }

        /// <summary>
        /// 查詢
        /// 會自動Close Connection
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="strConnectionType"></param>
        /// <returns></returns>
        public DataSet DataSet(string strSql, string strConnectionType)
        {
            IDbConnection idbConn = null;
            try
            {
                // Works like the one-argument overload, but first switches the shared provider
                // fields to strConnectionType, which stays in effect for later calls.
                idbConn = this.ActivateConnection(strConnectionType);
                //建立該資料連線的DataAdapter Object
                Assembly ass = System.Reflection.Assembly.LoadWithPartialName(AssemblyFileName);
                object obj = ass.CreateInstance(m_strDataAdapterObject);
                IDbDataAdapter idbAdapter;
                //將物件轉成可用的DataAdapter類型
                idbAdapter = (IDbDataAdapter)obj;
                //設定SQL 語法＝命令物件
                IDbCommand idbCommand = idbConn.CreateCommand();
                idbCommand.CommandText = strSql;
                //填入命令物件
                idbAdapter.SelectCommand = idbCommand;
                //填入資料於集合物件
                DataSet dataSet = new DataSet();
                idbAdapter.Fill(dataSet);
                //回傳
                return dataSet;
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to fill dataset." + ex.Message);
            }
            finally
            {
                CloseConnection(idbConn);
            }
        }

        /// <summary>
        /// 執行單一SQL語法
        /// 會自動Close Connection
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public bool ExecuteSql(string strSql)
        {
            // Opening happens outside the try, so a failure there surfaces with
            // ActivateConnection's message and without this method's prefix.
            IDbConnection idbConn = this.ActivateConnection();
            IDbCommand idbCommand = idbConn.CreateCommand();
            try
            {
                idbCommand.CommandText = strSql;
                idbCommand.CommandType = CommandType.Text;
                idbCommand.ExecuteNonQuery();
                idbCommand.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                idbCommand.Cancel();
                throw new Exception("Fail to update data into database." + ex.Message);
            }
            finally
            {
                CloseConnection(idbConn);
            }
        }

        /// <summary>
        /// 執行單一SQL語法
        /// 會自動Close Connection
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="cmdType"></param>
        /// <returns></returns>
        public bool ExecuteSql(string strSql, CommandType cmdType)
        {
            IDbConnection idbConn = null;
            IDbCommand idbCommand = null;
            try
            {
                idbConn = this.ActivateConnection();
                idbCommand = idbConn.CreateCommand();
                idbCommand.CommandText = strSql;
                // cmdType lets strSql name a stored procedure or a table instead of holding SQL
                // text.
                idbCommand.CommandType = cmdType;
                idbCommand.ExecuteNonQuery();
                idbCommand.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // The null check covers a failure in ActivateConnection or CreateCommand, before
                // any command exists.
                if (idbCommand != null)
                {
                    idbCommand.Cancel();
                }
                throw new Exception("Fail to update data into database." + ex.Message);
            }
            finally
            {
                CloseConnection(idbConn);
            }
        }

        /// <summary>
        /// 執行多個SQL語法
        /// 會自動Close Connection
        /// </summary>
        /// <param name="strSqlArray"></param>
        /// <returns></returns>
        public bool ExecuteSql(ArrayList strSqlArray)
        {
            IDbConnection idbConn = null;
            IDbCommand idbCommand;
            IDbTransaction idbTransaction = null;
            //Open Connection
            try
            {
                idbConn = this.ActivateConnection();
                //Begin Transaction
                idbTransaction = idbConn.BeginTransaction();
                idbCommand = idbConn.CreateCommand();
                idbCommand.CommandType = CommandType.Text;
                idbCommand.Transaction = idbTransaction;
                // Each element is cast to string. A non-string element throws, and a null one
                // fails on Length; both lead to a rollback. Empty strings are skipped, and an
                // empty list commits an empty transaction and returns true.
                foreach (string sql in strSqlArray)
                {
                    if (sql.Length > 0)
                    {
                        idbCommand.CommandText = sql;
                        idbCommand.ExecuteNonQuery();
                    }
                }
                idbTransaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                if (idbTransaction != null)
                {
                    // idbTransaction is null only when opening the connection or BeginTransaction
                    // failed, in which case there is nothing to undo.
                    idbTransaction.Rollback();
                }
                throw new Exception("Fail to update data into database." + ex.Message);
            }
            finally
            {
                CloseConnection(idbConn);
            }
        }
        
        /// <summary>
        /// 執行多個SQL語法
        /// 會自動Close Connection
        /// </summary>
        /// <param name="strSqlList"></param>
        /// <returns></returns>
        public bool ExecuteSql(List<string> strSqlList)
        {
            // Unlike the ArrayList overload, opening the connection and beginning the transaction
            // happen before the try, so their failures escape with their own messages instead of
            // this method's prefix.
            IDbConnection idbConn = this.ActivateConnection();
            IDbCommand idbCommand;
            IDbTransaction idbTransaction = idbConn.BeginTransaction();
            idbCommand = idbConn.CreateCommand();
            try
            {
                idbCommand.CommandType = CommandType.Text;
                idbCommand.Transaction = idbTransaction;
                foreach (string sql in strSqlList)
                {
                    // Empty strings are skipped, and a null element fails on Length and rolls back
                    // every statement already run.
                    if (sql.Length > 0)
                    {
                        idbCommand.CommandText = sql;
                        idbCommand.ExecuteNonQuery();
                    }
                }
                idbTransaction.Commit();
                return true;
            }
            catch (Exception ex)
            {
                idbTransaction.Rollback();
                throw new Exception("Fail to update data into database." + ex.Message);
            }
            finally
            {
                CloseConnection(idbConn);
            }
        }

        /// <summary>
        /// 取得資料集中Field值
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public string GetValueOfField(string strSql)
        {
            try
            {
                // Calls this class's DataSet method, so the query runs on a fresh connection that
                // is already closed when the value is read.
                DataSet ds = DataSet(strSql);
                DataTable td = ds.Tables[0];
                if (td.Rows.Count > 0)
                {
                    // A DBNull in the first column maps to an empty string, and so does a result
                    // with no rows. Otherwise the first column of the first row is returned
                    // through ToString, e.g. a count of 5 becomes "5".
                    if (td.Rows[0][0].GetType().ToString() == "System.DBNull")
                    {
                        return string.Empty;
                    }
                    return td.Rows[0][0].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to get value of this field." + ex.Message);
            }
        }

        /// <summary>
        /// 取得DB系統時間
        /// </summary>
        /// <returns></returns>
        public string GetDBServerTime()
        {
            string strSql = string.Empty;

            // Matching here is exact and case-sensitive, unlike GetObjectType. For a type that is
            // not listed, and for DB2 and SYBASE, strSql stays empty, and that empty text is what
            // GetValueOfField runs.
            switch (ConnectionType)
            {
                case "DB2":
                    strSql = "";
                    break;
                case "MSSQL":
                    // Style 20 of CONVERT gives the yyyy-mm-dd hh:mi:ss layout, the same one the
                    // Oracle query produces, and CHAR(19) keeps exactly those 19 characters.
                    strSql = "SELECT CONVERT(CHAR(19),GETDATE(),20) AS currenttime";
                    break;
                case "ORACLE":
                    strSql = "SELECT TO_CHAR(SYSDATE,'yyyy-mm-dd hh24:mi:ss') FROM DUAL";
                    break;
                case "MYSQL":
                    strSql = "SELECT NOW()";
                    break;
                case "SYBASE":
                    strSql = "";
                    break;
            }
            try
            {
                return GetValueOfField(strSql);
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to get DB server time." + ex.Message);
            }
        }

        /// <summary>
        /// 取得DB系統時間
        /// </summary>
        /// <param name="strDBType"></param>
        /// <returns></returns>
        public string GetDBServerTime(string strDBType)
        {
            string strSql = string.Empty;
            // An empty strDBType falls back to ConnectionType, while a null one throws on Length.
            // The value only picks the SQL text; the query still runs on the provider set by the
            // last type assignment.
            if (strDBType.Length == 0)
            {
                strDBType = ConnectionType;
            }
            switch (strDBType)
            {
                case "DB2":
                    strSql = "";
                    break;
                case "MSSQL":
                    strSql = "SELECT CONVERT(CHAR(19),GETDATE(),20) AS currenttime";
                    break;
                case "ORACLE":
                    strSql = "SELECT TO_CHAR(SYSDATE,'yyyy-mm-dd hh24:mi:ss') FROM DUAL";
                    break;
                case "MYSQL":
                    strSql = "SELECT NOW()";
                    break;
                case "SYBASE":
                    strSql = "";
                    break;
            }
            try
            {
                return GetValueOfField(strSql);
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to get DB server time." + ex.Message);
            }
        }
        /// <summary>
        /// 關閉連線
        /// </summary>
        /// <param name="idbConn"></param>
        public void CloseConnection(IDbConnection idbConn)
        {
            // A null connection is ignored. A connection that is not Open, such as a broken or
            // already closed one, is left as it is, without Dispose.
            if (idbConn == null)
            {
            }
            else
            {
                if (idbConn.State == ConnectionState.Open)
                {
                    idbConn.Close();
                    idbConn.Dispose();
                }
            }
        }
        #endregion

        #region Protected Method
        /// <summary>
        /// 解析物件型態
        /// </summary>
        /// <param name="pstrObjectName"></param>
        /// <returns></returns>
        protected Type ResolveConnectionType(string pstrObjectName)
        {
            try
            {
                // Passing true makes a missing type raise an exception, which is rewrapped with
                // the current ConnectionType in the message rather than pstrObjectName. Without an
                // assembly-qualified name, Type.GetType searches only the calling assembly and the
                // core library.
                return Type.GetType(pstrObjectName, true);
            }
            catch (Exception ex)
            {
                throw new Exception("Fail to load object type [" + m_strConnectionType + "]" + ex.Message);
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// 根據傳入資料類型來決定物件類型
        /// </summary>
        /// <param name="strConnectType"></param>
        private void GetObjectType(string strConnectType)
        {
            // Matching trims and upper-cases the value, so " oracle " selects OracleClient. Any
            // other value, including "DB2" or an empty string, falls back to SqlClient.
            switch (strConnectType.Trim().ToUpper())
            {
                case "ODBC":
                    m_strConnectionObject = "System.Data.Odbc.OdbcConnection";
                    m_strDataAdapterObject = "System.Data.Odbc.OdbcDataAdapter";
                    AssemblyFileName = "System.Data";
                    break;
                case "OLEDB":
                    m_strConnectionObject = "System.Data.OleDb.OleDbConnection";
                    m_strDataAdapterObject = "System.Data.OleDb.OleDbDataAdapter";
                    AssemblyFileName = "System.Data";
                    break;
                case "MSSQL":
                    m_strConnectionObject = "System.Data.SqlClient.SqlConnection";
                    m_strDataAdapterObject = "System.Data.SqlClient.SqlDataAdapter";
                    AssemblyFileName = "System.Data";
                    break;
                case "ORACLE":
                    m_strConnectionObject = "System.Data.OracleClient.OracleConnection";
                    m_strDataAdapterObject = "System.Data.OracleClient.OracleDataAdapter";
                    AssemblyFileName = "System.Data.OracleClient";
                    break;
                default:
                    m_strConnectionObject = "System.Data.SqlClient.SqlConnection";
                    m_strDataAdapterObject = "System.Data.SqlClient.SqlDataAdapter";
                    AssemblyFileName = "System.Data";
                    break;
            };
        }
        #endregion

        #endregion
    }
}
