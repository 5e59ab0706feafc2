using System;

namespace FireFormPDF;

/// <summary>
/// One named value for a PDF form field. The print layouts rename the clones they make, so the
/// caller's own list keeps its names.
/// </summary>
public abstract class FieldData {
  public string Name { get; set; }

  /// <summary>
  /// An independent copy of the same kind. Every value is immutable, so a shallow copy is enough.
  /// </summary>
  public FieldData Clone() {
    return (FieldData)MemberwiseClone();
  }// end Clone()
}//end class

public class FieldDataString : FieldData {
  public string Value { get; set; }
}//end class

public class FieldDataBool : FieldData {
  public bool? Value { get; set; }
}//end class

public class FieldDataDecimal : FieldData {
  public decimal? Value { get; set; }
}//end class
