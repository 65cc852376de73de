/*
 * Keeps the active logics as a stack in a linked list, whose first node is the bottom and whose
 * last node is the top. Public add, remove and change methods only append CLogicCommand entries.
 * OnUpdateManager drains these through ProcessCommand, then starts new logics, updates them and
 * post-updates every started one. Removal walks the stack from the top down and hands each removed
 * logic's CLogicResult to the logic below it. Listeners hear each lifecycle step through OnAction,
 * and extended listeners also see updates, post-updates and exceptions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using CommonUnity;

namespace CommonUnity
{
    /// <summary>
    /// Represents a logic-command exception
    /// </summary>
    public class CLogicCommandException : System.InvalidOperationException
    {
        /// <summary>
        /// The Fatal.
        /// </summary>
        public bool Fatal = true;
        /// <summary>
        /// Fatal stays true with this constructor. In OnUpdateManager a fatal exception is
        /// rethrown, while a non-fatal one is logged and its command retried on the next update.
        /// </summary>
        public CLogicCommandException() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CLogicCommandException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="_fatal">_fatal.</param>
        public CLogicCommandException(string message, bool _fatal) : base(message) { Fatal = _fatal; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CLogicCommandException"/> class.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="inner">Inner.</param>
        /// <param name="_fatal">_fatal.</param>
        public CLogicCommandException(string message, System.Exception inner, bool _fatal) : base(message, inner) { Fatal = _fatal; }
    }

    /// <summary>
    /// Class for handling game logic-flow on a stack basis.
    /// This is one of the most important classes within the framework for
    /// controlling the basic flow of the application.
    /// </summary>
    public class CLogicManager : CDralaviaManagerBase
    {
		#region Singleton

        /// <summary>
        /// The instance.
        /// </summary>
        static CLogicManager instance;
		#endregion



		#region Interface

        /// <summary>
        /// Gets the logic list.
        /// </summary>
        /// <value>The logic list.</value>
        public LinkedList<CLogic> LogicList
        {
            get { return m_LogicList; }
        }

        /// <summary>
        /// A reused snapshot buffer. OnUpdateManager copies the stack into it each frame so the
        /// loops run over a fixed set, even if logics change the list while being updated.
        /// </summary>
        private CLogic[] m_LogicsListCopy = new CLogic[128];

        /// <summary>
        /// Adds the listener.
        /// </summary>
        /// <param name="_Listener">_ listener.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void AddListener(ILogicManagerListener _Listener)
        {
            // Removing before adding keeps each listener registered once. A listener added again
            // moves to the end of the notification order.
            m_Listeners.Remove(_Listener);
            m_Listeners.Add(_Listener);
        }


        /// <summary>
        /// Removes the listener.
        /// </summary>
        /// <param name="_Listener">_ listener.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void RemoveListener(ILogicManagerListener _Listener)
        {
            m_Listeners.Remove(_Listener);
        }


        /// <summary>
        /// Removes all listeners.
        /// </summary>
        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }


		/// <summary>
		/// Logics listed here are updated only while an exclusive logic is active. They are then
		/// updated alongside the top exclusive logic, even though the other stack members are
		/// paused.
		/// </summary>
		List<CLogic> m_PersistantUpdateLogics = new List<CLogic>(4); 
		public void AddPersistentUpdate(CLogic _Logic)
		{
			m_PersistantUpdateLogics.Add(_Logic);
		}



		public void RemovePersistentUpdate(CLogic _Logic)
		{
			m_PersistantUpdateLogics.Remove(_Logic);
		}
        /// <summary>
        /// List with registered listeners.
        /// </summary>
        private List<ILogicManagerListener> m_Listeners = new List<ILogicManagerListener>(8);

		#endregion



        /// <summary>
        /// Default constructor.
        /// </summary>
        public CLogicManager()
        {
    		// The same list is read by NumLogics, GetInfo, the lookups and the stack walks.
    		m_LogicList = new LinkedList<CLogic>();
    		
       		m_ExclusiveLogics = new LinkedList<CLogic>();
    		
    		m_LogicCommands = new List<CLogicCommand>();

			m_LogicInstanceList = new List<string>(); 
        }


        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static CLogicManager Instance { get { return instance; } }



        /// <summary>
        /// Gets the number logics.
        /// </summary>
        /// <value>The number logics.</value>
        public int NumLogics { get { return m_LogicList.Count; } }



		public int NumExclusiveLogics { get { return m_ExclusiveLogics.Count; } }

		public List<string> LogicInstances{ get { return m_LogicInstanceList; } }


        /// <summary>
        /// Gets the info.
        /// </summary>
        /// <returns>The info.</returns>
        public string GetInfo()
        {
            // The indentation grows by one space per logic, so the output shows stack depth. With
            // three logics, bottom to top, they are indented by 2, 3 and 4 spaces.
            int iIndention = 2;
            string strInfo = "Active Logics:\n";

            foreach (CLogic cLogic in m_LogicList)
            {
                for (int iIter = 0; iIter < iIndention; ++iIter)
                {
                    strInfo += " ";
                }

                strInfo += cLogic.ToString() + "\n";
                ++iIndention;
            }
            return strInfo;
        }


        /// <summary>
        /// Raises the add manager event.
        /// </summary>
        protected override void OnAddManager()
        {
            instance = this;
        }


        /// <summary>
        /// Raises the remove manager event.
        /// </summary>
        protected override void OnRemoveManager()
        {
		    // Queues REMOVE_ALL and then pumps updates with errors silenced until the queue is
		    // empty. A command that fails non-fatally, such as REMOVE_ALL while a logic is not
		    // fully initialized, is re-queued on every pass. The counter therefore caps this at
		    // 1000 iterations.
		    RemoveAllLogics();
		    m_bSkipUpdateErrors = true;
            int saveGuard = 0;
            while (m_LogicCommands.Count > 0 && saveGuard++ < 1000)
            {
                OnUpdateManager(0.0f);
            }
            instance = null;
        }


        private void OnAction(CLogic _Logic, EAction _Action)
        {
			for(int i = 0; i < m_Listeners.Count; ++i)
			{
				m_Listeners[i].OnLogicAction(_Logic, _Action);
			}
        }

        /// <summary>
        /// The logic updates first, then every listener that also implements ILogicExtendedListener
        /// is told about it. Plain listeners are skipped.
        /// </summary>
        private void OnUpdate(CLogic _Logic)
        {
            _Logic.OnUpdate();
			for(int i = 0; i < m_Listeners.Count; ++i)
			{
			    if (m_Listeners[i] is ILogicExtendedListener)
				((m_Listeners[i]as ILogicExtendedListener)).OnLogicUpdate(_Logic);
			}
        }

        private void OnPostUpdate(CLogic _Logic)
        {
            _Logic.PostUpdate();
			for(int i = 0; i < m_Listeners.Count; ++i)
			{
                if (m_Listeners[i] is ILogicExtendedListener)
                    ((m_Listeners[i] as ILogicExtendedListener)).OnLogicPostUpdate(_Logic);
			}
        }


        /// <summary>
        /// Raises the update manager event.
        /// </summary>
        /// <param name="aTimeElapsed">A time elapsed.</param>
        protected override void OnUpdateManager(float aTimeElapsed)
        {
			// Resets the button priority tracking before any logic or screen runs this frame.
			CGuiButton.HighestPriority = float.MinValue;
			CGuiButton.HighestPriorityButton = null;

			if(m_LogicCommands.Count > 0)
            {
                // The queue is copied and cleared before processing. Commands queued by logics
                // during processing land in the fresh list and wait for the next update.
                CLogicCommand[] logicCommandCopy = new CLogicCommand[m_LogicCommands.Count];
                m_LogicCommands.CopyTo(logicCommandCopy);
                m_LogicCommands.Clear();

                for (int iIter = 0; iIter < logicCommandCopy.Length; ++iIter)
                {
                    try
                    {
                        ProcessCommand(logicCommandCopy[iIter]);
                    }
                    catch (CLogicCommandException ex)
                    {
                        // On a non-fatal error, the failing command and every command after it go
                        // back into the queue after any commands added meanwhile, and processing
                        // stops. With batch [R1, A2, A3] where R1 fails non-fatally, all three are
                        // retried next update. A fatal error throws before that re-queue, so the
                        // rest of the batch is not retried.
                        if (!m_bSkipUpdateErrors)
                        {
                            string err = logicCommandCopy[iIter].ToString() + "\nThe error is: " + ex.Message;
                            if (ex.Fatal)
                            {
                                throw new CLogicCommandException("Error processing logic command: " + err, true);
                            }
                            else
                            {
                                CDralaviaDebug.LogError("Non-Fatal Error processing logic command: " + err);
                            }
                        }
                        for (int iSkipped = iIter; iSkipped < logicCommandCopy.Length; ++iSkipped)
                        {
                            m_LogicCommands.Add(logicCommandCopy[iSkipped]);
                        }
                        break;
                    }
                }
            }

            try
            {
                int nLogics = m_LogicList.Count;
                m_LogicList.CopyTo(m_LogicsListCopy, 0);
                // With no exclusive logic, every logic is updated in stack order. Otherwise only
                // the newest exclusive logic and the persistent ones are updated, though the loop
                // still starts any new logic.
                bool forceUpdate = (m_ExclusiveLogics.Count == 0);
                for (int iIter = 0; iIter < nLogics; ++iIter)
				{
					CLogic cLogic = m_LogicsListCopy[iIter];
				    if (cLogic == null)
				        continue;
					
					// A new logic is started here on its first update. The start is skipped while
					// a level is loading, and then the logic is neither started nor updated this
					// frame. m_bStarted is set before OnStart, so an exception from OnStart is
					// logged but not retried.
					if (cLogic.m_bStarted == false)
                    {
						if (!Application.isLoadingLevel)
						{
                        	try
                        	{
								cLogic.m_bStarted = true;
                                cLogic.OnStart();

						        OnAction(cLogic, EAction.START);
                        	}
                        	catch (System.Exception ex)
                        	{
								LogError(ex);
                        	}
						}
						else
						{
							continue;
						}
                    }
					// m_bScreenInit is set outside this class. The first update that sees it true
					// reports STARTED and then STOP, once per logic.
					if (cLogic.m_bScreenInit && !cLogic.m_bStartedReported)
					{
						cLogic.m_bStartedReported = true;
						OnAction(cLogic, EAction.STARTED);
						OnAction(cLogic, EAction.STOP);
					}
					if (forceUpdate)
					{
		                OnUpdate(cLogic);
					}
				}
				
                if (!forceUpdate)
                {
                    // Only the last entry of the exclusive list runs, and only once it has been
                    // started.
                    if (m_ExclusiveLogics.Last.Value.m_bStarted)
                    {
                        OnUpdate(m_ExclusiveLogics.Last.Value);
                    }

					foreach(CLogic uLogic in m_PersistantUpdateLogics)
					{
						OnUpdate(uLogic);
					}
                }
            	// Post-update reaches every started logic in stack order, whether or not an
            	// exclusive logic is active.
            	for (int iIter = 0; iIter < nLogics; ++iIter)
            	{
            		CLogic cLogic = m_LogicsListCopy[iIter];
				    if (cLogic != null && cLogic.m_bStarted)
                        OnPostUpdate(cLogic);
            	}
			}
			catch (System.Exception e)
			{
				if (!m_bSkipUpdateErrors)
				{
					LogError(e);
				}
			}
            
        }

		/// <summary>
		/// Logs an error e.
		/// </summary>
		/// <param name="e">E.</param>
		public void LogError(System.Exception e)
		{
			// Once errors are being skipped, exceptions are dropped silently.
			if (m_bSkipUpdateErrors)
			{
				return;
			}
			
			bool isHandled = false;
			// |= does not short-circuit, so every extended listener is offered the exception. It
			// is logged only if none of them returns true.
			for(int i = 0; i < m_Listeners.Count; ++i)
			{
			    if (m_Listeners[i] is ILogicExtendedListener)
				isHandled |= ((m_Listeners[i] as ILogicExtendedListener)).OnLogicException(e);
			}
			
			if (!isHandled)
			{
				CDralaviaDebug.LogError("Unhandled logic error: " + e.ToString(), CDralaviaLogType.LOGIC);
			}
		}
        /// <summary>
        /// Gets the logic.
        /// </summary>
        /// <returns>The logic.</returns>
        /// <param name="_LogicName">_ logic name.</param>
        public CLogic GetLogic(string _LogicName)
        {
            return GetLogic<CLogic>(_LogicName);
        }


        /// <summary>
        /// Gets the logic.
        /// </summary>
        /// <returns>The logic.</returns>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetLogic<T>() where T : CLogic
        {
            // Matches the exact runtime type only, so subclasses of T are not found. Compare
            // GetLogics<T>, which also returns subclasses.
            foreach (CLogic cLogic in m_LogicList)
            {
                if (cLogic.GetType() == typeof(T))
                {
                    return cLogic as T;
                }
            }
            return null;
        }
        public bool IsLogicInCreation<T>() where T : CLogic
        {
            // Only pending commands are searched. Once the ADD has been processed and the logic is
            // on the stack, this returns false.
            foreach (CLogicCommand command in m_LogicCommands)
            {
                if (command.Command == CLogicCommand.ECommand.ADD || command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE)
                {
                    if (command.Logic.GetType() == typeof(T))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool IsLogicInCreation(string _Identifier)
        {
            foreach (CLogicCommand command in m_LogicCommands)
            {
                if (command.Command == CLogicCommand.ECommand.ADD || command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE)
                {
                    if (command.Logic.Identifier == _Identifier)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public bool IsLogicInRemove<T>() where T : CLogic
        {
            foreach (CLogicCommand command in m_LogicCommands)
            {
                if (command.Command == CLogicCommand.ECommand.REMOVE || command.Command == CLogicCommand.ECommand.REMOVE_SINGLE)
                {
                    // Unlike the creation checks, this also counts removals of subclasses of T.
                    if (command.Logic.GetType() == typeof(T) || command.Logic.GetType().IsSubclassOf(typeof(T)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The last pending command whose logic has exactly type T is moved to the end of the
        /// queue, so it is processed after all the others. Earlier commands for the same type keep
        /// their places.
        /// </summary>
        public void EnsureLastLogicCommand<T>() where T : CLogic
        {
            CLogicCommand lastCommand = null;
            foreach (CLogicCommand command in m_LogicCommands)
            {
                if (command.Logic != null && command.Logic.GetType() == typeof(T))
                {
                    lastCommand = command;
                }
            }
            if (lastCommand != null)
            {
                m_LogicCommands.Remove(lastCommand);
                m_LogicCommands.Add(lastCommand);
            }
        }
        /// <summary>
        /// Only the last pending REMOVE for a logic of exactly type T is dropped. REMOVE_SINGLE
        /// commands are not touched.
        /// </summary>
        public void RemoveLogicCommandRemove<T>() where T : CLogic
        {
            CLogicCommand command = null;
            foreach (CLogicCommand cmd in m_LogicCommands)
            {
                if (cmd.Command == CLogicCommand.ECommand.REMOVE && cmd.Logic.GetType() == typeof(T))
                {
                    command = cmd;
                }
            }
            if (command != null)
            {
                m_LogicCommands.Remove(command);
            }
        }
        /// <summary>
        /// Drops the last pending command of the given kind whose logic is exactly type T. A null
        /// or empty identifier matches any identifier. The result is true when a command was
        /// removed.
        /// </summary>
        public bool RemoveLogicCommand<T>(CLogicCommand.ECommand _command, string _Identifier) where T : CLogic
        {
            CLogicCommand command = null;
            foreach (CLogicCommand cmd in m_LogicCommands)
            {
                if (cmd.Command == _command && cmd.Logic.GetType() == typeof(T))
                {
                    if(string.IsNullOrEmpty(_Identifier) || cmd.Logic.Identifier == _Identifier)
                    {
                        command = cmd;
                    }
                }
            }
            if (command != null)
            {
                m_LogicCommands.Remove(command);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Like the generic overload, but any logic type matches and the identifier must be equal.
        /// </summary>
        public bool RemoveLogicCommand(CLogicCommand.ECommand _command, string _Identifier)
        {
            CLogicCommand command = null;
            foreach (CLogicCommand cmd in m_LogicCommands)
            {
                if (cmd.Command == _command && cmd.Logic.Identifier == _Identifier)
                {
                    command = cmd;
                }
            }
            if (command != null)
            {
                m_LogicCommands.Remove(command);
                return true;
            }
            return false;
        }
		
		/// <summary>
		/// The as cast keeps logics of type T and its subclasses, in stack order from the bottom
		/// up. The list is empty when none match.
		/// </summary>
		public List<T> GetLogics<T>() where T : CLogic
		{
			List<T> retList = new List<T>(4);
			foreach (CLogic cLogic in m_LogicList)
			{
				if(cLogic as T != null)
				{
					retList.Add(cLogic as T);
				}
			}
			return retList;
		}
		
        /// <summary>
        /// Gets the logic.
		/// Returns the logic object of the given type that matches the given name.
        /// </summary>
        /// <returns>The logic.</returns>
        /// <param name="_LogicName">_ logic name.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetLogic<T>(string _LogicName) where T : CLogic
        {
            foreach (CLogic cLogic in m_LogicList)
            {
				// Matching is by ToString. The first name match is cast to T, so if it is another
				// type the result is null even when a later logic would fit.
				if(cLogic.ToString() == _LogicName)
				{
					return cLogic as T;
				}
            }
            return null;
        }


        /// <summary>
        /// Gets the logic by scene name.
		/// Returns the first CLogic object matching the given _LogicName
        /// </summary>
        /// <returns>The logic by scene name.</returns>
        /// <param name="_LogicName">_ logic name.</param>
        public CLogic GetLogicBySceneName(string _LogicName)
        {
            return GetLogicBySceneName<CLogic>(_LogicName);
        }


        /// <summary>
        /// Gets the logic by scene name.
		/// Returns the first logic object of the given type that matches the given _LogicName
        /// </summary>
        /// <returns>The logic by scene name.</returns>
        /// <param name="_SceneName">_ scene name.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetLogicBySceneName<T>(string _SceneName) where T : CLogic
        {
            foreach (CLogic cLogic in m_LogicList)
            {
                // The first logic with this scene is cast to T. If that logic is another type, the
                // result is null.
                if (cLogic.Scene == _SceneName)
                {
                    return cLogic as T;
                }
            }
            return null;
        }


        /// <summary>
        /// Gets the logic by identifier.
		/// Returns the first CLogic object matching the given _LogicName
        /// </summary>
        /// <returns>The logic by identifier.</returns>
        /// <param name="_LogicName">_ logic name.</param>
        public CLogic GetLogicByIdentifier(string _LogicName)
        {
            return GetLogicByIdentifier<CLogic>(_LogicName);
        }


        /// <summary>
        /// Gets the logic by identifier.
		/// Returns the first logic object of the given type that matches the given _LogicName
        /// </summary>
        /// <returns>The logic by identifier.</returns>
        /// <param name="_Identifier">_ identifier.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetLogicByIdentifier<T>(string _Identifier) where T : CLogic
        {
            foreach (CLogic cLogic in m_LogicList)
            {
                // The first identifier match is cast with as, so a type mismatch gives null rather
                // than a later match.
                if (cLogic.Identifier == _Identifier)
                {
                    return cLogic as T;
                }
            }
            return null;
        }


        /// <summary>
        /// Adds the logic.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T AddLogic<T>() where T : CLogic, new()
        {
            return AddLogic<T>(null, false);
        }


        /// <summary>
        /// Adds the logic.
        /// </summary>
        /// <returns>The logic.</returns>
        /// <param name="_Params">_ params.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T AddLogic<T>(CLogicParams _Params) where T : CLogic, new()
        {
            return AddLogic<T>(_Params, false);
        }

        /// <summary>
        /// Adds the logic.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T AddLogic<T>(CLogicParams _Params, bool _bExclusive) where T : CLogic, new()
        {
            // While the manager is blocked, nothing is queued and null is returned.
            if (m_LogicCommandsBlocked)
            {
				CDralaviaDebug.LogError("AddLogic Blocked " + typeof(T) + "Exclusive: " + _bExclusive);
                return null;
            }
            CInputManager.EnableClickDelay();
            
            // The logic is created and returned at once, but it joins the stack only when the next
            // update processes the ADD. OnParams and OnLoad run then, and OnStart on the update
            // after the ADD is processed.
            CLogic cLogic = new T();
            CLogicCommand logicCommand = new CLogicCommand();
            logicCommand.Logic = cLogic;
            logicCommand.Param = _Params;
            logicCommand.Command = _bExclusive ? CLogicCommand.ECommand.ADD_EXCLUSIVE : CLogicCommand.ECommand.ADD;
            m_LogicCommands.Add(logicCommand);

            cLogic.OnPostConstruct();

            OnAction(cLogic, EAction.ADD);

            return cLogic as T;
        }
        public CLogic AddLogic(System.Type logicType, CLogicParams _Params, bool _bExclusive)
        {
            if (m_LogicCommandsBlocked)
            {
				CDralaviaDebug.LogError("AddLogic Blocked " + logicType + "Exclusive: " + _bExclusive);
                return null;
            }

            // Activator.CreateInstance needs a parameterless constructor. A type that is not a
            // CLogic gives null and nothing is queued. This overload does not call
            // CInputManager.EnableClickDelay.
            var cLogic = Activator.CreateInstance(logicType) as CLogic;
            if (cLogic == null)
                return null;

            CLogicCommand logicCommand = new CLogicCommand();
            logicCommand.Logic = cLogic;
            logicCommand.Param = _Params;
            logicCommand.Command = _bExclusive ? CLogicCommand.ECommand.ADD_EXCLUSIVE : CLogicCommand.ECommand.ADD;
            m_LogicCommands.Add(logicCommand);

            cLogic.OnPostConstruct();

            OnAction(cLogic, EAction.ADD);

            return cLogic;
        }
        
        /// <summary>
        /// Processes the command.
        /// </summary>
        /// <param name="_Command">_ command.</param>
        public void ProcessCommand(CLogicCommand _Command)
        {
            // A command reaching a blocked manager is logged and dropped, not re-queued.
            if (!m_LogicCommandsBlocked)
            {
            if (_Command.Command == CLogicCommand.ECommand.ADD || _Command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE)
            {
                if (_Command.Logic == null)
                {
                    throw new CLogicCommandException("Trying to create a \"null\"-logic", true);
                }

                // OnUpdateManager has already cleared the queue, so this only finds the same logic
                // if it was queued again while the batch ran.
                foreach (CLogicCommand cmd in m_LogicCommands)
                {
                    if (cmd.Logic == _Command.Logic)
                    {
                        throw new CLogicCommandException("Logic: " + _Command.Logic.ToString() + " already in creation!", true);
                    }
                }

                // New logics go on top of the stack and receive their params before OnLoad.
                // Exclusive registration comes last, so the exclusive list always refers to logics
                // already on the stack.
                m_LogicList.AddLast(_Command.Logic);
                
                _Command.Logic.OnParams(_Command.Param);
                _Command.Logic.OnLoad();
                
                if (_Command.Command == CLogicCommand.ECommand.ADD_EXCLUSIVE)
                    SetLogicExclusive(_Command.Logic);
            }
            else if (_Command.Command == CLogicCommand.ECommand.REMOVE)
            {
                // A logic must have its screen set up and be started before it can go. Otherwise
                // the non-fatal exception makes the command retry each update until both flags are
                // true.
                if (!_Command.Logic.m_bScreenInit || !_Command.Logic.m_bStarted)
                {
                    throw new CLogicCommandException("Not fully initialized! m_bScreenInit: " + _Command.Logic.m_bScreenInit + " m_bStarted: " + _Command.Logic.m_bStarted, false);
                }

                // The exclusive check must run before iRemoveLogic, which drops the logic from the
                // exclusive list. Removing an exclusive logic skips the garbage collection and
                // asset unload that other removals trigger.
                bool disableAssetGC = true;
                if (m_ExclusiveLogics.Contains(_Command.Logic))
                {
                    disableAssetGC = false;
                }
                if (!iRemoveLogic(_Command.Logic))
                {
                    throw new CLogicCommandException("Error during iRemoveLogic!", true);
                }

                if (disableAssetGC)
                {
                    System.GC.Collect();
                    Resources.UnloadUnusedAssets();
                }
            }
            else if (_Command.Command == CLogicCommand.ECommand.REMOVE_SINGLE)
            {
                // Same readiness rule as REMOVE, but iRemoveLogicSingle takes out only this logic
                // and leaves the ones above it on the stack.
                if (!_Command.Logic.m_bScreenInit || !_Command.Logic.m_bStarted)
                {
                    throw new CLogicCommandException("Not fully initialized! m_bScreenInit: " + _Command.Logic.m_bScreenInit + " m_bStarted: " + _Command.Logic.m_bStarted, false);
                }

                bool disableAssetGC = true;
                if (m_ExclusiveLogics.Contains(_Command.Logic))
                {
                    disableAssetGC = false;
                }
                if (!iRemoveLogicSingle(_Command.Logic))
                {
                    throw new CLogicCommandException("Error during iRemoveLogicSingle!", true);
                }

                if (disableAssetGC)
                {
                    System.GC.Collect();
                    Resources.UnloadUnusedAssets();
                }
            }
            else if (_Command.Command == CLogicCommand.ECommand.REMOVE_ALL)
            {
                // Every logic must be fully initialized. A single unready logic delays the whole
                // clear, with retries on each update.
                foreach (CLogic cLogic in m_LogicList)
                {
                    if (!cLogic.m_bScreenInit || !cLogic.m_bStarted)
                    {
                        throw new CLogicCommandException("Not fully initialized yet! m_bScreenInit: " + cLogic.m_bScreenInit + " m_bStarted: " + cLogic.m_bStarted, false);
                    }
                }
                iRemoveAllLogics();
                System.GC.Collect();
                Resources.UnloadUnusedAssets();
            }
            else
            {
                CDralaviaDebug.LogError("Error: unknown command: " + _Command.Command, CDralaviaLogType.LOGIC);
            }
            }
            else
            {
				CDralaviaDebug.LogWarning("Warning CLogicManager is blocked. Cannot execute command: " + _Command.Command + " Logic: " + (_Command.Logic != null ? _Command.Logic.ToString() : "null"), CDralaviaLogType.LOGIC);
            }
        }

        /// <summary>
        /// Adds the logic exclusive.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T AddLogicExclusive<T>() where T : CLogic, new()
        {
            return AddLogic<T>(null, true);
        }


        /// <summary>
        /// Adds the logic exclusive.
        /// </summary>
        /// <returns>The logic exclusive.</returns>
        /// <param name="_Params">_ params.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T AddLogicExclusive<T>(CLogicParams _Params) where T : CLogic, new()
        {
            return AddLogic<T>(_Params, true);
        }


        /// <summary>
        /// Sets the logic exclusive.
        /// </summary>
        /// <param name="_Logic">_ logic.</param>
        public void SetLogicExclusive(CLogic _Logic)
        {
            m_ExclusiveLogics.AddLast(_Logic);
        }
        
        
        /// <summary>
        /// Changes the logic.
        /// </summary>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        /// <param name="_oldLogicType">_old logic type.</param>
        public T ChangeLogic<T>(System.Type _oldLogicType) where T : CLogic, new()
        {
            return ChangeLogic<T>(_oldLogicType, null);
        }

        /// <summary>
        /// Changes the logic.
        /// </summary>
        /// <returns>The logic.</returns>
        /// <param name="_oldLogicType">_old logic type.</param>
        /// <param name="_newLogicParams">_new logic params.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T ChangeLogic<T>(System.Type _oldLogicType, CLogicParams _newLogicParams) where T : CLogic, new()
        {
            // Queues REMOVE for every logic of exactly the old type before the ADD. The batch
            // keeps this order, and a non-fatal failure of the removal also re-queues the ADD
            // behind it.
            RemoveLogic(_oldLogicType);
            return AddLogic<T>(_newLogicParams);
        }
        
        /// <summary>
        /// Removes the logic by identifier.
        /// </summary>
        /// <returns><c>true</c>, if logic by identifier was removed, <c>false</c> otherwise.</returns>
        /// <param name="_Identifier">_ identifier.</param>
        public bool RemoveLogicByIdentifier(string _Identifier)
        {
            CLogic logic = GetLogicByIdentifier(_Identifier);
            if (logic != null)
            {
                RemoveLogic(GetLogicByIdentifier(_Identifier));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Removes the logic.
        /// </summary>
        /// <param name="_Logic">_ logic.</param>
        public void RemoveLogic(CLogic _Logic)
        {
            // No second removal is queued when a REMOVE or REMOVE_SINGLE for this logic is already
            // pending. A processed REMOVE also takes out every logic stacked above it.
            foreach (CLogicCommand cmd in m_LogicCommands)
            {
                if (cmd.Logic == _Logic)
                {
                    if (cmd.Command == CLogicCommand.ECommand.REMOVE || cmd.Command == CLogicCommand.ECommand.REMOVE_SINGLE)
                    {
                        return;
                    }
                }
            }
			
			CLogicCommand logicCommand = new CLogicCommand();
			logicCommand.Logic = _Logic;
			logicCommand.Command = CLogicCommand.ECommand.REMOVE;
			m_LogicCommands.Add(logicCommand);
        }
		
        /// <summary>
        /// Removes the logic once.
        /// </summary>
        /// <param name="_Logic">_ logic.</param>
        public void RemoveSingleLogic(CLogic _Logic)
		{
            // Uses the same duplicate check as RemoveLogic, but queues REMOVE_SINGLE, which leaves
            // the logics above in place.
            foreach (CLogicCommand cmd in m_LogicCommands)
            {
                if (cmd.Logic == _Logic)
                {
                    if (cmd.Command == CLogicCommand.ECommand.REMOVE || cmd.Command == CLogicCommand.ECommand.REMOVE_SINGLE)
                    {
                        return;
                    }
                }
            }
			
			CLogicCommand logicCommand = new CLogicCommand();
			logicCommand.Logic = _Logic;
			logicCommand.Command = CLogicCommand.ECommand.REMOVE_SINGLE;
			m_LogicCommands.Add(logicCommand);
        }


        /// <summary>
        /// Removes the logic after.
        /// </summary>
        /// <param name="_Logic">_ logic.</param>
        public void RemoveLogicAfter(CLogic _Logic)
        {
            // The check looks only for a pending REMOVE of _Logic itself, not of the logic above
            // it.
            foreach (CLogicCommand cmd in m_LogicCommands)
            {
                if (cmd.Logic == _Logic && cmd.Command == CLogicCommand.ECommand.REMOVE)
                {
                    return;
                }
            }
            
            // Targets the logic directly above _Logic. Since REMOVE also clears everything above
            // its target, with stack [A, B, C] a call for A removes C and then B and keeps A. With
            // no logic above, only an error is logged.
            LinkedListNode<CLogic> cNode = m_LogicList.Find(_Logic);
            if (cNode != null && cNode.Next != null)
            {
                CLogicCommand logicCommand = new CLogicCommand();
                logicCommand.Logic = cNode.Next.Value;
                logicCommand.Command = CLogicCommand.ECommand.REMOVE;
                m_LogicCommands.Add(logicCommand);
            }
            else
            {
                CDralaviaDebug.LogError("Did not found logic " + _Logic.Identifier);
            }
        }
		
        private bool iRemoveLogicSingle(CLogic _Logic)
		{
            bool bPostpone = false;
			
            // Nesting is logged but not prevented, and the flag is cleared again at the end.
            if (m_bRemovingLogic)
            {
                CDralaviaDebug.LogError("You may not remove a logic inside a remove logic call!!!", CDralaviaLogType.LOGIC);
            }
            m_bRemovingLogic = true;


			bool bExists = false;
			foreach (CLogic chkLogic in m_LogicList)
            {
				if(chkLogic == _Logic)
				{
					bExists = true;
					break;
				}
			}
			
			if(bExists)
			{
	            List<LinkedListNode<CLogic>> removeLogicNodes = new List<LinkedListNode<CLogic>>();
	            CLogicResult logicResult = null;
	            
	            LinkedListNode<CLogic> cNode = m_LogicList.Find(_Logic);

	            if (cNode != null)
	            {
                    // OnRemove runs first and its result goes to the logic below, then the logic
                    // leaves both lists. OnEnd and the END and STOP notices follow. Nothing
                    // happens if the logic is not on the stack.
                    logicResult = _Logic.OnRemove();
                    if (cNode.Previous != null)
                    {
                        cNode.Previous.Value.OnChildLogicRemoved(logicResult);
                    }
                    m_ExclusiveLogics.Remove(_Logic);
                    m_LogicList.Remove(_Logic);
                    _Logic.OnEnd();
                    OnAction(_Logic, EAction.END);
                    OnAction(_Logic, EAction.STOP);
                }
				
			}

            m_bRemovingLogic = false;
            if (bPostpone)
                return false;
            
            return true;
        }
		
        private bool iRemoveLogic(CLogic _Logic)
        {
            bool bPostpone = false;

            if (m_bRemovingLogic)
            {
                CDralaviaDebug.LogError("You may not remove a logic inside a remove logic call!!!", CDralaviaLogType.LOGIC);
            }
            m_bRemovingLogic = true;


			bool bExists = false;
			foreach (CLogic chkLogic in m_LogicList)
            {
				if(chkLogic == _Logic)
				{
					bExists = true;
					break;
				}
			}
			
			if(bExists)
			{
	            List<LinkedListNode<CLogic>> removeLogicNodes = new List<LinkedListNode<CLogic>>();
	            CLogicResult logicResult = null;
	            
	            // Walks from the top down to _Logic. Each visited logic gets OnRemove, and its
	            // result goes to the logic below it. With stack [A, B, C] and target B, C's result
	            // goes to B, B's goes to A, and C then B are removed.
	            for (LinkedListNode<CLogic> cNode = m_LogicList.Last; cNode != null; cNode = cNode.Previous)
	            {
	                if (cNode.Value != _Logic)
	                {
	                	// A target with m_bOnlyDirectRemove leaves the logics above it untouched,
	                	// and only the target itself is removed.
	                	if(_Logic.m_bOnlyDirectRemove)
	                	{
	                		continue;
	                	}
	
	                    // Meeting a logic above the target whose screen is not initialized stops
	                    // the walk and removes nothing. OnRemove calls already made on higher
	                    // logics are not undone, and the false result becomes a fatal error in
	                    // ProcessCommand.
	                    if (!cNode.Value.m_bScreenInit)
	                    {
	                        bPostpone = true;
	                        break;
	                    }
	                    logicResult = cNode.Value.OnRemove();
	                    if (cNode.Previous != null)
	                    {
	                        cNode.Previous.Value.OnChildLogicRemoved(logicResult);
	                    }
	                    removeLogicNodes.Add(cNode);
	                }
	                else
	                {
	                    logicResult = cNode.Value.OnRemove();
	                    if (cNode.Previous != null)
	                    {
	                        cNode.Previous.Value.OnChildLogicRemoved(logicResult);
	                    }
	                    removeLogicNodes.Add(cNode);
	                    break;
	                }
	            }
	            
	            // Nodes are taken off top first, so OnEnd runs for higher logics before lower
	            // ones.
	            if (!bPostpone)
	            foreach (LinkedListNode<CLogic> cNode in removeLogicNodes)
	            {
	                m_ExclusiveLogics.Remove(cNode.Value);
	                m_LogicList.Remove(cNode);
	                cNode.Value.OnEnd();    	            
                    OnAction(cNode.Value, EAction.END);
                    OnAction(cNode.Value, EAction.STOP);
				}
			}

            m_bRemovingLogic = false;
            if (bPostpone)
                return false;
            
            return true;
        }
        
        public void RemoveLogic(System.Type _logicType)
        {
            // RemoveLogic only queues commands and leaves the list unchanged, so iterating the
            // live list here is fine. Every logic of exactly this type is queued.
            foreach (CLogic cLogic in m_LogicList)
            {
                if (cLogic.GetType() == _logicType)
                {
                    RemoveLogic(cLogic);
                }
            }
        }


        /// <summary>
        /// Removes the logic after.
        /// </summary>
        /// <param name="_logicType">_logic type.</param>
        public void RemoveLogicAfter(System.Type _logicType)
        {
            // Only the first logic of exactly this type is used.
            foreach (CLogic cLogic in m_LogicList)
            {
                if (cLogic.GetType() == _logicType)
                {
                    RemoveLogicAfter(cLogic);
                    return;
                }
            }
            CDralaviaDebug.LogError("Did not found logic " + _logicType);
        }


        /// <summary>
        /// Removes all logics.
        /// </summary>
        public void RemoveAllLogics()
        {
            CLogicCommand logicCommand = new CLogicCommand();
            // REMOVE_ALL carries no logic, and ProcessCommand never reads Logic for it.
            logicCommand.Logic = null;
            logicCommand.Command = CLogicCommand.ECommand.REMOVE_ALL;
            m_LogicCommands.Add(logicCommand);
        }


        /// <summary>
        /// Iremoves all logics.
        /// </summary>
        private void iRemoveAllLogics()
        {
            if (m_bRemovingLogic)
            {
                CDralaviaDebug.LogError("You may not nest a remove-logic call inside a remove logic call!!!", CDralaviaLogType.LOGIC);
            }
            m_bRemovingLogic = true;

            CLogicResult logicResult = null;
            List<CLogic> lstLogics = new List<CLogic>(m_LogicList.Count);
            // Walks from the top down, passing each OnRemove result to the logic below, as
            // iRemoveLogic does. Both lists are cleared before any OnEnd runs.
            for (LinkedListNode<CLogic> cNode = m_LogicList.Last; cNode != null; cNode = cNode.Previous)
            {
                logicResult = cNode.Value.OnRemove();
                if (cNode.Previous != null)
                {
                    cNode.Previous.Value.OnChildLogicRemoved(logicResult);
                }
                lstLogics.Add(cNode.Value);
            }
            m_LogicList.Clear();
            m_ExclusiveLogics.Clear();

            for (int i = 0; i < lstLogics.Count; ++i)
            {
                // An exception from one OnEnd is logged so the remaining logics still end and
                // every logic still gets END and STOP.
                try
                {
                    lstLogics[i].OnEnd();
                }
                catch (System.Exception e)
                {
                    CDralaviaDebug.LogError(e.ToString());
                }
                OnAction(lstLogics[i], EAction.END);
                OnAction(lstLogics[i], EAction.STOP);
            }

            // ENDALL is sent once with a null logic, after every per-logic notice.
            OnAction(null, EAction.ENDALL);

            //Clear the screen explicitly instead of holding the last one
	        GL.Clear(true, true, Color.gray);
			
			
            m_bRemovingLogic = false;
        }


        /// <summary>
        /// Gets the parent logic.
        /// </summary>
        /// <returns>The parent logic.</returns>
        /// <param name="_Logic">_ logic.</param>
        public CLogic GetParentLogic(CLogic _Logic)
        {
            // The parent is the logic directly below on the stack. The result is null for the
            // bottom logic or for one not on the stack.
            for (LinkedListNode<CLogic> cNode = m_LogicList.Last; cNode != null; cNode = cNode.Previous)
            {
                if (_Logic == cNode.Value)
                {
                    if (cNode.Previous != null)
                        return cNode.Previous.Value;
                    else
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Blocks the manager.
        /// </summary>
        /// <param name="_bBlock">_b block.</param>
        public void BlockManager(bool _bBlock)
        {
			CDralaviaDebug.LogWarning("CLogicManager block state: " + _bBlock);
            // While blocked, AddLogic returns null and ProcessCommand drops queued commands with a
            // warning. The remove methods still queue commands.
            m_LogicCommandsBlocked = _bBlock;
        }

        /// <summary>
        /// Gets the logic stack position.
        /// </summary>
        /// <returns>The logic stack position.</returns>
        /// <param name="_Logic">_ logic.</param>
        internal int GetLogicStackPosition(CLogic _Logic)
        {
            // Positions count from the bottom of the stack at 0, by reference. A logic not on the
            // stack gives -1.
            int logicCounter = 0;
            foreach (CLogic logic in m_LogicList)
            {
                if(object.ReferenceEquals(logic, _Logic))
                {
                    return logicCounter;
                }
                ++logicCounter;
            }
            return -1;
        }
        
		#region Members

        /// <summary>
        /// The actions.
        /// </summary>
        public enum EAction
        {
            ADD,
            START,
            END,
            ENDALL,
            // A started logic has its screen set up too: it is fully on the stack.
            STARTED,
            // The manager is done with a logic's change: told after STARTED, and after END.
            STOP,
            /// <summary>
            /// These names are aliases sharing values with START, STOP and END, so listeners cannot
            /// tell them apart from those.
            /// </summary>
            OPEN = START,
            DEACTIVATED = STOP,
            CLOSE = END,
            REMOVE = END,
            eReleasing = END
        };

        /// <summary>
        /// List of active logics.
        /// </summary>
        private LinkedList<CLogic> m_LogicList;


        /// <summary>
        /// Cached logic that needs to be exclusive.
        /// </summary>
        private LinkedList<CLogic> m_ExclusiveLogics;


        /// <summary>
        /// List of commands that are pending.
        /// </summary>
        private List<CLogicCommand> m_LogicCommands;
        
        
        /// <summary>
        /// Flag which defines if we are currently removing a logic.
        /// </summary>
        private bool m_bRemovingLogic;

        /// <summary>
        /// Flag which defines if logic commands are currently blocked.
        /// </summary>
        private bool m_LogicCommandsBlocked = false;
        
		private List<string> m_LogicInstanceList;
		
		#endregion
        
        /// <summary>
        /// Update skip flag.
        /// </summary>
        private bool m_bSkipUpdateErrors = false;
    }	//	CLogicManager

    /// <summary>
    /// Base class for defining external parameters in a logic step.
    /// </summary>
    public class CLogicParams
    {
        /// <summary>
        /// Carries a caller-chosen identifier along with the params handed to OnParams.
        /// </summary>
        public string m_Identifier;
    }


    /// <summary>
    /// Base class for defining the "return value" of a logic.
    /// E.g. who returns to the caller of the logic and in which way.
    /// </summary>
    public class CLogicResult { }
}
