namespace ElriBex.UMLClassEditor.ClassConnectors
{
  public enum ConnectionType
  {
    /// <summary>
    /// XML stores these digit strings, not member names; changing one breaks reading saved
    /// diagrams.
    /// </summary>
    [System.Xml.Serialization.XmlEnum("0")]
    Line, // a simple line
    [System.Xml.Serialization.XmlEnum("1")]
    Association,
    [System.Xml.Serialization.XmlEnum("2")]
    Generalization, // an empty arrow
    [System.Xml.Serialization.XmlEnum("3")]
    Aggregation, // a hollow diamond
    [System.Xml.Serialization.XmlEnum("4")]
    Composition // a filled diamond
  }

}
