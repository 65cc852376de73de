using System;
using System.Collections;
using System.Collections.Generic;

namespace Dralavia.Xml
{
    /// <summary>
    /// Ordered list of nodes. A node's ChildNodes is its live child list; lookups such as
    /// GetElementsByTagName return a new list.
    /// </summary>
    public class XmlNodeList : IEnumerable<XmlNode>
    {
        protected List<XmlNode> m_Nodes = new List<XmlNode>();

        public int Count
        {
            get { return m_Nodes.Count; }
        }

        public XmlNode this[int _Index]
        {
            get { return m_Nodes[_Index]; }
        }

        /// <summary>
        /// The live list behind it, for callers that cast a node list to List&lt;XmlNode&gt;.
        /// </summary>
        public static explicit operator List<XmlNode>(XmlNodeList _List)
        {
            return _List.m_Nodes;
        }

        internal void Add(XmlNode _Node)
        {
            m_Nodes.Add(_Node);
        }

        internal bool Remove(XmlNode _Node)
        {
            return m_Nodes.Remove(_Node);
        }

        internal void Clear()
        {
            m_Nodes.Clear();
        }

        internal void Replace(int _Index, XmlNode _Node)
        {
            m_Nodes[_Index] = _Node;
        }

        /// <summary>
        /// Returns the first node with the given name, or null.
        /// </summary>
        public XmlNode GetNamedItem(string _Name)
        {
            foreach (XmlNode _Node in m_Nodes)
            {
                if (_Node.Name == _Name)
                {
                    return _Node;
                }
            }
            return null;
        }

        /// <summary>
        /// Like GetNamedItem, but never null: a missing name gives a detached empty node of that
        /// name, whose InnerText/Text is the empty string.
        /// </summary>
        public XmlNode GetNamedItemSafe(string _Name)
        {
            XmlNode _Node = GetNamedItem(_Name);
            if (_Node == null)
            {
                _Node = CreateEmptyItem(_Name);
            }
            return _Node;
        }

        protected virtual XmlNode CreateEmptyItem(string _Name)
        {
            XmlElement _Element = new XmlElement(null);
            _Element.Name = _Name;
            return _Element;
        }

        /// <summary>
        /// Sorts the list in place; on a ChildNodes list this reorders the children.
        /// </summary>
        public void Sort(Comparison<XmlNode> _Comparison)
        {
            m_Nodes.Sort(_Comparison);
        }

        public IEnumerator<XmlNode> GetEnumerator()
        {
            // By index, so that adding nodes while iterating does not throw.
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                yield return m_Nodes[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
