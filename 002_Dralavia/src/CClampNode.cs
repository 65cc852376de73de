/*
 * Float counterpart of the integer clamp node: each Update pulls the Value, Min and Max float
 * contacts, applies Mathf.Clamp and pushes the result to the float Value output.
 */
using UnityEngine;
using Dralavia;
using Dralavia.VSL;
using System;
using System.Reflection;

[NodeInputContact("Value", typeof(CFloatContact))]
[NodeInputContact("Min", typeof(CFloatContact))]
[NodeInputContact("Max", typeof(CFloatContact))]
[Obfuscation(ApplyToMembers = false, Feature = "renaming")]
[VSLNode("Clamp", "Math/")]
[NodeOutputContact("Value", typeof(CFloatContact))]
public class CClampNode : CVSLNode
{
  #region Construction and Destruction

  public CClampNode()
  {

  }

  #endregion

  #region Methods

  public override void Update()
  {
    base.Update();
  
    CGenericNodeContactValue<float> valueContact = GetInput("Value") as CGenericNodeContactValue<float>;
    CGenericNodeContactValue<float> minValueContact = GetInput("Min") as CGenericNodeContactValue<float>;
    CGenericNodeContactValue<float> maxValueContact = GetInput("Max") as CGenericNodeContactValue<float>;

    CGenericNodeContactValue<float> resultValue = GetOutput("Value") as CGenericNodeContactValue<float>;

    // Defaults to 0 when the Value contact is missing or not float-typed; with Min 2 and Max 5
    // present the output is then 2.
    float value = 0.0f;

    if (valueContact != null)
    {
      value = valueContact.Value;
    }

    if (minValueContact != null && maxValueContact != null)
    {
      value = Mathf.Clamp(value, minValueContact.Value, maxValueContact.Value);
    }

    // Without an output contact the computed value is dropped.
    if (resultValue != null)
    {
      resultValue.Value = value;
    }
  }

  #endregion

}
