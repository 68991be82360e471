<?xml version="1.0" encoding="utf-8"?>
<!-- Rows whose fields differ: each row as field and value lines, as general_single_row.xslt. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="general_single_row.xslt"/>
</xsl:stylesheet>
