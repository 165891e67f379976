-- Document store, version 1: stores, their containers (entities) and the documents of the containers,
-- with the procedures that find, read, write and remove stores and containers and that read and
-- write the contents of a document. GUIDs are kept as uniqueidentifier and compared with the text the
-- adapter sends. Batches are separated by GO lines.
IF OBJECT_ID('CDOC_DocSetup') IS NULL
CREATE TABLE CDOC_DocSetup (
	ID int NOT NULL PRIMARY KEY,
	Version int NOT NULL
);
IF OBJECT_ID('CDOC_DocStores') IS NULL
CREATE TABLE CDOC_DocStores (
	GUID uniqueidentifier NOT NULL PRIMARY KEY,
	CorrelationID nvarchar(255) NOT NULL,
	CorrelationDescription nvarchar(255) NULL,
	Properties ntext NULL,
	DBTS datetime NULL
);
IF OBJECT_ID('CDOC_DocStoreContainers') IS NULL
CREATE TABLE CDOC_DocStoreContainers (
	GUID uniqueidentifier NOT NULL PRIMARY KEY,
	StoreGUID uniqueidentifier NOT NULL,
	CorrelationID nvarchar(255) NOT NULL,
	CorrelationDescription nvarchar(255) NULL,
	Properties ntext NULL,
	DBTS datetime NULL
);
IF OBJECT_ID('CDOC_DocStoreItems') IS NULL
CREATE TABLE CDOC_DocStoreItems (
	GUID uniqueidentifier NOT NULL PRIMARY KEY,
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
	DocThumbnail image NULL,
	DocStorageType int NOT NULL DEFAULT 0,
	DocContents image NULL,
	LastDocExportDate datetime NULL,
	LastDocExportFile nvarchar(1024) NULL,
	LastDocViewDate datetime NULL,
	DBTS datetime NULL,
	Category nvarchar(255) NULL
);
GO
IF OBJECT_ID('CDOC_GetVersion') IS NOT NULL DROP PROCEDURE CDOC_GetVersion
GO
CREATE PROCEDURE CDOC_GetVersion
AS
SELECT Version FROM CDOC_DocSetup WHERE ID = 1
GO
IF OBJECT_ID('CDOC_FindStore') IS NOT NULL DROP PROCEDURE CDOC_FindStore
GO
CREATE PROCEDURE CDOC_FindStore
	@CorrelationID nvarchar(255)
AS
SELECT GUID FROM CDOC_DocStores WHERE CorrelationID = @CorrelationID
GO
IF OBJECT_ID('CDOC_GetStore') IS NOT NULL DROP PROCEDURE CDOC_GetStore
GO
CREATE PROCEDURE CDOC_GetStore
	@StoreGUID nvarchar(50)
AS
SELECT s.GUID, s.CorrelationID, s.CorrelationDescription, s.Properties,
	(SELECT COUNT(*) FROM CDOC_DocStoreContainers c WHERE c.StoreGUID = s.GUID) AS TotalContainers
FROM CDOC_DocStores s
WHERE s.GUID = @StoreGUID
GO
IF OBJECT_ID('CDOC_UpdateStore') IS NOT NULL DROP PROCEDURE CDOC_UpdateStore
GO
CREATE PROCEDURE CDOC_UpdateStore
	@GUID nvarchar(50),
	@CorrelationID nvarchar(255),
	@CorrelationDescription nvarchar(255) = '',
	@Properties ntext = ''
AS
BEGIN
	UPDATE CDOC_DocStores SET CorrelationID = @CorrelationID, CorrelationDescription = @CorrelationDescription,
		Properties = @Properties, DBTS = CURRENT_TIMESTAMP
	WHERE GUID = @GUID;
	INSERT INTO CDOC_DocStores (GUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT @GUID, @CorrelationID, @CorrelationDescription, @Properties, CURRENT_TIMESTAMP
	WHERE NOT EXISTS (SELECT GUID FROM CDOC_DocStores WHERE GUID = @GUID);
END
GO
IF OBJECT_ID('CDOC_RemoveStore') IS NOT NULL DROP PROCEDURE CDOC_RemoveStore
GO
CREATE PROCEDURE CDOC_RemoveStore
	@GUID nvarchar(50)
AS
BEGIN
	DELETE FROM CDOC_DocStoreItems WHERE ContainerGUID IN (SELECT GUID FROM CDOC_DocStoreContainers WHERE StoreGUID = @GUID);
	DELETE FROM CDOC_DocStoreContainers WHERE StoreGUID = @GUID;
	DELETE FROM CDOC_DocStores WHERE GUID = @GUID;
END
GO
IF OBJECT_ID('CDOC_FindContainer') IS NOT NULL DROP PROCEDURE CDOC_FindContainer
GO
CREATE PROCEDURE CDOC_FindContainer
	@StoreGUID nvarchar(50),
	@CorrelationID nvarchar(255)
AS
SELECT GUID FROM CDOC_DocStoreContainers WHERE StoreGUID = @StoreGUID AND CorrelationID = @CorrelationID
GO
IF OBJECT_ID('CDOC_GetContainers') IS NOT NULL DROP PROCEDURE CDOC_GetContainers
GO
CREATE PROCEDURE CDOC_GetContainers
	@StoreGUID nvarchar(50),
	@CorrelationID nvarchar(255) = NULL
AS
SELECT c.GUID, c.StoreGUID, c.CorrelationID, c.CorrelationDescription, c.Properties,
	(SELECT COUNT(*) FROM CDOC_DocStoreItems i WHERE i.ContainerGUID = c.GUID) AS TotalItems
FROM CDOC_DocStoreContainers c
WHERE c.StoreGUID = @StoreGUID AND (@CorrelationID IS NULL OR c.CorrelationID = @CorrelationID)
GO
IF OBJECT_ID('CDOC_UpdateContainer') IS NOT NULL DROP PROCEDURE CDOC_UpdateContainer
GO
CREATE PROCEDURE CDOC_UpdateContainer
	@GUID nvarchar(50),
	@StoreGUID nvarchar(50),
	@CorrelationID nvarchar(255),
	@CorrelationDescription nvarchar(255) = '',
	@Properties ntext = ''
AS
BEGIN
	UPDATE CDOC_DocStoreContainers SET CorrelationID = @CorrelationID, CorrelationDescription = @CorrelationDescription,
		Properties = @Properties, DBTS = CURRENT_TIMESTAMP
	WHERE GUID = @GUID;
	INSERT INTO CDOC_DocStoreContainers (GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT @GUID, @StoreGUID, @CorrelationID, @CorrelationDescription, @Properties, CURRENT_TIMESTAMP
	WHERE NOT EXISTS (SELECT GUID FROM CDOC_DocStoreContainers WHERE GUID = @GUID);
END
GO
IF OBJECT_ID('CDOC_RemoveContainer') IS NOT NULL DROP PROCEDURE CDOC_RemoveContainer
GO
CREATE PROCEDURE CDOC_RemoveContainer
	@GUID nvarchar(50)
AS
BEGIN
	DELETE FROM CDOC_DocStoreItems WHERE ContainerGUID = @GUID;
	DELETE FROM CDOC_DocStoreContainers WHERE GUID = @GUID;
END
GO
IF OBJECT_ID('CDOC_GetContents') IS NOT NULL DROP PROCEDURE CDOC_GetContents
GO
CREATE PROCEDURE CDOC_GetContents
	@ItemGUID nvarchar(50)
AS
SELECT DocContents FROM CDOC_DocStoreItems WHERE GUID = @ItemGUID
GO
IF OBJECT_ID('CDOC_UpdateContents') IS NOT NULL DROP PROCEDURE CDOC_UpdateContents
GO
CREATE PROCEDURE CDOC_UpdateContents
	@SessionID nvarchar(255) = '',
	@GUID nvarchar(50),
	@DocThumbnail image = NULL,
	@DocContents image = NULL
AS
UPDATE CDOC_DocStoreItems SET DocThumbnail = @DocThumbnail, DocContents = @DocContents WHERE GUID = @GUID
GO
INSERT INTO CDOC_DocSetup (ID, Version) SELECT 1, 1 WHERE NOT EXISTS (SELECT ID FROM CDOC_DocSetup WHERE ID = 1);
UPDATE CDOC_DocSetup SET Version = 1 WHERE ID = 1;
GO
