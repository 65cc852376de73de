/*
 * Adds a stored runtime type to a node contact, so links are accepted only between typed contacts
 * whose types match; reading and writing the value goes through object accessors that subclasses
 * define.
 */
using System;
using UnityEngine;
using Dralavia.Xml;

[System.Reflection.Obfuscation( ApplyToMembers = false , Feature = "renaming" )]
public abstract class CTypedNodeContact : CNodeContact {
    protected Type myType;

    public abstract object GetValueAsObject();
    public abstract void SetValueAsObject( object Obj );

    public CTypedNodeContact() : base() {

    }

    public Type GetContactType() {
        return myType;
    }

    public override void Serialize( XmlNode myNode ) {
        base.Serialize( myNode );
    }
    public override void DeSerialize( XmlNode myNode ) {
        base.DeSerialize( myNode );
    }

    public override bool IsValidLink( CNodeLink link ) {
        var c1 = link.StartContact as CTypedNodeContact;
        var c2 = link.EndContact as CTypedNodeContact;

        bool Result = base.IsValidLink( link );
        if(Result){
            // If either end is not a typed contact, the base result stands unchanged.
            if(( c1 != null )&&( c2 != null ))
                return c1.GetContactType() == c2.GetContactType();
        }
        return Result;
    }
}
