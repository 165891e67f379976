-- Document store, version 2: the history of the documents. Every write of a document adds a row to
-- CDOC_DocStoreItemsLog (Task 1 created, 2 updated, 3 deleted) holding a copy of its properties,
-- and the procedures that read, write, rename and remove documents and read their history.
IF OBJECT_ID('CDOC_DocStoreItemsLog') IS NULL
CREATE TABLE CDOC_DocStoreItemsLog (
	ItemGUID uniqueidentifier NOT NULL,
	Task int NOT NULL,
	LogDate datetime NOT NULL,
	UserID nvarchar(255) NOT NULL,
	ContainerGUID uniqueidentifier NOT NULL,
	CorrelationID nvarchar(255) NOT NULL,
	CorrelationDescription nvarchar(255) NULL,
	Properties ntext NULL,
	StoreDate datetime NOT NULL,
	DocSource nvarchar(1024) NOT NULL,
	DocDate datetime NOT NULL,
	DocSize int NOT NULL,
	DocNotes ntext NULL,
	DocTags nvarchar(1024) NULL,
	LastDocExportDate datetime NULL,
	LastDocExportFile nvarchar(1024) NULL,
	LastDocViewDate datetime NULL,
	Category nvarchar(255) NULL
);
GO
IF OBJECT_ID('CDOC_GetItems') IS NOT NULL DROP PROCEDURE CDOC_GetItems
GO
CREATE PROCEDURE CDOC_GetItems
	@ContainerGUID nvarchar(50),
	@CorrelationID nvarchar(255) = NULL
AS
SELECT GUID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource, DocDate, DocSize,
	DocNotes, DocTags, DocThumbnail, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category
FROM CDOC_DocStoreItems
WHERE ContainerGUID = @ContainerGUID AND (@CorrelationID IS NULL OR CorrelationID = @CorrelationID)
ORDER BY StoreDate
GO
IF OBJECT_ID('CDOC_UpdateItem') IS NOT NULL DROP PROCEDURE CDOC_UpdateItem
GO
CREATE PROCEDURE CDOC_UpdateItem
	@SessionID nvarchar(255) = '',
	@GUID nvarchar(50),
	@ContainerGUID nvarchar(50),
	@CorrelationID nvarchar(255),
	@CorrelationDescription nvarchar(255) = '',
	@Properties ntext = '',
	@StoreDate datetime,
	@DocSource nvarchar(1024),
	@DocDate datetime,
	@DocSize int = 0,
	@DocNotes ntext = '',
	@DocTags nvarchar(1024) = '',
	@LastDocExportDate datetime = NULL,
	@LastDocExportFile nvarchar(1024) = '',
	@LastDocViewDate datetime = NULL,
	@Category nvarchar(255) = ''
AS
BEGIN
	INSERT INTO CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT @GUID, CASE WHEN EXISTS (SELECT GUID FROM CDOC_DocStoreItems WHERE GUID = @GUID) THEN 2 ELSE 1 END, CURRENT_TIMESTAMP,
		@SessionID, @ContainerGUID, @CorrelationID, @CorrelationDescription, @Properties, @StoreDate, @DocSource, @DocDate, @DocSize,
		@DocNotes, @DocTags, @LastDocExportDate, @LastDocExportFile, @LastDocViewDate, @Category;
	UPDATE CDOC_DocStoreItems SET CorrelationID = @CorrelationID, CorrelationDescription = @CorrelationDescription,
		Properties = @Properties, StoreDate = @StoreDate, DocSource = @DocSource, DocDate = @DocDate, DocSize = @DocSize,
		DocNotes = @DocNotes, DocTags = @DocTags, LastDocExportDate = @LastDocExportDate, LastDocExportFile = @LastDocExportFile,
		LastDocViewDate = @LastDocViewDate, DBTS = CURRENT_TIMESTAMP, Category = @Category
	WHERE GUID = @GUID;
	INSERT INTO CDOC_DocStoreItems (GUID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource, DocDate,
		DocSize, DocNotes, DocTags, DocThumbnail, DocStorageType, DocContents, LastDocExportDate, LastDocExportFile, LastDocViewDate, DBTS, Category)
	SELECT @GUID, @ContainerGUID, @CorrelationID, @CorrelationDescription, @Properties, @StoreDate, @DocSource, @DocDate,
		@DocSize, @DocNotes, @DocTags, NULL, 0, NULL, @LastDocExportDate, @LastDocExportFile, @LastDocViewDate, CURRENT_TIMESTAMP, @Category
	WHERE NOT EXISTS (SELECT GUID FROM CDOC_DocStoreItems WHERE GUID = @GUID);
END
GO
IF OBJECT_ID('CDOC_UpdateItemCorrelationID') IS NOT NULL DROP PROCEDURE CDOC_UpdateItemCorrelationID
GO
CREATE PROCEDURE CDOC_UpdateItemCorrelationID
	@containerGUID nvarchar(50),
	@ItemCorrelationID nvarchar(255),
	@ItemNewCorrelationID nvarchar(255)
AS
BEGIN
	INSERT INTO CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT GUID, 2, CURRENT_TIMESTAMP, '', ContainerGUID, @ItemNewCorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category
	FROM CDOC_DocStoreItems WHERE ContainerGUID = @containerGUID AND CorrelationID = @ItemCorrelationID;
	UPDATE CDOC_DocStoreItems SET CorrelationID = @ItemNewCorrelationID, DBTS = CURRENT_TIMESTAMP
	WHERE ContainerGUID = @containerGUID AND CorrelationID = @ItemCorrelationID;
END
GO
IF OBJECT_ID('CDOC_RemoveItem') IS NOT NULL DROP PROCEDURE CDOC_RemoveItem
GO
CREATE PROCEDURE CDOC_RemoveItem
	@SessionID nvarchar(255) = '',
	@GUID nvarchar(50)
AS
BEGIN
	INSERT INTO CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT GUID, 3, CURRENT_TIMESTAMP, @SessionID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category
	FROM CDOC_DocStoreItems WHERE GUID = @GUID;
	DELETE FROM CDOC_DocStoreItems WHERE GUID = @GUID;
END
GO
IF OBJECT_ID('CDOC_RemoveItems') IS NOT NULL DROP PROCEDURE CDOC_RemoveItems
GO
CREATE PROCEDURE CDOC_RemoveItems
	@SessionID nvarchar(255) = '',
	@ContainerGUID nvarchar(50),
	@CorrelationID nvarchar(255)
AS
BEGIN
	INSERT INTO CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT GUID, 3, CURRENT_TIMESTAMP, @SessionID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category
	FROM CDOC_DocStoreItems WHERE ContainerGUID = @ContainerGUID AND CorrelationID = @CorrelationID;
	DELETE FROM CDOC_DocStoreItems WHERE ContainerGUID = @ContainerGUID AND CorrelationID = @CorrelationID;
END
GO
IF OBJECT_ID('CDOC_GetItemLog') IS NOT NULL DROP PROCEDURE CDOC_GetItemLog
GO
CREATE PROCEDURE CDOC_GetItemLog
	@ItemGUID nvarchar(50)
AS
SELECT ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource,
	DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category
FROM CDOC_DocStoreItemsLog
WHERE ItemGUID = @ItemGUID
ORDER BY LogDate
GO
IF OBJECT_ID('CDOC_GetContainerLog') IS NOT NULL DROP PROCEDURE CDOC_GetContainerLog
GO
CREATE PROCEDURE CDOC_GetContainerLog
	@ContainerGUID nvarchar(50),
	@ItemCorrelationID nvarchar(255) = NULL,
	@Created bit = 1,
	@Updated bit = 1,
	@Deleted bit = 1
AS
SELECT ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource,
	DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category
FROM CDOC_DocStoreItemsLog
WHERE ContainerGUID = @ContainerGUID AND (@ItemCorrelationID IS NULL OR CorrelationID = @ItemCorrelationID)
	AND ((@Created = 1 AND Task = 1) OR (@Updated = 1 AND Task = 2) OR (@Deleted = 1 AND Task = 3))
ORDER BY LogDate
GO
UPDATE CDOC_DocSetup SET Version = 2 WHERE ID = 1;
GO
