/*
 * Writes one log row per execution to a SQL Server table, creating the table first if it does not
 * exist. The row records the Name input's value, and the query window and final flag when
 * ScheduleData was set before Execute. It also records the earliest and latest timestamps and the
 * count of the queued input values. Any column whose source is missing is written as NULL, and the
 * count as 0. The trigger time comes from the server's UTC clock rather than from this process.
 */
using System;
using System.Collections.Generic;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Drawing;



namespace SampleFunctionBlocks
{
    [FunctionBlock(Name = "Test Aggregation")]
    public class TestAggregationFunctionBlock 
        : IFunctionBlock,
        IFunctionBlockSchedule
    {
        [InputPin(InputType.TagSingle)]
        public InputValue Name;

        [InputPin(InputType.Queue)]
        public InputQueue Values;

        public void Execute()
        {

            // The existence check lets the batch run on every execution while the table is created
            // only once.
            String strCreateTableSQL = 
                @"
IF OBJECT_ID('[TestAggregationLog]') IS NULL 
BEGIN
  CREATE TABLE [dbo].[TestAggregationLog](
	  [Name] [nvarchar](50) NULL,
	  [Trigger] [datetime] NOT NULL,
	  [QueryBegin] [datetime] NULL,
	  [QueryEnd] [datetime] NULL,
    [Final] [bit] NULL,
    [ValuesBegin] [datetime] NULL,
	  [ValuesEnd] [datetime] NULL,
    [ValuesCount] [int] NOT NULL
  ) ON [PRIMARY]
END
";

            // The parameters @1 to @7 are filled below by position, indexes 0 to 6, so adding or
            // reordering a column means changing those index-based assignments too.
            String strInsertTableRowSQL = 
                @"
INSERT INTO [TestAggregationLog]
(
	  [Name],
	  [Trigger],
	  [QueryBegin],
	  [QueryEnd],
    [Final],
    [ValuesBegin],
	  [ValuesEnd],
    [ValuesCount]
)
VALUES
(
  @1,
  getutcdate(),
  @2,
  @3,
  @4,
  @5,
  @6,
  @7
)
";


            // Uses Windows integrated security against the PMSERVER catalog on the local WINCC
            // instance.
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = @"(local)\WINCC";
            builder.InitialCatalog = "PMSERVER";
            builder.IntegratedSecurity = true;

            using (SqlConnection conn = new SqlConnection(builder.ToString()))
            {
                conn.Open();
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = strCreateTableSQL;
                    cmd.ExecuteNonQuery();
                }
                // Every parameter starts as NULL, and the count as 0, so a missing input or
                // schedule still gives a valid row.
                using (SqlCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = strInsertTableRowSQL;
                    cmd.Parameters.Add("@1", System.Data.SqlDbType.VarChar).Value = System.DBNull.Value;
                    cmd.Parameters.Add("@2", System.Data.SqlDbType.DateTime).Value = System.DBNull.Value;
                    cmd.Parameters.Add("@3", System.Data.SqlDbType.DateTime).Value = System.DBNull.Value;
                    cmd.Parameters.Add("@4", System.Data.SqlDbType.Bit).Value = System.DBNull.Value;
                    cmd.Parameters.Add("@5", System.Data.SqlDbType.DateTime).Value = System.DBNull.Value;
                    cmd.Parameters.Add("@6", System.Data.SqlDbType.DateTime).Value = System.DBNull.Value;
                    cmd.Parameters.Add("@7", System.Data.SqlDbType.Int).Value = 0;

                    if (Name != null)
                    {
                        cmd.Parameters[0].Value = Name.Value.ToString();
                    }
                    if (this._ScheduleData != null)
                    {
                        cmd.Parameters[1].Value = this._ScheduleData.QueryStart;
                        cmd.Parameters[2].Value = this._ScheduleData.QueryEnd;
                        cmd.Parameters[3].Value = this._ScheduleData.Final;
                    }
                    if (Values != null)
                    {
                        // The begin value starts at MaxValue and the end value at MinValue so that
                        // any real timestamp replaces them. For example, timestamps 10:00, 10:05
                        // and 09:58 give begin 09:58 and end 10:05.
                        DateTime valuesBegin = DateTime.MaxValue;
                        DateTime valuesEnd = DateTime.MinValue;

                        foreach (InputValue v in Values.Values)
                        {
                            if (v.TimeStamp < valuesBegin)
                            {
                                valuesBegin = v.TimeStamp;
                            }
                            if (v.TimeStamp > valuesEnd)
                            {
                                valuesEnd = v.TimeStamp;
                            }
                        }
                        // A value still equal to its starting value means the queue was empty, so
                        // the column stays NULL. Writing these extremes instead would fall outside
                        // SQL datetime's range, which starts in 1753.
                        if (valuesBegin != DateTime.MaxValue) cmd.Parameters[4].Value = valuesBegin;
                        if (valuesEnd != DateTime.MinValue) cmd.Parameters[5].Value = valuesEnd;
                        cmd.Parameters[6].Value = Values.Values.Length;
                    }


                    cmd.ExecuteNonQuery();

                }
            }
        }
        public Icon Icon
        {
            // The block supplies no icon.
            get { return null; }
        }

        /// <summary>
        /// Stays null until the write-only property is assigned, and in that case the query and
        /// final columns are left NULL.
        /// </summary>
        private ScheduleData _ScheduleData;
        public ScheduleData ScheduleData
        {
            set
            {
                this._ScheduleData = value;
            }
        }
    }
}
