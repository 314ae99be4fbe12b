using ElriBex.UMLClassEditor.ClassNodes;
using ElriBex.UMLClassEditor.ClassConnectors;

namespace ElriBex.UMLClassEditor.UMLClassEditorChartControl.Events
{
  /// <summary>
  /// Delegato per la gestione dell'evento lanciato
  /// quando il connettore viene aggiunto al diagramma
  /// </summary>
  public delegate void AddConnectorEventHandler(object sender, AddConnectorEventArgs e);

  /// <summary>
  /// Delegato per la gestione degli eventi lanciati per aggiungere dei nodi
  /// a delle connessioni appena create
  /// </summary>
  public delegate void AddNodeToConnectorEventHandler(object sender, AddNodeToConnectorEventArgs e);
  
}
