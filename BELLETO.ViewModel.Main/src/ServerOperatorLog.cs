/*
 * Presents one operator log record as a row of the 操作日志 Excel sheet. The constructor hands the
 * MOperatorLog to ServerLog, and each column property reads or writes that same record through
 * OperatorLog, raising a change notification after every write.
 */
using NPOI.SS.UserModel;
using BELLETO.Model.Common;
using BELLETO.Model.ISDK;
using System;

namespace BELLETO.ViewModel.Main
{
    [ExcelSheet("操作日志")]
    public class ServerOperatorLog : ServerLog
    {
        private MOperatorLog OperatorLog
        {
            get
            {
            // The cast relies on the constructor having passed an MOperatorLog to the base; any
            // other object in _serverLog throws InvalidCastException here.
            return (MOperatorLog)_serverLog;
            }
        }

        public ServerOperatorLog(MOperatorLog operatorLog) : base(operatorLog)
        {

        }

        [ExcelColumn(CellType.String, ColumnName = "用户名", Index = 3)]
        public string UserName
        {
            get { return OperatorLog.UserName; }
            set
            {
                OperatorLog.UserName = value;
                // The value is written to the model first, so listeners that re-read the property
                // see the new value.
                NotifyChange();
            }
        }

        [ExcelColumn(CellType.String, ColumnName = "操作电脑IP", Index = 5)]
        public string client
        {
            get { return OperatorLog.client; }
            set
            {
                OperatorLog.client = value;
                NotifyChange();
            }
        }

        [ExcelColumn(CellType.Numeric, ColumnName = "用户级别", Index = 4)]
        public int UserLevel
        {
            get { return OperatorLog.Level; }
            set
            {
                OperatorLog.Level = value;
                NotifyChange();
            }
        }

    }
}
