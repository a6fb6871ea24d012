using UnityEngine;

public abstract class MapBuilder<T> : MonoBehaviour where T : Map
{
    protected T SourceMap;

    protected abstract void BuildMap();

    protected virtual void Awake()
    {
        // Taken here, not in Start, so a generation started from another Start finds the map.
        SourceMap = GetComponent<T>();

        // BuildMap runs on start, on each step and on completion, so it must handle partly
        // generated maps.
        MapGenerator.OnGenerationStarted += BuildMap;
        MapGenerator.OnGenerationStep += BuildMap;
        MapGenerator.OnGenerationCompleted += OnMapGenerated;
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        MapGenerator.OnGenerationStarted -= BuildMap;
        MapGenerator.OnGenerationStep -= BuildMap;
        MapGenerator.OnGenerationCompleted -= OnMapGenerated;
    }

    protected virtual void OnMapGenerated()
    {
        BuildMap();
    }

    /// <summary>
    /// Called on inspector changes; by default it only rebuilds.
    /// </summary>
    public virtual void CleanAndRebuild()
    {
        BuildMap();
    }
}
