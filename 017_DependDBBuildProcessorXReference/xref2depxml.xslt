<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the cross-reference tool's output (XRef/MixinXRefConsole.exe -x=<file>) into a DepXML report
     (DepXML_Report.xsd). Each Mixin becomes one Dependency: the type that carries the attribute depends on the type it
     names, as MixinUsage (a target's Uses names its mixin) or MixinExtension (a mixin's Extends names its target),
     category Mixin. Every assembly is written as OtherProject; the report generator marks the project's own. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns="http://priletor.eu/1.1/DepXML">
  <xsl:output method="xml" indent="yes" omit-xml-declaration="yes" />

  <xsl:key name="assembly" match="/MixinXRef/Assemblies/Assembly" use="@id" />
  <xsl:key name="type" match="/MixinXRef/Types/Type" use="@id" />

  <xsl:template match="/MixinXRef">
    <DependencyReport>
      <Assemblies>
        <xsl:for-each select="Assemblies/Assembly">
          <Assembly id="{@id}" name="{@name}" version="{@version}" culture="{@culture}" publicKeyToken="{@publicKeyToken}" origin="OtherProject" />
        </xsl:for-each>
      </Assemblies>
      <Dependencies>
        <xsl:for-each select="Mixins/Mixin">
          <xsl:variable name="uses" select="@declaredBy = 'Uses'" />
          <Dependency>
            <Referenced>
              <xsl:choose>
                <xsl:when test="$uses"><xsl:apply-templates select="key('type', @mixinRef)" /></xsl:when>
                <xsl:otherwise><xsl:apply-templates select="key('type', @targetRef)" /></xsl:otherwise>
              </xsl:choose>
            </Referenced>
            <Dependents>
              <Dependent dependencyCategory="Mixin">
                <xsl:choose>
                  <xsl:when test="$uses">
                    <xsl:attribute name="dependencyType">MixinUsage</xsl:attribute>
                    <xsl:apply-templates select="key('type', @targetRef)" />
                  </xsl:when>
                  <xsl:otherwise>
                    <xsl:attribute name="dependencyType">MixinExtension</xsl:attribute>
                    <xsl:apply-templates select="key('type', @mixinRef)" />
                  </xsl:otherwise>
                </xsl:choose>
              </Dependent>
            </Dependents>
          </Dependency>
        </xsl:for-each>
      </Dependencies>
    </DependencyReport>
  </xsl:template>

  <!-- The attributes of a dependency part that name a type. -->
  <xsl:template match="Type">
    <xsl:attribute name="assemblyRef"><xsl:value-of select="@assemblyRef" /></xsl:attribute>
    <xsl:attribute name="assemblyName"><xsl:value-of select="key('assembly', @assemblyRef)/@name" /></xsl:attribute>
    <xsl:attribute name="fullyQualifiedTypeName"><xsl:value-of select="@name" /></xsl:attribute>
    <xsl:attribute name="typeType">
      <xsl:choose>
        <xsl:when test="@kind = 'class'">Class</xsl:when>
        <xsl:when test="@kind = 'interface'">Interface</xsl:when>
        <xsl:when test="@kind = 'struct'">Struct</xsl:when>
        <xsl:when test="@kind = 'enum'">Enum</xsl:when>
        <xsl:otherwise>Unknown</xsl:otherwise>
      </xsl:choose>
    </xsl:attribute>
    <xsl:attribute name="metadataToken"><xsl:value-of select="@metadataToken" /></xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
