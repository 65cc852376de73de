/*
 * Marks a class as a VSL node with a name, an editor path and two flags; the name also becomes the
 * base factory name.
 */
using System;

namespace Dralavia.VSL
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class VSLNodeAttribute : NodeFactoryAttribute
    {
        string m_NodeName;
        string m_EditorPath;
        bool m_IsTriggerNode;
        /// <summary>
        /// Defaults to true, while IsTriggerNode defaults to false.
        /// </summary>
        bool m_CreateOutputExecutionNode= true;

        public VSLNodeAttribute(string name, string editorPath)
            :base(name)
        {
            // Stored separately, so setting NodeName later leaves FactoryName unchanged.
            m_NodeName = name;
            m_EditorPath = editorPath;
        }

        public string NodeName { get { return m_NodeName; } set { m_NodeName = value; } }
        public string EditorPath { get { return m_EditorPath; } set { m_EditorPath = value; } }
        public bool IsTriggerNode { get { return m_IsTriggerNode; } set { m_IsTriggerNode = value; } }
        public bool CreateOutputExecutionNode { get { return m_CreateOutputExecutionNode; } set { m_CreateOutputExecutionNode = value; } }
    }



}
