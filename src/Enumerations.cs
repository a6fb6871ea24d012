/// <summary>
/// Game enums for game-over results, tile types and states, special effects, question themes and
/// booster context; only ScreenOrientationRotated sets explicit values, which match the
/// UIInterfaceOrientation constants named in its comments.
/// </summary>
public enum GameOverResult {
	IN_TIME,
	JUST_IN_TIME,
	LATE,
	EXPELLED
}

public enum TileType {
	NONE,
	QUESTION,
	OBSTACLE,
	SPECIAL,
	ENTRY,
	EXIT
}

public enum TileState {
	HIDDEN,
	OUTOFREACH,
	ACTIVE,
	CURRENT
}

public enum SpecialEffect {
	NONE,
	LATE_NOTICE,
	SCORE_GOLD,
	SCORE_SILVER,
	SCORE_BRONZE
}

public enum ScreenOrientationRotated {
	Portrait = 1, // UIInterfaceOrientation.Portrait
	Landscape = 3 // UIInterfaceOrientation.LandscapeRight
}

public enum QuestionTheme {
	NONE,
	HISTORY,
	GEOGRAPHY,
	SCIENCE,
	ARTS,
	ENTERTAINMENT
}

public enum QRBoosterContext {
	MAP,
	QUESTION
}
