// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be enabled; gets the lifecycle messages.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		// Lifecycle state, kept by StandIn.Runtime.
		internal bool awoken, isOn, started, startQueued;

		/// <summary>Enabling on an active live object sends OnEnable (and Start before the next Update); disabling sends OnDisable.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				Runtime.Refresh(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject is not null && m_GameObject.activeInHierarchy; }
		}
	}
}
