/*
 * Remembers the chosen gender and, for each configured UI texture, swaps in its boy or girl
 * variant whenever SetPlayerGender is called.
 */
using System.Collections.Generic;
using TELVOVIO.Engine;
using CasualUtilities;
using UnityEngine;

public class GenderManager : Singleton<GenderManager>
{
	public enum Gender
	{
		BOY,
		GIRL
	}

	[ReadOnly]
	public Gender m_currentGender;

	[System.Serializable]
	public struct GenderDependency
	{
		public UITexture Texture;
		public Texture2D Boy;
		public Texture2D Girl;
	}

	public List<GenderDependency> Dependencies = new List<GenderDependency>();

	public void SetPlayerGender(Gender p_gender)
	{
		m_currentGender = p_gender;


		foreach (GenderDependency dependency in Dependencies)
		{
			// Entries without a target texture are skipped; any gender other than BOY selects the
			// Girl texture.
			if (dependency.Texture != null)
				dependency.Texture.mainTexture = p_gender == Gender.BOY ? dependency.Boy : dependency.Girl;
		}
	}
}
