using System;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
  /// <summary>
  /// Generalizzazione completa e/o disgiunta
  /// </summary>
  [Flags]
  public enum Expressiveness
  {
    None = 0,
    Disjoint = 1,
    /// <summary>
    /// Each value must stay a distinct bit; Disjoint and Complete together make 3.
    /// </summary>
    Complete = 2
  }

}
