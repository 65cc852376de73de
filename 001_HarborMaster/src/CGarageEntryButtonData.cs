/*
 * Turns a garage entity into the display data for one garage entry button: a text label, a main
 * sprite, an optional overlay and a tint. The constructor picks a branch from the entity's entry
 * type. It casts the entity's description and serialized data to the types that branch expects,
 * then fills Text and Sprite from localization and sprite lookups. Horse entries get a rendered
 * shot that FreeResources hands back to the render-shot helper once the button data is no longer
 * needed.
 */
using HarborMaster;
using HarborMaster.Gui;
using HorseFarm.Exhibitions;
using UnityEngine;
using

System;

public class CGarageEntryButtonData
{
    /// <summary>
    /// Stays UNDEFINED only until the constructor copies the entity's type; FreeResources also
    /// switches on this value.
    /// </summary>
    public EGarageEntryType EntryType = EGarageEntryType.UNDEFINED;

    public Sprite Sprite;

    public Sprite SpriteOverlay;

    /// <summary>
    /// Stays white unless the BUILDING_PART branch overwrites it.
    /// </summary>
    public Color SpriteColor = Color.white;

    public string Text = string.Empty;

    /// <summary>
    /// Neither UserData nor Callback is set by the constructor; callers assign them afterwards.
    /// </summary>
    public object UserData;

    public Action Callback;


    /// <summary>
    /// Entry types without a case here, including UNDEFINED, leave Text empty, Sprite null and the
    /// color white. Each case casts Description and SerializedData directly, so an entity whose
    /// data does not match its entry type throws InvalidCastException.
    /// </summary>
    public CGarageEntryButtonData(CGarageEntity _garageEntity)
    {
        EntryType = _garageEntity.EntryType;

        switch (EntryType)
        {
            case EGarageEntryType.RESOURCE_ITEM:
                {
                    CResourceItemData resData = (CResourceItemData)_garageEntity.SerializedData;
                    // For example an amount of 3 gives the label x3.
                    Text = "x" + resData.amount;

                    CSpriteRefInfo spriteRefInfoRes = CGuiHelper.GetSpriteRefInfo(resData.resource);
                    Sprite = spriteRefInfoRes.GetSprite();
                    break;

                }
            case EGarageEntryType.STATIONARY:
                {
                    CEntityDescriptionStationary stationaryDesc = (CEntityDescriptionStationary)_garageEntity.Description;
                    CSerializedStationary serializedStationary = (CSerializedStationary)_garageEntity.SerializedData;
                    Text = CDralaviaLocaManager.GetInstance().Get(stationaryDesc.m_LocaId);
                    // A null serialized stationary is tolerated here and simply gets no suffix; an
                    // extra building gets a space and a second localized string appended to its
                    // name.
                    if (serializedStationary != null && serializedStationary.IsExtraBuilding)
                    {
                        Text += " " + CDralaviaLocaManager.GetInstance().Get(65);
                    }
                    Sprite = CEntitySpriteInfo.Instance.GetBuildingGeneralSprite(_garageEntity.DescriptionId);
                    break;
                }
            case EGarageEntryType.HORSE:
                {
                    CEntityDescriptionHorse horseDesc = (CEntityDescriptionHorse)_garageEntity.Description;
                    CSerializedCharacter serializedCharacter = (CSerializedCharacter)_garageEntity.SerializedData;

                    CHorseProperty horseProperties = new CHorseProperty();
                    horseProperties.Deserialize(serializedCharacter);

                    CVisualHorseOutfit visualHorseOutfit = new CVisualHorseOutfit();
                    // The outfit read from the same character data is what the render shot below
                    // is built from.
                    visualHorseOutfit.Deserialize(serializedCharacter, -1);

                    string horseName = serializedCharacter.m_UserData.GetUserData("na", CDralaviaLocaManager.GetInstance().Get(horseDesc.m_LocaId));     // Fallback to name from desc if user data has no "na" property
                    Text = horseName;

                    // FreeResources returns whatever Sprite holds at that time to the same helper,
                    // so the field should still hold this shot when that call is made.
                    Sprite sprite = CGameLogic.currentInstance.HorseRenderShotHelper.RequestShot(horseDesc.m_eHorseType, visualHorseOutfit);
                    Sprite = sprite;
                    break;
                }
            case EGarageEntryType.EXHIBITION_ITEM:
                {
                    CExhibitionItemDescription exhibitionItemDesc = (CExhibitionItemDescription)_garageEntity.Description;
                    CSerializedInventoryEntry serializedInventoryEntry = (CSerializedInventoryEntry)_garageEntity.SerializedData;
                    Text = CDralaviaLocaManager.GetInstance().Get(exhibitionItemDesc.m_LocaId);
                    // The count suffix appears only above one: a count of 4 gives the name
                    // followed by x4, a count of 1 the bare name.
                    if (serializedInventoryEntry.count > 1)
                    {
                        Text += " x" + serializedInventoryEntry.count;
                    }
                    Sprite = CSingleton<CExhibitionItemSpriteInfo>.GetInstance().GetExhibitionItemSprite(exhibitionItemDesc.Spritename);
                    break;
                }
            case EGarageEntryType.BUILDING_PART:
                {
                    CEntityDescriptionBuildingPart buildingPartDesc = (CEntityDescriptionBuildingPart)_garageEntity.Description;
                    CEntityDescriptionStationary buildingPartBuildingDesc = CDescriptionRegistry.Instance.GetStationaryDescription(buildingPartDesc.m_bldId);
                    CSerializedInventoryEntry serializedInventoryEntry = (CSerializedInventoryEntry)_garageEntity.SerializedData;
                    // The label spans two lines, the part name and then the owning building's name
                    // in parentheses; with a count of 2 the second line reads (building name) x2.
                    Text = CDralaviaLocaManager.GetInstance().Get(buildingPartDesc.m_LocaId) + "\n(" + CDralaviaLocaManager.GetInstance().Get(buildingPartBuildingDesc.m_LocaId) + ")";
                    if (serializedInventoryEntry.count > 1)
                    {
                        Text += " x" + serializedInventoryEntry.count;
                    }
                    // Sprite, overlay and tint all come from the upgrade helper through out
                    // parameters, so this is the only case that sets SpriteOverlay and
                    // SpriteColor.
                    CCombinedBuildingListEntry.GetUpgradeSpritesAndColorFromDesc(buildingPartDesc, null, out Sprite, out SpriteOverlay, out SpriteColor);
                    break;
                }
            // Same as the PERSONAL case except for the portrait lookup, which here uses
            // GetSpriteByName instead of GetSpriteByNameUnsafe.
            case EGarageEntryType.CHARACTER_SPECIAL:
                {
                    CSerializedCharacter serializedCharacter = (CSerializedCharacter)_garageEntity.SerializedData;
                    CEntityDescriptionCharacter charDesc = (CEntityDescriptionCharacter)_garageEntity.Description;
                    Text = CDralaviaLocaManager.GetInstance().Get(charDesc.m_LocaId);
                    Sprite = CPortraitSpriteInfo.Instance.GetSpriteByName(charDesc.m_PrefabName);
                    break;
                }
            case EGarageEntryType.PERSONAL:
                {
                    CSerializedCharacter serializedCharacter = (CSerializedCharacter)_garageEntity.SerializedData;
                    CEntityDescriptionCharacter charDesc = (CEntityDescriptionCharacter)_garageEntity.Description;
                    Text = CDralaviaLocaManager.GetInstance().Get(charDesc.m_LocaId);
                    Sprite = CPortraitSpriteInfo.Instance.GetSpriteByNameUnsafe(charDesc.m_PrefabName);
                    break;
                }
        }

    }


    /// <summary>
    /// Only horse entries release anything: their sprite goes back to the render-shot helper.
    /// Sprites of other entry types come from lookups and are left untouched here.
    /// </summary>
    public void FreeResources()
    {
        switch (EntryType)
        {
            case EGarageEntryType.HORSE:
                CGameLogic.currentInstance.HorseRenderShotHelper.FreeShot(Sprite);
                break;
        }

    }


}
