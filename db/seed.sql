INSERT INTO ZUPRGDTM (UID_CODE, ORDINAL, ACTIVE_BIT, TABLE_NAME, COLUMN_NAME, BASE_TABLE_NAME, BASE_COLUMN_NAME, COLUMN_CLASS_CODE,
  DATA_VIEWER, RELY_DEFAULT, COLUMN_NULLABLE, NEW_LINE, LABEL_ID, COLS_SPAN, ROWS_SPAN, COLUMN_HEIGHT) VALUES
 ('UID22007A', 10, 1, 'PPODTLM', 'PPO_NO', 'PPOHDRM', 'PPO_NO', '', 'PPO_NO', 'QPPOHDRM', 1, 1, 'lbl_PPO_NO', 4, 1, 1),
 ('UID22007A', 20, 1, 'PPODTLM', 'SERIAL_NO', '', '', 'SEQ', '', '', 1, 0, 'lbl_SERIAL_NO', 2, 1, 1),
 ('UID22007A', 30, 1, 'PPODTLM', 'BUYER_CODE', 'BUYERM', 'BUYER_CODE', '', 'BUYER_CODE', 'QBUYERM', 1, 1, 'lbl_BUYER_CODE', 4, 1, 1),
 ('UID22007A', 40, 1, 'PPODTLM', 'VEN_CODE', 'VENDORM', 'VEN_CODE', '', 'VEN_CODE', 'QVENDORM', 1, 0, 'lbl_VEN_CODE', 4, 1, 1),
 ('UID22007A', 50, 1, 'PARTBLM', 'CAT_CODE', 'CATM', 'CAT_CODE', '', 'CAT_CODE', 'QCATM', 1, 1, 'lbl_CAT_CODE', 4, 1, 1),
 ('UID22007A', 60, 1, 'PPODTLM', 'ITEM_NO', 'PARTBLM', 'ITEM_NO', '', 'ITEM_NO', 'QPARTBLM', 1, 0, 'lbl_ITEM_NO', 4, 1, 1),
 ('UID22007A', 70, 1, 'PPODTLM', 'PPO_REQ_DATE', '', '', '', '', '', 1, 1, 'lbl_PPO_REQ_DATE', 2, 1, 1),
 ('UID22007A', 80, 1, 'PPODTLM', 'CTR_CODE', 'CTRM', 'CTR_CODE', '', 'CTR_CODE', 'QCTRM', 1, 1, 'lbl_CTR_CODE', 4, 1, 1),
 ('UID22007A', 90, 1, 'PPODTLM', 'ACCEPT_BIT', '', '', '', '', '', 1, 0, 'lbl_ACCEPT_BIT', 2, 1, 1);
INSERT INTO ZUCOLUTM VALUES ('PPODTLM', 'PPO_NO', 'string', 0), ('PPODTLM', 'SERIAL_NO', 'decimal', 2), ('PPODTLM', 'BUYER_CODE', 'string', 0),
 ('PPODTLM', 'VEN_CODE', 'string', 0), ('PARTBLM', 'CAT_CODE', 'string', 0), ('PPODTLM', 'ITEM_NO', 'string', 0),
 ('PPODTLM', 'PPO_REQ_DATE', 'datetime', 0), ('PPODTLM', 'CTR_CODE', 'string', 0), ('PPODTLM', 'ACCEPT_BIT', 'boolean', 0);
INSERT INTO ZTCLASSM VALUES ('SEQ', 0);
INSERT INTO PARTBLM VALUES ('IT-100', 'Steel bolt M8', 'HW'), ('IT-200', 'Copper wire 2mm', 'EL'), ('IT-300', 'Hex nut M8', 'HW');
INSERT INTO PPODTLM VALUES
 ('PO2601', 1, 'B01', 'V100', 'IT-100', '2026-01-10', 500, 'C10', 1),
 ('PO2601', 2, 'B01', 'V100', 'IT-300', '2026-01-20', 500, 'C10', 1),
 ('PO2602', 1, 'B02', 'V200', 'IT-200', '2026-02-05', 120.5, 'C20', 0),
 ('PO2602', 2, 'B02', 'V200', 'IT-100', '2026-02-28', 80, 'C20', 1),
 ('PO2603', 1, 'B01', 'V200', 'IT-200', '2026-03-15', 60, 'C10', 0),
 ('PO2603', 2, 'B01', 'V100', 'IT-300', '2026-04-01', 1000, 'C20', 1);
-- U001 holds ACCESS on UID22007A, U002 doesn't; LB0003 is U001 signed in from another address.
INSERT INTO ZZLIVEM VALUES ('LB0001', 'U001', 'en', '127.0.0.1'), ('LB0002', 'U002', 'en', '127.0.0.1'), ('LB0003', 'U001', 'en', '192.0.2.10');
INSERT INTO ZZACCESSM VALUES ('UID22007A', 'U001', 'ACCESS');
INSERT INTO ZZCAPTM VALUES
 ('', 'lbl_UID22007A', 'en', 'Purchase Order Line Query'), ('', 'lbl_ZZCOMP_CODE', 'en', 'Demo Trading Co.'),
 ('', 'lbl_ZZCONTINUE', 'en', 'Continued'), ('', 'lbl_ZZFINISH', 'en', 'End of report'), ('', 'lbl_ZZRANGE_FM', 'en', 'From'),
 ('', 'lbl_ZZRANGE_TO', 'en', 'To'), ('', 'lbl_ZZPRINT_DATE', 'en', 'Printed'), ('', 'lbl_ZZPRINT_TIME', 'en', 'Time'),
 ('', 'lbl_SEARCH', 'en', 'Search'), ('', 'lbl_CANCEL', 'en', 'Cancel'), ('', 'lbl_PREVIEW', 'en', 'Preview'),
 ('', 'lbl_SessionTimeOut', 'en', 'Your session has timed out. Please sign in again.'),
 ('', 'lbl_InValidLogin', 'en', 'This session was signed in from another address.'),
 ('', 'lbl_AccessRight', 'en', 'You have no access right to this screen.'),
 ('', 'msg_RefxNotFound', 'en', 'The query definition {0} is missing from {1}.'),
 ('UID22007A', 'lbl_PPO_NO', 'en', 'PO No.'), ('UID22007A', 'lbl_SERIAL_NO', 'en', 'Line'), ('UID22007A', 'lbl_BUYER_CODE', 'en', 'Buyer'),
 ('UID22007A', 'lbl_VEN_CODE', 'en', 'Vendor'), ('UID22007A', 'lbl_CAT_CODE', 'en', 'Category'), ('UID22007A', 'lbl_ITEM_NO', 'en', 'Item No.'),
 ('UID22007A', 'lbl_ITEM_DESC', 'en', 'Description'), ('UID22007A', 'lbl_PPO_REQ_DATE', 'en', 'Required Date'),
 ('UID22007A', 'lbl_PPO_QTY', 'en', 'Quantity'), ('UID22007A', 'lbl_CTR_CODE', 'en', 'Cost Centre'), ('UID22007A', 'lbl_ACCEPT_BIT', 'en', 'Accepted'),
 ('UID22007A', 'lbl_XUID_CODE', 'en', 'Screen'), ('UID22007A', 'lbl_Export_Xls', 'en', 'Export Xls'), ('UID22007A', 'lbl_Page_No', 'en', 'Page');
INSERT INTO ZZREFXM VALUES ('QDD22007A', 'SELECT PPODTLM.PPO_NO, PPODTLM.SERIAL_NO, PPODTLM.BUYER_CODE, PPODTLM.VEN_CODE, PPODTLM.ITEM_NO, PARTBLM.ITEM_DESC, PARTBLM.CAT_CODE, PPODTLM.PPO_REQ_DATE, PPODTLM.PPO_QTY, PPODTLM.CTR_CODE, PPODTLM.ACCEPT_BIT FROM PPODTLM INNER JOIN PARTBLM ON PARTBLM.ITEM_NO = PPODTLM.ITEM_NO ORDER BY PPODTLM.PPO_NO, PPODTLM.SERIAL_NO');
INSERT INTO ZZREFXD VALUES ('QDD22007A', 10, 'PPODTLM', 'PPO_NO', 'PPODTLM', 'PPO_NO LIKE'), ('QDD22007A', 20, 'PPODTLM', 'SERIAL_NO', 'PPODTLM', 'SERIAL_NO'),
 ('QDD22007A', 30, 'PPODTLM', 'BUYER_CODE', 'PPODTLM', 'BUYER_CODE'), ('QDD22007A', 40, 'PPODTLM', 'VEN_CODE', 'PPODTLM', 'VEN_CODE'),
 ('QDD22007A', 50, 'PARTBLM', 'CAT_CODE', 'PARTBLM', 'CAT_CODE'), ('QDD22007A', 60, 'PPODTLM', 'ITEM_NO', 'PPODTLM', 'ITEM_NO LIKE'),
 ('QDD22007A', 70, 'PPODTLM', 'PPO_REQ_DATE_FM', 'PPODTLM', 'PPO_REQ_DATE >='), ('QDD22007A', 71, 'PPODTLM', 'PPO_REQ_DATE_TO', 'PPODTLM', 'PPO_REQ_DATE <='),
 ('QDD22007A', 80, 'PPODTLM', 'CTR_CODE', 'PPODTLM', 'CTR_CODE'), ('QDD22007A', 90, 'PPODTLM', 'ACCEPT_BIT', 'PPODTLM', 'ACCEPT_BIT');
