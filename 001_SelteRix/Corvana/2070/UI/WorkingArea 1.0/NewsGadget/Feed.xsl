<?xml version="1.0" encoding="utf-8"?>
<!-- Renders the news feed (one or more RSS channels) as the News panel's HTML. NewsGadget replaces
     @ChannelsStylesheet with one class per channel title (bullet_<title>.gif) and @Path with this
     folder. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="no" />
  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZÇÁÀÃÂÄÉÈÊËÍÌÎÏÓÒÕÔÖÚÙÛÜÑ'" />
  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyzçáàãâäéèêëíìîïóòõôöúùûüñ'" />
  <xsl:template match="/">
    <html>
      <head>
        <style type="text/css">
body { font-family: Arial; font-size: 8pt; margin: 4px; background-color: #FFFFFF; }
h1 { font-size: 9pt; color: #675C53; margin: 6px 0px 2px 0px; }
ul { margin: 0px 0px 4px 18px; padding: 0px; list-style-image: url('@Path\bullet.gif'); }
li { margin-bottom: 3px; }
a { color: #333333; text-decoration: none; }
a:hover { text-decoration: underline; }
.date { color: #808080; }
@ChannelsStylesheet
        </style>
      </head>
      <body>
        <xsl:apply-templates select="//channel" />
      </body>
    </html>
  </xsl:template>
  <xsl:template match="channel">
    <h1><xsl:value-of select="title" /></h1>
    <ul class="{translate(translate(title, $upper, $lower), 'çáàãâäéèêëíìîïóòõôöúùûüñ ', 'caaaaaeeeeiiiiooooouuuun_')}">
      <xsl:for-each select="item">
        <li>
          <a href="{link}" title="{description}"><xsl:value-of select="title" /></a>
          <span class="date"><xsl:text> </xsl:text><xsl:value-of select="substring(pubDate, 6, 11)" /></span>
        </li>
      </xsl:for-each>
    </ul>
  </xsl:template>
</xsl:stylesheet>
