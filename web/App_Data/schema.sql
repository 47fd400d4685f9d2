-- Schema and seed rows of the database that the site and the console programs share (SQLite).
-- Applied to a new file by scripts/env.sh; applying it again resets the database.
DROP TABLE IF EXISTS [Settings];
DROP TABLE IF EXISTS [Users];
DROP TABLE IF EXISTS [PrinterTypes];
DROP TABLE IF EXISTS [Devices];
DROP TABLE IF EXISTS [Prices];
DROP TABLE IF EXISTS [Permissions];
DROP TABLE IF EXISTS [QuotaPolicy];
DROP TABLE IF EXISTS [BillCodes];
DROP TABLE IF EXISTS [LDAP];
DROP TABLE IF EXISTS [Log];
DROP VIEW IF EXISTS [QR-Printers];
DROP VIEW IF EXISTS [QR-Users];
DROP VIEW IF EXISTS [QR-Billcodes];
DROP VIEW IF EXISTS [QR-Pages];
DROP VIEW IF EXISTS [QPrinters];
DROP VIEW IF EXISTS [QUsers];
DROP VIEW IF EXISTS [QBillcodes];
DROP TABLE IF EXISTS [History];

CREATE TABLE [Settings] ([Setting] TEXT PRIMARY KEY, [Value] TEXT);

CREATE TABLE [Users] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [User] TEXT UNIQUE, [AlterMainUser] TEXT, [Descr] TEXT,
  [CardID] TEXT, [Group] TEXT, [Mail] TEXT, [ScanToFolder] TEXT, [Company] TEXT, [Organization] TEXT, [Department] TEXT,
  [PrintOption] INTEGER, [Admin] INTEGER DEFAULT 0, [Exception] INTEGER DEFAULT 0, [Track] INTEGER DEFAULT 0,
  [AutoPrint] INTEGER DEFAULT 0, [WebRelease] INTEGER, [KeypadRelease] INTEGER, [AlternateUser] TEXT, [Secretary] TEXT,
  [KeypadCode] TEXT, [TempCardID] TEXT, [Msg] TEXT, [ForceBillCode] INTEGER, [MaxPagesToConfirm] INTEGER,
  [QuotaPolicy] TEXT, [Limit1] INTEGER, [Limit2] INTEGER, [Limit3] INTEGER, [Limit4] INTEGER, [Limit5] INTEGER,
  [Limit6] INTEGER, [Limit7] INTEGER);

CREATE TABLE [PrinterTypes] ([ID] INTEGER PRIMARY KEY, [PrinterType] TEXT);

CREATE TABLE [Devices] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [IPAddress] TEXT, [Printer] TEXT, [PrinterPort] TEXT,
  [Location] TEXT, [Description] TEXT, [AlternatePrinter] TEXT, [HeavyDutyPrinter] TEXT, [PrinterType] INTEGER,
  [CopyPrint] INTEGER, [DefaultPermission] INTEGER, [MaxPagesToConfirm] INTEGER, [MaxPagesToChangePrinter] INTEGER,
  [ForceBillCode] INTEGER, [CountPsPcl] INTEGER, [SupportDuplex] INTEGER, [SupportFtpMail] INTEGER, [SnmpCounter] INTEGER,
  [DeleteJobOnError] INTEGER, [OpenCopier] INTEGER, [PrinterBudgetUnit] REAL, [FixedMonthlyRentalCost] REAL,
  [AdjustCopy] INTEGER, [DefaultPrintCopy] INTEGER, [ActiveFromTime] TEXT, [ActiveToTime] TEXT, [TimeOutCopy] INTEGER,
  [Site] TEXT, [HVersion] TEXT);

CREATE TABLE [Prices] ([DeviceID] INTEGER, [TypeID] INTEGER, [Price] REAL);

CREATE TABLE [Permissions] ([PrinterName] TEXT, [UserName] TEXT);

CREATE TABLE [QuotaPolicy] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [QuotaPolicyName] TEXT, [LastUpdateDate] DATETIME,
  [DayOfMonth] INTEGER, [EachMonths] INTEGER,
  [Limit1Amount] INTEGER, [Limit1Type] INTEGER, [Limit2Amount] INTEGER, [Limit2Type] INTEGER,
  [Limit3Amount] INTEGER, [Limit3Type] INTEGER, [Limit4Amount] INTEGER, [Limit4Type] INTEGER,
  [Limit5Amount] INTEGER, [Limit5Type] INTEGER, [Limit6Amount] INTEGER, [Limit6Type] INTEGER,
  [Limit7Amount] INTEGER, [Limit7Type] INTEGER);

CREATE TABLE [BillCodes] ([BillCode] TEXT PRIMARY KEY, [Desc] TEXT);

CREATE TABLE [LDAP] ([SentinelField] TEXT PRIMARY KEY, [LDAPField] TEXT);

CREATE TABLE [Log] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Type] INTEGER, [Code] INTEGER, [Event] TEXT,
  [Logged] DATETIME, [Info] TEXT);

-- Print history, one row a job: [PageType] is a PrinterTypes ID, [Price] the price of one page, [Status] one of
-- Printed, Copied, Scanned, Faxed, Deleted, Expired, Canceled, Error, Spooled, Held (the Reports page's status boxes).
CREATE TABLE [History] ([JobID] INTEGER PRIMARY KEY AUTOINCREMENT, [User] TEXT, [DestinationPrinter] TEXT,
  [BillCode] TEXT, [PageType] INTEGER, [Pages] INTEGER, [Copies] INTEGER, [Price] REAL, [Spooled] DATETIME,
  [Released] DATETIME, [Printed] DATETIME, [Status] TEXT);

-- Report views over History, with the user's organization, company, department and group from Users.
CREATE VIEW [QR-Printers] AS SELECT h.[JobID], h.[DestinationPrinter] AS [Printer], h.[User], h.[BillCode],
  t.[PrinterType] AS [PageType], h.[Pages], h.[Copies], h.[Price], h.[Price]*h.[Pages]*h.[Copies] AS [Cost],
  h.[Spooled], h.[Released], h.[Printed], h.[Status], u.[Organization], u.[Company], u.[Department], u.[Group]
  FROM [History] h LEFT JOIN [Users] u ON u.[User]=h.[User] LEFT JOIN [PrinterTypes] t ON t.[ID]=h.[PageType];

CREATE VIEW [QR-Users] AS SELECT h.[JobID], h.[User], u.[Descr], h.[DestinationPrinter], h.[BillCode],
  t.[PrinterType] AS [PageType], h.[Pages], h.[Copies], h.[Price], h.[Price]*h.[Pages]*h.[Copies] AS [Cost],
  h.[Spooled], h.[Released], h.[Printed], h.[Status], u.[Organization], u.[Company], u.[Department], u.[Group]
  FROM [History] h LEFT JOIN [Users] u ON u.[User]=h.[User] LEFT JOIN [PrinterTypes] t ON t.[ID]=h.[PageType];

-- PBW, PCR, PCK, PCC, PSC, PCP: the job's cost when its printer type is 1, 2, 3, 4, 5, 6; PUN: any other type.
CREATE VIEW [QR-Billcodes] AS SELECT h.[JobID], h.[BillCode], h.[User], h.[DestinationPrinter], h.[Pages], h.[Copies],
  h.[Spooled], h.[Released], h.[Status], u.[Organization], u.[Company], u.[Department], u.[Group],
  CASE WHEN h.[PageType] BETWEEN 1 AND 6 THEN 0.0 ELSE h.[Price]*h.[Pages]*h.[Copies] END AS [PUN],
  CASE h.[PageType] WHEN 1 THEN h.[Price]*h.[Pages]*h.[Copies] ELSE 0.0 END AS [PBW],
  CASE h.[PageType] WHEN 2 THEN h.[Price]*h.[Pages]*h.[Copies] ELSE 0.0 END AS [PCR],
  CASE h.[PageType] WHEN 3 THEN h.[Price]*h.[Pages]*h.[Copies] ELSE 0.0 END AS [PCK],
  CASE h.[PageType] WHEN 4 THEN h.[Price]*h.[Pages]*h.[Copies] ELSE 0.0 END AS [PCC],
  CASE h.[PageType] WHEN 5 THEN h.[Price]*h.[Pages]*h.[Copies] ELSE 0.0 END AS [PSC],
  CASE h.[PageType] WHEN 6 THEN h.[Price]*h.[Pages]*h.[Copies] ELSE 0.0 END AS [PCP]
  FROM [History] h LEFT JOIN [Users] u ON u.[User]=h.[User];

-- [Printed] here is the pages printed, [PGroup] that rounded up to tens, [PageType1] the PrinterTypes ID.
CREATE VIEW [QR-Pages] AS SELECT h.[JobID], h.[Pages], h.[Copies], h.[Pages]*h.[Copies] AS [Printed],
  ((h.[Pages]*h.[Copies]+9)/10)*10.0 AS [PGroup], h.[Price], t.[PrinterType] AS [PageType],
  h.[Price]*h.[Pages]*h.[Copies] AS [Cost], h.[Released], h.[Status], h.[User], h.[DestinationPrinter], h.[BillCode],
  h.[PageType] AS [PageType1], u.[Department], u.[Organization], u.[Company], u.[Group]
  FROM [History] h LEFT JOIN [Users] u ON u.[User]=h.[User] LEFT JOIN [PrinterTypes] t ON t.[ID]=h.[PageType];

CREATE VIEW [QPrinters] AS SELECT [DestinationPrinter] AS [Printer], COUNT(*) AS [Jobs], SUM([Pages]*[Copies]) AS [Pages],
  SUM([Price]*[Pages]*[Copies]) AS [Cost] FROM [History] GROUP BY [DestinationPrinter];
CREATE VIEW [QUsers] AS SELECT [User], COUNT(*) AS [Jobs], SUM([Pages]*[Copies]) AS [Pages],
  SUM([Price]*[Pages]*[Copies]) AS [Cost] FROM [History] GROUP BY [User];
CREATE VIEW [QBillcodes] AS SELECT [BillCode], COUNT(*) AS [Jobs], SUM([Pages]*[Copies]) AS [Pages],
  SUM([Price]*[Pages]*[Copies]) AS [Cost] FROM [History] GROUP BY [BillCode];

INSERT INTO [PrinterTypes] VALUES (1, 'B/W'), (2, 'Color'), (3, 'Copy'), (4, 'Color Copy'),
  (5, 'Scan'), (6, 'Fax'), (7, 'Large Format');

-- "None" is the policy without limits (the QuotaPolicy setting's seed); "Default" names no row: the pages take it for the setting's policy.
INSERT INTO [QuotaPolicy] ([QuotaPolicyName], [LastUpdateDate], [DayOfMonth], [EachMonths]) VALUES ('None', '2026-01-01', 1, 1);

INSERT INTO [Settings] ([Setting], [Value]) VALUES
  ('SMTPServer', '127.0.0.1'), ('SMTPPort', '2525'), ('Email', 'admin@print.test'), ('FromEmail', 'printing@print.test'),
  ('EmailLog', '0'), ('LicenseCode', ''), ('ClusterName', ''), ('QuotaPolicy', 'None'), ('PrintOption', '0'),
  ('UdpPort', '7001'), ('AutoSync', '0'), ('LDAPSync', '0'), ('DbSync', '0'), ('ComplexSync', '0'), ('RandomSync', '0'),
  ('ADDomain', '127.0.0.1:3890/dc=example,dc=com'), ('ADUserName', 'cn=sync,dc=example,dc=com'),
  ('ADPass', 'U3luYy1QYXNzMQ=='), ('ADCardCodeKey', 'employeeID'),
  ('DbConnectionString', ''), ('DbTblName', ''), ('DbUserName', ''), ('DbCardCodeField', ''),
  ('DbFirstNameField', ''), ('DbLastNameField', ''),
  ('RemoveAfterHours', '24'), ('ClearHistoryAfterDays', '365'), ('ClearLogAfterDays', '90'), ('ReadCharsFromCard', '0'),
  ('ReadCharsFromCardLeft', '0'), ('MessageTimeOutInfo', '5'), ('MessageTimeOutError', '5'), ('MessageTimeOutCopy', '5'),
  ('MessageTimeOutSelect', '5'), ('DefaultDeviceActiveFromTime', '00:00'), ('DefaultDeviceActiveToTime', '23:59'),
  ('IncrementConstantToCardNumber', '0'), ('LongCardNumber', '0'), ('UITimeout', '60'), ('DefaultBillCode', ''),
  ('DefaultBillCodeDesc', ''), ('ApplSystemUser', ''), ('DbBillCodeConnectionString', ''), ('DbBillCodeFiledName', ''),
  ('DbBillCodeDescription', ''), ('DbBillCodeSetect', ''), ('DBBillCodeUser', ''), ('IgnoreCardLeadingZeroByCount', '0'),
  ('StatusPrinterTimeOut', '5'), ('DelayBeforeReadFromDB', '0'), ('IgnoreIPAfterUser', '0'), ('DefWebRelease', '0'),
  ('DefKeypadRelease', '0'), ('IgnoreCardLeadingZero', '0'), ('ReleaseAllJobsApplUser', '0'), ('ConvertHexToDec', '0'),
  ('ConvertDecToHex', '0'), ('MonitorCheckErrorPrinters', '0'), ('VerifyBillCode', '0'), ('ConfirmPrintJobPopUp', '0'),
  ('UpdateUserLimits', '0'), ('ShowQuotaOnPanel', '0'), ('DisplayLanguage', '0'), ('ShowUnauthorizedCard', '0'),
  ('ShowTimeOnListJobs', '0'), ('MonitorResetComTcp', '0'), ('DisablePrintingOnPrinterError', '0'),
  ('AllowKeypadReleasebyCardId', '0'), ('SupportMultiServers', '0'), ('RemoveLeftSymbolsFromUserName', '0'),
  ('CheckDBBillCodeUser', '0'), ('UnderstandIso7Bit', '0'), ('GenerateTempCardByExternalDll', '0');

-- Directory attributes the full sync copies into Users columns (the directory stand-in is stubs/ldap).
INSERT INTO [LDAP] ([LDAPField], [SentinelField]) VALUES ('mail', 'Mail'), ('company', 'Company'), ('department', 'Department');
