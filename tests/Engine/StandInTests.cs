using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Engine
{
	public class LifecycleProbe : MonoBehaviour
	{
		public static List<string> Calls = new List<string>();
		public GameObject target;
		public int count;
		int m_Runtime;

		public int Runtime { get { return m_Runtime; } set { m_Runtime = value; } }

		void Awake() { Calls.Add("Awake"); }
		void OnEnable() { Calls.Add("OnEnable"); }
		void Start() { Calls.Add("Start"); }
		void Update() { Calls.Add("Update"); }
		void LateUpdate() { Calls.Add("LateUpdate"); }
		void OnDisable() { Calls.Add("OnDisable"); }
		void OnDestroy() { Calls.Add("OnDestroy"); }
	}

	[Collection("StandIn")]
	public class StandInTests
	{
		public StandInTests()
		{
			string dir = Path.Combine(Path.GetTempPath(), "standin-tests");
			UnityEngine.StandIn.Setup(dir, dir, 1024, 768);
			LifecycleProbe.Calls.Clear();
		}

		[Fact]
		public void LifecycleRunsInUnityOrderAndDestroyWaitsForTheEndOfTheFrame()
		{
			GameObject go = new GameObject("probe");
			LifecycleProbe probe = go.AddComponent<LifecycleProbe>();
			Assert.Equal(new[] { "Awake", "OnEnable" }, LifecycleProbe.Calls);

			UnityEngine.StandIn.Frame();
			UnityEngine.StandIn.Frame();
			Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "Update", "LateUpdate" }, LifecycleProbe.Calls);

			LifecycleProbe.Calls.Clear();
			Object.Destroy(go);
			Assert.False(go == null);
			UnityEngine.StandIn.Frame();
			Assert.Equal(new[] { "Update", "LateUpdate", "OnDisable", "OnDestroy" }, LifecycleProbe.Calls);
			Assert.True(go == null);
			Assert.True(probe == null);
			Assert.Null(GameObject.Find("probe"));
		}

		[Fact]
		public void InstantiateCopiesTheHierarchyAndPointsInnerReferencesAtTheCopies()
		{
			GameObject root = new GameObject("item");
			GameObject child = new GameObject("icon");
			child.transform.SetParent(root.transform, false);
			LifecycleProbe probe = root.AddComponent<LifecycleProbe>();
			probe.target = child;
			probe.count = 3;
			probe.Runtime = 9;

			GameObject copy = Object.Instantiate(root);
			LifecycleProbe copied = copy.GetComponent<LifecycleProbe>();

			Assert.Equal("item(Clone)", copy.name);
			Transform copiedChild = copy.transform.Find("icon");
			Assert.NotNull(copiedChild);
			Assert.NotSame(child, copiedChild.gameObject);
			Assert.Same(copiedChild.gameObject, copied.target);
			Assert.Equal(3, copied.count);
			Assert.Equal(0, copied.Runtime);
			Assert.Equal(new[] { "Awake", "OnEnable", "Awake", "OnEnable" }, LifecycleProbe.Calls);
		}

		[Fact]
		public void ClickOnAButtonLabelReachesTheButtonOnlyWhileInteractable()
		{
			GameObject canvas = new GameObject("Canvas", typeof(Canvas));
			GameObject button = new GameObject("Button", typeof(Image), typeof(Button));
			button.transform.SetParent(canvas.transform, false);
			GameObject label = new GameObject("Label", typeof(Text));
			label.transform.SetParent(button.transform, false);
			int clicks = 0;
			button.GetComponent<Button>().onClick.AddListener(() => clicks++);

			UnityEngine.StandIn.Click(label);
			button.GetComponent<Button>().interactable = false;
			UnityEngine.StandIn.Click(label);

			Assert.Equal(1, clicks);
		}
	}
}
