/*
 * Holds the serializable settings for one story stage, including its gameplay objects, minions and
 * their spawn rate, speed, background, difficulty and music.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StoryNode {
	public StoryNodeType StoryNodeType;
	public string EBookSceneName;
	public List<GamePlayObject> GamePlayObjects;
	public List<GamePlayObject> Minions;
	public float SpwanRateForMinions = 0f;
	public float StartSpeed = 17;
	public GameObject BackgroundPrefab;
	public float difficalty = 1;
	public bool SetToBackgroundSpeed;
	public bool EasyMode = false;
	public AudioClip FlyerSong;
}
