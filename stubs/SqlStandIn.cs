// Stand-in for SQL Server: an ADO.NET provider that turns T-SQL's "Exec name args" into "CALL name(args)"
// and hands on to MySqlConnector against MariaDB. web.config registers it as SqlStandIn.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlStandIn
{
    public sealed class ExecFactory : DbProviderFactory
    {
        public static readonly ExecFactory Instance = new ExecFactory();
        public override DbConnection CreateConnection() => new MySqlConnection();
        public override DbCommand CreateCommand() => new ExecCommand();
        public override DbParameter CreateParameter() => new MySqlParameter();
    }

    public sealed class ExecCommand : DbCommand
    {
        private readonly MySqlCommand cmd = new MySqlCommand();
        public override string CommandText
        {
            get => cmd.CommandText;
            // Text starting with Exec is rewritten before it reaches the server, so "Exec p 'a'"
            // becomes "CALL p('a')". SqlCommand sends CommandText unchanged.
            set => cmd.CommandText = Regex.Replace(value, @"^\s*Exec\s+(\w+)\s*(.*)$", "CALL $1($2)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
        public override int CommandTimeout { get => cmd.CommandTimeout; set => cmd.CommandTimeout = value; }
        public override CommandType CommandType { get => cmd.CommandType; set => cmd.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => cmd.UpdatedRowSource; set => cmd.UpdatedRowSource = value; }
        protected override DbConnection DbConnection { get => cmd.Connection; set => cmd.Connection = (MySqlConnection)value; }
        protected override DbParameterCollection DbParameterCollection => cmd.Parameters;
        protected override DbTransaction DbTransaction { get => cmd.Transaction; set => cmd.Transaction = (MySqlTransaction)value; }
        public override void Cancel() => cmd.Cancel();
        public override int ExecuteNonQuery() => cmd.ExecuteNonQuery();
        public override object ExecuteScalar() => cmd.ExecuteScalar();
        public override void Prepare() => cmd.Prepare();
        protected override DbParameter CreateDbParameter() => cmd.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => cmd.ExecuteReader(behavior);
    }
}
