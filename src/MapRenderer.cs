/*
 * Base for components that draw the Map on the same GameObject, found in Start; Update then
 * redraws it each frame through UpdateMap.
 */
using UnityEngine;

public abstract class MapRenderer : MonoBehaviour
{
	#region FIELDS

	#region PROPERTIES

	protected Map					SourceMap;

	#endregion

	#endregion


	#region ABSTRACT METHODS

	/// <summary>
	/// Updates the map's visuals.
	/// </summary>
	protected abstract void UpdateMap();

	public abstract void RemoveChildObject(MapTile tile);

	#endregion


	#region CLASS METHODS

	#region overrides

	protected virtual void Start()
	{
		SourceMap = GetComponent<Map>();
		
		if (SourceMap == null)
		{

			return;
		}

		if (GetComponent<MapRenderer>() == null)
		{

			return;
		}
	}

	/// <summary>
	/// Stays idle when no Map was found.
	/// </summary>
	private void Update()
	{
		if (SourceMap != null)
		{
			UpdateMap();
		}
	}

	#endregion

	#endregion
}
