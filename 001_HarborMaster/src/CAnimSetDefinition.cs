using System;
using System.Collections.Generic;

/// <summary>
/// A set of animation clips a character visual plays, and how it plays them:
/// SINGLE loops the first clip; PRIMARY_LOOP loops the first clip and now and then (every
/// m_InsertRandomBase to m_InsertRandomBase + m_InsertRandomOffset seconds) inserts one of the
/// others; RANDOM_LOOP keeps switching between all clips at random; ONCE plays the first clip
/// m_iOnceRepeat times and then calls m_OnceFinishedCallback.
/// </summary>
public class CAnimSetDefinition
{
    public enum ANIM_PLAY_MODE
    {
        SINGLE,
        PRIMARY_LOOP,
        RANDOM_LOOP,
        ONCE
    }

    public List<string> m_sAnimList = new List<string>();
    public ANIM_PLAY_MODE m_ePlayMode = ANIM_PLAY_MODE.SINGLE;

    /// <summary>
    /// Seconds between inserted clips in PRIMARY_LOOP mode: at least the base, at most base plus
    /// offset.
    /// </summary>
    public float m_InsertRandomBase = 5.0f;
    public float m_InsertRandomOffset = 5.0f;

    public int m_iOnceRepeat = 1;
    public CDralaviaGenericDelegate<Action<CAnimSetDefinition>> m_OnceFinishedCallback;

    /// <summary>
    /// A set marked not changeable keeps playing: the visual refuses every later set.
    /// </summary>
    public bool m_bNotChangeable = false;
}
