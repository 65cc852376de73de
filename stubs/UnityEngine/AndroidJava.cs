// Stand-in for UnityEngine.AndroidJavaObject / AndroidJavaClass: inert on this desktop player (no Java VM); calls return default values.
using System;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		protected string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		public void Dispose()
		{
		}
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
