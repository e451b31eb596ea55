/*
 * Builds and serves one query screen on the framework's action pipeline. OnInit reads session data
 * from the status object and the live-block store, then checks the logon id, the request and the
 * ACCESS right. If all pass, it builds a toolbar, a search form whose inputs come from ZUPRGDTM
 * rows, and a read-only grid named QID22007A. OnSearch and OnPreview run the UID22007ABB business
 * object, bind its result to the grid, write it to a data cache under a fresh key, and add an
 * export button that carries that key. OnPreview also generates a printable file through an
 * extension DLL. Render then emits either a bare document-viewer page or the full window. OnInit
 * must run before the handlers because it creates oXForm and oZZCaptions.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Reflection;

using Dot.StreamObject;

namespace Ixlelin.UserPanel 
{
	public class UID22007AUI : Ixlelin.Framework.Business.BaseAction 
	{
		/// <summary>
		/// Source tag passed to every ZZTrace call in this class.
		/// </summary>
		private const string ZFILE_NAME = "UID22007AUI"; 
		/// <summary>
		/// Static, so it is shared by every instance and request in the process. Keys look like
		/// DbName + "_COLUMN_" + TABLE_COLUMN, and each value holds COLUMN_TP_CODE and
		/// DECIMAL_POINT. The code here only adds and reads entries, and the concurrent dictionary
		/// lets parallel requests do both.
		/// </summary>
		private static ConcurrentDictionary<string , VContexts > oData = new ConcurrentDictionary<string , VContexts >(); 
		/// <summary>
		/// Assigned only in OnInit's access-granted branch; the handlers add their export button to
		/// it.
		/// </summary>
		private Ixlelin.Framework.UI.XForm oXForm; 
		 private Ixlelin.Framework.UI.XStatus objXStatus = new Ixlelin.Framework.UI.XStatus();
		private Ixlelin.Framework.UI.WebPanels objWebPanels;
		private Ixlelin.Framework.ZZCaptions oZZCaptions;
		private Ixlelin.Framework.UI.WebCells objWebCells = new Ixlelin.Framework.UI.WebCells();
		private Ixlelin.Framework.ZZDocsPermission _DocsPermission = new Ixlelin.Framework.ZZDocsPermission(); 
		private Ixlelin.Framework.UI.Window oWindow = new Ixlelin.Framework.UI.Window(); 
		private Ixlelin.Framework.UI.WebBTNS objWebBTNS = new Ixlelin.Framework.UI.WebBTNS(); 
		 private Ixlelin.Framework.UI.WebDocViewer oWebDocViewer = new Ixlelin.Framework.UI.WebDocViewer(); 
		 /// <summary>
		 /// Set in OnInit from the request parameter lnk_FILE_Viewer ("Y" means true) and read in
		 /// Render to choose the viewer-only page.
		 /// </summary>
		 private bool FILE_Viewer = false; 
		 /// <summary>
		 /// Filled only by OnPreview from the printable document's FileUrl, and otherwise left
		 /// empty. Render tests it with File.Exists, so it is used as a file-system path.
		 /// </summary>
		 private string ZZFILE_Url = "";
		/// <summary>
		/// Set to 1 by OnInit when the logon id is empty or the request is invalid; Process then
		/// returns without calling base.Process.
		/// </summary>
		private int cAUTH_CODE = 0;
		 /// <summary>
		 /// Hidden form field named Txt_LOGON_CACHE. It carries the data-cache key written by
		 /// OnSearch or OnPreview, and Render puts that key into the viewer URL.
		 /// </summary>
		 private Ixlelin.Framework.UI.WebHideBox objWebHideBox = new Ixlelin.Framework.UI.WebHideBox();
		/// <summary>
		/// Caption that shows the screen id; OnInit registers it through AuthObject.
		/// </summary>
		protected Ixlelin.Framework.UI.WebCaption objPPODTLM_XUID_CODE = new Ixlelin.Framework.UI.WebCaption();
		/// <summary>
		/// These typed controls are given values in _Initialize from matching lnk_ request
		/// parameters.
		/// </summary>
		Ixlelin.Framework.UI.WebTextBox objPPODTLM_PPO_NO = new Ixlelin.Framework.UI.WebTextBox();
		Ixlelin.Framework.UI.WebBrowser objPPODTLM_PPO_NOBrw = new Ixlelin.Framework.UI.WebBrowser();
		Ixlelin.Framework.UI.WebDigitBox objPPODTLM_SERIAL_NO = new Ixlelin.Framework.UI.WebDigitBox();
		Ixlelin.Framework.UI.WebTextBox objPPODTLM_BUYER_CODE = new Ixlelin.Framework.UI.WebTextBox();
		Ixlelin.Framework.UI.WebBrowser objPPODTLM_BUYER_CODEBrw = new Ixlelin.Framework.UI.WebBrowser();
		Ixlelin.Framework.UI.WebTextBox objPPODTLM_VEN_CODE = new Ixlelin.Framework.UI.WebTextBox();
		Ixlelin.Framework.UI.WebBrowser objPPODTLM_VEN_CODEBrw = new Ixlelin.Framework.UI.WebBrowser();
		Ixlelin.Framework.UI.WebTextBox objPARTBLM_CAT_CODE = new Ixlelin.Framework.UI.WebTextBox();
		Ixlelin.Framework.UI.WebBrowser objPARTBLM_CAT_CODEBrw = new Ixlelin.Framework.UI.WebBrowser();
		Ixlelin.Framework.UI.WebTextBox objPPODTLM_ITEM_NO = new Ixlelin.Framework.UI.WebTextBox();
		Ixlelin.Framework.UI.WebBrowser objPPODTLM_ITEM_NOBrw = new Ixlelin.Framework.UI.WebBrowser();
		Ixlelin.Framework.UI.WebDateBox objPPODTLM_PPO_REQ_DATE = new Ixlelin.Framework.UI.WebDateBox();
		Ixlelin.Framework.UI.WebTextBox objPPODTLM_CTR_CODE = new Ixlelin.Framework.UI.WebTextBox();
		Ixlelin.Framework.UI.WebBrowser objPPODTLM_CTR_CODEBrw = new Ixlelin.Framework.UI.WebBrowser();
		Ixlelin.Framework.UI.WebCheckBox objPPODTLM_ACCEPT_BIT = new Ixlelin.Framework.UI.WebCheckBox();
		/// <summary>
		/// Business object whose Process call fills WXFLite, the result set shared by the grid, the
		/// cache and the printable document.
		/// </summary>
		UID22007ABB objUID22007ABB = new UID22007ABB();
		
		public UID22007AUI()
		{
		}

		/// <summary>
		/// Runs the query, caches the result and tries to produce a printable document whose
		/// location ends up in ZZFILE_Url for Render and the llViewer script.
		/// </summary>
		public override void OnPreview()
		{
			// The business object's properties must all be set before Process, which reads them to
			// build WXFLite.
			objUID22007ABB.FileName = "UID22007A";
			objUID22007ABB.ZZLiveBlock = ZZLiveBlock;
			objUID22007ABB.ZZLOGON_ID = ZZLOGON_ID;
			objUID22007ABB.Trans = Trans;
			objUID22007ABB.UID_CODE = UID_CODE;
			objUID22007ABB.Process();
			objWebCells.WXFLite = objUID22007ABB.WXFLite;
			objWebCells.LOGON_LANG = LOGON_LANG;
			objWebCells.CHECKBOX = false;
			// A fresh XUID becomes the cache key, so each preview stores its result under its own
			// entry.
			objWebCells.LOGON_CACHE = Ixlelin.Framework.Util.ZZGeneral.XUID();
			Ixlelin.Framework.XDataCache objXCache = new Ixlelin.Framework.XDataCache();
			objXCache.LOGON_CACHE = objWebCells.LOGON_CACHE;
			objXCache.APP_PATH = APP_PATH;
			objXCache.ZZLOGON_ID = ZZLOGON_ID;
			objXCache.ZZLiveBlock = ZZLiveBlock;
			objXCache.UID_CODE = "UID22007A";
			objXCache.IPAddress = Ixlelin.Framework.Util.ZZGeneral.IPAddress();
			objXCache.CONTEXT = objUID22007ABB.WXFLite;
			objXCache.DbName = DbName;
			objXCache.Write();
			// Copied back after Write so the grid holds the same key value the cache object
			// carries after writing.
			objWebCells.LOGON_CACHE = objXCache.LOGON_CACHE;
			// The .xml configuration is preferred and the .config file is the fallback. If neither
			// exists, no document is produced and ZZFILE_Url stays "".
			string XFILE_NAME = APP_PATH + @"cfg\PrintableDocument.xml";
			if (!File.Exists(XFILE_NAME))
			{
				XFILE_NAME = APP_PATH + @"cfg\PrintableDocument.config";
			}
			if (File.Exists(XFILE_NAME))
			{
				StringBuilder stream = Ixlelin.Framework.Util.ZZGeneral.ReadStream(XFILE_NAME);
				VContexts xml = new VContexts(stream.ToString());
				// Two-step lookup: DefaultPrintableDocument names a key, and that key's value is
				// both the class name and the DLL file name. For example, value "Foo.Bar" loads
				// System\Extensions\Foo.Bar.dll and creates "Foo.Bar".
				string className = xml.getValue("DefaultPrintableDocument");
				string CLASS_Path = "";
				if (string.IsNullOrEmpty(className))
				{
					className = "ll";
				}
				string CLASS_NAME = xml.getValue(className);
				CLASS_Path = APP_PATH + @"System\Extensions\" + CLASS_NAME + ".dll";
				// Without the DLL no document is generated; the export button and script below are
				// still set up.
				if (File.Exists(CLASS_Path))
				{
					Assembly asm = Util.ReadAssembly(CLASS_Path);
					Ixlelin.Framework.PrintableDocument objPrintableDocument = (Ixlelin.Framework.PrintableDocument)asm.CreateInstance(CLASS_NAME);
					// Only the default-layout template is used here, without the per-language
					// lookup that OnSearch and OnInit perform.
					string TEMPLATE_Path = APP_PATH + @"Layouts\Default\UID22007A.lst";
					if (File.Exists(TEMPLATE_Path))
					{
						objWebCells.Wxf_LLViewer = true;
					}
					objPrintableDocument.LOGON_LANG = LOGON_LANG;
					objPrintableDocument.UID_CODE = "UID22007A";
					objPrintableDocument.APP_PATH = APP_PATH;
					objPrintableDocument.Trans = Trans;
					objPrintableDocument.Template = TEMPLATE_Path;
					objPrintableDocument.WXFLite = objUID22007ABB.WXFLite;
					// Execute works from the properties set above, so they must be assigned first;
					// its FileUrl is kept for Render's viewer branch.
					objPrintableDocument.Execute();
					ZZFILE_Url = objPrintableDocument.FileUrl;
					ZZTrace.Error(ZFILE_NAME, ZZFILE_Url);
				}
			}
			// The export button is added only when a cache key exists, because the handler URL
			// needs it to find the cached data.
			if (objXCache.LOGON_CACHE != "")
			{
				VContexts objContextCustom = new VContexts();
				objContextCustom["BUTTON_ID"] = "btn_" + this.UID_CODE;
				objContextCustom["Caption"] = oZZCaptions.Caption(this.UID_CODE, "lbl_Export_Xls");
				objContextCustom["BTN_ATVT_CODE"] = "javascript";
				objContextCustom["STAGEU_STATUS"] = "";
				objContextCustom["STATUS_CODE"] = "";
				// The language is URL-encoded and then JavaScript-string-encoded so it fits inside
				// the single-quoted window.open argument. The cache key, UID and DbName are
				// inserted as they are.
				objContextCustom["XEVENT_CODE"] = "window.open('../UPl/PrintableDocument.ashx?Txt_LOGON_CACHE=" + objXCache.LOGON_CACHE + "&Txt_UID_CODE=" + UID_CODE + "&l=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(LOGON_LANG)) + "&d=" + DbName + "&lnk_DefaultPrintableDocument=xls');";
				objContextCustom["MESSAGE_ID"] = "";
				objContextCustom["STAGE_CODE"] = "";
				objContextCustom["BTN_HK_CODE"] = "";
				objContextCustom["TITLE_ID"] = "";
				objContextCustom["ICON_CODE"] = "Xls.gif";
				oXForm.AddXFuns(objContextCustom);
			}
			objWebHideBox.Text = objWebCells.LOGON_CACHE;
			// Client script that opens the viewer. It receives an empty encoded URL when no
			// document was produced.
			oWindow.Java_Script = string.Format("llViewer('','UID22007A','{0}');", Ixlelin.Framework.Util.ZZGeneral.XUrlEncode(ZZFILE_Url));

		}

		/// <summary>
		/// Same query-and-cache flow as OnPreview without document generation; the new key is
		/// created directly on the cache object.
		/// </summary>
		public override void OnSearch()
		{
			objUID22007ABB.FileName = "UID22007A";
			objUID22007ABB.ZZLiveBlock = ZZLiveBlock;
			objUID22007ABB.ZZLOGON_ID = ZZLOGON_ID;
			objUID22007ABB.Trans = Trans;
			objUID22007ABB.UID_CODE = UID_CODE;
			objUID22007ABB.Process();
			objWebCells.WXFLite = objUID22007ABB.WXFLite;
			objWebCells.LOGON_LANG = LOGON_LANG;
			objWebCells.CHECKBOX = false;
			Ixlelin.Framework.XDataCache objXCache = new Ixlelin.Framework.XDataCache();
			objXCache.LOGON_CACHE = Ixlelin.Framework.Util.ZZGeneral.XUID();
			objXCache.APP_PATH = APP_PATH;
			objXCache.ZZLOGON_ID = ZZLOGON_ID;
			objXCache.ZZLiveBlock = ZZLiveBlock;
			objXCache.DbName = DbName;
			objXCache.UID_CODE = "UID22007A";
			objXCache.IPAddress = Ixlelin.Framework.Util.ZZGeneral.IPAddress();
			objXCache.CONTEXT = objUID22007ABB.WXFLite;
			// Traces the row count before Write so the logged count matches what gets cached.
			ZZTrace.Debug(ZFILE_NAME, objUID22007ABB.WXFLite.RecordCount);
			objXCache.Write();
			// Chooses the language-specific template when it exists. For example, LOGON_LANG "en"
			// selects Layouts\Default\en\UID22007A.lst; otherwise the default-layout file is used.
			string TEMPLATE_Path = APP_PATH + @"Layouts\Default\UID22007A.lst";
			if (this.LOGON_LANG != "")
			{
				if (IsLayoutLangFolder(LOGON_LANG) && File.Exists(APP_PATH + @"Layouts\Default\" + LOGON_LANG + @"\UID22007A.lst"))
				{
					TEMPLATE_Path = APP_PATH + @"Layouts\Default\" + LOGON_LANG + @"\UID22007A.lst";
				}
			}
			// The grid's viewer flag is set only when a template file is present.
			if (File.Exists(TEMPLATE_Path))
			{
				objWebCells.Wxf_LLViewer = true;
			}
			if (objXCache.LOGON_CACHE != "")
			{
				VContexts objContextCustom = new VContexts();
				objContextCustom["BUTTON_ID"] = "btn_" + this.UID_CODE;
				objContextCustom["Caption"] = oZZCaptions.Caption(this.UID_CODE, "lbl_Export_Xls");
				objContextCustom["BTN_ATVT_CODE"] = "javascript";
				objContextCustom["STAGEU_STATUS"] = "";
				objContextCustom["STATUS_CODE"] = "";
				objContextCustom["XEVENT_CODE"] = "window.open('../UPl/PrintableDocument.ashx?Txt_LOGON_CACHE=" + objXCache.LOGON_CACHE + "&Txt_UID_CODE=" + UID_CODE + "&l=" + HttpUtility.JavaScriptStringEncode(HttpUtility.UrlEncode(LOGON_LANG)) + "&d=" + DbName + "&lnk_DefaultPrintableDocument=xls');";
				objContextCustom["MESSAGE_ID"] = "";
				objContextCustom["STAGE_CODE"] = "";
				objContextCustom["BTN_HK_CODE"] = "";
				objContextCustom["TITLE_ID"] = "";
				objContextCustom["ICON_CODE"] = "Xls.gif";
				oXForm.AddXFuns(objContextCustom);
			}
			// The grid and the hidden field receive the same key, so the next postback and the
			// export handler see one cache entry.
			objWebCells.LOGON_CACHE = objXCache.LOGON_CACHE;
			objWebHideBox.Text = objXCache.LOGON_CACHE;
		}



		/// <summary>
		/// Sets the view status to the current event status, which Render later passes to the
		/// window and the grid.
		/// </summary>
		public override void OnCancel()
		{
			string LOGON_CACHE = objWebHideBox.Text;
			this.ZZVIEW_STATUS_CODE = this.ZZEventStatus;
		}

		/// <summary>
		/// Wraps the base pipeline. No exception is rethrown, so Render still runs after a failed
		/// event.
		/// </summary>
		public override void Process()
		{
			// After a failed login or session check in OnInit, the base pipeline is skipped
			// entirely. A denied access right does not set this flag.
			if (cAUTH_CODE == 1)
			{
				return;
			}
			try
			{
				base.Process();
			}
			catch(LogisticException e)
			{
				Ixlelin.Framework.MessageInfo oMessageInfo = new Ixlelin.Framework.MessageInfo();
				oMessageInfo.DbName = DbName;
				oMessageInfo.Trans = Trans;
				oMessageInfo.ZZLiveBlock = ZZLiveBlock;
				oWindow.MessageBox(oMessageInfo.XMessageInfo(UID_CODE, e.Name , e.Logistic , e.Refx));
				ZZTrace.Error(ZFILE_NAME, "<HR>" + "MessageInfo=[" + e.Message + "]"
				                                +  "<HR>Source=[" + e.Source + "]" 
												+  "<HR>StackTrace=[" + e.StackTrace + "]" 
				                                +  "<HR>TargetSite=[" + e.TargetSite + "]");
			}
			catch(StreamException e)
			{
				ZZTrace.Error(ZFILE_NAME, "<HR>" + "MessageInfo=[" + e.Message + "]"
				                                +  "<HR>Source=[" + e.Source + "]" 
												+  "<HR>StackTrace=[" + e.StackTrace + "]" 
				                                +  "<HR>TargetSite=[" + e.TargetSite + "]");
			}
			catch(Exception e)
			{
				ZZTrace.Error(ZFILE_NAME, "<HR>" + "MessageInfo=[" + e.Message + "]"
				                                +  "<HR>Source=[" + e.Source + "]" 
												+  "<HR>StackTrace=[" + e.StackTrace + "]" 
				                                +  "<HR>TargetSite=[" + e.TargetSite + "]");
			}
			finally
			{
				ZZTrace.Debug(ZFILE_NAME, "Finally");
			}
		}
		/// <summary>
		/// Sets up session and language, checks authorization, then builds the toolbar, the
		/// generated search form and the grid. The window init and _Initialize run at the end
		/// whatever the check result.
		/// </summary>
		public override void OnInit(HttpContext objHttpContext)
		{
			this.UID_CODE = "UID22007A";
			objXStatus.OnInit(objHttpContext);
			// Writes the screen id and the query id QID22007A into the status object so they
			// travel with the page state.
			objXStatus["ZZXUID_CODE"] = this.UID_CODE;
			objXStatus["ZZUSQL_CODE"] = "QID22007A";
			ZZLiveBlock = objXStatus["ZZLiveBlock"];
			ZZEventStatus = objXStatus["ZZEventStatus"];
			ZZEventArgs = objXStatus["ZZEventArgs"];
			ZZVIEW_STATUS_CODE = objXStatus["ZZVIEW_STATUS_CODE"];
			LOGON_LANG = objXStatus["LOGON_LANG"];
			DbName = Ixlelin.Framework.Util.ZZGeneral.DbName();
			// The stream context is bound to the resolved database name; every query and helper
			// below shares it.
			Trans = new StreamContext(DbName);
			Ixlelin.Framework.XLiveManagement objXLive = Ixlelin.Framework.XLiveManagement.getInstance();
			objXLive.DbName = DbName;

			// When the status carries no language, the live block supplies it, and it is written
			// back so later requests already have it.
			if (LOGON_LANG == "")
			{
				LOGON_LANG = objXLive[ZZLiveBlock].getValue("LOGON_LANG");
				objXStatus["LOGON_LANG"] = LOGON_LANG;
			}
			// An empty logon id here leads to the session-timeout branch below.
			ZZLOGON_ID = objXLive[ZZLiveBlock].getValue("LOGON_ID");
			_DocsPermission.ZZLiveBlock = ZZLiveBlock;
			_DocsPermission.Trans = Trans;
			oZZCaptions = new Ixlelin.Framework.ZZCaptions();
			oZZCaptions.ZZLiveBlock = ZZLiveBlock;
			oZZCaptions.DbName = DbName;
			oZZCaptions.LOGON_LANG = LOGON_LANG;
			oWindow.ZZLiveBlock = ZZLiveBlock;
			// Panels are built and added before the authorization check, so they are present even
			// when access fails.
			Ixlelin.Framework.UI.dbTab objDBPanels = new Ixlelin.Framework.UI.dbTab();
			objDBPanels.ZZLiveBlock = ZZLiveBlock;
			objDBPanels.Trans = Trans;
			objDBPanels.LOGON_LANG = LOGON_LANG;
			objDBPanels.UID_CODE = UID_CODE;
			objDBPanels.Create();
			objWebPanels = objDBPanels.Panels;
			oWindow.DbName = DbName;
			oWindow.AddPanels(objWebPanels);
			// Three nested checks, in order: a non-empty logon id, a valid request for the live
			// block, and the ACCESS right for this screen.
			if (!ZZLOGON_ID.Equals(""))
			{
				if (objXLive.CheckValidRequest(ZZLiveBlock))
				{
					if (_DocsPermission.AccessRight(UID_CODE, ZZLOGON_ID, "ACCESS"))
					{
						oZZCaptions.LoadCaption();
						Ixlelin.Framework.UI.dbToolbar oToolBar = new Ixlelin.Framework.UI.dbToolbar();
						oToolBar.ZZLiveBlock = ZZLiveBlock;
						oToolBar.LOGON_LANG = LOGON_LANG;
						oToolBar.BTNS_CODE = "QUERY";
						oToolBar.UID_CODE = UID_CODE;
						oToolBar.Trans = Trans;
						string TEMPLATE_Path = APP_PATH + @"Layouts\Default\UID22007A.lst";
						if (this.LOGON_LANG != "")
						{
							if (IsLayoutLangFolder(LOGON_LANG) && File.Exists(APP_PATH + @"Layouts\Default\" + LOGON_LANG + @"\UID22007A.lst"))
							{
								TEMPLATE_Path = APP_PATH + @"Layouts\Default\" + LOGON_LANG + @"\UID22007A.lst";
							}
						}
						// The toolbar gets PRN status only when a template exists and the client
						// is not mobile; otherwise it gets QRY.
						if (File.Exists(TEMPLATE_Path) && !Ixlelin.Framework.Util.ZZGeneral.IsMobile())
						{
							oToolBar.ODTP_STATUS_CODE = "PRN";
						}
						else
						{
							oToolBar.ODTP_STATUS_CODE = "QRY";
						}
						oToolBar.Process();
						objWebBTNS = oToolBar.XWebBTNS;
						oWindow.AddToolBar(objWebBTNS);
						oXForm = new Ixlelin.Framework.UI.XForm();
						oXForm.ZZLiveBlock = objXStatus["ZZLiveBlock"];
						oXForm.Trans = Trans;
						oXForm.UID_CODE = UID_CODE;
						oXForm.LOGON_LANG = LOGON_LANG;
						Ixlelin.Framework.ZZUSRDefine objUSRDefine = new Ixlelin.Framework.ZZUSRDefine();
						objUSRDefine.ZZLiveBlock = ZZLiveBlock;
						Ixlelin.Framework.UI.WebTR objWebTR = new Ixlelin.Framework.UI.WebTR();
						Ixlelin.Framework.XOption objXOption = new Ixlelin.Framework.XOption();
						objXOption.ZZLiveBlock = objXStatus["ZZLiveBlock"];
						objXOption.UID_CODE = UID_CODE;
						objXOption.Trans = Trans;
						objXOption.LOGON_LANG = LOGON_LANG;
						objXOption.All_Opt = true;
						// Reused for every option column; OPT_CODE is reassigned before each
						// Process call.
						Ixlelin.Framework.XOption objXOption_stage = new Ixlelin.Framework.XOption();
						objXOption_stage.ZZLiveBlock = ZZLiveBlock;
						objXOption_stage.UID_CODE = UID_CODE;
						objXOption_stage.Trans = Trans;
						objXOption_stage.LOGON_LANG = LOGON_LANG;
						if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_FILE_Viewer") == "Y")
						{
							FILE_Viewer = true;
						}
						else
						{
							FILE_Viewer = false;
						}
						QueryRows objRows = new QueryRows(Trans);
						// Active field definitions for this screen, in ORDINAL order. That order
						// sets the order of the generated controls.
						objRows.CommandText = "SELECT * FROM ZUPRGDTM WHERE UID_CODE = '" + UID_CODE + "' AND ACTIVE_BIT<>0 ORDER BY ORDINAL";
						objRows.Open();
						// Control indexes start at 10000 and increase by one per control, so a
						// date range uses two consecutive indexes.
						int IDX = 10000;
						while(!objRows.EOF)
						{
							string TABLE_NAME = objRows.getValue("TABLE_NAME");
							string COLUMN_NAME = objRows.getValue("COLUMN_NAME");
							string STAGEU_STATUS = objRows.getValue("STAGEU_STATUS");
							string BASE_COLUMN_NAME = objRows.getValue("BASE_COLUMN_NAME");
							string BASE_TABLE_NAME = objRows.getValue("BASE_TABLE_NAME");
							string COLUMN_CLASS_CODE = objRows.getValue("COLUMN_CLASS_CODE");
							string COLUMN_TP_CODE = objRows.getValue("COLUMN_TP_CODE");
							string DATA_VIEWER = objRows.getValue("DATA_VIEWER");
							string RELY_DEFAULT = objRows.getValue("RELY_DEFAULT");
							string RELY_VIEW = objRows.getValue("RELY_VIEW");
							string OPT_CODE = objRows.getValue("OPT_CODE");
							// A field is compulsory exactly when its definition is not nullable.
							bool COLUMN_COMPULSARY = !objRows.getBoolean("COLUMN_NULLABLE");
							bool LINE_REVEAL = objRows.getBoolean("LINE_REVEAL");
							bool NEW_LINE = objRows.getBoolean("NEW_LINE");
							string LABEL_ID = objRows.getValue("LABEL_ID");
							int COLS_SPAN = objRows.getInteger("COLS_SPAN");
							int ROWS_SPAN = objRows.getInteger("ROWS_SPAN");
							int HEIGHT = objRows.getInteger("COLUMN_HEIGHT");
							int DECIMAL_POINT = 0;
							// For example, table PPODTLM, column PPO_NO and DbName DB1 give
							// COLUMN_IDX "PPODTLM_PPO_NO", the cache key
							// "DB1_COLUMN_PPODTLM_PPO_NO" and the control name
							// "Txt_PPODTLM_PPO_NO".
							string COLUMN_IDX = TABLE_NAME + "_" + COLUMN_NAME;
							string KEY = DbName + "_COLUMN_" + COLUMN_IDX;
							// A cached entry replaces the type read from ZUPRGDTM with the one
							// stored for the column.
							if (oData.ContainsKey(KEY))
							{
								VContexts objContexts = oData[KEY];
								COLUMN_TP_CODE = objContexts.getValue("COLUMN_TP_CODE");
								DECIMAL_POINT = objContexts.getInteger("DECIMAL_POINT");
							}
							else
							{
								// On a cache miss, ZUCOLUTM supplies the type and decimals.
								// Without a matching row, the ZUPRGDTM type and 0 decimals are
								// stored instead, so the miss is not queried again.
								QueryRows objColRows = new QueryRows(Trans);
								VContexts objContextColumns = new VContexts();
								objColRows.CommandText = "SELECT COLUMN_TP_CODE,DECIMAL_POINT FROM ZUCOLUTM WHERE TABLE_NAME = '" + TABLE_NAME + "' AND COLUMN_NAME='" + COLUMN_NAME + "'";
								objColRows.Open();
								if (!objColRows.EOF)
								{
									objContextColumns["COLUMN_TP_CODE"] = objColRows.getValue("COLUMN_TP_CODE");
									objContextColumns["DECIMAL_POINT"] = objColRows.getInteger("DECIMAL_POINT");
								}
								else
								{
									objContextColumns["COLUMN_TP_CODE"] = COLUMN_TP_CODE;
									objContextColumns["DECIMAL_POINT"] = 0;
								}
								objColRows.Close();
								oData[KEY] = objContextColumns;
								COLUMN_TP_CODE = objContextColumns.getValue("COLUMN_TP_CODE");
								DECIMAL_POINT = objContextColumns.getInteger("DECIMAL_POINT");
							}
							// The column class's decimal count overrides the column's own. This
							// lookup is not cached and runs for every such field.
							if (COLUMN_TP_CODE == "decimal" && COLUMN_CLASS_CODE !="")
							{
								QueryRows objClass = new QueryRows(Trans);
								objClass.CommandText = "SELECT DECIMAL_POINT FROM ZTCLASSM WHERE COLUMN_CLASS_CODE = '" + COLUMN_CLASS_CODE + "'";
								objClass.Open();
								if (!objClass.EOF)
								{
									DECIMAL_POINT = objClass.getInteger("DECIMAL_POINT");
								}
								objClass.Close();
							}
							// Dates become a range with a _FM box and, except for the VARIABLE
							// table, a _TO box. NEW_LINE false keeps the _TO box on the same line
							// as the _FM box.
							if (COLUMN_TP_CODE == "datetime")
							{
								Ixlelin.Framework.UI.WebDateBox objWebDateBox = new Ixlelin.Framework.UI.WebDateBox();
								objWebDateBox.Name = "Txt_" + COLUMN_IDX + "_FM";
								objWebDateBox.Length = 40;
								objWebDateBox.Height = HEIGHT;
								objWebDateBox.Decimal_Point = DECIMAL_POINT;
								objWebDateBox.STATUS_CODE = STAGEU_STATUS;
								objWebDateBox.Compulsory = COLUMN_COMPULSARY;
								objWebDateBox.Caption = oZZCaptions.Caption(this.UID_CODE , LABEL_ID);
								objWebDateBox.COLSPAN = COLS_SPAN;
								objWebDateBox.ROWSPAN = ROWS_SPAN;
								objWebDateBox.NEW_LINE = NEW_LINE;
								objWebDateBox.NEW_CELL = true;
								objWebDateBox.LINE_REVEAL = LINE_REVEAL;
								objWebDateBox.Index = IDX++;
								oXForm.AddObject(objWebDateBox);
								if (TABLE_NAME != "VARIABLE")
								{
									objWebDateBox = new Ixlelin.Framework.UI.WebDateBox();
									objWebDateBox.Name = "Txt_" + COLUMN_IDX + "_TO";
									objWebDateBox.Length = 40;
									objWebDateBox.Height = HEIGHT;
									objWebDateBox.Decimal_Point = DECIMAL_POINT;
									objWebDateBox.STATUS_CODE = STAGEU_STATUS;
									objWebDateBox.Compulsory = COLUMN_COMPULSARY;
									objWebDateBox.Caption = oZZCaptions.Caption(this.UID_CODE , LABEL_ID);
									objWebDateBox.COLSPAN = COLS_SPAN;
									objWebDateBox.ROWSPAN = ROWS_SPAN;
									objWebDateBox.NEW_LINE = false;
									objWebDateBox.NEW_CELL = true;
									objWebDateBox.LINE_REVEAL = LINE_REVEAL;
									objWebDateBox.Index = IDX++;
									oXForm.AddObject(objWebDateBox);
								}
							}
							else if (COLUMN_TP_CODE == "decimal")
							{
								Ixlelin.Framework.UI.WebDigitBox objWebDigitBox = new Ixlelin.Framework.UI.WebDigitBox();
								objWebDigitBox.Name = "Txt_" + COLUMN_IDX;
								objWebDigitBox.Length = 8;
								objWebDigitBox.Height = HEIGHT;
								objWebDigitBox.Decimal_Point = DECIMAL_POINT;
								objWebDigitBox.STATUS_CODE = STAGEU_STATUS;
								objWebDigitBox.Compulsory = COLUMN_COMPULSARY;
								objWebDigitBox.Caption = oZZCaptions.Caption(this.UID_CODE , LABEL_ID);
								objWebDigitBox.COLSPAN = COLS_SPAN;
								objWebDigitBox.ROWSPAN = ROWS_SPAN;
								objWebDigitBox.NEW_LINE = NEW_LINE;
								objWebDigitBox.NEW_CELL = true;
								objWebDigitBox.LINE_REVEAL = LINE_REVEAL;
								objWebDigitBox.Index = IDX++;
								oXForm.AddObject(objWebDigitBox);
							}
							else if (COLUMN_TP_CODE == "boolean")
							{
								Ixlelin.Framework.UI.WebCheckBox objWebCheckBox = new Ixlelin.Framework.UI.WebCheckBox();
								objWebCheckBox.Name = "Txt_" + COLUMN_IDX;
								objWebCheckBox.Length = 8;
								objWebCheckBox.Height = HEIGHT;
								objWebCheckBox.STATUS_CODE = STAGEU_STATUS;
								objWebCheckBox.Compulsory = COLUMN_COMPULSARY;
								objWebCheckBox.Caption = oZZCaptions.Caption(this.UID_CODE , LABEL_ID);
								objWebCheckBox.COLSPAN = COLS_SPAN;
								objWebCheckBox.ROWSPAN = ROWS_SPAN;
								objWebCheckBox.NEW_LINE = NEW_LINE;
								objWebCheckBox.NEW_CELL = true;
								objWebCheckBox.LINE_REVEAL = LINE_REVEAL;
								objWebCheckBox.Index = IDX++;
								oXForm.AddObject(objWebCheckBox);
							}
							else if (OPT_CODE != "")
							{
								Ixlelin.Framework.UI.WebOption objWebOption = new Ixlelin.Framework.UI.WebOption();
								objWebOption.Name = "Txt_" + COLUMN_IDX;
								objWebOption.Length = 40;
								objWebOption.Height = HEIGHT;
								objWebOption.Decimal_Point = DECIMAL_POINT;
								objWebOption.STATUS_CODE = STAGEU_STATUS;
								objWebOption.Compulsory = COLUMN_COMPULSARY;
								objWebOption.Caption = oZZCaptions.Caption(this.UID_CODE , LABEL_ID);
								objWebOption.COLSPAN = 4;
								objWebOption.ROWSPAN = ROWS_SPAN;
								objWebOption.NEW_LINE = NEW_LINE;
								objWebOption.NEW_CELL = true;
								objWebOption.LINE_REVEAL = LINE_REVEAL;
								objWebOption.Index = IDX++;
								objXOption_stage.OPT_CODE = OPT_CODE;
								objXOption_stage.Process();
								objWebOption.Option = objXOption_stage.Option;
								oXForm.AddObject(objWebOption);
							}
							else
							{
								Ixlelin.Framework.UI.WebTextBox objWebTextBox = new Ixlelin.Framework.UI.WebTextBox();
								objWebTextBox.Name = "Txt_" + COLUMN_IDX;
								objWebTextBox.Length = 40;
								objWebTextBox.Height = HEIGHT;
								objWebTextBox.Decimal_Point = DECIMAL_POINT;
								objWebTextBox.STATUS_CODE = STAGEU_STATUS;
								objWebTextBox.Compulsory = COLUMN_COMPULSARY;
								objWebTextBox.Caption = oZZCaptions.Caption(this.UID_CODE , LABEL_ID);
								objWebTextBox.COLSPAN = 4;
								objWebTextBox.ROWSPAN = ROWS_SPAN;
								objWebTextBox.NEW_LINE = NEW_LINE;
								objWebTextBox.NEW_CELL = true;
								objWebTextBox.LINE_REVEAL = LINE_REVEAL;
								objWebTextBox.Index = IDX++;
								// RELY_DEFAULT attaches a lookup browser that targets
								// BASE_TABLE_NAME.BASE_COLUMN_NAME.
								if (RELY_DEFAULT != "")
								{
									Ixlelin.Framework.UI.WebBrowser objBrowser = new Ixlelin.Framework.UI.WebBrowser();
									objBrowser.UGET_CODE = RELY_DEFAULT;
									objBrowser.Data_Viewer = DATA_VIEWER;
									objBrowser.ACTIVE_FIELD = BASE_TABLE_NAME + "." + BASE_COLUMN_NAME;
									objWebTextBox.Browser = objBrowser;
								}
								// On blur, a non-empty RELY_VIEW triggers a VIEW refresh and takes
								// precedence. Otherwise a non-empty RELY_DEFAULT triggers an XREF
								// refresh and also sets UGET_CODE.
								if (RELY_VIEW != "")
								{
									objWebTextBox.OnBlurEvents = "RefreshData('" + RELY_VIEW + "','VIEW','Txt_" + COLUMN_IDX + "');";
								}
								else
								{
									if (RELY_DEFAULT != "")
									{
										objWebTextBox.OnBlurEvents = "RefreshData('" + RELY_DEFAULT + "','XREF','Txt_" + COLUMN_IDX + "');";
										objWebTextBox.UGET_CODE = RELY_DEFAULT;
									}
								}
								oXForm.AddObject(objWebTextBox);
							}
							// Advances the cursor; the loop ends at EOF.
							objRows.MoveNext();
						}
						objRows.Close();
						objPPODTLM_XUID_CODE.Name = "Txt_PPODTLM_XUID_CODE";
						objPPODTLM_XUID_CODE.Caption = oZZCaptions.Caption(this.UID_CODE, "lbl_XUID_CODE");
						objPPODTLM_XUID_CODE.Text = "UID22007A";
						oXForm.AuthObject(objPPODTLM_XUID_CODE);
						// This name matches the Txt_LOGON_CACHE parameter used in the export URL
						// and the viewer URL.
						objWebHideBox.Name = "Txt_LOGON_CACHE";
						oXForm.AddObject(objWebHideBox);
						// The grid name equals the query id set in the status object. The grid is
						// read-only, shows 20 rows per page and is added before the form.
						objWebCells.Name = "QID22007A";
						objWebCells.PickUp = false;
						objWebCells.Trans = Trans;
						objWebCells.ZZLiveBlock = ZZLiveBlock;
						objWebCells.AsyncWxfPage = false;
						objWebCells.OperationMode = "ReadOnly";
						objWebCells.PageSize = 20;
						objWebCells.DbName = DbName;
						objWebCells.LOGON_LANG = LOGON_LANG;
						oWindow.AddWxfPanel(objWebCells);
						oWindow.AddWebForm(oXForm);
					}
					else
					{
						 // Access denied: a message is shown but no form or grid is added, and
						 // cAUTH_CODE stays 0.
						 oWindow.MessageBox(oZZCaptions.Caption(UID_CODE, "lbl_AccessRight"));
					}
				}
				else
				{
					// The request check failed; blocks Process and shows the invalid-login
					// message.
					cAUTH_CODE = 1;
					oWindow.MessageBox(oZZCaptions.Caption(UID_CODE, "lbl_InValidLogin"));
				}
			}
			else
			{
				// No logon id means the session expired; blocks Process the same way.
				cAUTH_CODE = 1;
				oWindow.MessageBox(oZZCaptions.Caption(UID_CODE, "lbl_SessionTimeOut"));
			}
			oWindow.OnInit(objHttpContext);
			_Initialize(objHttpContext);
		}

		/// <summary>
		/// True only when lang resolves to a folder strictly below Layouts\Default. "en" passes,
		/// while "..\x" (which resolves outside) and "" (which resolves to the base itself) fail.
		/// Path errors also return false.
		/// </summary>
		private bool IsLayoutLangFolder(string lang)
		{
			try
			{
				string baseDir = Path.GetFullPath(APP_PATH + @"Layouts\Default\");
				string langDir = Path.GetFullPath(baseDir + lang + @"\");
				return langDir.Length > baseDir.Length && langDir.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// For each lnk_ request parameter that is non-empty, traces its value and copies it into
		/// the matching control; empty parameters leave the control unchanged.
		/// </summary>
		private void _Initialize(HttpContext objHttpContext)
		{
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_PPO_NO") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_PPO_NO=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_PPO_NO") + "]");
			   objPPODTLM_PPO_NO.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_PPO_NO");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_SERIAL_NO") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_SERIAL_NO=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_SERIAL_NO") + "]");
			   objPPODTLM_SERIAL_NO.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_SERIAL_NO");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_BUYER_CODE") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_BUYER_CODE=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_BUYER_CODE") + "]");
			   objPPODTLM_BUYER_CODE.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_BUYER_CODE");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_VEN_CODE") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_VEN_CODE=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_VEN_CODE") + "]");
			   objPPODTLM_VEN_CODE.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_VEN_CODE");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PARTBLM_CAT_CODE") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PARTBLM_CAT_CODE=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PARTBLM_CAT_CODE") + "]");
			   objPARTBLM_CAT_CODE.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PARTBLM_CAT_CODE");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_ITEM_NO") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_ITEM_NO=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_ITEM_NO") + "]");
			   objPPODTLM_ITEM_NO.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_ITEM_NO");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_PPO_REQ_DATE") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_PPO_REQ_DATE=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_PPO_REQ_DATE") + "]");
			   objPPODTLM_PPO_REQ_DATE.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_PPO_REQ_DATE");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_CTR_CODE") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_CTR_CODE=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_CTR_CODE") + "]");
			   objPPODTLM_CTR_CODE.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_CTR_CODE");
			}
			if (Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_ACCEPT_BIT") != "")
			{
				ZZTrace.Debug(ZFILE_NAME, "lnk_PPODTLM_ACCEPT_BIT=[" + Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_ACCEPT_BIT") + "]");
			   objPPODTLM_ACCEPT_BIT.Text = Ixlelin.Framework.Util.ZZGeneral.XRequest("lnk_PPODTLM_ACCEPT_BIT");
			}
		}

		/// <summary>
		/// Writes either a minimal viewer page for the generated document or the full window with
		/// its grid.
		/// </summary>
		public override void Render(HtmlTextWriter objTextWriter)
		{
		bool bFILE_Exists = false;
		ZZTrace.Debug(ZFILE_NAME, ZZFILE_Url);
		if (ZZFILE_Url != "")
		{
			ZZTrace.Debug(ZFILE_NAME, ZZFILE_Url);
			// Existence is checked here, at render time, so a file removed after preview falls
			// back to the normal window.
			if (File.Exists(ZZFILE_Url))
			{
				bFILE_Exists = true;
			}
		}
		// The flag and an existing file are both required; either one alone renders the normal
		// window.
		if (FILE_Viewer && bFILE_Exists)
		{
			objTextWriter.WriteLine("<html>");
			objTextWriter.WriteLine("<head>");
			objTextWriter.WriteLine("</head>");
			objTextWriter.WriteLine("<body bgcolor=#F3F6FC topmargin=0 leftmargin=2 marginwidth=0 marginheight=0 border=0 onload='javascript:ZZXWindow();'>");
			objTextWriter.WriteLine("<form name=frmGlobal method=post id=frmGlobal>");
			objTextWriter.WriteLine("</form>");
			// The viewer fetches the file through the handler, passing the cache key from the
			// hidden field, the encoded file path and the encoded language.
			oWebDocViewer.FileUrl = "PrintableDocument.ashx?Txt_LOGON_CACHE=" + this.objWebHideBox.Text + "&Txt_UID_CODE=UID22007A&Txt_FileURL=" + Ixlelin.Framework.Util.ZZGeneral.XUrlEncode(ZZFILE_Url) + "&Txt_LOGON_LANG=" + Ixlelin.Framework.Util.ZZGeneral.XUrlEncode(this.LOGON_LANG);
			oWebDocViewer.Render(objTextWriter);
			objTextWriter.WriteLine("</body>");
			objTextWriter.WriteLine("</html>");
			// Ends rendering so none of the window markup follows the viewer page.
			return;
		}
		objWebCells.ZZLiveBlock = ZZLiveBlock;
		oWindow.Trans = Trans;
		oWindow.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
		// The view status is written into the status object before it is handed to the window, so
		// it is carried with the page state.
		objXStatus["ZZVIEW_STATUS_CODE"] = ZZVIEW_STATUS_CODE;
		objWebCells.STATUS_CODE = "VIEW";
		objWebCells.VIEW_STATUS_CODE = ZZVIEW_STATUS_CODE;
		objWebCells.LOGON_LANG = LOGON_LANG;
		// The grid processes here, after the event handler has bound WXFLite to it.
		objWebCells.Process();
		objWebCells.AsyncWxfPage = false;
		oWindow.WindowsStatus = objXStatus;
		oWindow.UID_CODE = "UID22007A";
		oWindow.LOGON_LANG = LOGON_LANG;
		oWindow.APP_PATH = APP_PATH;
		oWindow.Template = "";
		oWindow.Render(objTextWriter);
		StringBuilder Blocks = new StringBuilder();
		StringWriter CodeBlock = new StringWriter(Blocks);
		// The status object and the window write their code blocks, in that order, into a local
		// buffer.
		objXStatus.CodeBlock(CodeBlock);
		oWindow.CodeBlock(CodeBlock);
		}
	}
}
