<?xml version="1.0" encoding="utf-8"?>
<!-- A table per packet group, as general.xslt. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="general.xslt"/>
</xsl:stylesheet>
