/*
 * Holds the wish currently assigned to one character as an id and level pair, where an id of -1
 * means no wish and 99 is the level a cleared wish carries. Changes go through ClearWish(bool) and
 * InitWish: both snapshot the old state with Clone, write the new values, and call the character's
 * NotifyWishChanged only when the send flag is set and the id or level actually changed.
 * ClearWish(bool) also passes the old snapshot to the CAssignHorse and CCombinedGui instances when
 * they exist. Most classification properties forward the stored id to
 * CCharacterWishManager.Instance, while the birthday, stroke meadow and stable checks compare
 * against static ids kept here.
 */
using System;
using UnityEngine;


/// <summary>
/// Represents a wish which is assigend to an Character (anti refactoring bad name!)
/// </summary>
public class CCharacterWish
{
    /// <summary>
    /// The owning character, set once by the public constructor. It is null only for objects made
    /// by EmptyWish, whose Char is null and CharUid is -1.
    /// </summary>
    private CEntityCharacter cCharacter;
    /// <summary>
    /// -1 marks "no wish". WishActive treats any id &gt;= 0 as active.
    /// </summary>
    private int iWishId = -1;
    /// <summary>
    /// 99 is the level every cleared wish gets, so a cleared wish reads as -1/99.
    /// </summary>
    private int iLevel = 99;

    public CCharacterWish(CEntityCharacter _char)
    {
        // Requiring a character here keeps every publicly built wish tied to an owner, and Clone
        // depends on that.
        if(_char == null)
        {
            throw new GameConfigException( "Cant create a WishChar Object without an Character (_char==null)!" );
        }

        this.cCharacter = _char;

        // Puts the wish into the cleared -1/99 state, the same values the field initializers give.
        this.ClearWish();
    }

    /// <summary>
    /// Used only by EmptyWish. It skips the null check, so Char stays null, while the field
    /// initializers still give -1 and 99.
    /// </summary>
    private CCharacterWish()
    {
        // Do nothing!
    }

    //---------------------------------------------------
    #region Parameters

    //Parameters:
    public static int iBirthdayWishId = 301;     //!!!Also change in Assing Horse!!!
    /// <summary>
    /// Public and mutable, and read at call time by IsStrokeMeadowWish, so a reassignment changes
    /// that check at once.
    /// </summary>
    public static int iStrokeMeadowWishId = 34100;     //!!!Also change in Assing Horse!!!
    public static int iLoadingPointWishId = 25300;     //!!!Also change in Assing Horse!!!

    public static int iHorseCooldownWishId = 10001;
    /// <summary>
    /// Ids that staticIsStableWish accepts. Order does not matter; membership is all that counts.
    /// </summary>
    public static int[] iStableWishIds =
    {
        10000,      // Horse Stall
        10100,      // Horse Stall (big)
        10200,      // Polo Pitch
    };

    #endregion
    //---------------------------------------------------
    #region Static functions

    public static bool staticIsStableWish(int _wishId)
    {
        // Linear scan. For example, 10100 matches at index 1 and returns true, while the cooldown
        // id 10001 is not listed and returns false.
        for( int i=0; i<iStableWishIds.Length; ++i )
        {
            if( _wishId == iStableWishIds[i] )
                return true;
        }

        return false;
    }

    /// <summary>
    /// Creates an Instance of CCharacterWish representing an empty wish.
    /// </summary>
    public static CCharacterWish EmptyWish()
    {
        return new CCharacterWish();
    }

    #endregion

    //=====================================
    #region Wish
    //======

    /// <summary>
    /// Removes the wish
    /// </summary>
    public bool ClearWish( bool _sendEvent )
    {
        // The snapshot has to come before clearing, because the listeners and the change test
        // below need the previous id and level.
        CCharacterWish cWishOld = Clone();
        ClearWish();

        if( CAssignHorse.Instance != null )
            CAssignHorse.Instance.NotifyCharWishChanged( cWishOld );

        if( CCombinedGui.CurrentInstance != null )
            CCombinedGui.CurrentInstance.NotifyCharWishChanged( cWishOld );

        // Compares the snapshot with the now cleared state. An old 301/2 differs from -1/99 and
        // sends the event, while an already empty -1/99 sends nothing. The Char check covers
        // wishes without an owner.
        if( _sendEvent && NotEquals( cWishOld ) && cWishOld.Char != null )  //Dont send an event if no old wish was assigned, avoid event spamming with always the same event!
            cWishOld.Char.NotifyWishChanged();

        // True only if a positive id was removed. An id of 0 counts as active under WishActive but
        // returns false here.
        return cWishOld.WishId > 0;
    }

    private void ClearWish()
    {
        this.iLevel = 99;
        this.iWishId = -1;
    }

    public void InitWish( int _wishId, int _level, bool _sendEvent )
    {
        // Unlike ClearWish(bool), this path does not notify CAssignHorse or CCombinedGui. Only the
        // character event below can fire.
        CCharacterWish cWishOld = Clone();

        InitWishInternal( _wishId, _level, true );

        if( _sendEvent && NotEquals(cWishOld) && cWishOld.Char != null ) //Dont send an event if no old wish was assigned, avoid event spamming with always the same event!
            cWishOld.Char.NotifyWishChanged();
    }


    public void InitWish( CCharacterWish _newWish, bool _sendEvent )
    {
        // Copies only the id and level. The other wish's character is not taken over, and a null
        // argument throws NullReferenceException.
        this.InitWish( _newWish.WishId, _newWish.WishLevel, _sendEvent );
    }
    

    private void InitWishInternal( int _wishId, int _level, bool bAssert )
    {
        // Overwrites the parameter, so the range checks below never run and negative ids or levels
        // are stored unchanged.
        bAssert = false;    //Block asserts temporary!
        if( bAssert )
        {
            if( _wishId < 0 )
            {
                throw new GameConfigException( "InitWish failed while wishId < 0 !!!" );
            }

            if( _level < 0 )
            {
                throw new GameConfigException( "InitWish failed while level < 0 !!!" );
            }
        }

        this.iWishId = _wishId;
        this.iLevel = _level;
    }

    /// <summary>
    /// Compares the id and level only, not the character. The parameter type makes this an
    /// overload, so it does not override object.Equals.
    /// </summary>
    public bool Equals( CCharacterWish _other )
    {
        if( this.WishId != _other.WishId )
            return false;

        if( this.WishLevel != _other.WishLevel )
            return false;

        return true;
    }

    /// <summary>
    /// The exact negation of Equals, used by the change tests in ClearWish and InitWish.
    /// </summary>
    public bool NotEquals( CCharacterWish _other )
    {
        if( this.WishId != _other.WishId )
            return true;

        if( this.WishLevel != _other.WishLevel )
            return true;

        return false;
    }


    public CCharacterWish Clone()
    {
        // The copy shares the same character reference. Because the constructor rejects null,
        // cloning an owner-less EmptyWish object throws GameConfigException, and so does calling
        // ClearWish(bool) on one.
        CCharacterWish cCopy = new CCharacterWish( this.cCharacter );       
        // The check flag is passed as false, so copying never runs the range checks.
        cCopy.InitWishInternal( this.iWishId, this.iLevel, false );
        return cCopy;
    }

    #endregion
    //=====================================
    #region Properties
    //======

    public CEntityCharacter Char
    {
        get
        {
            return this.cCharacter;
        }
    }

    public int CharUid
    {
        get
        {
            return (this.cCharacter != null) ? this.Char.uid : -1;
        }
    }

    
    public bool WishActive
    {
        get
        {
            return this.iWishId >= 0;
        }
    }

    public bool WishInactive
    {
        get
        {
            return this.iWishId < 0;
        }
    }

    public int WishId
    {
        get
        {
            return this.iWishId;
        }
    }

    public int WishLevel
    {
        get
        {
            return this.iLevel;
        }
    }


    //-----------------------------------

    public bool IsWishValid
    {
        get
        {
            // Validity is decided entirely by the manager for the stored id. An inactive -1 is
            // passed through as is.
            return CCharacterWishManager.Instance.IsWishValid( this.iWishId );
        }
    }

    public bool IsWishInvalid
    {
        get
        {
            return !CCharacterWishManager.Instance.IsWishValid( this.iWishId );
        }
    }

    public bool IsWishSpecialHumanWithHorse
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishSpecialHumanWithHorse( this.iWishId );
        }
    }

    public bool IsWishAutorefreshAllowed
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishAutorefreshAllowed( this.iWishId );
        }
    }

    //-----------------------------------

    public bool IsWishDepature
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishDepature( this.iWishId );
        }
    }

    public bool IsWishDepatured
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishDepatured( this.iWishId );
        }
    }

    //-----------------------------------

    public bool IsWishProduction
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishProduction( this.iWishId );
        }
    }

    public bool IsWishBuilding
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishBuilding( this.iWishId );
        }
    }

    public bool IsWishProductionCore
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishProductionCore( this.iWishId );
        }
    }

    public bool IsWishBuildingCore
    {
        get
        {
            return CCharacterWishManager.Instance.IsWishBuildingCore( this.iWishId );
        }
    }

    //-----------------------------------

    public bool IsVirtualBirthdayWish
    {
        get
        {
            return (this.iWishId == iBirthdayWishId);
        }
    }

    public bool IsStrokeMeadowWish
    {
        get
        {
            return (this.iWishId == iStrokeMeadowWishId);
        }
    }

    public bool IsStableWish
    {
        get
        {
            return staticIsStableWish( this.iWishId );
        }
    }

    public bool CheckIsSpecialLodgeHomeWish
    {
        get
        {
            return CCharacterWishManager.Instance.CheckIsSpecialLodgeHomeWish( this.iWishId );
        }
    }

    public bool CheckIsSpecialStableHomeWish
    {
        get
        {
            return CCharacterWishManager.Instance.CheckIsSpecialStableHomeWish( this.iWishId );
        }
    }

    public bool CheckEntityTypeMatchBuildingWish( CEntity _entity )
    {
        return CCharacterWishManager.Instance.CheckEntityTypeMatchBuildingWish( this.iWishId, _entity );
    }

    public string GetIconNameCore
    {
        get
        {
            return CCharacterWishManager.Instance.GetIconNameCore( this.iWishId );
        }
    }

    public CResourceTable GetWishReward( int _bldLevel )
    {
        return CCharacterWishManager.Instance.GetWishReward( this.iWishId, _bldLevel );
    }

    //-----------------------------------

    #endregion
}
