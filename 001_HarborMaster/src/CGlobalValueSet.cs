/*
 * Parses global configuration values from an XML element into a name-keyed tree of CGlobalValue
 * objects and offers typed lookups on the top level. Each global child element becomes either a
 * leaf parsed by a registered type handler or a group parsed recursively into its own dictionary.
 * Type handlers live in a static table shared by all sets. The static constructor fills it with
 * int, float and string, and further types can be added through RegisterValueType before parsing
 * XML that uses them.
 */
using Dralavia.Xml;
using System;
using System.Collections.Generic;

public class CGlobalValueSet
{
    private class CValueTypeInfo
    {
        public string ValueTypeId;
        public Type ValueType;
        public Func<XmlElement, object> ValueParseFunc;
    }

    private Dictionary<string, CGlobalValue> m_GlobalValuesString = new Dictionary<string, CGlobalValue>();
    /// <summary>
    /// Keyed by lower-case type id and shared by every instance.
    /// </summary>
    private static Dictionary<string, CValueTypeInfo> sm_RegisteredValueTypes = new Dictionary<string, CValueTypeInfo>();

    public static void RegisterValueType(string _ValueTypeId, Type _ValueType, Func<XmlElement, object> _ValueParseFunc)
    {
        var valueTypeInfo = new CValueTypeInfo();
        // Lower-casing the id here, together with lower-casing the XML type attribute during
        // parsing, makes type names case-insensitive: Int and INT both find the int handler.
        valueTypeInfo.ValueTypeId = _ValueTypeId.ToLower();
        valueTypeInfo.ValueType = _ValueType;
        valueTypeInfo.ValueParseFunc = _ValueParseFunc;
        // Indexer assignment means registering an id that already exists replaces its handler
        // instead of throwing.
        sm_RegisteredValueTypes[valueTypeInfo.ValueTypeId] = valueTypeInfo;
    }

    static CGlobalValueSet()
    {
        // Int parsing uses the current culture and float parsing the invariant culture; a missing or
        // malformed value attribute throws when the XML is parsed.
        RegisterValueType("int", typeof(int), t => int.Parse(t.GetAttribute("value")));
        RegisterValueType("float", typeof(float), t => float.Parse(t.GetAttribute("value"), System.Globalization.CultureInfo.InvariantCulture));
        RegisterValueType("string", typeof(string), t => t.GetAttribute("value"));
    }

    public IEnumerable<string> GetAllChildKeys()
    {
        return m_GlobalValuesString.Keys;
    }

    public T GetValue<T>(string _globalName)
    {
        return m_GlobalValuesString[_globalName].GetValue<T>();
    }

    public string GetString(string _globalName)
    {
        return m_GlobalValuesString[_globalName].GetValue<string>();
    }

    public float GetFloat(string _globalName)
    {
        return m_GlobalValuesString[_globalName].GetValue<float>();
    }

    public int GetInt(string _globalName)
    {
        return m_GlobalValuesString[_globalName].GetValue<int>();
    }

    public CGlobalValue GetChild(string _globalName)
    {
        return m_GlobalValuesString[_globalName];
    }

    /// <summary>
    /// On a miss _outValue is left as the caller passed it and false is returned.
    /// </summary>
    public bool TryGetChild(string _GroupName, ref CGlobalValue _outValue)
    {
        CGlobalValue globalGroupValue = null;

        if (m_GlobalValuesString.TryGetValue(_GroupName, out globalGroupValue))
        {
            _outValue = globalGroupValue;
            return true;
        }

        return false;
    }

    public bool HasChild(string _globalName)
    {
        return m_GlobalValuesString.ContainsKey(_globalName);
    }

	/// <summary>
	/// May be called again on the same set to add more globals, but a top-level name that is
	/// already present throws from Dictionary.Add.
	/// </summary>
	public void Parse(XmlElement _XmlElement)
	{
        ParseValues(m_GlobalValuesString, _XmlElement);
	}

    private void ParseValues(Dictionary<string,CGlobalValue> _Container, XmlElement _XmlElement)
    {
        XmlNodeList globalNodeList = _XmlElement.ChildNodes;

        foreach (XmlElement child in globalNodeList)
        {
            // Child elements with any other name are skipped.
            if (child.Name == "global")
            {
                CGlobalValue globalValue;
                string globalName = child.GetAttribute("name");

                string globalTypeString = child.GetAttribute("type");
                if (globalTypeString != null) globalTypeString = globalTypeString.ToLower();

                // Without a type, a value attribute makes the global a string; with neither, it
                // becomes an empty CGlobalValue whose type and value stay null.
                if (string.IsNullOrEmpty(globalTypeString))
                {
                    if (child.HasAttribute("value"))
                    {
                        globalValue = ParseGlobalValueAsType("string", child);
                    }
                    else
                    {
                        globalValue = new CGlobalValue();
                    }
                }
                else if (globalTypeString == "group")
                {
                    // A group gets a fresh dictionary that is filled by recursing into the
                    // element's own children, so groups can nest to any depth.
                    globalValue = new CGlobalValue();
                    globalValue.type = typeof(Dictionary<string, CGlobalValue>);

                    Dictionary<string, CGlobalValue> globalGroupDictionary = new Dictionary<string, CGlobalValue>();
                    globalValue.m_Value = globalGroupDictionary;
                    
                    ParseValues(globalGroupDictionary, child);
                }
                else
                {
                    globalValue = ParseGlobalValueAsType(globalTypeString, child);
                }

                globalValue.name = globalName;

                // Names must be unique within one container: Dictionary.Add throws
                // ArgumentException on a duplicate, while the same name in different groups is
                // allowed.
                _Container.Add(globalName, globalValue);
            }
        }
    }

    private CGlobalValue ParseGlobalValueAsType(string _typeName, XmlElement _element)
    {
        CValueTypeInfo valueTypeInfo;
        // An unregistered type name, such as a misspelled type attribute, throws
        // InvalidOperationException and stops parsing.
        if (!sm_RegisteredValueTypes.TryGetValue(_typeName, out valueTypeInfo))
        {
            throw new InvalidOperationException("A global value type with name '" + _typeName + "' was not registered.");
        }

        var globalValue = new CGlobalValue();
        globalValue.type = valueTypeInfo.ValueType;
        globalValue.m_Value = valueTypeInfo.ValueParseFunc(_element);
        return globalValue;
    }
}
