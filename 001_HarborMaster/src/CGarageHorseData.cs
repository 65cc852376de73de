/*
 * Plain holder that bundles a garage horse entity with its description, serialized data, name,
 * age, properties and outfit.
 */
using HarborMaster;

public class CGarageHorseData
{

    public CGarageEntity GarageEntity;
    public CEntityDescriptionHorse Desc;
    public CSerializedCharacter SerialData;
    public string Name;
    public int Age;
    public CHorseProperty Properties = new CHorseProperty();
    public CVisualHorseOutfit Outfit = new CVisualHorseOutfit();

}
