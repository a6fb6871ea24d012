/*
 * Builds a Map's layout as a coroutine pipeline: clear the map, scatter obstacles, fill dead ends,
 * reopen as many obstacles as were filled, lay a path between the edge columns, turn every free
 * tile into a question, then pick specials among them. GenerationData holds one run's scratch
 * lists and attempt count and is non-null exactly while a run is in progress. The two algorithms
 * differ only in the path and special steps, where RandomWithAnchors reads the Anchors list. An
 * invalid result restarts the run on the same GenData until 1000 attempts, and the MapTile master
 * lock is held for the whole run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TELVOVIO.Engine;
using CasualUtilities;

/// <summary>
/// Generates a <see cref="Map"/>'s layout (obstacles, path, questions and specials),
/// optionally step by step.
/// </summary>
public class MapGenerator : Singleton<MapGenerator>
{
	#region INNER CLASSES

	/// <summary>
	/// Internal map instance used as the generation buffer.
	/// </summary>
	private class GenerationData
	{
		#region gen temps
		/// <summary>
		/// candidates and buffer are scratch lists shared by several steps, so each step clears
		/// them before use. obstacles holds both random obstacles and filled dead ends, and
		/// RemoveIsthmus draws from it.
		/// </summary>
		public List<Index2D>		candidates		= new List<Index2D>();
		public List<Index2D>		buffer			= new List<Index2D>();
		public List<Index2D>		obstacles		= new List<Index2D>();
		public List<Index2D>		questions		= new List<Index2D>();
		public List<Index2D>		specials		= new List<Index2D>();
		/// <summary>
		/// Set by FillDeadEnds; RemoveIsthmus counts it down to zero, reopening that many
		/// obstacles.
		/// </summary>
		public int					deadEndsCount	= 0;
		#endregion


		#region PROPS
		/// <summary>
		/// Survives retries because a retry reuses this object, which is what lets GenerateMap stop
		/// at 1000.
		/// </summary>
		public int GenerationAttempts
		{
			get;
			private set;
		}

		public Map SourceMap
		{
			get;
			private set;
		}
		#endregion


		#region PUBLIC

		public GenerationData(Map p_mapInfo)
		{
			GenerationAttempts = 0;
			SourceMap = p_mapInfo;
		}

		/// <summary>
		/// Runs at the start of every attempt, retries included, so lists from a failed layout do
		/// not carry over.
		/// </summary>
		public void StartNewGeneration()
		{
			GenerationAttempts++;

			candidates.Clear();
			buffer.Clear();
			obstacles.Clear();
			questions.Clear();
			specials.Clear();

			deadEndsCount = 0;
		}

		#endregion

	}

	/// <summary>
	/// Only ENTRY, EXIT and SPECIAL anchors are looked up, and only by the RandomWithAnchors steps.
	/// </summary>
	[System.Serializable]
	public struct GenerationAnchor
	{
		public TileType		Type;
		public Index2D		Coord;
	}

	#endregion



	#region ENUMERATOR

	/// <summary>
	/// Defines the different possible methodes to generate a <see cref="Map"/>.
	/// </summary>
	public enum Method
	{
		FullRandom,
		RandomWithAnchors
	}

	#endregion


	#region DELEGATES

	private delegate IEnumerator GenerationMethod();

	#region events
	public delegate void MapGenerationStateHandler();
	public static event MapGenerationStateHandler OnGenerationStarted;
	public static event MapGenerationStateHandler OnGenerationStep;
	public static event MapGenerationStateHandler OnGenerationCompleted;

	/// <summary>
	/// Invokes the given static event only if it has subscribers.
	/// </summary>
	public static void RaiseMapGenerationStateEvent(MapGenerationStateHandler p_handler)
	{
		if (p_handler != null)
		{
			p_handler();
		}
	}
	#endregion

	#endregion



	#region FIELDS

	#region PROPERTIES

	public int					Seed							= -1;
	[Space(10)]
	public bool					ForceSeed						= false;
	[Space(10)]
	public Method				GenAlgorithm					= Method.FullRandom;
	[Space(10)]
	public bool					StepByStep						= true;
	public KeyCode				StepKey							= KeyCode.Space;
	public float				StepDelay						= 0.15f;

	[Space(5)]
	public List<GenerationAnchor>	Anchors						= new List<GenerationAnchor>();

	/// <summary>
	/// Set in GenerateMap; cleared in GenerationComplete or when GenerateMap gives up.
	/// </summary>
	private GenerationData		GenData;

	public bool Generating
	{
		get
		{
			return GenData != null;
		}
	}
	#endregion

	#endregion



	#region CLASS METHODS

	#region overrides

	/// <summary>
	/// Overrides the inspector value, so runs go straight through without key presses unless
	/// StepByStep is set again later.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		StepByStep = false;
	}

	#endregion

	#endregion


	#region GENERATION METHODS

	/// <summary>
	/// With StepByStep on, raises OnGenerationStep, waits StepDelay seconds, then yields a frame at
	/// a time until StepKey goes down; otherwise it ends at once.
	/// </summary>
	public IEnumerator WaitForKeyPress()
	{
		if (StepByStep)
		{
			RaiseMapGenerationStateEvent(OnGenerationStep);

			yield return new WaitForSeconds(StepDelay);

			while ( !Input.GetKeyDown(StepKey) )
			{
				yield return null;
			}
		}

		yield break;
	}


	/// <summary>
	/// Returns null, so no coroutine starts, when a run for a different map is already in progress
	/// or this map has reached 1000 attempts, which also ends the run. A retry on the same map
	/// reuses the existing GenData, which keeps its attempt count.
	/// </summary>
	private IEnumerator GenerateMap(Map p_mapInfo)
	{
		// Not an iterator itself: these checks and the GenData set-up run at the call, and only
		// the returned method runs as a coroutine.
		if ( Generating )
		{
			if (GenData.SourceMap != p_mapInfo)
			{
				return null;
			}
			
			if (GenData.GenerationAttempts >= 1000)
			{
				// Gives up: the run ends and frees the tiles, so a later request can start again.
				GenData = null;
				MapTile.MasterLock.ReleaseLock(this);
				return null;
			}
		}

		else
		GenData = new GenerationData(p_mapInfo);

		GenerationMethod genMethod		= null;

		switch (GenAlgorithm)
		{
			case Method.RandomWithAnchors:
				genMethod				= GenerateMapWithAnchors;
				break;

			case Method.FullRandom:
			default:
				genMethod				= GenerateMapFullRandom;
				break;
		}

		IEnumerator genEnum				= (genMethod != null) ?
										  genMethod() : null;

		return genEnum;
	}


	#region GENERATION STEP METHODS

	private void StartMapGeneration()
	{
		GenData.StartNewGeneration();
		GenData.SourceMap.Clear();
	}

	/// <summary>
	/// x is drawn from 1 to Width-2, since Random.Range excludes its int upper bound, so the edge
	/// columns get no obstacles. A draw on an occupied tile is retried, so ObstacleCount must not
	/// exceed the free inner tiles.
	/// </summary>
	private void GenerateObstacles()
	{
		while (GenData.obstacles.Count < GenData.SourceMap.ObstacleCount)
		{
			Index2D tmpObstacle = new Index2D
			(
				Random.Range(1, GenData.SourceMap.Width - 1),
				Random.Range(0, GenData.SourceMap.Height)
			);

			if ( GenData.SourceMap.Types[tmpObstacle.x, tmpObstacle.y] == TileType.NONE )
			{
				GenData.SourceMap.SetObstacle(tmpObstacle);
				GenData.obstacles.Add(tmpObstacle);
			}
		}
	}

	/// <summary>
	/// Turns inner free tiles with fewer than two open neighbours into obstacles. The first pass
	/// tests every free tile; later passes test only the open neighbours of tiles just filled, so a
	/// corridor closes from its blind end inward. Fills are applied after each pass, so two free
	/// tiles touching only each other are both filled in the same pass.
	/// </summary>
	private IEnumerator FillDeadEnds()
	{
		#region Init
		GenData.candidates.Clear();

		for (int x = 0; x < GenData.SourceMap.Width; x++)
		{
			for (int y = 0; y < GenData.SourceMap.Height; y++)
			{
				if (GenData.SourceMap.Types[x, y] == TileType.NONE)
				{
					Index2D tmpTileCoord = new Index2D(x, y);

					GenData.candidates.Add(tmpTileCoord);
				}
			}
		}
		#endregion

		List<Index2D> deadEnds = new List<Index2D>();

		int pass = 0;

		GenData.buffer.Clear();
		while (GenData.candidates.Count > 0)
		{
			#region Step

			foreach ( Index2D coord in GenData.candidates )
			{
				// get room's valid neighbors
				List<Index2D> tmpNeighbors = GenData.SourceMap.GetNeighborsCoordinates(coord).Where
				(
					tileCoord => GenData.SourceMap.Types[tileCoord.x,tileCoord.y] != TileType.OBSTACLE
				).ToList();

				// Edge-column tiles are never filled, even with one open neighbour, since entry
				// and exit are picked from them.
				// A tile filled in the last pass is a candidate again and is passed over.
				if ( coord.x > 0 && coord.x < GenData.SourceMap.Width - 1 && tmpNeighbors.Count < 2
					&& GenData.SourceMap.Types[coord.x, coord.y] != TileType.OBSTACLE )
				{
					deadEnds.Add(coord);

					// Only these neighbours lost an open side, so only they need testing in the
					// next pass.
					GenData.buffer.AddRange(tmpNeighbors);
				}

				tmpNeighbors.Clear();
			}

			GenData.candidates.Clear();
			// Distinct keeps a tile shared by two dead ends from being tested twice.
			GenData.candidates = GenData.buffer.Distinct().ToList();
			GenData.buffer.Clear();

			if (deadEnds.Count > 0)
			{
				foreach (Index2D coord in deadEnds)
				{
					GenData.SourceMap.SetObstacle(coord);

					GenData.obstacles.Add(coord);
				}

				GenData.deadEndsCount += deadEnds.Count();

				deadEnds.Clear();

				yield return StartCoroutine(WaitForKeyPress());
			}

			pass++;
			#endregion
		}
	}

	/// <summary>
	/// Reopens exactly deadEndsCount obstacles. A pass clears each obstacle with exactly two open
	/// neighbours, seeing tiles cleared earlier in that pass, and rescans while any are found; a
	/// pass that finds none clears one random obstacle instead. Example: 5 filled, a pass frees 3,
	/// the next finds none and clears 1 at random, leaving 1. obstacles holds every filled dead end
	/// and loses one entry per decrement, so it is never empty while the count is above zero.
	/// </summary>
	private IEnumerator RemoveIsthmus()
	{
		if (GenData.deadEndsCount <= 0)
		{
			yield break;
		}

		int totalFreed						= 0;
		int pass							= 0;

		while (true)
		{
			bool foundIsthmus = false;
			GenData.buffer.Clear();

			foreach ( Index2D coord in GenData.obstacles )
			{
				// get room's valid neighbors
				List<Index2D> tmpNeighbors = GenData.SourceMap.GetNeighborsCoordinates(coord).Where
				(
					tileCoord => GenData.SourceMap.Types[tileCoord.x,tileCoord.y] != TileType.OBSTACLE
				).ToList();

				if ( tmpNeighbors.Count == 2 )
				{
					GenData.SourceMap.SetEmpty(coord);

					GenData.buffer.Add(coord);
					foundIsthmus = true;

					GenData.deadEndsCount--;
					totalFreed++;
				}

				tmpNeighbors.Clear();

				// Stops mid-pass once the quota is spent, so no extra tiles are reopened.
				if (GenData.deadEndsCount <= 0)
				{
					break;
				}
			}

			// Cleared tiles are removed only after the loop, since a List cannot change while it
			// is enumerated.
			GenData.obstacles = GenData.obstacles.Except(GenData.buffer).ToList();

			if (foundIsthmus)
			{
				if (GenData.deadEndsCount > 0)
				{
					continue;
				}
			}

			if (GenData.deadEndsCount > 0)
			{
				Index2D tmpObstacleCoords		= GenData.obstacles.ElementAt( Random.Range(0, GenData.obstacles.Count) );

				GenData.SourceMap.SetEmpty(tmpObstacleCoords);
				GenData.obstacles.Remove(tmpObstacleCoords);

				GenData.deadEndsCount--;
				totalFreed++;
			}

			yield return StartCoroutine(WaitForKeyPress());

			pass++;

			if (GenData.deadEndsCount <= 0)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Picks a random open tile in column 0 as entry and one in the last column as exit. If a
	/// column has no open tile, a random tile there is cleared.
	/// </summary>
	private void GeneratePath()
    {
        #region Entry Search
        GenData.candidates.Clear();

		for (int y = 0; y < GenData.SourceMap.Height; y++)
		{
			if (GenData.SourceMap.Types[0, y] == TileType.NONE)
			{
                Index2D tmpTileCoord = new Index2D(0, y);

                GenData.candidates.Add(tmpTileCoord);
			}
		}

		Index2D finalEntryCoords	= (GenData.candidates.Count > 0) ?
										GenData.candidates.ElementAt( Random.Range(0, GenData.candidates.Count) ) :
										new Index2D(0, Random.Range(0, GenData.SourceMap.Height)) ;

		// Only a fallback tile needs SetEmpty; a picked candidate is already free.
		if (GenData.candidates.Count <= 0)
		{
	        GenData.SourceMap.SetEmpty(finalEntryCoords);
		}

		GenData.candidates.Clear();
        #endregion


        #region Exit Search
        for (int y = 0; y < GenData.SourceMap.Height; y++)
        {
			if (GenData.SourceMap.Types[GenData.SourceMap.Width - 1, y] == TileType.NONE)
			{
                Index2D tmpRoom = new Index2D(GenData.SourceMap.Width - 1, y);

                GenData.candidates.Add(tmpRoom);
			}
        }

		Index2D finalExitCoords		= (GenData.candidates.Count > 0) ?
										GenData.candidates.ElementAt( Random.Range(0, GenData.candidates.Count) ) :
										new Index2D(GenData.SourceMap.Width - 1, Random.Range(0, GenData.SourceMap.Height)) ;

		if (GenData.candidates.Count <= 0)
		{
	        GenData.SourceMap.SetEmpty(finalExitCoords);
		}
        #endregion


		// create path between entry and exit
		GenData.SourceMap.SetPath(finalEntryCoords, finalExitCoords, QuestionManager.Instance.GetRandomTheme());
		GenData.SourceMap.DeterminePar();
	}

	/// <summary>
	/// ENTRY and EXIT anchors replace the edge-column scan for their own side when any exist. With
	/// neither kind this is just GeneratePath. Anchor coordinates are taken as they are, without
	/// checking tile type or column.
	/// </summary>
	private void GeneratePathWithAnchors()
    {
		List<Index2D> anchorEntries = GetAnchorsOfType(TileType.ENTRY);
		List<Index2D> anchorExits	= GetAnchorsOfType(TileType.EXIT);

		if (anchorEntries.Count == 0 && anchorExits.Count == 0)
		{
			GeneratePath();
			return;
		}

		#region Entry Search
		GenData.candidates.Clear();

		if (anchorEntries.Count == 0)
		{
			for (int y = 0; y < GenData.SourceMap.Height; y++)
			{
				if (GenData.SourceMap.Types[0, y] == TileType.NONE)
				{
	                Index2D tmpTileCoord = new Index2D(0, y);

	                GenData.candidates.Add(tmpTileCoord);
				}
			}
		}

		else
		GenData.candidates = anchorEntries;

		Index2D finalEntryCoords = (GenData.candidates.Count > 0) ?
										GenData.candidates.ElementAt( Random.Range(0, GenData.candidates.Count) ) :
										new Index2D(0, Random.Range(0, GenData.SourceMap.Height)) ;

		if (GenData.candidates.Count <= 0)
		{
	        GenData.SourceMap.SetEmpty(finalEntryCoords);
		}

		GenData.candidates.Clear();
        #endregion


        #region Exit Search
		if (anchorExits.Count == 0)
		{
	        for (int y = 0; y < GenData.SourceMap.Height; y++)
	        {
				if (GenData.SourceMap.Types[GenData.SourceMap.Width - 1, y] == TileType.NONE)
				{
	                Index2D tmpTileCoord = new Index2D(GenData.SourceMap.Width - 1, y);

	                GenData.candidates.Add(tmpTileCoord);
				}
	        }
		}

		else
		GenData.candidates = anchorExits;

		Index2D finalExitCoords = (GenData.candidates.Count > 0) ?
										GenData.candidates.ElementAt( Random.Range(0, GenData.candidates.Count) ) :
										new Index2D(GenData.SourceMap.Width - 1, Random.Range(0, GenData.SourceMap.Height)) ;

		if (GenData.candidates.Count <= 0)
		{
	        GenData.SourceMap.SetEmpty(finalExitCoords);
		}
        #endregion

		
		// create path between entry and exit
		GenData.SourceMap.SetPath(finalEntryCoords, finalExitCoords, QuestionManager.Instance.GetRandomTheme());
		GenData.SourceMap.DeterminePar();
	}

	/// <summary>
	/// Tiles are visited column by column, so each theme is chosen knowing the themes already given
	/// to neighbours earlier in the scan.
	/// </summary>
	private void GenerateQuestions()
    {
        GenData.questions.Clear();

        for (int x = 0; x < GenData.SourceMap.Width; x++)
        {
            for (int y = 0; y < GenData.SourceMap.Height; y++)
            {
				if (GenData.SourceMap.Types[x, y] == TileType.NONE)
				{
	                Index2D tmpTileCoord = new Index2D(x, y);

					// assign random category to room
					GenData.SourceMap.SetQuestion(tmpTileCoord, GetValidQuestionTheme(tmpTileCoord));
						
					// save room coordinates in list
					GenData.questions.Add(tmpTileCoord);
				}
            }
        }
	}

	/// <summary>
	/// If fewer specials are wanted than there are questions, a random pick is kept only when
	/// unchosen and not next to a chosen special, for up to Map.Count*1000 draws, so fewer may
	/// result. Otherwise every question becomes special with no spacing rule.
	/// </summary>
	private void GenerateSpecials()
	{
		GenData.specials.Clear();

		// create specials
		if (GenData.questions.Count > 0 && GenData.SourceMap.SpecialCount > 0)
		{
			if (GenData.SourceMap.SpecialCount < GenData.questions.Count)
			{
				// create max specials
				int tmpAttempts		= 0;

				do
				{
					// select random room in list
					Index2D tmpCoord = GenData.questions[ Random.Range(0, GenData.questions.Count) ];

					if ( !GenData.specials.Contains(tmpCoord) )
					{
						// get path neighbors
						List<Index2D> tmpNeighbors = GenData.SourceMap.GetNeighborsCoordinates(tmpCoord);

						// if room is valid, set it as special
						if ( GenData.specials.Intersect(tmpNeighbors).ToList().Count == 0 )
						{
							GenData.specials.Add(tmpCoord);
						}
					}

					tmpAttempts++;
				}
				while (GenData.specials.Count < GenData.SourceMap.SpecialCount && tmpAttempts < (GenData.SourceMap.Count * 1000));
			}
			
			else
			GenData.specials = new List<Index2D>(GenData.questions);	
		}

		SpecialEffect[] allSpecialEffects = System.Enum.GetValues(typeof(SpecialEffect)) as SpecialEffect[];

		foreach ( Index2D coord in GenData.specials )
		{
			// Starting at 1 skips the first value Enum.GetValues returns.
			GenData.SourceMap.SetSpecial(coord, allSpecialEffects[ Random.Range(1, allSpecialEffects.Length) ]);
		}
	}

	/// <summary>
	/// Candidates are each SPECIAL anchor plus its neighbours, so close anchors can add a tile
	/// twice; Contains blocks a repeat pick and Remove drops one copy.
	/// </summary>
	private void GenerateSpecialsWithAnchors()
	{
		List<Index2D> anchorSpecials = GetAnchorsOfType(TileType.SPECIAL);

		if (anchorSpecials.Count == 0)
		{
			GenerateSpecials();
			return;
		}

		GenData.candidates.Clear();

		// get questions from anchors
		foreach ( Index2D coord in anchorSpecials )
		{
			GenData.candidates.Add(coord);
			GenData.candidates.AddRange(GenData.SourceMap.GetNeighborsCoordinates(coord));
		}

		// Keeps only question tiles, dropping the anchor itself if it is not one.
		GenData.candidates.RemoveAll( coord => GenData.SourceMap.Types[coord.x, coord.y] != TileType.QUESTION );

		// create specials
		if (GenData.SourceMap.SpecialCount < GenData.candidates.Count)
		{
			// create max specials
			int tmpAttempts		= 0;

			do
			{
				// select random room in list
				Index2D tmpCoord = GenData.candidates[ Random.Range(0, GenData.candidates.Count) ];

				if ( !GenData.specials.Contains(tmpCoord) )
				{
					// get path neighbors
					List<Index2D> tmpNeighbors = GenData.SourceMap.GetNeighborsCoordinates(tmpCoord);

					// if room is valid, set it as special
					if ( GenData.specials.Intersect(tmpNeighbors).ToList().Count == 0 )
					{
						GenData.specials.Add(tmpCoord);
						GenData.candidates.Remove(tmpCoord);
					}
				}

				tmpAttempts++;
			}
			while (GenData.specials.Count < GenData.SourceMap.SpecialCount && tmpAttempts < (GenData.SourceMap.Count * 1000));
		}
		
		else
		GenData.specials = new List<Index2D>(GenData.candidates);		

		SpecialEffect[] allSpecialEffects = System.Enum.GetValues(typeof(SpecialEffect)) as SpecialEffect[];

		foreach ( Index2D coord in GenData.specials )
		{
			GenData.SourceMap.SetSpecial(coord, allSpecialEffects[ Random.Range(1, allSpecialEffects.Length) ]);
		}
	}


	private void CheckMapValidity()
	{
		if ( !GenData.SourceMap.Valid )
		{
		}
	}
	#endregion


	#region FULL RANDOM

	/// <summary>
	/// Isthmus removal spends the count that dead-end filling leaves, and specials are chosen from
	/// the questions, so the order matters.
	/// </summary>
	private IEnumerator GenerateMapFullRandom()
	{
		#region Start Generation
		StartMapGeneration();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Obstacles
		GenerateObstacles();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Fill Dead Ends

		yield return StartCoroutine( FillDeadEnds() );

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Remove Isthmus

		yield return StartCoroutine( RemoveIsthmus() );

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Path

		GeneratePath();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Questions

		GenerateQuestions();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Specials

		GenerateSpecials();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Finish Generation

		CheckMapValidity();

		if ( GenData.SourceMap.Valid )
		{	
			GenerationComplete();
		}

		else
		{
			yield return StartCoroutine( WaitForKeyPress() );

			// The StartCoroutine below still runs, and the retry it starts reuses GenData and its
			// attempt count.
			StopAllCoroutines();
		
			yield return StartCoroutine( GenerateMap(GenData.SourceMap) );
		}
		#endregion
	}

	#endregion


	#region FULL RANDOM WITH ANCHORS

	private IEnumerator GenerateMapWithAnchors()
	{
		#region Start Generation
		StartMapGeneration();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Obstacles
		GenerateObstacles();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Fill Dead Ends

		yield return StartCoroutine( FillDeadEnds() );

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Remove Isthmus

		yield return StartCoroutine( RemoveIsthmus() );

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Path

		GeneratePathWithAnchors();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Questions

		GenerateQuestions();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Generate Specials

		GenerateSpecialsWithAnchors();

		yield return StartCoroutine( WaitForKeyPress() );
		#endregion


		#region Finish Generation

		CheckMapValidity();

		if ( GenData.SourceMap.Valid )
		{	
			GenerationComplete();
		}

		else
		{
			yield return StartCoroutine( WaitForKeyPress() );

			StopAllCoroutines();
		
			yield return StartCoroutine( GenerateMap(GenData.SourceMap) );
		}
		#endregion		
	}

	#endregion


	#endregion


	#region Logic Methods

	#region PUBLIC
	/// <summary>
	/// StartCoroutine runs the generator to its first yield before returning, so the map is already
	/// cleared when GenerationStarted raises its event.
	/// </summary>
	public void StartMapGeneration(Map p_mapInfo)
	{
		if (Generating)
		{
			return;
		}

		if (p_mapInfo != null)
		{
			StartCoroutine( GenerateMap(p_mapInfo) );
			GenerationStarted();
		}
	}

	#endregion

	#region PRIVATE

	private void GenerationStarted()
	{
		MapTile.MasterLock.RequireLock(this, false);

		RaiseMapGenerationStateEvent(OnGenerationStarted);
	}

	/// <summary>
	/// Clearing GenData makes Generating false, so a new start is accepted.
	/// </summary>
	private void GenerationComplete()
	{
		GenData = null;

		StopAllCoroutines();

		MapTile.MasterLock.ReleaseLock(this);

		RaiseMapGenerationStateEvent(OnGenerationCompleted);
	}


	/// <summary>
	/// Keeps list order and duplicates; empty when none match.
	/// </summary>
	private List<Index2D> GetAnchorsOfType(TileType tileType)
	{
		List<Index2D> tmpAnchors = new List<Index2D>();

		foreach ( GenerationAnchor anchor in Anchors.Where(anchor => anchor.Type.Equals(tileType)).ToList() )
		{
			tmpAnchors.Add(anchor.Coord);
		}	

		return tmpAnchors;	
	}

	/// <summary>
	/// Collects the distinct non-NONE themes of neighbouring question or special tiles and passes
	/// that list to GetRandomTheme.
	/// </summary>
	private QuestionTheme GetValidQuestionTheme(Index2D questionCoords)
	{
		List<QuestionTheme> tmpAssignedCats = new List<QuestionTheme>();

		// get question tile neighbors
		List<Index2D> tmpNeighbors = GenData.SourceMap.GetNeighborsCoordinates(questionCoords);

		// check neighboring category
		foreach ( Index2D neighborCoords in tmpNeighbors )
		{
			TileType tmpNeighborType = GenData.SourceMap.Types[neighborCoords.x, neighborCoords.y];

			// neighbor is a question
			if (tmpNeighborType == TileType.QUESTION || tmpNeighborType == TileType.SPECIAL)
			{
				QuestionTheme tmpNeighborCat = GenData.SourceMap.Questions[neighborCoords.x, neighborCoords.y];

				// store category if not assigned previously
				if ( tmpNeighborCat != QuestionTheme.NONE && !tmpAssignedCats.Contains(tmpNeighborCat) )
				{
					tmpAssignedCats.Add(tmpNeighborCat);
				}
			}
		}

		return QuestionManager.Instance.GetRandomTheme(tmpAssignedCats);
	}

	#endregion

	#endregion
}
