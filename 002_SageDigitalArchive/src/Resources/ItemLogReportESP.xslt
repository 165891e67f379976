<?xml version="1.0" encoding="utf-8"?>
<!-- History of the documents of one entity, from DocStoreReport.ToXml: one table per document,
     one row per log entry (values that did not change since the previous entry are blank). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>

  <xsl:template match="/Report">
    <html>
      <head>
        <title>Historial de documentos</title>
        <style type="text/css">
          body { font-family: Tahoma, Arial, sans-serif; font-size: 9pt; }
          table { border-collapse: collapse; width: 100%; margin-bottom: 12px; }
          th, td { border: 1px solid #b0b0b0; padding: 2px 4px; text-align: left; vertical-align: top; }
          th { background-color: #e0e0e0; }
        </style>
      </head>
      <body>
        <h2>Historial de documentos</h2>
        <p>Entidad: <b><xsl:value-of select="ContainerID"/></b><br/>Fecha del informe: <xsl:value-of select="Date"/></p>
        <xsl:apply-templates select="ReportItems/ReportItem"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="ReportItem">
    <h3><xsl:value-of select="ItemID"/></h3>
    <table>
      <tr>
        <th>Fecha</th><th>Operación</th><th>Usuario</th><th>Documento</th><th>Fecha del documento</th>
        <th>Tamaño (Kb)</th><th>Categoría</th><th>Notas</th><th>Última exportación</th><th>Última visualización</th>
      </tr>
      <xsl:for-each select="ItemLogs/ItemLog">
        <tr>
          <td><xsl:value-of select="LogDate"/></td>
          <td>
            <xsl:choose>
              <xsl:when test="Task = 'Create'">Creado</xsl:when>
              <xsl:when test="Task = 'Update'">Modificado</xsl:when>
              <xsl:when test="Task = 'Delete'">Eliminado</xsl:when>
              <xsl:otherwise><xsl:value-of select="Task"/></xsl:otherwise>
            </xsl:choose>
          </td>
          <td><xsl:value-of select="UserID"/></td>
          <td><xsl:value-of select="DocSource"/></td>
          <td><xsl:value-of select="DocDate"/></td>
          <td><xsl:if test="DocSizeKb != 0"><xsl:value-of select="DocSizeKb"/></xsl:if></td>
          <td><xsl:value-of select="Category"/></td>
          <td><xsl:value-of select="DocNotes"/></td>
          <td><xsl:value-of select="LastDocExportDate"/><xsl:text> </xsl:text><xsl:value-of select="LastDocExportFile"/></td>
          <td><xsl:value-of select="LastDocViewDate"/></td>
        </tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
