using System;

namespace ElriBex.UMLClassEditor.ClassNodes
{

  /// <summary>
  /// Enum che definisce la possibile posizione di attacco
  /// di un connettore ad una dei lati di una classe
  /// </summary>
  public enum ConnectionRange
  {
    /// <summary>
    /// First member is zero, so unset fields and default values read Unknown.
    /// </summary>
    Unknown,
    Near,
    Center,
    Far
  }

}
