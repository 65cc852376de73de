/// <summary>
/// One parsed slot entry: type, level, ids, and optional cost and reward tables.
/// </summary>
public class CEntitySlotDescriptionData 
{
  public CRTypes.ESlotType type = CRTypes.ESlotType.HUMAN;
  public int level = 0;
  public int uid = 0;
  public int visitId = 0;
  
  public CResourceTable inTable;
  public CResourceTable outTable;
}
