/*
 * Holds a named group of clips that share playback settings, for SoundManager to use by name.
 * RandomClip picks a clip, can avoid repeating the last one, and recomputes the pitch that
 * SoundManager then copies onto the channel.
 */
using UnityEngine;
using CasualUtilities;
using System.Collections.Generic;

namespace CasualUtilities
{
	/// <summary>
	/// A sort of collection of sounds whose AudioSourceSettings
	/// are supposed to be the same.
	/// </summary>
	[ExecuteInEditMode]
	public class SoundsCollection : MonoBehaviour
	{
		#region Fields 
		
		// Global params
		[HideInInspector]
		public float	m_pan2D;
		[Range (0, 255)]
		public int		m_priority = 128; // 0 = highest, 255 = lower
		[Range (0, 1)]
		public float	m_volume = 1.0f;
		[HideInInspector]
		public float	m_minPitch = 1.0f; 
		[HideInInspector]
		public float	m_maxPitch = 1.0f; 
		[HideInInspector]
		public float	m_pitch = 1.0f; 
		[HideInInspector]
		public float	m_actualPitch = 1.0f; 
		
		public bool		m_loop;
		public bool		m_bypassEffects;
		public bool		m_bypassListenerEffects;
		public bool		m_bypassReverbZones;
		
		// Random sound playing (and pitch)
		public List <AudioClip>	m_sounds;
		
		public bool				m_randomPitch;

		private int				m_currentIndex = -1;
		
		#endregion
		
		#region Properties

		[HideInInspector]
		public string CollectionName
		{
			get { return gameObject.name; }
		}
		
		#endregion
		
		#region Methods:

		public void UpdatePitch()
		{
			// m_pitch is used unless random pitch is on, in which case a value between m_minPitch
			// and m_maxPitch is drawn.
			m_actualPitch = m_randomPitch? GetRandomPitch() : m_pitch;
		}
		public AudioClip RandomClip(bool p_excludeCurrentOne = false)
		{
			// Exclusion applies only when there are at least two clips; otherwise it could never
			// end. With 3 clips and a last index of 1, the loop draws again until it gets 0 or 2.
			int excludedIndex = (p_excludeCurrentOne && m_sounds.Count >= 2) ? m_currentIndex : -1;
			int randomIndex;
			
			do
			{
				// With an empty list this returns 0, which fails the bounds checks below, so null
				// comes back.
				randomIndex = Random.Range(0, m_sounds.Count);
			}
			while (randomIndex == excludedIndex); // exclude current clip from choices
			
			UpdatePitch();
			
			if (randomIndex < m_sounds.Count)
				m_currentIndex = randomIndex;
			
			return (randomIndex < m_sounds.Count) ? m_sounds[randomIndex] : null;
		}

		public float GetRandomPitch()
		{
			return Random.Range(m_minPitch, m_maxPitch);
		}
		#endregion
	}
}
