/*
 * Pre-training value, average and level, plus the horse and attribute, for CTrainingDialog.
 */
using UnityEngine;


public class CTrainingDialogParams : CLogicParams
{
	public CRTypes.EHorseProperty	trainedType;
	public float					preValue;
	public float					preAverage;
	public int						preLevel = 1;
	public CEntityHorse 			horse;
}
