<?xml version="1.0" encoding="utf-8"?>
<!-- Item properties page of a library item: turns props.xml (root ItemProperties) into the page
     shown by the properties form. The form hooks the elements with the ids ok and close and reads
     the text of the element with the id comment. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8"/>

  <xsl:template match="/ItemProperties">
    <html>
      <head>
        <title><xsl:value-of select="name"/></title>
      </head>
      <body>
        <table>
          <tr>
            <td><img src="img.bmp"/></td>
            <td><b><xsl:value-of select="name"/></b></td>
          </tr>
          <tr>
            <td><xsl:value-of select="localized_creator"/></td>
            <td><xsl:value-of select="creator"/></td>
          </tr>
          <tr>
            <td><xsl:value-of select="localized_creationdate"/></td>
            <td><xsl:value-of select="creationdate"/></td>
          </tr>
          <tr>
            <td><xsl:value-of select="localized_libraryitemtype"/></td>
            <td>
              <xsl:choose>
                <xsl:when test="libraryitemtype = 'ScreenModule'">Faceplate</xsl:when>
                <xsl:otherwise>Library object</xsl:otherwise>
              </xsl:choose>
            </td>
          </tr>
          <tr>
            <td><xsl:value-of select="localized_comment"/></td>
            <td>
              <textarea id="comment" rows="3" cols="50">
                <xsl:if test="ReadOnly = 'readonly'">
                  <xsl:attribute name="readonly">readonly</xsl:attribute>
                </xsl:if>
                <xsl:value-of select="comment"/>
              </textarea>
            </td>
          </tr>
        </table>
        <div>
          <button id="ok"><xsl:value-of select="localized_OK"/></button>
          <button id="close"><xsl:value-of select="localized_Cancel"/></button>
        </div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
