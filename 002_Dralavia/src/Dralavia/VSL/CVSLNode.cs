using System;
using System.Collections.Generic;
using System.Linq;


namespace Dralavia.VSL
{
    [System.Reflection.Obfuscation(ApplyToMembers = false, Feature = "renaming")]

    public class CVSLNode : CNode
    {
        /// <summary>
        /// Shared by every node, so the visited set spans the whole graph during a recursive
        /// update.
        /// </summary>
        public static List<CVSLNode> UpdatedList = new List<CVSLNode>();
        public static bool DoRecursiveUpdate = false;

        protected CVSLNodeContainer m_NodeContainer;

        public CVSLNodeContainer ParentContainer
        {
            get
            { return m_NodeContainer; }
            set { m_NodeContainer = value; }
        }

        public virtual bool IsPersistent { get { return false; } }

        public virtual void SerializeToSavegame(IVSLSerializable serialized)
        {

        }

        public virtual void DeSerializeFromSaveGame(IVSLSerializable serialized)
        {

        }


        /// <summary>
        /// Override this function to handle Start-Actions
        /// </summary>
        /// <param name="_isNew">True if this node is created new, false if it was loaded from a SaveGame</param>
        public virtual void OnVSLStarted(bool _isNew)
        {

        }

        public virtual void OnCreation()
        {

        }

        /// <summary>
        /// If the CVSLNodeContainer is refreshed it calls this function if a refreshable function is changed
        /// </summary>
        public virtual void OnNodeRefreshed()
        {

        }

        public virtual bool HasSavegameSerialization
        {
            get { return false; }
        }


        /// <summary>
        /// This function is called, when the exec port refresh is triggered
        /// </summary>
        public void OnUpdate()
        {
            // With recursive update on, a node runs at most once while it stays in UpdatedList. It
            // is added before recursing, so a cycle leading back here returns at once.
            if (DoRecursiveUpdate && UpdatedList.Contains(this))
                return;

            // add myself to the updated list
            if (DoRecursiveUpdate)
                UpdatedList.Add(this);

            // Upstream start nodes are updated before this contact's Update, so each input works
            // on fresh upstream results.
            foreach (CNodeContact contact in m_Inputs)
            {
                if (DoRecursiveUpdate)
                {
                    foreach (CNodeLink link in contact.Connections)
                    {
                        CVSLNode node = link.StartNode as CVSLNode;
                        // execute
                        node.OnUpdate();
                    }
                }
              

                contact.Update();
            }
            // Runs only after every input contact has been updated.
            Update();

            // Exec fires last, so downstream nodes see this node's finished state.
            TriggerExecOutput();

        }

        /// <summary>
        /// Returns false when there is no output named "Exec" or it is not a CExecContact.
        /// </summary>
        protected bool TriggerExecOutput()
        {
            CExecContact outputNode = GetOutput("Exec") as CExecContact;

            if (outputNode != null)
            {
                outputNode.Execute();
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function is called, if the calculation tree of this node is calculated once
        /// </summary>
        public virtual void OnFinished()
        {

        }

        public override void Update()
        {
            
            base.Update();
        }





    }
}
