/*
 * Logic parameter object that carries the sign-in data passed at construction.
 */
using HarborMaster;
using UnityEngine;

public class CGameLogicParams : CLogicParams
{
    public CSignInData signInData;

    public CGameLogicParams(CSignInData _signInData)
    {
        signInData = _signInData;
    }
}
