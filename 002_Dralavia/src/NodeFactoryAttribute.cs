/*
 * Class-only attribute holding a reassignable factory name; subclasses of the marked class do not
 * inherit it.
 */
using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class NodeFactoryAttribute : System.Attribute
{
    string m_FactoryName;

    /// <param name="factoryName">Name de factory</param>
    public NodeFactoryAttribute(string factoryName)
    {
        m_FactoryName = factoryName;
    }

    public string FactoryName { get { return m_FactoryName; } set { m_FactoryName = value; } }

}
