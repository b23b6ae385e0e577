using System.Data;
using System.Data.SqlClient;

namespace MyAccounts_InstallationSupport
{
    public class DBFunctions
    {
        /// <summary>
        /// Runs a command with the given type and parameters; output parameters come back filled.
        /// </summary>
        public static int ExecuteNonQuery(string ConnectionString, CommandType CmdType, string CommandText, SqlParameter[] Parameters)
        {
            int Result = 0;

            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                SqlCommand cmd = new SqlCommand(CommandText, con);
                cmd.CommandType = CmdType;
                cmd.CommandTimeout = 60;
                cmd.Parameters.AddRange(Parameters);
                con.Open();
                Result = cmd.ExecuteNonQuery();
            }

            return Result;
        }
    }
}
