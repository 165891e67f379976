IF OBJECT_ID('CDOC_CopyStoreItems') IS NOT NULL DROP PROCEDURE CDOC_CopyStoreItems
GO
CREATE PROCEDURE CDOC_CopyStoreItems
	@ToDBName nvarchar(255),
	@StoreGUID nvarchar(50),
	@ContainerCorrelationID nvarchar(255),
	@ItemCorrelationID nvarchar(255) = NULL
AS
BEGIN
	-- The tables of the database named by @ToDBName are [name].dbo.<table> in text run by sp_executesql,
	-- the values passed as its parameters. Built with @DB (nvarchar(max)), the text is not cut at 4000 characters.
	DECLARE @DB nvarchar(max);
	DECLARE @SQL nvarchar(max);
	SET @DB = QUOTENAME(@ToDBName);
	SET @SQL = N'INSERT INTO ' + @DB + N'.dbo.CDOC_DocStores (GUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStores s
	WHERE s.GUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStores t WHERE t.GUID = s.GUID)
		AND EXISTS (SELECT GUID FROM CDOC_DocStoreContainers c WHERE c.StoreGUID = s.GUID AND c.CorrelationID = @ContainerCorrelationID);
	INSERT INTO ' + @DB + N'.dbo.CDOC_DocStoreContainers (GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStoreContainers c
	WHERE c.StoreGUID = @StoreGUID AND c.CorrelationID = @ContainerCorrelationID
		AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStoreContainers t WHERE t.GUID = c.GUID);
	INSERT INTO ' + @DB + N'.dbo.CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT l.ItemGUID, l.Task, l.LogDate, l.UserID, l.ContainerGUID, l.CorrelationID, l.CorrelationDescription, l.Properties,
		l.StoreDate, l.DocSource, l.DocDate, l.DocSize, l.DocNotes, l.DocTags, l.LastDocExportDate, l.LastDocExportFile, l.LastDocViewDate, l.Category
	FROM CDOC_DocStoreItemsLog l JOIN CDOC_DocStoreItems i ON i.GUID = l.ItemGUID JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND c.CorrelationID = @ContainerCorrelationID
		AND (@ItemCorrelationID IS NULL OR i.CorrelationID = @ItemCorrelationID)
		AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStoreItems t WHERE t.GUID = i.GUID);
	INSERT INTO ' + @DB + N'.dbo.CDOC_DocStoreItems (GUID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource, DocDate,
		DocSize, DocNotes, DocTags, DocThumbnail, DocStorageType, DocContents, LastDocExportDate, LastDocExportFile, LastDocViewDate, DBTS, Category)
	SELECT i.GUID, i.ContainerGUID, i.CorrelationID, i.CorrelationDescription, i.Properties, i.StoreDate, i.DocSource, i.DocDate,
		i.DocSize, i.DocNotes, i.DocTags, i.DocThumbnail, i.DocStorageType, i.DocContents, i.LastDocExportDate, i.LastDocExportFile, i.LastDocViewDate, i.DBTS, i.Category
	FROM CDOC_DocStoreItems i JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND c.CorrelationID = @ContainerCorrelationID
		AND (@ItemCorrelationID IS NULL OR i.CorrelationID = @ItemCorrelationID)
		AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStoreItems t WHERE t.GUID = i.GUID)';
	EXEC sp_executesql @SQL, N'@StoreGUID nvarchar(50), @ContainerCorrelationID nvarchar(255), @ItemCorrelationID nvarchar(255)',
		@StoreGUID, @ContainerCorrelationID, @ItemCorrelationID;
END
GO
IF OBJECT_ID('CDOC_CopyStoreContainers') IS NOT NULL DROP PROCEDURE CDOC_CopyStoreContainers
GO
CREATE PROCEDURE CDOC_CopyStoreContainers
	@ToDBName nvarchar(255),
	@StoreGUID nvarchar(50)
AS
BEGIN
	-- The tables of the database named by @ToDBName are [name].dbo.<table> in text run by sp_executesql,
	-- the values passed as its parameters. Built with @DB (nvarchar(max)), the text is not cut at 4000 characters.
	DECLARE @DB nvarchar(max);
	DECLARE @SQL nvarchar(max);
	SET @DB = QUOTENAME(@ToDBName);
	SET @SQL = N'INSERT INTO ' + @DB + N'.dbo.CDOC_DocStores (GUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStores s
	WHERE s.GUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStores t WHERE t.GUID = s.GUID);
	INSERT INTO ' + @DB + N'.dbo.CDOC_DocStoreContainers (GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS)
	SELECT GUID, StoreGUID, CorrelationID, CorrelationDescription, Properties, DBTS FROM CDOC_DocStoreContainers c
	WHERE c.StoreGUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStoreContainers t WHERE t.GUID = c.GUID);
	INSERT INTO ' + @DB + N'.dbo.CDOC_DocStoreItemsLog (ItemGUID, Task, LogDate, UserID, ContainerGUID, CorrelationID, CorrelationDescription, Properties,
		StoreDate, DocSource, DocDate, DocSize, DocNotes, DocTags, LastDocExportDate, LastDocExportFile, LastDocViewDate, Category)
	SELECT l.ItemGUID, l.Task, l.LogDate, l.UserID, l.ContainerGUID, l.CorrelationID, l.CorrelationDescription, l.Properties,
		l.StoreDate, l.DocSource, l.DocDate, l.DocSize, l.DocNotes, l.DocTags, l.LastDocExportDate, l.LastDocExportFile, l.LastDocViewDate, l.Category
	FROM CDOC_DocStoreItemsLog l JOIN CDOC_DocStoreItems i ON i.GUID = l.ItemGUID JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStoreItems t WHERE t.GUID = i.GUID);
	INSERT INTO ' + @DB + N'.dbo.CDOC_DocStoreItems (GUID, ContainerGUID, CorrelationID, CorrelationDescription, Properties, StoreDate, DocSource, DocDate,
		DocSize, DocNotes, DocTags, DocThumbnail, DocStorageType, DocContents, LastDocExportDate, LastDocExportFile, LastDocViewDate, DBTS, Category)
	SELECT i.GUID, i.ContainerGUID, i.CorrelationID, i.CorrelationDescription, i.Properties, i.StoreDate, i.DocSource, i.DocDate,
		i.DocSize, i.DocNotes, i.DocTags, i.DocThumbnail, i.DocStorageType, i.DocContents, i.LastDocExportDate, i.LastDocExportFile, i.LastDocViewDate, i.DBTS, i.Category
	FROM CDOC_DocStoreItems i JOIN CDOC_DocStoreContainers c ON c.GUID = i.ContainerGUID
	WHERE c.StoreGUID = @StoreGUID AND NOT EXISTS (SELECT GUID FROM ' + @DB + N'.dbo.CDOC_DocStoreItems t WHERE t.GUID = i.GUID)';
	EXEC sp_executesql @SQL, N'@StoreGUID nvarchar(50)', @StoreGUID;
END
GO
-- Document store, version 3: copies of the containers and documents of a store, with their history,
-- into a second database of the same server (ToDBName). Rows already there are left as they are.
UPDATE CDOC_DocSetup SET Version = 3 WHERE ID = 1;
GO
