/*
 * Builds a report data stream from a stored query. Process writes header variables (captions,
 * logon id and current time) into the Wxf object, looks up the SQL template registered under
 * "QDD22007A", and adds a where condition for each mapped column from the matching request field.
 * It then runs the final SQL, declares one output column per attribute mapping, closes the
 * declarations and appends every result row. Callers read the filled stream through the WXFLite
 * property after Process returns.
 */
using System;
using Ixlelin.Framework;
using Ixlelin.Framework.Util;
using Dot.StreamObject;

namespace Ixlelin.UserPanel
{
    public class UID22007ABB : BBTask
    {
        private const string ZFILE_NAME = "UID22007ABB";

        private Ixlelin.Framework.ZZQLite objZZQLite;

        ZZDataPermission _DataPermission = new ZZDataPermission();
        string _FileName = "UID22007A";

        XConvert _Convert = new XConvert();
        Dot.StreamObject.Wxf _WXFLite = new Dot.StreamObject.Wxf();
        ZZCaptions _Captions = new ZZCaptions();

        public UID22007ABB() { }

        public override void OnInit() { }

        public override void Process()
        {
            // Captions and the converter use this task's live block and transaction, and captions
            // are resolved against the transaction's database.
            _Captions.ZZLiveBlock = this.ZZLiveBlock;
            _Captions.DbName = this.Trans.DbName;

            _Convert.ZZLiveBlock = this.ZZLiveBlock;
            _Convert.Trans = this.Trans;

            _WXFLite.XDeclareStart();
            _WXFLite.Variable("Variables.ZZCOMP_CODE", _Captions.Caption("lbl_ZZCOMP_CODE"));
            _WXFLite.Variable("Variables.ZZUID_CODE", "UID22007A");
            _WXFLite.Variable("Variables.ZZLOGON_ID", this.ZZLOGON_ID);
            _WXFLite.Variable("Variables.ZZDATE_TIME", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            _WXFLite.Variable("Variables.ZZUID_TITLE", _Captions.Caption("lbl_UID22007A"));
            _WXFLite.Variable("Variables.ZZCONTINUE", _Captions.Caption("lbl_ZZCONTINUE"));
            _WXFLite.Variable("Variables.ZZFINISH", _Captions.Caption("lbl_ZZFINISH"));
            _WXFLite.Variable("Variables.ZZRANGE_FM", _Captions.Caption("lbl_ZZRANGE_FM"));
            _WXFLite.Variable("Variables.ZZRANGE_TO", _Captions.Caption("lbl_ZZRANGE_TO"));
            _WXFLite.Variable("Variables.ZZPRINT_DATE", _Captions.Caption("lbl_ZZPRINT_DATE"));
            _WXFLite.Variable("Variables.ZZPRINT_TIME", _Captions.Caption("lbl_ZZPRINT_TIME"));

            // DateTime.MinValue is 1 January of year 1, and the format puts a literal 1900 before
            // month and day, so the value declared with type "datetime" is "1900-01-01".
            _WXFLite.Variable("Variables.DateTime_MinValue", DateTime.MinValue.ToString("1900-MM-dd"), "datetime");
            _WXFLite.Variable("XCaption.Page_No", _Captions.Caption(this.UID_CODE, "lbl_Page_No"));
            _WXFLite.Variable("ZZAsyncWxfPage", "True");

            Dot.StreamObject.QueryRows objQueryRows;
            Ixlelin.Framework.ZZSQLStatement objZZSQLStatement = new Ixlelin.Framework.ZZSQLStatement();

            this.objZZQLite = new Ixlelin.Framework.ZZQLite();

            objQueryRows = new Dot.StreamObject.QueryRows(this.Trans);

            objZZSQLStatement.Trans = this.Trans;
            objZZSQLStatement.ZZLiveBlock = this.ZZLiveBlock;

            // After Refx runs, USQL_CODE holds the SQL text for this code and Ref_Mapping lists
            // the column-to-control pairs used for filtering below.
            Ixlelin.Framework.ZZRefx objZZRefx = new Ixlelin.Framework.ZZRefx();
            objZZRefx.UGET_CODE = "QDD22007A";
            objZZRefx.Trans = this.Trans;
            objZZRefx.Refx();
            Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, objZZRefx.USQL_CODE);

            objZZSQLStatement.UID_CODE = this.UID_CODE;
            objZZSQLStatement.Process(objZZRefx.USQL_CODE);

            // The statement builder's parsed query object becomes the one used from here on, and
            // it is given the same live block.
            this.objZZQLite = objZZSQLStatement.oZZQLite;
            this.objZZQLite.ZZLiveBlock = this.ZZLiveBlock;

            string sControlName = "";
            // For a mapping with access table ORD and access column NO, the request field read is
            // "Txt_ORD_NO". Its value is published as an XWhere variable and added as a clause,
            // both keyed by the mapping's TABLE_NAME and COLUMN_NAME, which can differ from the
            // access names.
            foreach (Ixlelin.Framework.ZZMapping objZZMapping in objZZRefx.Ref_Mapping)
            {
                //Mapping [Database].[Column] & [WEB Form].[Control]
                sControlName = "Txt_" + objZZMapping.ACCESS_TABLE_NAME + "_" + objZZMapping.ACCESS_COLUMN_NAME;

                Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, sControlName);
                Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, objZZMapping.COLUMN_NAME + Ixlelin.Framework.Util.ZZGeneral.XRequest(sControlName));

                string xCondition = Ixlelin.Framework.Util.ZZGeneral.XRequest(sControlName);

                _WXFLite.Variable("XWhere." + objZZMapping.TABLE_NAME + "." + objZZMapping.COLUMN_NAME, Ixlelin.Framework.Util.ZZGeneral.XRequest(sControlName));

                this.objZZQLite.AddXWhereClause(objZZMapping.TABLE_NAME, objZZMapping.COLUMN_NAME, xCondition);
            }
            // Make combines the added clauses into SQLStatement and fills AttributeMappings, so
            // both are read only after this call.
            this.objZZQLite.Make();

            string sSQL = this.objZZQLite.SQLStatement;
            Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, sSQL);

            objQueryRows.CommandText = sSQL;

            objQueryRows.Open();

            _Captions.ZZLiveBlock = this.ZZLiveBlock;

            // Each column caption is translated through this UID_CODE before its column is
            // declared. All columns must be declared before XDeclareFinal.
            foreach (Dot.StreamObject.AttributeMapping objAttributeMapping in this.objZZQLite.AttributeMappings)
            {
                objAttributeMapping.Caption = _Captions.Caption(this.UID_CODE, objAttributeMapping.Caption);
                _WXFLite.XDeclare(objAttributeMapping);
            }

            _WXFLite.XDeclareFinal();

            while (objQueryRows.EOF == false)
            {
                _WXFLite.AddNew();

                // Values are copied by position: the nth attribute mapping takes column n of the
                // current row. The mapping order must therefore match the column order of the
                // query.
                int xCount = 0;
                foreach (Dot.StreamObject.AttributeMapping objAttributeMapping in this.objZZQLite.AttributeMappings)
                {
                    _WXFLite[objAttributeMapping.Name] = objQueryRows[xCount];
                    xCount++;
                }

                _WXFLite.Update();
                objQueryRows.MoveNext();
            }

            Dot.StreamObject.ZZTrace.Debug(ZFILE_NAME, "==**==");
        }

        /// <summary>
        /// Holds the stream that Process fills; assigning a new object before Process makes it
        /// receive the output.
        /// </summary>
        public Dot.StreamObject.Wxf WXFLite
        {
            get { return _WXFLite; }
            set { _WXFLite = value; }
        }

        /// <summary>
        /// Defaults to "UID22007A".
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }
    }
}
