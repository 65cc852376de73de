/*
 * Abstract visual-script node that routes Get, Set and Add execution signals. Initialize looks up
 * the named exec contacts and subscribes handlers to the inputs, and OnFinished removes them
 * again. Each handler fires its matching output contact and then the node's general exec output;
 * subclasses may override the handlers.
 */
namespace Dralavia.VSL
{
    [NodeInputContact("Get", typeof(CExecContact))]
    [NodeInputContact("Set", typeof(CExecContact))]
    [NodeOutputContact("Set", typeof(CExecContact))]
    [NodeOutputContact("Add", typeof(CExecContact))]
    [NodeOutputContact("Get", typeof(CExecContact))]
    [NodeInputContact("Add", typeof(CExecContact))]
    public abstract class CGetSetVariableNode : CVariableModifierBaseNode
    {
        protected CExecContact m_GetInputContact;
        protected CExecContact m_SetInputContact;
        protected CExecContact m_AddInputContact;
        protected CExecContact m_GetOutputContact;
        protected CExecContact m_SetOutputContact;
        protected CExecContact m_AddOutputContact;

        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

            // Contacts are found by the names declared in the attributes above; the "as" cast
            // gives null if a contact is not a CExecContact.
            m_GetInputContact = GetInput("Get") as CExecContact;
            m_SetInputContact = GetInput("Set") as CExecContact;
            m_AddInputContact = GetInput("Add") as CExecContact;
            m_GetOutputContact = GetOutput("Get") as CExecContact;
            m_SetOutputContact = GetOutput("Set") as CExecContact;
            m_AddOutputContact = GetOutput("Add") as CExecContact;

            m_GetInputContact.OnExec += OnGet;
            m_SetInputContact.OnExec += OnSet;
            // Add is the only input checked for null before subscribing; Get and Set are
            // subscribed unconditionally.
            if (null != m_AddInputContact)
            {
                m_AddInputContact.OnExec += OnAdd;
            }
        }

        public override void OnFinished()
        {
            // Mirrors Initialize, with the same null check on Add, before the base cleanup runs.
            m_GetInputContact.OnExec -= OnGet;
            m_SetInputContact.OnExec -= OnSet;
            if (null != m_AddInputContact)
            {
                m_AddInputContact.OnExec -= OnAdd;
            }
            base.OnFinished();
        }

        protected virtual void OnGet()
        {
            // The matching output fires first, then the general exec output.
            m_GetOutputContact.Execute();
            TriggerExecOutput();
        }

        protected virtual void OnSet()
        {
            m_SetOutputContact.Execute();
            TriggerExecOutput();
        }

        protected virtual void OnAdd()
        {
            m_AddOutputContact.Execute();
            TriggerExecOutput();
        }
    }
}
