using UnityEngine;


/// <summary>
/// Icon name together with its localization id
/// </summary>
public class CTexNameLocaInfo
{
  public string iconName;
  public int locaId;

  /// <summary>
  /// Stores the two values as given.
  /// </summary>
  public CTexNameLocaInfo(string _iconName, int _locaId = -1)
  {
    iconName = _iconName;
    locaId = _locaId;
  }
}
