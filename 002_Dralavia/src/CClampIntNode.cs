/*
 * Visual-scripting math node that, on each Update, reads the integer Value, Min and Max input
 * contacts, clamps Value into that range and writes the result to the integer Value output.
 */
using UnityEngine;
using Dralavia;
using Dralavia.VSL;
using System;

[VSLNode("Clamp Int", "Math/")]
[NodeInputContact("Value", typeof(CIntContact))]
[NodeInputContact("Min", typeof(CIntContact))]
[NodeInputContact("Max", typeof(CIntContact))]
[NodeOutputContact("Value", typeof(CIntContact))]
public class CClampIntNode : CVSLNode
{
  #region Construction and Destruction

  public CClampIntNode()
  {

  }

  #endregion

  #region Methods

  public override void Update()
  {
    base.Update();
  
    CGenericNodeContactValue<int> valueContact = GetInput("Value") as CGenericNodeContactValue<int>;
    CGenericNodeContactValue<int> minValueContact = GetInput("Min") as CGenericNodeContactValue<int>;
    CGenericNodeContactValue<int> maxValueContact = GetInput("Max") as CGenericNodeContactValue<int>;

    CGenericNodeContactValue<int> resultValue = GetOutput("Value") as CGenericNodeContactValue<int>;

    // Stays 0 if the Value input is absent or is not an int contact, since the as casts then yield
    // null.
    int value = 0;

    if (valueContact != null)
    {
      value = valueContact.Value;
    }

    // Both bounds must be present or the value passes through unclamped; e.g. Value 12, Min 0, Max
    // 10 gives 10.
    if (minValueContact != null && maxValueContact != null)
    {
      value = Mathf.Clamp(value, minValueContact.Value, maxValueContact.Value);
    }

    if (resultValue != null)
    {
      resultValue.Value = value;
    }
  }

  #endregion

}
