<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the company details the gadget collects (Logo, Name, Address, FiscalNumber, FiscalId, MenuLinks)
     into the panel's page. A detail with a Command becomes a link "sage:Command/Caption", which the panel
     turns into an Execute of the host. Line breaks in the address arrive as the two characters \n. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="no" />

  <xsl:template match="/CompanyInfo">
    <html>
      <head>
        <style type="text/css">
          body { margin: 4px; font-family: Tahoma, Arial; font-size: 8pt; background: #ece9d8; }
          .name { font-weight: bold; font-size: 9pt; }
          .detail { margin-top: 4px; }
          a { color: #1f4e79; }
        </style>
      </head>
      <body>
        <xsl:apply-templates select="Logo" />
        <xsl:apply-templates select="Name" />
        <xsl:apply-templates select="Address" />
        <xsl:apply-templates select="FiscalNumber" />
        <xsl:apply-templates select="FiscalId" />
        <xsl:apply-templates select="MenuLinks" />
      </body>
    </html>
  </xsl:template>

  <xsl:template match="Logo">
    <div class="logo">
      <xsl:call-template name="link">
        <xsl:with-param name="caption" select="@Title" />
        <xsl:with-param name="content"><img src="{@Location}" alt="{@Title}" border="0" /></xsl:with-param>
      </xsl:call-template>
    </div>
  </xsl:template>

  <xsl:template match="Name">
    <div class="name">
      <xsl:call-template name="link">
        <xsl:with-param name="caption" select="@Value" />
        <xsl:with-param name="content" select="string(@Value)" />
      </xsl:call-template>
    </div>
  </xsl:template>

  <xsl:template match="Address">
    <div class="detail">
      <xsl:call-template name="link">
        <xsl:with-param name="caption" select="'Morada'" />
        <xsl:with-param name="content">
          <xsl:call-template name="lines"><xsl:with-param name="text" select="@Value" /></xsl:call-template>
        </xsl:with-param>
      </xsl:call-template>
    </div>
  </xsl:template>

  <xsl:template match="FiscalNumber | FiscalId">
    <div class="detail">
      <xsl:text>Contribuinte: </xsl:text>
      <xsl:call-template name="link">
        <xsl:with-param name="caption" select="'Contribuinte'" />
        <xsl:with-param name="content" select="string(@Value)" />
      </xsl:call-template>
    </div>
  </xsl:template>

  <xsl:template match="MenuLinks">
    <div class="detail">
      <xsl:for-each select="MenuLink">
        <div><a href="sage:{@Command}/{@Title}" id="{@Id}"><xsl:value-of select="@Title" /></a></div>
      </xsl:for-each>
    </div>
  </xsl:template>

  <!-- The content, inside a link when the detail has a command. -->
  <xsl:template name="link">
    <xsl:param name="caption" />
    <xsl:param name="content" />
    <xsl:choose>
      <xsl:when test="string(@Command) != ''">
        <a href="sage:{@Command}/{$caption}"><xsl:copy-of select="$content" /></a>
      </xsl:when>
      <xsl:otherwise><xsl:copy-of select="$content" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Writes the text with a line break where it holds \n. -->
  <xsl:template name="lines">
    <xsl:param name="text" />
    <xsl:choose>
      <xsl:when test="contains($text, '\n')">
        <xsl:value-of select="substring-before($text, '\n')" /><br />
        <xsl:call-template name="lines"><xsl:with-param name="text" select="substring-after($text, '\n')" /></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$text" /></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
