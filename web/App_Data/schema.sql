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

INSERT INTO [PrinterTypes] VALUES (1, 'B/W Print'), (2, 'Color Print'), (3, 'B/W Copy'), (4, 'Color Copy'),
  (5, 'Scan'), (6, 'Fax'), (7, 'Large Format');

INSERT INTO [QuotaPolicy] ([QuotaPolicyName], [LastUpdateDate], [DayOfMonth], [EachMonths]) VALUES ('Default', '2026-01-01', 1, 1);

INSERT INTO [Settings] ([Setting], [Value]) VALUES
  ('SMTPServer', '127.0.0.1'), ('SMTPPort', '2525'), ('Email', 'admin@print.test'), ('FromEmail', 'printing@print.test'),
  ('EmailLog', '0'), ('LicenseCode', ''), ('ClusterName', ''), ('QuotaPolicy', 'None'), ('PrintOption', '0'),
  ('UdpPort', '7001'), ('AutoSync', '0'), ('LDAPSync', '0'), ('DbSync', '0'), ('ComplexSync', '0'), ('RandomSync', '0'),
  ('ADDomain', ''), ('ADUserName', ''), ('ADPass', ''), ('ADCardCodeKey', ''),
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
