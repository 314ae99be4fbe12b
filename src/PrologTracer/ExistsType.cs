/*
 * Declares the ExistsType enumeration with three values: LEQ, GEQ and UNIQUE.
 */
namespace ElriBex.PrologTracer
{
  enum ExistsType
  {
    LEQ,
    GEQ,
    UNIQUE
  }
}
