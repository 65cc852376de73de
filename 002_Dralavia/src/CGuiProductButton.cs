/*
 * A CGuiButton that also carries an integer product id, defaulting to zero.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CGuiProductButton : CGuiButton 
{
    public int productId = 0;
}
