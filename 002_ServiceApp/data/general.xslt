<?xml version="1.0" encoding="utf-8"?>
<!-- Report template: the title and range, then one table per packet group, a column per field. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>
  <xsl:template match="/report">
    <html>
      <head>
        <title><xsl:value-of select="@title"/></title>
        <link rel="stylesheet" type="text/css" href="css/report.css"/>
        <link rel="stylesheet" type="text/css" href="css/general.css"/>
      </head>
      <body>
        <h1><xsl:value-of select="@title"/></h1>
        <p class="range"><xsl:value-of select="@start"/> - <xsl:value-of select="@stop"/></p>
        <xsl:apply-templates select="group"/>
      </body>
    </html>
  </xsl:template>
  <xsl:template match="group">
    <h2><xsl:value-of select="@description"/></h2>
    <table>
      <tr><xsl:for-each select="row[1]/field"><th><xsl:value-of select="@label"/></th></xsl:for-each></tr>
      <xsl:for-each select="row">
        <tr><xsl:for-each select="field"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
      </xsl:for-each>
    </table>
  </xsl:template>
</xsl:stylesheet>
