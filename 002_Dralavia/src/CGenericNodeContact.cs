using System;
using System.Reflection;
using UnityEngine;
using Dralavia.Xml;
using Dralavia;

#if !DRALAVIA_NGUI
#region NodeContacts not Based on NGUI
#region SuperContacts
[System.Reflection.ObfuscationAttribute(Feature = "renaming", ApplyToMembers = false)]
public class CGenericNodeContact<T>
    : CTypedNodeContact
{
    public CGenericNodeContact()
    {
        myType = typeof(T);
    }

    public override object GetValueAsObject()
    {
        return null;
    }

    public override void SetValueAsObject(object Obj)
    {
    }
}

[System.Reflection.ObfuscationAttribute(Feature = "renaming", ApplyToMembers = false)]
public class CGenericNodeContactValue<T>
    : CGenericNodeContact<T>
{
    private T m_Value;
    private T m_DefaultValue;

    public CGenericNodeContactValue()
    {
    }

    public T Value
    {
        get
        {
            if (ContactType == EContactType.CONTACT_INPUT)
            {
                if (base.Connections.Count > 0)
                {
                    return (base.Connections[0].StartContact as CGenericNodeContactValue<T>).Value;
                }
                else
                {
                    return m_DefaultValue;
                }
            }
            else
            {
                return m_Value;
            }
        }
        set { m_Value = value; }
    }

    public T DefaultValue
    {
        get { return m_DefaultValue; }
        set { m_DefaultValue = value; }
    }

    public override void Update()
    {
        base.Update();
        if (ContactType == EContactType.CONTACT_INPUT)
        {
            bool b = false;
            foreach (CNodeLink Link in Connections)
            {
                CGenericNodeContactValue<T> Contact = Link.StartContact as CGenericNodeContactValue<T>;
                if (Contact != null)
                {
                    if (typeof(T) == typeof(bool))
                    {
                        b = b || (bool)(object)Contact.Value;
                    }
                    else
                    {
                        Value = Contact.Value;
                    }
                }
            }
            if (typeof(T) == typeof(bool))
            {
                Value = (T)(object)b;
            }
            if (Connections.Count == 0 && ContactType == EContactType.CONTACT_INPUT)
            {
                Value = DefaultValue;
            }
        }
    }

    public override void Serialize(XmlNode myNode)
    {
        base.Serialize(myNode);
        if (ContactType == EContactType.CONTACT_INPUT)
        {
            if ((!typeof(T).IsClass) || typeof(T).Equals(typeof(string)) || typeof(T).Equals(typeof(SpriteId)))
            {
                XmlHelper.AddAttribute(myNode, "defaultValue", DefaultValue == null ? string.Empty : DefaultValue.ToString());
            }
        }
    }

    public override void DeSerialize(XmlNode myNode)
    {
        base.DeSerialize(myNode);
        if (ContactType == EContactType.CONTACT_INPUT)
        {
            CGenericNodeContactValue<bool> Bool = this as CGenericNodeContactValue<bool>;
            CGenericNodeContactValue<int> Int = this as CGenericNodeContactValue<int>;
            CGenericNodeContactValue<float> Float = this as CGenericNodeContactValue<float>;
            CGenericNodeContactValue<string> String = this as CGenericNodeContactValue<string>;
            CGenericNodeContactValue<UnityEngine.Vector3> Vector3 = this as CGenericNodeContactValue<UnityEngine.Vector3>;
            CGenericNodeContactValue<UnityEngine.Vector2> Vector2 = this as CGenericNodeContactValue<UnityEngine.Vector2>;
            CImageContact Image = this as CImageContact;
            if (Bool != null)
            {
                bool Value;
                XmlHelper.ParseBool(myNode, "defaultValue", out Value);
                Bool.DefaultValue = Value;
            }
            else if (Int != null)
            {
                int Value;
                XmlHelper.ParseInt(myNode, "defaultValue", out Value);
                Int.DefaultValue = Value;
            }
            else if (Float != null)
            {
                float Value;
                XmlHelper.ParseFloat(myNode, "defaultValue", out Value);
                Float.DefaultValue = Value;
            }
            else if (String != null)
            {
                string Value;
                XmlHelper.ParseString(myNode, "defaultValue", out Value);
                String.DefaultValue = Value;
            }
            else if (Image != null)
            {
                string Value;
                XmlHelper.ParseString(myNode, "defaultValue", out Value);
                Image.DefaultValue = new SpriteId(Value);
            }
            else if (Vector3 != null)
            {
                UnityEngine.Vector3 Value;
                XmlHelper.ParseVector3(myNode, "defaultValue", out Value);
                Vector3.DefaultValue = Value;
            }
            else if (Vector2 != null)
            {
                UnityEngine.Vector2 Value;
                XmlHelper.ParseVector2(myNode, "defaultValue", out Value);
                Vector2.DefaultValue = Value;
            }
            else if (GetContactType().IsEnum)
            {
                PropertyInfo Info = GetType().GetProperty("DefaultValue");
                string Value;
                XmlHelper.ParseString(myNode, "defaultValue", out Value);
                Info.SetValue(this, Enum.Parse(GetContactType(), Value), null);
            }
        }
    }

    public override object GetValueAsObject()
    {
        return Value;
    }

    public override void SetValueAsObject(object Obj)
    {
        try
        {
            T i = (T)Obj;
            Value = i;
        }
        catch (Exception e)
        {
            CDralaviaDebug.LogWarning(string.Format("Tried to set Value of type '{0}' with type of '{1}", typeof(T).Name, Obj == null ? "null" : Obj.GetType().Name));
        }
    }
}
#endregion
#endregion
#endif
