/*
 * Declares the database access contract: SQL queries whose results come back in different shapes,
 * non-query commands that report an affected count or an inserted id, scripts, readers, scalars,
 * and a prepared command script built up by bulk insert and update calls. The overloads differ
 * only in parameter types and in ref or out. The type of the variable a caller passes therefore
 * decides which overload runs.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

namespace SingleFeeder
{
    public interface IDatabaseConnector
    {
        //connectionUtilities
        Guid GetDatabaseId(bool queryAnyway = false);
        string GetBaseLanguageShort();


        //executeSQL - values

        // single
        //no return
        int ExecuteSql(string sql, out object[] values);

        //some return variants
        int ExecuteSql(string sql, int returnNum, out int result);
        int ExecuteSql(string sql, int returnNum, out string result);
        /// <summary>
        /// With ref, the caller must pass a list or dictionary it has already assigned. The out
        /// overloads must instead assign result themselves before they return.
        /// </summary>
        int ExecuteSql(string sql, int returnNum, ref List<int> result);
        int ExecuteSql(string sql, int[] retunNums, ref List<string> result);
        int ExecuteSql(string sql, int[] returnNums, ref Dictionary<string, object> result);
        int ExecuteSql(string sql, int returnNum, ref List<string> result);
        int ExecuteSql(string sql, int returnNum, out MemoryStream result);

        //with parameter
        int ExecuteSql(string sql, DbParameter parameter, int returnNum, ref List<int> result);
        int ExecuteSql(string sql, DbParameter parameter, int returnNum, out int result);

        // multiple
        //no return
        int ExecuteSql(string sql, out List<object[]> values);
        int ExecuteSql(string sql);

        //executeSQL - command

        // single
        //no return
        bool ExecuteNonQuery(string command, ref int result);

        //parameter return
        bool ExecuteNonQuery(string command, ref long insertedId);
        /// <summary>
        /// Passing a long variable selects the insertedId overload and an int variable the result
        /// overload, because a ref argument must match its parameter type exactly.
        /// </summary>
        bool ExecuteNonQuery(string command, ref int result, ref long insertedId);

        // multiple
        //no return
        int ExecuteNonQueryFormat(string sql, string caller, byte[] data, params object[] values);

        //single with parameter

        //parameter return
        bool ExecuteNonQueryWithParam(string command, DbParameter param, ref long insertedId);
        bool ExecuteNonQueryWithParam(string command, DbParameter param, ref int result, ref long insertedId);

        //no return
        bool ExecuteNonQueryWithParam(string command, DbParameter param, ref int result);

        //double
        //no return
        bool ExecuteNonQueryWithParams(string command, DbParameter[] @params, ref long insertedId);
        bool ExecuteNonQueryWithParams(string command, DbParameter[] @params, ref int result);

        //multiple with parameter

        //parameter return
        bool ExecuteNonQueryWithParams(string command, DbParameter[] @params, ref int result, ref long insertedId);

        // script execution
        //multiple
        //no return
        bool ExecuteScript(string script);


        // embedded select
        //single
        DataReaderWrapper ExecuteReader(string command);

        //parameter
        DataReaderWrapper ExecuteReaderWithParam(string command, DbParameter param);

        //double
        DataReaderWrapper ExecuteReaderWithParams(string command, DbParameter[] @params);

        //combined scalar methods
        object ExecuteScalar(string command, DbParameter[] @params = null);
        /// <summary>
        /// A single DbParameter passed on its own, not in an array, binds to this params object[]
        /// overload, because the overload above needs a DbParameter[].
        /// </summary>
        object ExecuteScalar(string command, params object[] values);

        //prepare commands and prepared commands
        DbParameter GetNullableAsParameter<T>(Nullable<T> nullable, string parameterName) where T : struct;

        // prepareCommandScript
        PrepareCommandOption GetPrepareCommandOption(int countTotal, int count, bool withTimestamp = false);

        void PrepareBulkInsert(PrepareCommandOption option, string tableName, List<DbParameter> @params);
        void PrepareBulkUpdate(PrepareCommandOption option, string tableName, string targetFieldName, object targetFieldValue, string outerFilterName, object outerFilterValue, string innerFilterName, object innerFilterValue, PrepareUpdateFilterOption filterOption);
        void PrepareCommandScript(string commandFormat, params object[] args);
        bool RunPreparedCommandScript(); 
        bool ExecuteBulkInsert();  
    }

    /// <summary>
    /// Each value is a separate bit, so options can be or-ed together: Open | WithTimestamp gives
    /// 9.
    /// </summary>
    public enum PrepareCommandOption
    {
        Open = 1,
        Continue = 2,
        Close = 4,
        WithTimestamp = 8
    }

    /// <summary>
    /// Passed to PrepareBulkUpdate as its filterOption, next to the outer and inner filter name and
    /// value pairs.
    /// </summary>
    public enum PrepareUpdateFilterOption
    {
        Inner,
        InnerOuter,
        InnerAndInner
    }
}
