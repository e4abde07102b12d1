<?xml version="1.0" encoding="utf-8"?>
<!-- Turns an ExpressData file into the table views ExpressData.cs reads: one TableView per numbered
     DataTableView (an optional title table, then a data table with a header row of field titles and
     one row per security holding a BDP formula per field), and the parameters cells may refer to. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no"/>
  <xsl:template match="/">
    <DataSet>
      <xsl:for-each select="/*/Layout//DataTableView">
        <xsl:variable name="fields" select="Fields/Field"/>
        <TableView viewRef="{@id}" dataTableOrientation="{@dataTableOrientation}">
          <xsl:if test="@title">
            <Table isTitle="true"><Row><Cell><S emphasis="true"/><xsl:value-of select="@title"/></Cell></Row></Table>
          </xsl:if>
          <Table alternatingRows="true">
            <Row><Cell/><xsl:for-each select="$fields"><Cell><S emphasis="true"/><xsl:value-of select="@title"/></Cell></xsl:for-each></Row>
            <xsl:for-each select="Securities/Security">
              <!-- A placeholder such as {Ticker} becomes a cell reference or a value later, so it is not quoted. -->
              <xsl:variable name="sec">
                <xsl:choose>
                  <xsl:when test="starts-with(@name, '{')"><xsl:value-of select="@name"/></xsl:when>
                  <xsl:otherwise>"<xsl:value-of select="@name"/>"</xsl:otherwise>
                </xsl:choose>
              </xsl:variable>
              <Row><Cell>=<xsl:value-of select="$sec"/></Cell><xsl:for-each select="$fields"><Cell>=BDP(<xsl:value-of select="$sec"/>,"<xsl:value-of select="@mnemonic"/>")</Cell></xsl:for-each></Row>
            </xsl:for-each>
          </Table>
        </TableView>
      </xsl:for-each>
      <UseParameterRefs>
        <xsl:for-each select="/*/Parameters/Parameter"><Ref value="{@name}"/></xsl:for-each>
      </UseParameterRefs>
    </DataSet>
  </xsl:template>
</xsl:stylesheet>
