IF OBJECT_ID('CDOC_CopyStoreItems') IS NOT NULL DROP PROCEDURE CDOC_CopyStoreItems
GO
CREATE PROCEDURE CDOC_CopyStoreItems
	@ToDBName nvarchar(255),
	@StoreGUID nvarchar(50),
	@ContainerCorrelationID nvarchar(255),
	@ItemCorrelationID nvarchar(255) = NULL
AS
BEGIN
	ATTACH DATABASE @ToDBName AS ToDB;
	INSERT INTO ToDB.CDOC_DocStores (GUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStores s
	WHERE s.GUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStores t WHERE t.GUID = s.GUID)
		AND EXISTS (SELECT GUID FROM CDOC_DocStoreContainers c WHERE c.StoreGUID = s.GUID AND c.CorrelationID = @ContainerCorrelationID);
	INSERT INTO ToDB.CDOC_DocStoreContainers (GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStoreContainers c
	WHERE c.StoreGUID = @StoreGUID AND c.CorrelationID = @ContainerCorrelationID
		AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStoreContainers t WHERE t.GUID = c.GUID);
	INSERT INTO ToDB.CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT l.ItemGUID, l.Task, l.LogDate, l.UserID, l.ContainerGUID, l.CorrelationID, l.CorrelationDescription, l.Properties,
		l.StoreDate, l.DocSource, l.DocDate, l.DocSize, l.DocNotes, l.DocTags, l.LastDocExportDate, l.LastDocExportFile, l.LastDocViewDate, l.Category
	FROM CDOC_DocStoreItemsLog l JOIN CDOC_DocStoreItems i ON i.GUID = l.ItemGUID JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND c.CorrelationID = @ContainerCorrelationID
		AND (@ItemCorrelationID IS NULL OR i.CorrelationID = @ItemCorrelationID)
		AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStoreItems t WHERE t.GUID = i.GUID);
	INSERT INTO ToDB.CDOC_DocStoreItems (GUID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource, DocDate,
		DocSize, DocNotes, DocTags, DocThumbnail, DocStorageType, DocContents, LastDocExportDate, LastDocExportFile, LastDocViewDate, DBTS, Category)
	SELECT i.GUID, i.ContainerGUID, i.CorrelationID, i.CorrelationDescription, i.Properties, i.StoreDate, i.DocSource, i.DocDate,
		i.DocSize, i.DocNotes, i.DocTags, i.DocThumbnail, i.DocStorageType, i.DocContents, i.LastDocExportDate, i.LastDocExportFile, i.LastDocViewDate, i.DBTS, i.Category
	FROM CDOC_DocStoreItems i JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND c.CorrelationID = @ContainerCorrelationID
		AND (@ItemCorrelationID IS NULL OR i.CorrelationID = @ItemCorrelationID)
		AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStoreItems t WHERE t.GUID = i.GUID);
	DETACH DATABASE ToDB;
END
GO
IF OBJECT_ID('CDOC_CopyStoreContainers') IS NOT NULL DROP PROCEDURE CDOC_CopyStoreContainers
GO
CREATE PROCEDURE CDOC_CopyStoreContainers
	@ToDBName nvarchar(255),
	@StoreGUID nvarchar(50)
AS
BEGIN
	ATTACH DATABASE @ToDBName AS ToDB;
	INSERT INTO ToDB.CDOC_DocStores (GUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStores s
	WHERE s.GUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStores t WHERE t.GUID = s.GUID);
	INSERT INTO ToDB.CDOC_DocStoreContainers (GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStoreContainers c
	WHERE c.StoreGUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStoreContainers t WHERE t.GUID = c.GUID);
	INSERT INTO ToDB.CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT l.ItemGUID, l.Task, l.LogDate, l.UserID, l.ContainerGUID, l.CorrelationID, l.CorrelationDescription, l.Properties,
		l.StoreDate, l.DocSource, l.DocDate, l.DocSize, l.DocNotes, l.DocTags, l.LastDocExportDate, l.LastDocExportFile, l.LastDocViewDate, l.Category
	FROM CDOC_DocStoreItemsLog l JOIN CDOC_DocStoreItems i ON i.GUID = l.ItemGUID JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStoreItems t WHERE t.GUID = i.GUID);
	INSERT INTO ToDB.CDOC_DocStoreItems (GUID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource, DocDate,
		DocSize, DocNotes, DocTags, DocThumbnail, DocStorageType, DocContents, LastDocExportDate, LastDocExportFile, LastDocViewDate, DBTS, Category)
	SELECT i.GUID, i.ContainerGUID, i.CorrelationID, i.CorrelationDescription, i.Properties, i.StoreDate, i.DocSource, i.DocDate,
		i.DocSize, i.DocNotes, i.DocTags, i.DocThumbnail, i.DocStorageType, i.DocContents, i.LastDocExportDate, i.LastDocExportFile, i.LastDocViewDate, i.DBTS, i.Category
	FROM CDOC_DocStoreItems i JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ToDB.CDOC_DocStoreItems t WHERE t.GUID = i.GUID);
	DETACH DATABASE ToDB;
END
GO
-- Document store, version 3: copies of the containers and documents of a store, with their history,
-- into a second database of the same server (ToDBName). Rows already there are left as they are.
UPDATE CDOC_DocSetup SET Version = 3 WHERE ID = 1;
GO
