/*
 * Insert_AuditData writes one audit row: it builds its own AccessDB, opens the connection, fills
 * seven input parameters by index and runs one parameterised INSERT into tbAuditData. The two
 * enums give the numbers for the action category and the action comment.
 */
using System.Data;

/// <summary>
/// Shared page functions: the audit trail.
/// </summary>
public class clsFunction
{
    public enum eActionCategory
    {
        DepartmentSave = 1,
        DepartmentUpdate = 2,
        DepartmentDelete = 3
    }

    public enum eActionComment
    {
        DepartmentSave = 1,
        DepartmentUpdate = 2,
        DepartmentDelete = 3
    }

    /// <summary>Writes one row of tbAuditData.</summary>
    public void Insert_AuditData(int userId, string date, int actionCategory, int recordId, string operation, int actionComment, string status)
    {
        AccessDB dbobj = new AccessDB();
        // The finally disposes the manager even when Open or the INSERT throws; there is no catch,
        // so the exception still reaches the caller.
        try
        {
            dbobj.dbManager.Open();
            // The count must match the indexes used below: 0 to 6 fill the array exactly, and an
            // index of 7 would throw.
            dbobj.dbManager.CreateParameters(7);
            dbobj.dbManager.AddParameters(0, "@UserId", userId, "Input");
            dbobj.dbManager.AddParameters(1, "@AuditDate", date, "Input");
            dbobj.dbManager.AddParameters(2, "@ActionCategory", actionCategory, "Input");
            dbobj.dbManager.AddParameters(3, "@RecordId", recordId, "Input");
            dbobj.dbManager.AddParameters(4, "@Operation", operation, "Input");
            dbobj.dbManager.AddParameters(5, "@ActionComment", actionComment, "Input");
            dbobj.dbManager.AddParameters(6, "@Status", status, "Input");
            dbobj.dbManager.ExecuteNonQuery(CommandType.Text,
                "INSERT INTO tbAuditData (UserId, AuditDate, ActionCategory, RecordId, Operation, ActionComment, Status) " +
                "VALUES (@UserId, @AuditDate, @ActionCategory, @RecordId, @Operation, @ActionComment, @Status)");
        }
        finally
        {
            dbobj.dbManager.Dispose();
        }
    }
}
