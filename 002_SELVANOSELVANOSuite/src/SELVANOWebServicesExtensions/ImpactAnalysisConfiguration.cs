namespace SELVANO.SELVANOSuite.SELVANOWebServicesExtensions;

using System;
using System.Linq;
using System.Runtime.Serialization;

/// <summary>Impact analysis configuration data. I.e. node stuff.</summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ImpactAnalysisConfiguration
{
    /// <summary>Definition of nodes, their order, and their connections.</summary>
    [DataMember]
    public ImpactAnalysisNode[][] connections;

    /// <summary>Query to determening matching rows in mapped models. Query is static and thus must contain ${param} definition for mapped rows.</summary>
    [DataMember]
    public string modelsQuery;

    /// <summary>Comparison value to determen similarity in mapped models and target model.</summary>
    [DataMember]
    public string rowCombiningAttribute;

    /// <summary>Separator the program uses when comparing mapped rows against target model rows. First element goes to target model row, second to mapped model's row in comparison.</summary>
    [DataMember]
    public string[] separator;

    /// <summary>Mapped values. I.e. objects representing echelon level in one model as an object of another matching level.</summary>
    [DataMember]
    public Mapping[] mappings;

    /// <summary>Formatting options for each column in each coonnection row.</summary>
    [DataMember]
    public string[][] columnFormats;

    /// <summary>Sorting options for each column in each coonnection row.</summary>
    [DataMember]
    public string[][] sorting;

}


/// <summary>Connections between objects in echelon level.</summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ImpactAnalysisNode
{

    /// <summary>Filter to select models where you want to select this echelon's connections etc from.</summary>
    [DataMember]
    public string[] elementTypes;

    /// <summary>Filter to select models where you want to select this echelon's connections etc from.</summary>
    [DataMember]
    public string filter;

    /// <summary>True if root level is instance connection.</summary>
    [DataMember]
    public bool instance;

    /// <summary>SQL query to be called for every model. Descrbes connection of the level. Definition of the expression is: (echelonLevel, scopeModelId, headerRow, headerItemKind).</summary>
    [DataMember]
    public string customQuery;

    /// <summary>Attribute names for bringing connection from previous columns when comparing modeled (not mapped) levels. With these you may set multiple connection causes for a single connection level when comparing models.</summary>
    [DataMember]
    public string[] connectionToPrevious;

    /// <summary>Attribute names for bringing connection to next columns when comparing modeled (not mapped) levels. With these you may set multiple connection causes for a single connection level when comparing models.</summary>
    [DataMember]
    public string[] connectionToNext;

    /// <summary>
    /// Each node is one entry in a connection row of the configuration.
    /// </summary>
    [DataMember]
    public bool includeRelationToSelf;

    [DataMember]
    public string[] attributes;

    [DataMember]
    public bool connectionToPreviousAsAttribute;

    [DataMember]
    public bool connectionToNextAsAttribute;

    [DataMember]
    public string[] attributeLabels;

    [DataMember]
    public string nodeLabel;

    [DataMember]
    public string connectionToPreviousAttributeLabel;
    
    [DataMember]
    public string connectionToNextAttributeLabel;

    /// <summary>
    /// This is a DataMember, so the name is part of the serialized contract. Renaming it breaks
    /// existing clients.
    /// </summary>
    [DataMember]
    public int matchingLevel;

    [DataMember]
    public string[] portalLinkAttributes;

    [DataMember]
    public bool preserveNonMatching;
}


/// <summary>Shows how object in one model may be mapped to another mapping. Column names are as headerdata names (not KPIs).</summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class Mapping
{
    /// <summary>Name of the column which is used in comparison for left side of the comparison showing objectA is has mapping to objectB.</summary>
    [DataMember]
    public string from;

    /// <summary>Name of the column which is used in comparison for right side of the comparison showing objectA is has mapping to objectB.</summary>
    [DataMember]
    public string to;

}
