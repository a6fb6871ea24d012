/*
 * Writes the game's current move count to the thumb label, padded to at least two digits, so 7
 * shows as 07.
 */
using UnityEngine;
using TELVOVIO.Engine;

public class ParThumbUI : MonoBehaviour
{
	// current move number
	public UILabel CurrentValueLabel;

	public void UpdateValue()
	{
		int moves = GameManager.Instance.Moves;

		if( CurrentValueLabel != null  && CurrentValueLabel.text != moves.ToString() )
		{
			CurrentValueLabel.text = string.Format("{0:00}", moves);
		}
	}
}
