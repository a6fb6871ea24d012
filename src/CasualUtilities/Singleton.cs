using UnityEngine;

namespace CasualUtilities
{
	public abstract class Singleton : MonoBehaviour
	{
		/// <summary>
		/// Read only in the Awake of the first instance; later duplicates are destroyed regardless.
		/// </summary>
		public bool m_dontDestroyOnLoad = false;
	}
	
	/// <summary>
	/// Abstract Singleton
	/// This class can be declared as a directly instanciable singleton
	/// </summary>
	public abstract class Singleton<T> : Singleton where T : MonoBehaviour
	{
		/// <summary>
		/// Instance reference
		/// Static and obviously unique. Cannot be modified by derived instances
		/// But can be accessed by its public property.
		/// </summary>
		private static T m_instance;
		
		/// <summary>
		/// Access to the Singleton instance
		/// </summary>
		public static T Instance
		{
			// Null before the first Awake and after Destroy().
			get { return m_instance; }
		}

		/// <summary>
		/// Initializes this instance (maintains uniqueness and persistence)
		/// </summary>
		protected virtual void Awake()
		{
			// The first instance to Awake wins; a later one destroys its whole GameObject, other
			// components included.
			if (m_instance == null)
			{
				m_instance = this as T;
				
				// Optional
				if (m_dontDestroyOnLoad)
				{
					DontDestroyOnLoad(gameObject);
				}
			}
			else
			{
                // We've spotted another instance of this class, destroy it because we already have one
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Called when a destroy of the current instance is asked
		/// </summary>
		public static void Destroy()
		{
			// Requires an existing instance, since Instance is null otherwise.
            Destroy(Instance.gameObject);
            // Cleared at once so a new instance can register, although Unity removes the old
            // object only at frame end.
            m_instance = null;
		}
	}
}
