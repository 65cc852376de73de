/*
 * Pairs a name with an integer id from the shared checksum calculator; implicit conversions let it
 * stand in for either the string or the int.
 */
using Dralavia.Xml;

public class CNamedId {

  private string m_Name;
  private int m_NameId;

  //-----------------------------------
  //-----------------------------------
  public CNamedId(string _Name){
    m_Name = _Name;
    m_NameId = CChecksumCalculator.Instance.ComputeChecksum(_Name);
  }

  //------------------------------
  public string AsString{
    get { return m_Name; }
  }

  //------------------------------
  public int AsInt{
    get { return m_NameId; }
  }

  //------------------------------
  public static int IdFromName(string _Name){
    return CChecksumCalculator.Instance.ComputeChecksum(_Name);
  }

  //------------------------------
  //-------Cast Operator----------
  //------------------------------
  public static implicit operator string(CNamedId _NamedId){
    return _NamedId.m_Name;
  }

  /// <summary>
  /// Each conversion from a string allocates a new instance and recomputes the checksum.
  /// </summary>
  public static implicit operator CNamedId(string _Name){
    return new CNamedId(_Name);
  }

  public static implicit operator int(CNamedId _NamedId){
    return _NamedId.m_NameId;
  }
}
