/*
 * Queues label requests per map tile and spawns them in one batch under NGUIParent. Labels are
 * staggered: each one that is created gets StepDelay more delay and one more depth than the one
 * before. Special requests use the prefab whose Value matches exactly; requests with no match
 * create nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FloatingLabelFactory : CasualUtilities.Singleton<FloatingLabelFactory> {

	[System.Serializable] 
	public class SpecialLabelByValue
	{
		public int Value;
		public FloatingLabel Prefab;
	}
	
	[System.Serializable] public class SpecialLabelByValueWrapper
	{
		public List<SpecialLabelByValue> PrefabsByValue;
		
		
		
		public GameObject GetPrefabByValue(int value)
		{
			// The first entry with an equal Value wins when values repeat.
			SpecialLabelByValue labelByValue = PrefabsByValue.FirstOrDefault(x =>x.Value == value);
			return labelByValue != null && labelByValue.Prefab != null ? labelByValue.Prefab.gameObject : null;
		}
		
		public int Count { get { return PrefabsByValue != null ? PrefabsByValue.Count : 0; } }
	}
	
	[Space (5)]
	public FloatingLabel DefaultPrefab;
		
	[ContainerWrapper]
	public SpecialLabelByValueWrapper SpecialPrefabs;
	[Space (5)]
	public GameObject NGUIParent;

	public int LayerDepth = 30;
	[Space (5)]
	public Vector3 OffsetFromTileBase = Vector3.zero;
	public float StepDelay = 0.6f;

	private List<FLQueue> m_queue;

	class FLQueue {
		private MapTile onTile;
		public FLQueue (MapTile onTile, int value, bool special) {
			this.onTile = onTile;
			Value = value;
			IsSpecial = special;
		}

		public bool IsSpecial { get; private set; }
		public int Value { get; private set; }

		public Vector3 GetTilePos()
		{
			// A null tile places the label at OffsetFromTileBase from the parent's origin.
			return onTile != null ? onTile.transform.localPosition : Vector3.zero;
		}
	};

	protected override void Awake ()
	{
		base.Awake ();
		
		// Falls back to the first registered UIRoot, so one must exist by Awake.
		if (NGUIParent == null) NGUIParent = UIRoot.list[0].gameObject;
		
		m_queue = new List<FLQueue>();
	}

	public void RegisterLabel (MapTile onTile, int value, bool special = false) {
		m_queue.Add (new FLQueue(onTile, value, special));
	}

	public void ProcessRegisteredLabels () {
		float delay = 0;
		int counter = 0;
		foreach( FLQueue q in m_queue ) {
			FloatingLabel fl = q.IsSpecial ? CreateSpecialFloatingLabel(q.Value) : CreateFloatingLabel (q.Value);
			if (fl != null) { 
				// Three created labels get delays 0, 0.6 and 1.2 and depths 30, 31 and 32; skipped
				// requests move neither value forward.
				fl.Init (q.GetTilePos() + OffsetFromTileBase, LayerDepth + counter, delay);
				delay += StepDelay;
				counter ++;
			}
		}
		// Clearing the queue means each request spawns only once.
		m_queue.Clear();
	}

	private FloatingLabel CreateFloatingLabel (int value) {
		GameObject obj = NGUITools.AddChild(NGUIParent, DefaultPrefab.gameObject);
		if (obj == null) return null;

		FloatingLabel fl = obj.GetComponent<FloatingLabel>();
		if( fl != null ) fl.SetValue (value);
		return fl;
	}	

	private FloatingLabel CreateSpecialFloatingLabel (int value) {
		GameObject prefab = SpecialPrefabs.GetPrefabByValue(value);
		if( prefab == null )
			return null;
		
		GameObject obj = NGUITools.AddChild(NGUIParent, prefab);
		return obj != null ? obj.GetComponent<FloatingLabel>() : null;
	}
}
