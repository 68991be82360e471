<?xml version="1.0" encoding="utf-8"?>
<!-- As general.xslt, but each row is a table of field and value lines. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="general.xslt"/>
  <xsl:template match="group">
    <h2><xsl:value-of select="@description"/></h2>
    <xsl:for-each select="row">
      <table>
        <xsl:for-each select="field"><tr><th><xsl:value-of select="@label"/></th><td><xsl:value-of select="."/></td></tr></xsl:for-each>
      </table>
    </xsl:for-each>
  </xsl:template>
</xsl:stylesheet>
