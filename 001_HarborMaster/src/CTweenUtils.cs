/*
 * Runs a callback after a delay by tweening an int field of a throwaway object to 0 and firing the
 * callback on completion; the one-argument overload waits 0.5 seconds.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public static class CTweenUtils
{
    public static void CallDelayed( Holoville.HOTween.Core.TweenDelegate.TweenCallback _callback )
    {
        HOTween.To( new TweenDummyType(), 0.5f, new TweenParms().Prop("dummyProp", 0 ).OnComplete(_callback) );
    }

    public static void CallDelayed( Holoville.HOTween.Core.TweenDelegate.TweenCallback _callback, float _seconds )
    {
        HOTween.To( new TweenDummyType(), _seconds, new TweenParms().Prop("dummyProp", 0 ).OnComplete(_callback) );
    }

    //---------------------------------------------------------------------
    private class TweenDummyType
    {
        /// <summary>
        /// The tween finds this field by the name "dummyProp", so the field name and the strings
        /// above must match.
        /// </summary>
        [System.Reflection.ObfuscationAttribute(Feature = "renaming")]
        public int dummyProp;
    }
}
