/*
 * Owns one looping background-music AudioSource plus a pool of m_channelsCount effect channels,
 * all added to its own game object in Start. Play takes the next idle channel in round-robin
 * order, binds it to the named SoundsCollection, draws a clip from it and copies that collection's
 * settings onto the channel before playing. Stop and GetAudioSource find channels through the same
 * channel-to-collection map. The mute properties and UpdateSourcesSettings push state onto sources
 * that already exist, so most calls need Start to have built the pool and both dictionaries first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CasualUtilities
{
	/// <summary>
	/// SoundManager.
	/// It is loaded at start to handle all sound in the scene
	/// </summary>
	public class SoundManager : Singleton<SoundManager> 
	{
		#region Fields
		
		#region Global
		
		[Space (5)]
		[Range (0.0f, 1.0f)]
		public float		m_masterVolume;
		
		[Space (5)]
		public bool			m_muteBackgroundMusic;
		public bool			m_muteSoundsOnly;
		
		#endregion
		
		#region Initial Sounds Collections List
		
		/// <summary>
		/// Start registers each entry under its CollectionName, which is its game object's name, so
		/// two entries with the same name make Dictionary.Add throw.
		/// </summary>
		public List <SoundsCollection> m_initSoundsCollectionsList;
		
		#endregion

		#region Background Loop
		
		[Space (5)]
		public AudioClip	m_backgroundLoop;
		[Range (0, 255)]
		public int   		m_backgroundLoopPriority = 128; // 0 = highest, 255 = lowest
		[Range (0, 1)]
		public float 		m_backgroundLoopVolume = 1.0f;
		[Range (0, 3)]
		public float 		m_backgroundLoopPitch = 1.0f;
		
		public bool 		m_backgroundLoopBypassEffects;
		public bool 		m_backgroundLoopBypassListenerEffects;
		public bool 		m_backgroundLoopBypassReverbZones;
		
		[Range (-1, 1)]
		public float  		m_backgroundLoopPan2D;
		
		/// <summary>
		/// Stays null until Start creates it, which is why the mute setter and
		/// UpdateSourcesSettings check it.
		/// </summary>
		private AudioSource m_loopSource;
		
		#endregion

		#region SoundsCollection Handling

		/// <summary>
		/// Records the collection each channel was last given by Play; channels start mapped to
		/// null and keep their collection after the clip ends.
		/// </summary>
		private Dictionary <AudioSource, SoundsCollection>	m_collectionFromSource;
		private Dictionary <string, SoundsCollection>		m_soundsCollections;
		
		#endregion

		#region AudioSources & Settings

		[Range (2, 32)]
		[Space (5)]
		public int 			m_channelsCount;
		
		private AudioSource [] 	m_audioSources;
		/// <summary>
		/// Index of the last channel handed out; the next search begins one slot after it.
		/// </summary>
		private int				m_audioSourcesPtr;

		#endregion
		#endregion
		
		#region Properties
		//==========================================================================//
		// PROPERTIES																//
		//==========================================================================//
		
		#region Music and/or Sound mutes
		
		public bool MusicMuted
		{
			get { return m_muteBackgroundMusic; }
			set { if (m_muteBackgroundMusic != value) {
				m_muteBackgroundMusic = value;
				if (m_loopSource != null)
					m_loopSource.mute = MusicMuted;
			} }
		}
		
		public bool SoundsOnlyMuted
		{
			get { return m_muteSoundsOnly; }
			set { if (m_muteSoundsOnly != value) {
				m_muteSoundsOnly = value; 
				foreach (AudioSource audioSource in m_audioSources) {
					// Only the effect channels are changed here; the music loop keeps its own mute
					// flag.
					audioSource.mute = SoundsOnlyMuted;
				}
			} }
		}
		
		public bool AllSoundsMuted
		{
			// Reads true only when both flags are set, so muting music alone still reads false.
			get { return m_muteSoundsOnly && m_muteBackgroundMusic; }
			set { 
				MusicMuted = value;
				SoundsOnlyMuted = value;
			}
		}
		
		#endregion

		#endregion
		
		//==========================================================================//
		// METHODS																	//
		//==========================================================================//
		
		#region Initialization
		
		// initialize
		void Start()
		{
			// clean up any existing audio sources
			RemoveAllAudioSources();
			
			// create loop source
			m_loopSource = gameObject.AddComponent <AudioSource>();
			m_loopSource.clip = m_backgroundLoop;
			m_loopSource.playOnAwake = true;
			m_loopSource.loop = true;
			
			// if playing, play it
			if (Application.isPlaying)
				m_loopSource.Play();

			// create everything for audiosources handling
			m_audioSources = new AudioSource[m_channelsCount];
			// One AudioSource per channel, with no clip and no play-on-awake, so they stay silent
			// until Play assigns them.
			for (int sourceIndex = 0; sourceIndex < m_channelsCount; ++sourceIndex)
			{
				AudioSource audioSource = gameObject.AddComponent <AudioSource>();
				audioSource.clip = null;
				audioSource.playOnAwake = false;
				m_audioSources[sourceIndex] = audioSource;
			}
			m_audioSourcesPtr = 0;

			m_soundsCollections = new Dictionary <string, SoundsCollection>();
			
			foreach (SoundsCollection sColl in m_initSoundsCollectionsList)
			{
				m_soundsCollections.Add(sColl.CollectionName, sColl);
			}
			
			m_collectionFromSource = new Dictionary <AudioSource, SoundsCollection>();
			// Filling every channel key with null lets the settings and lookup code index any
			// channel without a KeyNotFoundException, and marks channels that have not played yet.
			foreach (var audioSource in m_audioSources)
				m_collectionFromSource[audioSource] = null;

			UpdateSourcesSettings(); 
		}
		#endregion
		
		#region Updating settings
		
		void UpdateSourceSettings(AudioSource src)
		{
			// check if something has been initialized yet
			if (m_collectionFromSource == null)
				return;
			
			// Get source settings
			SoundsCollection collection = m_collectionFromSource[src];
			
			// Channels with no collection yet keep the AudioSource defaults.
			if (collection != null)
			{
				src.mute = SoundsOnlyMuted;
				// The smaller value wins rather than the product: master 0.5 with collection 0.8
				// gives 0.5, and master 1 with collection 0.3 gives 0.3.
				src.volume = System.Math.Min(m_masterVolume, collection.m_volume);
				// RandomClip refreshes m_actualPitch just before this during Play, so a collection
				// with random pitch gets a new pitch on each play.
				src.pitch = collection.m_actualPitch;
				src.pan = collection.m_pan2D;
				src.bypassEffects = collection.m_bypassEffects;
				src.bypassListenerEffects = collection.m_bypassListenerEffects;
				src.bypassReverbZones = collection.m_bypassReverbZones;
				src.priority = collection.m_priority;
				src.loop = collection.m_loop;
			}
		}
		
		// affect sources settings on all available audio sources
		public void			UpdateSourcesSettings()
		{
			foreach (var src in m_audioSources)
			{
				UpdateSourceSettings (src);
			}
			
			if (m_loopSource != null)
			{	
				m_loopSource.mute = MusicMuted;
				m_loopSource.volume = System.Math.Min(m_masterVolume, m_backgroundLoopVolume);
				m_loopSource.pitch = m_backgroundLoopPitch;
				m_loopSource.pan = m_backgroundLoopPan2D;
				m_loopSource.bypassEffects = m_backgroundLoopBypassEffects;
				m_loopSource.bypassListenerEffects = m_backgroundLoopBypassListenerEffects;
				m_loopSource.bypassReverbZones = m_backgroundLoopBypassReverbZones;
				m_loopSource.priority = m_backgroundLoopPriority;
			}
		}
		#endregion
		
		#region Getting Audio Sources And Settings
		public AudioSource GetAudioSource(string p_soundTypeName)
		{
			AudioSource src = null;
			
			foreach (AudioSource audioSource in m_audioSources)
			{
				// An unregistered name throws KeyNotFoundException here, and it is not caught. The
				// first channel bound to the collection is returned, even if it has stopped
				// playing.
				if (m_collectionFromSource[audioSource] == m_soundsCollections[p_soundTypeName])
				{
					src = audioSource;
					break;
				}
			}
			
			return src;
		}
		
		// find next available audio source out of the audiosources list
		private AudioSource GetNextAvailableSource()
		{
			AudioSource src = null;
			int tryCount = 0;
			
			// make sure audio sources exist
			if (m_audioSources == null || m_audioSources.Length <= 0)
				return null;
			
			// Steps through at most Length + 1 slots and stops at the first idle channel. For
			// example, with 4 channels all busy and the pointer at 0, it visits 1, 2, 3, 0, 1 and
			// returns channel 1 while it is still playing, so its current sound is cut off.
			do
			{
				// try finding next available audio source
				tryCount++;
				m_audioSourcesPtr = (m_audioSourcesPtr + 1) % m_audioSources.Length;
				src = m_audioSources[m_audioSourcesPtr];
				
				// make sure we have an audio source
				if (src == null)
					continue;
				
				// source found ? good
				if (!src.isPlaying)
					break;
			}
			while (tryCount <= m_audioSources.Length);
			
			return src;
		}
		#endregion
		
		#region Playing Sounds
		public void Play(string p_soundTypeName, bool p_excludeCurrentClipFromChoices = false)
		{
			// get next available source
			AudioSource	src = GetNextAvailableSource();
			
			// make sure we have a source
			if (src == null)
				return;

			try
			{
				// An unknown name throws during the lookup, before the assignment, so the channel
				// keeps its old collection, but the pointer has already moved on.
				m_collectionFromSource[src] = m_soundsCollections[p_soundTypeName];
				src.clip = m_soundsCollections[p_soundTypeName].RandomClip(p_excludeCurrentClipFromChoices);
			}
			catch (KeyNotFoundException)
			{
				// The sound type name could not be found
				return;
			}
			
			// This must come after the collection assignment so the channel takes the new
			// collection's volume, pitch and loop settings.
			UpdateSourceSettings(src);
			src.Play();
		}
		
		public void Stop(string p_soundTypeName)
		{
			// Only one channel bound to this collection is stopped; other channels playing it keep
			// going.
			AudioSource src = GetAudioSource(p_soundTypeName);
			if (src != null)
				src.Stop ();
		}
		#endregion
		
		#region Audio Sources Handling
		
		// clean up audio sources created
		public void RemoveAllAudioSources()
		{
			// get all audio sources on this object
			AudioSource [] toDelete = gameObject.GetComponents <AudioSource>();
			
			// remove them immediately
			foreach (AudioSource audioSource in toDelete)
			{
				// Removes every AudioSource on the object, including the music loop and any
				// sources this class did not create.
				DestroyImmediate(audioSource);
			}
			
			// reset the audio sources array if it already exists
			if (m_audioSources != null && m_audioSources.Length > 0)
			{
				// The array gets fresh null slots, which GetNextAvailableSource skips over.
				m_audioSources = new AudioSource [m_channelsCount];
			}
		}
		
		#endregion
	}
}
