/*
 * Node contact type that carries a CExhibition value between visual scripting nodes.
 */
using HorseFarm.Exhibitions;

using Dralavia;
using Dralavia.VSL;


[ContactFactory("Exhibition Contact")]
public class CExhibitionContact : CGenericNodeContactValue<CExhibition>
{
}
