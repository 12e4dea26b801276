public delegate void GameOverCallback();

public delegate void HighscoreCallback(string name);
