using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

/// <summary>
/// The data access of one page: its dbManager runs commands on the connection string "DeptMaster"
/// of web.config, through the provider that the string's providerName names.
/// </summary>
public class AccessDB
{
    public DBManager dbManager = new DBManager(ConfigurationManager.ConnectionStrings["DeptMaster"]);
}

/// <summary>
/// Callers Open, CreateParameters, AddParameters, then execute and read Parameters. Each execute
/// closes the connection when it ends, so none stays open at the end of a request, and Open may be
/// called again at any time, after Dispose too.
/// </summary>
public class DBManager : IDisposable
{
    private readonly DbProviderFactory factory;
    private readonly string connectionString;
    private DbConnection connection;

    public DbParameter[] Parameters;

    public DBManager(ConnectionStringSettings settings)
    {
        factory = DbProviderFactories.GetFactory(settings.ProviderName);
        connectionString = settings.ConnectionString;
    }

    public void Open()
    {
        if (connection == null)
        {
            connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
        }
        if (connection.State != ConnectionState.Open)
            connection.Open();
    }

    public void CreateParameters(int count)
    {
        Parameters = new DbParameter[count];
    }

    public void AddParameters(int index, string name, object value, string direction)
    {
        AddParameters(index, name, value, direction, 0);
    }

    /// <summary>direction names a ParameterDirection: "Input", "Output", "InputOutput".</summary>
    public void AddParameters(int index, string name, object value, string direction, int size)
    {
        DbParameter parameter = factory.CreateParameter();
        parameter.ParameterName = name;
        parameter.Value = value;
        parameter.Direction = (ParameterDirection)Enum.Parse(typeof(ParameterDirection), direction);
        if (size > 0)
            parameter.Size = size;
        Parameters[index] = parameter;
    }

    public DataSet ExecuteDataSet(CommandType commandType, string commandText)
    {
        DataSet ds = new DataSet();
        using (DbCommand command = CreateCommand(commandType, commandText))
        using (DbDataAdapter adapter = factory.CreateDataAdapter())
        {
            adapter.SelectCommand = command;
            try { adapter.Fill(ds); }
            finally { connection.Close(); }
        }
        return ds;
    }

    public int ExecuteNonQuery(CommandType commandType, string commandText)
    {
        using (DbCommand command = CreateCommand(commandType, commandText))
        {
            try { return command.ExecuteNonQuery(); }
            finally { connection.Close(); }
        }
    }

    private DbCommand CreateCommand(CommandType commandType, string commandText)
    {
        DbCommand command = connection.CreateCommand();
        command.CommandType = commandType;
        command.CommandText = commandText;
        if (Parameters != null)
            command.Parameters.AddRange(Parameters);
        return command;
    }

    public void Dispose()
    {
        if (connection != null)
            connection.Dispose();
        connection = null;
    }
}
